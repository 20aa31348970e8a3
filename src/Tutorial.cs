/*
 * Lists the tutorial steps and a singleton whose State has no storage of its own: it reads and
 * writes the step kept in the GameSettings data, so the step lives with that data.
 */
using UnityEngine;

public enum TutorialState
{
    GoToGame,
    TapLimo,
    TapFleet,
    TurnLimo,
    TurnFleet,
    TapBossess,
    AskForShipStart,
    TapShipBox,
    TapAmin,
    AskForShipEnd,

    CheckTutorial,
    Finished,
    NotStarted,
    FirstTime,
    GoToMainMenu,
    Done,
}

public class Tutorial : Singleton<Tutorial>
{
    public TutorialState State
    {
        get
        {
            return Singleton<GameSettings>.Instance.data.tutorial.state;
        }
        set
        {
            Singleton<GameSettings>.Instance.data.tutorial.state = value;
        }
    }

    public void FirstStart()
    {
        // NotStarted is the step written when the tutorial is begun from scratch.
        State = TutorialState.NotStarted;
    }
}
