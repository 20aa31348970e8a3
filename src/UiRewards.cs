/*
 * Drives a reward-milestone widget for one level in four modes (in-game, after-screen, menu and
 * last-save popup), which the enum Type selects. An Init method must run first: it sets the mode
 * and level index, and either fills the reward objects already in the rewards list by index or
 * clones fresh ones from prefab. For in-game use, CheckAndNotifyInGame is called repeatedly
 * against the mask camera's painted percent. The after-screen coroutine counts a label up to that
 * percent, moves a bar through three threshold segments, and fires per-reward animations and
 * particle emitters whose callbacks refresh the main bar. State is shared through the fields and
 * through the rewardingAnimation flags on the shared LevelSettings data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Each reward GameObject exposes fixed child names that the methods look up with FindChild, such
/// as Panel/, Layout, LayoutBlueprint, Description, Car, TextPercent, StarOutline and Star.
/// Renaming a child in the prefab breaks those lookups.
/// </summary>
public class UiRewards : MonoBehaviour
{
    /// <summary>
    /// Chosen by the Init method that runs; None means no Init has run yet.
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// InitAsGameReward only acts while the type is still None.
        /// </summary>
        None = 0,
        Game,
        Afterscreen,
        Menu,
        LastSavePopUp
    }
    
    /// <summary>
    /// Fill amount goes from 0 to 1 and is set together with the slider position in SetBarPosition.
    /// </summary>
    public Image                progressBar;
    /// <summary>
    /// Its rect width sets how far the slider travels.
    /// </summary>
    public RectTransform        barRT;
    public Transform            sliderTransform;
    public Text                 sliderLabel;
    public Animation            warningAnimation;
    /// <summary>
    /// Optional: the coroutine checks each emitter for null before using it.
    /// </summary>
    public UiParticleEmitter    coinsParticleEmitter;
    public UiParticleEmitter    blueprintParticleEmitter;
    public UiParticleEmitter    batteryParticleEmitter;

    /// <summary>
    /// Cloned by the AddReward methods only when instantiate is true.
    /// </summary>
    public GameObject                   prefab;
    /// <summary>
    /// With instantiate false, entry i is reused for level reward i, so in after-screen and menu
    /// modes the list must already hold at least as many objects as the level has rewards.
    /// </summary>
    public List<GameObject>             rewards = new List<GameObject>();
    /// <summary>
    /// Set only by InitAsGameReward and InitAsAfterscreenReward; menu and popup modes leave it
    /// unchanged.
    /// </summary>
    int                                 currentLevel;
    /// <summary>
    /// One flag per level reward, allocated only in InitAsGameReward, so CheckAndNotifyInGame and
    /// ShouldShowFinishNow need that Init first.
    /// </summary>
    bool[]                              isNotified;
    /// <summary>
    /// When true, the AddReward methods prefix child paths with "Panel/" and use the
    /// CoinValue/BlueprintValue children instead of the Layout groups.
    /// </summary>
    bool                                isGameReward = false;
    /// <summary>
    /// Added only in InitAsAfterscreenReward; the after-screen coroutine plays and stops it.
    /// </summary>
    AudioSource                         loopSound;
    private Type type;

    #region InitMethods
    /// <summary>
    /// Sets up in-game mode without touching any reward objects; CheckAndNotifyInGame fills them
    /// later.
    /// </summary>
    public void InitAsGameReward(int levelIndex)
    {
        // Nothing shown here sets type back to None, so only the first call on a component has
        // effect and later calls keep the first level.
        if ( type == Type.None )
        {
            type = Type.Game;
            isGameReward = true;
            currentLevel = levelIndex;
            LevelSettings level = Singleton<GameSettings>.Instance.LevelPreferences.levelSettings[currentLevel];
            // Sized to the level's reward count, so isNotified[i] lines up with level.rewards[i].
            isNotified = new bool[level.rewards.Length];
        }
    }

    /// <summary>
    /// Prepares the after-screen view: it reuses the pre-placed reward objects, sets their idle or
    /// finished states, and resets the bar and label so the coroutine can count up from zero.
    /// isGameReward stays false, so the non-Panel layout is used.
    /// </summary>
    public void InitAsAfterscreenReward(int levelIndex)
    {
        type = Type.Afterscreen;
        currentLevel = levelIndex;

        RewardStruct[] rewards = Singleton<GameSettings>.Instance.LevelPreferences.levelSettings[levelIndex].rewards;
        for (int i = 0 ; i < rewards.Length ; i++)
        {
            // instantiate false with rewardIndex i rewrites rewards[i] in place.
            AddReward(rewards[i], instantiate: false, rewardIndex: i);
        }
        // The bool returned here is discarded; callers can call SetDefaultStates again to learn
        // whether anything is left to animate.
        SetDefaultStates(levelIndex);
        SetBarPosition(0);
        sliderLabel.text = "0%";
        // Each call adds another AudioSource to the GameObject; loopSound points at the newest
        // one.
        loopSound = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Like the after-screen setup but without bar, label, sound or currentLevel. AddReward
    /// disables each Animator in Menu mode, so states show through the Star image instead.
    /// </summary>
    public void InitAsMenuReward(int levelIndex)
    {
        type = Type.Menu;
        RewardStruct[] rewards = Singleton<GameSettings>.Instance.LevelPreferences.levelSettings[levelIndex].rewards;
        for (int i = 0 ; i < rewards.Length ; i++)
        {
            AddReward(rewards[i], instantiate: false, rewardIndex: i);
        }
        SetDefaultStates(levelIndex);
    }

    /// <summary>
    /// Rebuilds the list from scratch: the old objects are destroyed and one clone of prefab is
    /// made per level reward, in order. Then each goal already met by the current painted percent
    /// is marked finished.
    /// </summary>
    public void InitAsLastSavePopUpReward(int levelIndex)
    {
        type = Type.LastSavePopUp;
        // Must come before the adds, because AddReward with default arguments appends to the list.
        ClearRewards();
        RewardStruct[] rewards = Singleton<GameSettings>.Instance.LevelPreferences.levelSettings[levelIndex].rewards;
        for (int i = 0 ; i < rewards.Length ; i++)
        {
            AddReward(rewards[i]);
        }
        LevelSettings level = Singleton<GameSettings>.Instance.LevelPreferences.levelSettings[levelIndex];
        for (int i = 0 ; i < level.rewards.Length ; i++)
        {
            // Uses the live painted percent from the mask camera, unlike SetDefaultStates, which
            // passes 0.
            if (level.IsGoalCompleted(i, Singleton<GameController>.Instance.maskCamera.PercentCompleted))
            {
                SetFinishedState(i);
            }
        }
    }
    #endregion

    /// <summary>
    /// Maps percent in 0..1 to a slider x from minus half to plus half the bar width, keeping the
    /// slider's y. For example, width 400 and percent 0.25 give -200 + 100 = -100, with fillAmount
    /// 0.25.
    /// </summary>
    private void SetBarPosition(float percent)
    {
        float xpos = -barRT.rect.width/2;
        float xsize = barRT.rect.width * percent;
        sliderTransform.localPosition = new Vector2(xpos + xsize, sliderTransform.localPosition.y);
        progressBar.fillAmount = percent;
    }

    /// <summary>
    /// Safe to call every frame: a goal notifies only when it is met by the painted percent, is not
    /// yet rewarded, has not played its rewarding animation, and has not been notified by this
    /// component. isNotified[i] makes each goal fire at most once.
    /// </summary>
    public void CheckAndNotifyInGame()
    {
        LevelSettings level = Singleton<GameSettings>.Instance.LevelPreferences.levelSettings[currentLevel];
        for (int i = 0 ; i < level.rewards.Length ; i++)
        {
            if (level.IsGoalCompleted(i, Singleton<GameController>.Instance.maskCamera.PercentCompleted) &&
                !level.rewards[i].isRewarded && !isNotified[i] && !level.rewards[i].rewardingAnimation)
            {
                // Set before the visuals so that a later call in the same state skips this goal.
                isNotified[i] = true;
                // rewardIndex defaults to 0, so this rewrites rewards[0]. The following lines then
                // show and animate the last list entry; with a single entry both are the same
                // object.
                AddReward(level.rewards[i], instantiate: false);
                rewards[rewards.Count-1].SetActive(true);
                // A random rotation between 0 and 360 degrees varies the star outline each time.
                rewards[rewards.Count-1].transform.FindChild("StarOutline").localRotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
                // Enabled explicitly before the trigger, since the Animator may have been switched
                // off.
                rewards[rewards.Count-1].GetComponent<Animator>().enabled = true;
                rewards[rewards.Count-1].GetComponent<Animator>().SetTrigger("ExplosionGame");
                // Only indices 0 to 2 have a sound; later goals show the animation silently.
                switch (i)
                {
                    case 0:
                    Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.RewardStar1, 0, 0);
                    break;
                    case 1:
                    Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.RewardStar2, 0, 0);
                    break;
                    case 2:
                    Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.RewardStar3, 0, 0);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Reports whether the third goal (index 2) has just been met and not yet handled, using the
    /// same test as CheckAndNotifyInGame. It always returns false for level index 0.
    /// </summary>
    public bool ShouldShowFinishNow()
    {
        if (currentLevel > 0)
        {
            LevelSettings level = Singleton<GameSettings>.Instance.LevelPreferences.levelSettings[currentLevel];
            // Needs at least three rewards and isNotified from InitAsGameReward. It returns true
            // only until CheckAndNotifyInGame sets isNotified[2].
            if (level.IsGoalCompleted(2, Singleton<GameController>.Instance.maskCamera.PercentCompleted) &&
                !level.rewards[2].isRewarded && !isNotified[2] && !level.rewards[2].rewardingAnimation)
            {
                return true;
            }
        }

        return false;
    }

    public void HideGameReward()
    {
        // Hides entry 0, the slot that CheckAndNotifyInGame fills.
        rewards[0].SetActive(false);
    }

    /// <summary>
    /// Sends one reward definition to the matching AddReward method. The unlock percent is cut to
    /// an int for the label, so 33.9 shows as "33%". Reward types not listed in the switch change
    /// nothing.
    /// </summary>
    void AddReward(RewardStruct reward, bool instantiate = true, int rewardIndex = 0)
    {
        switch (reward.rewardType)
        {
            case Rewards.Coins:
            AddRewardCoins((int)reward.GetUnlockPercent(), reward.coinsReward, instantiate, rewardIndex);
            break;
            case Rewards.Blueprint:
            AddRewardBlueprint((int)reward.GetUnlockPercent(), reward.blueprintsReward, instantiate, rewardIndex);
            break;
            case Rewards.UnlockMap:
            AddRewardUnlockNextMap((int)reward.GetUnlockPercent(), instantiate, rewardIndex);
            break;
            case Rewards.UnlockCarPrice:
            AddRewardUnlockCar((int)reward.GetUnlockPercent(), instantiate, rewardIndex);
            break;
            case Rewards.FreeSave:
            AddRewardFreeLastSave((int)reward.GetUnlockPercent(), instantiate, rewardIndex);
            break;
            case Rewards.EnergyRefill:
            AddRewardRefillEnergy((int)reward.GetUnlockPercent(), instantiate, rewardIndex);
            break;
            case Rewards.EnergyIncrease:
            AddRewardIncreaseEnergy((int)reward.GetUnlockPercent(), instantiate, rewardIndex);
            break;
            case Rewards.FreeCar:
            AddRewardFreeCar((int)reward.GetUnlockPercent(), reward.carID, instantiate, rewardIndex);
            break;
        }
    }

    /// <summary>
    /// Sets the starting look of every reward for levelIndex and returns true if at least one met
    /// goal has not yet played its rewarding animation in Game or Afterscreen mode. Those rewards
    /// are left untouched for the coroutine to animate.
    /// </summary>
    public bool SetDefaultStates(int levelIndex)
    {
        bool canAnimate = false;
        LevelSettings level = Singleton<GameSettings>.Instance.LevelPreferences.levelSettings[levelIndex];
        for (int i = 0 ; i < level.rewards.Length ; i++)
        {
            // The percent argument here is 0, not the current painted percent.
            if (level.IsGoalCompleted(i, 0))
            {
                // In Menu or LastSavePopUp mode, or once the animation has already played, a met
                // goal goes straight to its finished state.
                if (!level.rewards[i].rewardingAnimation && (type == Type.Game || type == Type.Afterscreen))
                {
                    canAnimate = true;
                }
                else
                {
                    SetFinishedState(i);
                }
            }
            else if (type == Type.Menu)
            {
                // In Menu mode the Animator is disabled, so an unmet goal is shown by hiding its
                // Star image.
                rewards[i].transform.FindChild("Star").GetComponent<Image>().enabled = false;
            }
            else
            {
                // In the other modes an unmet goal is returned to its Animator's Default state.
                rewards[i].GetComponent<Animator>().SetTrigger("Default");
            }
        }
        return canAnimate;
    }

    /// <summary>
    /// Started by method name so that StopAfterscreenAnimation can stop it by the same name. The
    /// returned Coroutine lets a caller yield until it ends.
    /// </summary>
    public Coroutine PlayAfterscreenAnimation(bool anim = true)
    {
        return StartCoroutine("IE_AfterscreenAnimation", anim);
    }

    public void StopAfterscreenAnimation()
    {
        // Stopping by name only affects coroutines started by name, as in
        // PlayAfterscreenAnimation. The loop sound and bar are left as they are.
        StopCoroutine("IE_AfterscreenAnimation");
    }

    /// <summary>
    /// Each frame it raises a displayed percent toward the painted percent, updates the label and
    /// bar, and starts each reward's animation when the displayed value reaches its threshold. It
    /// pauses during those animations. With anim false it jumps straight to the end state in a
    /// single pass.
    /// </summary>
    public IEnumerator IE_AfterscreenAnimation(bool anim = true)
    {
        LevelSettings level = Singleton<GameSettings>.Instance.LevelPreferences.levelSettings[currentLevel];
        float currentVisualPercent = 0;
        float paintedPercent = Singleton<GameController>.Instance.maskCamera.PercentCompleted;
        
        // Units are percent per frame: 70% painted takes ceil(70 / 1.1666667) = 60 frames.
        float increment = 1.1666667f;

        if (!anim)
        {
            // Any painted percent up to 200 is reached on the first pass, so the loop runs once.
            increment = 200;
        }

        // Cleared when the target is reached; the loop body still runs once more so the final
        // state is drawn before exiting.
        bool animating = true;
        // With nothing painted, or with anim false, there is no start delay and no loop sound.
        if (paintedPercent > 0 && anim)
        {
            yield return new WaitForSeconds(1f);
            loopSound.clip = Singleton<MusicManager>.Instance.GetSound(MusicManager.SoundType.CoinsLoop).audioClip;
            loopSound.volume = Singleton<MusicManager>.Instance.GetSound(MusicManager.SoundType.CoinsLoop).volume;
            loopSound.loop = true;
            loopSound.Play();
        }
        while (true)
        {
            currentVisualPercent += increment;
            // Clamping keeps the last step from overshooting, so the label never exceeds the
            // painted percent.
            if (currentVisualPercent >= paintedPercent)
            {
                currentVisualPercent = paintedPercent;
                animating = false;
            }
            // The int cast truncates, so 45.8 shows as "45%".
            sliderLabel.text = (int)currentVisualPercent+"%";

            // Below the first reward's threshold the bar stays empty.
            if (currentVisualPercent < level.rewards[0].GetUnlockPercent())
            {
                SetBarPosition(0);
            }
            else
            {
                float barPercentLength = 0;
                float progressBarPercent = 0;
                // Maps the range from reward 0 to reward 1 onto bar 0 to 0.5. With thresholds 30
                // and 60 and a displayed 45: length = 100/30 = 3.333, then 15/100 × 3.333 × 0.5 =
                // 0.25.
                if (currentVisualPercent >= level.rewards[0].GetUnlockPercent() && currentVisualPercent <= level.rewards[1].GetUnlockPercent())
                { 
                    barPercentLength = 100f/(level.rewards[1].GetUnlockPercent() - level.rewards[0].GetUnlockPercent());
                    progressBarPercent = (currentVisualPercent - level.rewards[0].GetUnlockPercent()) / 100f * barPercentLength * 0.5f;
                }
                else if (currentVisualPercent >= level.rewards[1].GetUnlockPercent() && currentVisualPercent <= level.rewards[2].GetUnlockPercent())
                {
                    barPercentLength = 100f/(level.rewards[2].GetUnlockPercent() - level.rewards[1].GetUnlockPercent());
                    progressBarPercent = (currentVisualPercent - level.rewards[1].GetUnlockPercent()) / 100f * barPercentLength * 0.5f + 0.5f; 
                    // Clamped so the fill and slider never pass the bar's end.
                    if (progressBarPercent > 1)
                    {
                        progressBarPercent = 1;
                    }
                }
                else if (currentVisualPercent >= level.rewards[2].GetUnlockPercent())
                {
                    progressBarPercent = 1;
                }

                SetBarPosition(progressBarPercent);
                // All rewards are checked on every frame, but rewardingAnimation on the shared
                // level data lets each one animate only once, even across views of the same level.
                for (int i = 0 ; i < level.rewards.Length ; i++)
                {
                    if (currentVisualPercent >= level.rewards[i].GetUnlockPercent())
                    {
                        // With anim false the branch runs whether or not the reward has animated
                        // before, so a skip forces every reached reward into its finished state.
                        if (!level.rewards[i].rewardingAnimation || !anim)
                        {
                            // Set first, so a reward that is already animating is not picked again
                            // on the next frame.
                            level.rewards[i].rewardingAnimation = true;
                            if (anim)
                            {
                                // The loop sound stops while the star bursts, and the 0.4 s wait
                                // holds the whole counter, so the bar pauses too.
                                PlayCompletedAnimation(i);  
                                loopSound.Stop();                          
                                yield return new WaitForSeconds(0.4f);
                                float delayAfterRewardAnimation = 0.5f;
                                // Each reward type with a matching emitter launches particles from
                                // the reward's own icon. The emitter's first-disabled-particle
                                // callback then refreshes the matching main-bar value.
                                if (coinsParticleEmitter != null && level.rewards[i].rewardType == Rewards.Coins)
                                {
                                    coinsParticleEmitter.from.position = rewards[i].transform.FindChild("Layout/Coin").position;
                                    coinsParticleEmitter.onFirstParticleDisabled = UpdateGameCoins;
                                    coinsParticleEmitter.Activate();
                                    yield return new WaitForSeconds(delayAfterRewardAnimation);
                                    loopSound.Play();
                                }
                                else if (blueprintParticleEmitter != null && level.rewards[i].rewardType == Rewards.Blueprint)
                                {
                                    // More than 3 blueprints sends 5 particles; otherwise 1.
                                    if (level.rewards[i].blueprintsReward > 3)
                                    {
                                        blueprintParticleEmitter.amount = 5;
                                    }
                                    else
                                    {
                                        blueprintParticleEmitter.amount = 1;
                                    }
                                    blueprintParticleEmitter.from.position = rewards[i].transform.FindChild("LayoutBlueprint/Blueprint").position;
                                    blueprintParticleEmitter.onFirstParticleDisabled = UpdateGameBlueprints;
                                    blueprintParticleEmitter.Activate();
                                    yield return new WaitForSeconds(delayAfterRewardAnimation);
                                    loopSound.Play();
                                }
                                else if (batteryParticleEmitter != null && level.rewards[i].rewardType == Rewards.EnergyIncrease)
                                {
                                    batteryParticleEmitter.amount = 1;
                                    batteryParticleEmitter.from.position = rewards[i].transform.FindChild("Description").position;
                                    batteryParticleEmitter.onFirstParticleDisabled = UpdateGameBattery;
                                    batteryParticleEmitter.Activate();
                                    yield return new WaitForSeconds(delayAfterRewardAnimation);
                                    loopSound.Play();
                                }
                                else if (batteryParticleEmitter != null && level.rewards[i].rewardType == Rewards.EnergyRefill)
                                {
                                    batteryParticleEmitter.amount = 1;
                                    batteryParticleEmitter.from.position = rewards[i].transform.FindChild("Description").position;
                                    batteryParticleEmitter.onFirstParticleDisabled = UpdateGameBattery;
                                    batteryParticleEmitter.Activate();
                                    yield return new WaitForSeconds(delayAfterRewardAnimation);
                                    loopSound.Play();
                                }
                                else if (level.rewards[i].rewardType == Rewards.UnlockMap || level.rewards[i].rewardType == Rewards.FreeCar || level.rewards[i].rewardType == Rewards.UnlockCarPrice)
                                {
                                    GameObject animatedLock = rewards[i].transform.FindChild("AnimatedLock").gameObject;
                                    animatedLock.SetActive(true);
                                    yield return new WaitForSeconds(delayAfterRewardAnimation);
                                    loopSound.Play();
                                }
                                else if (level.rewards[i].rewardType == Rewards.FreeSave)
                                {
                                    GameObject freeLastSaveAnimation = rewards[i].transform.FindChild("FreeLastSaveAnimation").gameObject;
                                    freeLastSaveAnimation.SetActive(true);
                                    yield return new WaitForSeconds(delayAfterRewardAnimation);
                                    loopSound.Play();
                                }
                                else
                                {
                                    loopSound.Play();
                                }
                            }
                            else
                            {
                                // The skip path jumps to the final look: emitters are reset and
                                // the lock or free-save animation children are hidden.
                                SetFinishedState(i);
                                
                                if (coinsParticleEmitter != null)
                                {
                                    coinsParticleEmitter.Reset();
                                }
                                if (blueprintParticleEmitter != null)
                                {
                                    blueprintParticleEmitter.Reset();
                                }
                                if (batteryParticleEmitter != null)
                                {
                                    batteryParticleEmitter.Reset();
                                }
                                if (level.rewards[i].rewardType == Rewards.UnlockMap || level.rewards[i].rewardType == Rewards.FreeCar || level.rewards[i].rewardType == Rewards.UnlockCarPrice)
                                {
                                    GameObject animatedLock = rewards[i].transform.FindChild("AnimatedLock").gameObject;
                                    animatedLock.SetActive(false);
                                }
                                else if (level.rewards[i].rewardType == Rewards.FreeSave)
                                {
                                    GameObject freeLastSaveAnimation = rewards[i].transform.FindChild("FreeLastSaveAnimation").gameObject;
                                    freeLastSaveAnimation.SetActive(false);
                                }
                            }
                        }
                    }
                }
            }
            // The end of the loop always stops the loop sound, even if a reward branch restarted
            // it on this pass.
            if (!animating)
            {
                loopSound.Stop();
                yield break;
            }
            // One counting step per rendered frame, so the speed depends on frame rate.
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Emitter callback. It finds the "Canvas" object by name on every call and does nothing if
    /// none exists; the Canvas must carry a GUIGame component.
    /// </summary>
    void UpdateGameCoins()
    {
        var canvas = GameObject.Find("Canvas");
        if (canvas != null)
        {
            canvas.GetComponent<GUIGame>().uiMainBar.UpdateCoins(true, false);
        }
    }

    void UpdateGameBlueprints()
    {
        var canvas = GameObject.Find("Canvas");
        if (canvas != null)
        {
            canvas.GetComponent<GUIGame>().uiMainBar.UpdateBlueprints(true, false);
        }
    }

    /// <summary>
    /// Also sets the battery text color to green with the value 1f after refreshing the battery
    /// display.
    /// </summary>
    void UpdateGameBattery()
    {
        var canvas = GameObject.Find("Canvas");
        if (canvas != null)
        {
            canvas.GetComponent<GUIGame>().uiMainBar.UpdateBattery();
            canvas.GetComponent<GUIGame>().uiMainBar.SetBatteryTextColor(1f, Color.green);
        }
    }

    /// <summary>
    /// Same star burst and per-index sound as CheckAndNotifyInGame, but it uses the "Explosion"
    /// trigger and does not enable the Animator. Indices past the list are ignored.
    /// </summary>
    public void PlayCompletedAnimation(int rewardIndex)
    {
        if (rewardIndex < rewards.Count)
        {
            rewards[rewardIndex].transform.FindChild("StarOutline").localRotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
            rewards[rewardIndex].GetComponent<Animator>().SetTrigger("Explosion");
            switch (rewardIndex)
            {
                case 0:
                Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.RewardStar1, 0, 0);
                break;
                case 1:
                Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.RewardStar2, 0, 0);
                break;
                case 2:
                Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.RewardStar3, 0, 0);
                break;
            }
        }
    }

    /// <summary>
    /// Indices past the list are ignored. Menu mode shows the Star image because its Animator was
    /// disabled by AddReward; other modes use the "Finished" trigger.
    /// </summary>
    public void SetFinishedState(int rewardIndex)
    {
        if (rewardIndex < rewards.Count)
        {
            if (type == Type.Menu)
            {
                rewards[rewardIndex].transform.FindChild("Star").GetComponent<Image>().enabled = true;
            }
            else
            {
                rewards[rewardIndex].GetComponent<Animator>().SetTrigger("Finished");
            }
        }
    }

    #region AddRewardMethods
    /// <summary>
    /// Each AddReward method follows the same pattern: choose the path prefix, get an object (a new
    /// clone or the existing entry), set which children are visible and what text they show, write
    /// the unlock percent label, and append only newly cloned objects to the list.
    /// </summary>
    public void AddRewardBlueprint(int unlockPercentage, int blueprints, bool instantiate, int rewardIndex = 0)
    {
        string path = string.Empty;
        if (isGameReward)
        {
            path = "Panel/";
        }
        
        GameObject reward;
        // A clone is parented under this widget with zero local position and unit scale; an
        // existing entry at rewardIndex is reused in place.
        if (instantiate)
        {
            reward = Instantiate(prefab);
            reward.transform.SetParent(transform);
            reward.transform.localPosition = Vector3.zero;
            reward.transform.localScale = Vector3.one;
        }
        else
        {
            reward = rewards[rewardIndex];
        }
        if (type == Type.Menu)
        {
            // Disabled in Menu mode so Animator triggers cannot override the Star image toggling
            // used there.
            reward.GetComponent<Animator>().enabled = false;
        }

        // The game panel shows a single value text; the other modes use the grouped Layout or
        // LayoutBlueprint children.
        if (isGameReward)
        {
            reward.transform.FindChild(path+"BlueprintValue").gameObject.SetActive(true);
            reward.transform.FindChild(path+"BlueprintValue").GetComponent<Text>().text = "+"+Functions.GetCurrencyFormat(blueprints);
            reward.transform.FindChild(path+"CoinValue").gameObject.SetActive(false);
        }
        else
        {
            reward.transform.FindChild(path+"LayoutBlueprint").gameObject.SetActive(true);
            reward.transform.FindChild(path+"LayoutBlueprint/Value").GetComponent<Text>().text = "+"+Functions.GetCurrencyFormat(blueprints);
            reward.transform.FindChild(path+"Layout").gameObject.SetActive(false);
            GameObject starOutlineMap = (reward.transform.FindChild(path+"StarOutlineMap").gameObject);
            // StarOutlineMap is hidden for every reward type except UnlockNextMap.
            if (starOutlineMap != null)
            {
                starOutlineMap.SetActive(false);
            }
        }
        reward.transform.FindChild(path+"Car").gameObject.SetActive(false);
        reward.transform.FindChild(path+"Description").gameObject.SetActive(false);
        Transform percentLabel = reward.transform.FindChild(path+"TextPercent");
        // TextPercent is optional; without it no percent is shown.
        if (percentLabel != null)
        {
            percentLabel.GetComponent<Text>().text = unlockPercentage+"%";
        }
        // Appended only after setup, so rewards.Count - 1 refers to the reward just configured.
        if (instantiate)
        {
            rewards.Add(reward);
        }
    }

    /// <summary>
    /// Same as the blueprint method but shows the coin value children and hides the blueprint ones.
    /// </summary>
    public void AddRewardCoins(int unlockPercentage, int coins, bool instantiate, int rewardIndex = 0)
    {
        string path = string.Empty;
        if (isGameReward)
        {
            path = "Panel/";
        }

        GameObject reward;
        if (instantiate)
        {
            reward = Instantiate(prefab);
            reward.transform.SetParent(transform);
            reward.transform.localPosition = Vector3.zero;
            reward.transform.localScale = Vector3.one;
        }
        else
        {
            reward = rewards[rewardIndex];
        }
        if (type == Type.Menu)
        {
            reward.GetComponent<Animator>().enabled = false;
        }

        if (isGameReward)
        {
            reward.transform.FindChild(path+"CoinValue").gameObject.SetActive(true);
            reward.transform.FindChild(path+"CoinValue").GetComponent<Text>().text = "+"+Functions.GetCurrencyFormat(coins);
            reward.transform.FindChild(path+"BlueprintValue").gameObject.SetActive(false);
        }
        else
        {
            reward.transform.FindChild(path+"Layout").gameObject.SetActive(true);
            reward.transform.FindChild(path+"Layout/CoinValue").GetComponent<Text>().text = "+"+Functions.GetCurrencyFormat(coins);
            reward.transform.FindChild(path+"LayoutBlueprint").gameObject.SetActive(false);
            GameObject starOutlineMap = (reward.transform.FindChild(path+"StarOutlineMap").gameObject);
            if (starOutlineMap != null)
            {
                starOutlineMap.SetActive(false);
            }
        }
        reward.transform.FindChild(path+"Car").gameObject.SetActive(false);
        reward.transform.FindChild(path+"Description").gameObject.SetActive(false);
        Transform percentLabel = reward.transform.FindChild(path+"TextPercent");
        if (percentLabel != null)
        {
            percentLabel.GetComponent<Text>().text = unlockPercentage+"%";
        }
        if (instantiate)
        {
            rewards.Add(reward);
        }
    }

    /// <summary>
    /// A text-only reward: both value groups are hidden and Description shows a fixed centered
    /// label.
    /// </summary>
    public void AddRewardFreeLastSave(int unlockPercentage, bool instantiate, int rewardIndex = 0)
    {
        string path = string.Empty;
        if (isGameReward)
        {
            path = "Panel/";
        }

        GameObject reward;
        if (instantiate)
        {
            reward = Instantiate(prefab);
            reward.transform.SetParent(transform);
            reward.transform.localPosition = Vector3.zero;
            reward.transform.localScale = Vector3.one;
        }
        else
        {
            reward = rewards[rewardIndex];
        }
        if (type == Type.Menu)
        {
            reward.GetComponent<Animator>().enabled = false;
        }

        if (isGameReward)
        {
            reward.transform.FindChild(path+"CoinValue").gameObject.SetActive(false);
            reward.transform.FindChild(path+"BlueprintValue").gameObject.SetActive(false);
        }
        else
        {
            reward.transform.FindChild(path+"Layout").gameObject.SetActive(false);
            reward.transform.FindChild(path+"LayoutBlueprint").gameObject.SetActive(false);
            GameObject starOutlineMap = (reward.transform.FindChild(path+"StarOutlineMap").gameObject);
            if (starOutlineMap != null)
            {
                starOutlineMap.SetActive(false);
            }
        }
        reward.transform.FindChild(path+"Description").gameObject.SetActive(true);
        reward.transform.FindChild(path+"Description").GetComponent<Text>().text = "FREE\nLAST SAVE";
        reward.transform.FindChild(path+"Description").GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
        reward.transform.FindChild(path+"Car").gameObject.SetActive(false);
        Transform percentLabel = reward.transform.FindChild(path+"TextPercent");
        if (percentLabel != null)
        {
            percentLabel.GetComponent<Text>().text = unlockPercentage+"%";
        }
        if (instantiate)
        {
            rewards.Add(reward);
        }
    }

    /// <summary>
    /// The only reward type that shows StarOutlineMap, and only outside the game panel.
    /// </summary>
    public void AddRewardUnlockNextMap(int unlockPercentage, bool instantiate, int rewardIndex = 0)
    {
        string path = string.Empty;
        if (isGameReward)
        {
            path = "Panel/";
        }

        GameObject reward;
        if (instantiate)
        {
            reward = Instantiate(prefab);
            reward.transform.SetParent(transform);
            reward.transform.localPosition = Vector3.zero;
            reward.transform.localScale = Vector3.one;
        }
        else
        {
            reward = rewards[rewardIndex];
        }
        if (type == Type.Menu)
        {
            reward.GetComponent<Animator>().enabled = false;
        }

        if (isGameReward)
        {
            reward.transform.FindChild(path+"CoinValue").gameObject.SetActive(false);
            reward.transform.FindChild(path+"BlueprintValue").gameObject.SetActive(false);
        }
        else
        {
            reward.transform.FindChild(path+"Layout").gameObject.SetActive(false);
            reward.transform.FindChild(path+"LayoutBlueprint").gameObject.SetActive(false);
            GameObject starOutlineMap = (reward.transform.FindChild(path+"StarOutlineMap").gameObject);
            if (starOutlineMap != null)
            {
                starOutlineMap.SetActive(true);
            }
        }
        reward.transform.FindChild(path+"Description").gameObject.SetActive(true);
        reward.transform.FindChild(path+"Description").GetComponent<Text>().text = "UNLOCK\nNEXT MAP";
        reward.transform.FindChild(path+"Description").GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
        reward.transform.FindChild(path+"Car").gameObject.SetActive(false);
        Transform percentLabel = reward.transform.FindChild(path+"TextPercent");
        if (percentLabel != null)
        {
            percentLabel.GetComponent<Text>().text = unlockPercentage+"%";
        }
        if (instantiate)
        {
            rewards.Add(reward);
        }
    }

    /// <summary>
    /// Text-only like the free-save reward; the Car image stays hidden, unlike FreeCar.
    /// </summary>
    public void AddRewardUnlockCar(int unlockPercentage, bool instantiate, int rewardIndex = 0)
    {
        string path = string.Empty;
        if (isGameReward)
        {
            path = "Panel/";
        }

        GameObject reward;
        if (instantiate)
        {
            reward = Instantiate(prefab);
            reward.transform.SetParent(transform);
            reward.transform.localPosition = Vector3.zero;
            reward.transform.localScale = Vector3.one;
        }
        else
        {
            reward = rewards[rewardIndex];
        }
        if (type == Type.Menu)
        {
            reward.GetComponent<Animator>().enabled = false;
        }

        if (isGameReward)
        {
            reward.transform.FindChild(path+"CoinValue").gameObject.SetActive(false);
            reward.transform.FindChild(path+"BlueprintValue").gameObject.SetActive(false);
        }
        else
        {
            reward.transform.FindChild(path+"Layout").gameObject.SetActive(false);
            reward.transform.FindChild(path+"LayoutBlueprint").gameObject.SetActive(false);
            GameObject starOutlineMap = (reward.transform.FindChild(path+"StarOutlineMap").gameObject);
            if (starOutlineMap != null)
            {
                starOutlineMap.SetActive(false);
            }
        }
        reward.transform.FindChild(path+"Description").gameObject.SetActive(true);
        reward.transform.FindChild(path+"Description").GetComponent<Text>().text = "UNLOCK\nNEXT CAR";
        reward.transform.FindChild(path+"Description").GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
        reward.transform.FindChild(path+"Car").gameObject.SetActive(false);
        Transform percentLabel = reward.transform.FindChild(path+"TextPercent");
        if (percentLabel != null)
        {
            percentLabel.GetComponent<Text>().text = unlockPercentage+"%";
        }
        if (instantiate)
        {
            rewards.Add(reward);
        }
    }

    /// <summary>
    /// Text-only like the free-save reward, with a refill label.
    /// </summary>
    public void AddRewardRefillEnergy(int unlockPercentage, bool instantiate, int rewardIndex = 0)
    {
        string path = string.Empty;
        if (isGameReward)
        {
            path = "Panel/";
        }

        GameObject reward;
        if (instantiate)
        {
            reward = Instantiate(prefab);
            reward.transform.SetParent(transform);
            reward.transform.localPosition = Vector3.zero;
            reward.transform.localScale = Vector3.one;
        }
        else
        {
            reward = rewards[rewardIndex];
        }
        if (type == Type.Menu)
        {
            reward.GetComponent<Animator>().enabled = false;
        }

        if (isGameReward)
        {
            reward.transform.FindChild(path+"CoinValue").gameObject.SetActive(false);
            reward.transform.FindChild(path+"BlueprintValue").gameObject.SetActive(false);
        }
        else
        {
            reward.transform.FindChild(path+"Layout").gameObject.SetActive(false);
            reward.transform.FindChild(path+"LayoutBlueprint").gameObject.SetActive(false);
            GameObject starOutlineMap = (reward.transform.FindChild(path+"StarOutlineMap").gameObject);
            if (starOutlineMap != null)
            {
                starOutlineMap.SetActive(false);
            }
        }
        reward.transform.FindChild(path+"Description").gameObject.SetActive(true);
        reward.transform.FindChild(path+"Description").GetComponent<Text>().text = "REFILL\nBATTERIES";
        reward.transform.FindChild(path+"Description").GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
        reward.transform.FindChild(path+"Car").gameObject.SetActive(false);
        Transform percentLabel = reward.transform.FindChild(path+"TextPercent");
        if (percentLabel != null)
        {
            percentLabel.GetComponent<Text>().text = unlockPercentage+"%";
        }
        if (instantiate)
        {
            rewards.Add(reward);
        }
    }

    /// <summary>
    /// Text-only like the free-save reward, with a battery-slot label.
    /// </summary>
    public void AddRewardIncreaseEnergy(int unlockPercentage, bool instantiate, int rewardIndex = 0)
    {
        string path = string.Empty;
        if (isGameReward)
        {
            path = "Panel/";
        }

        GameObject reward;
        if (instantiate)
        {
            reward = Instantiate(prefab);
            reward.transform.SetParent(transform);
            reward.transform.localPosition = Vector3.zero;
            reward.transform.localScale = Vector3.one;
        }
        else
        {
            reward = rewards[rewardIndex];
        }
        if (type == Type.Menu)
        {
            reward.GetComponent<Animator>().enabled = false;
        }

        if (isGameReward)
        {
            reward.transform.FindChild(path+"CoinValue").gameObject.SetActive(false);
            reward.transform.FindChild(path+"BlueprintValue").gameObject.SetActive(false);
        }
        else
        {
            reward.transform.FindChild(path+"Layout").gameObject.SetActive(false);
            reward.transform.FindChild(path+"LayoutBlueprint").gameObject.SetActive(false);
            GameObject starOutlineMap = (reward.transform.FindChild(path+"StarOutlineMap").gameObject);
            if (starOutlineMap != null)
            {
                starOutlineMap.SetActive(false);
            }
        }
        reward.transform.FindChild(path+"Description").gameObject.SetActive(true);
        reward.transform.FindChild(path+"Description").GetComponent<Text>().text = "+1 BATTERY\nSLOT";
        reward.transform.FindChild(path+"Description").GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
        reward.transform.FindChild(path+"Car").gameObject.SetActive(false);
        Transform percentLabel = reward.transform.FindChild(path+"TextPercent");
        if (percentLabel != null)
        {
            percentLabel.GetComponent<Text>().text = unlockPercentage+"%";
        }
        if (instantiate)
        {
            rewards.Add(reward);
        }
    }

    /// <summary>
    /// The only reward type that shows the Car image. carID indexes the car settings for its
    /// sprite, and Description is top-aligned, unlike the other text rewards.
    /// </summary>
    public void AddRewardFreeCar(int unlockPercentage, int carID, bool instantiate, int rewardIndex = 0)
    {
        string path = string.Empty;
        if (isGameReward)
        {
            path = "Panel/";
        }

        GameObject reward;
        if (instantiate)
        {
            reward = Instantiate(prefab);
            reward.transform.SetParent(transform);
            reward.transform.localPosition = Vector3.zero;
            reward.transform.localScale = Vector3.one;
        }
        else
        {
            reward = rewards[rewardIndex];
        }
        if (type == Type.Menu)
        {
            reward.GetComponent<Animator>().enabled = false;
        }

        if (isGameReward)
        {
            reward.transform.FindChild(path+"CoinValue").gameObject.SetActive(false);
            reward.transform.FindChild(path+"BlueprintValue").gameObject.SetActive(false);
        }
        else
        {
            reward.transform.FindChild(path+"Layout").gameObject.SetActive(false);
            reward.transform.FindChild(path+"LayoutBlueprint").gameObject.SetActive(false);
            GameObject starOutlineMap = (reward.transform.FindChild(path+"StarOutlineMap").gameObject);
            if (starOutlineMap != null)
            {
                starOutlineMap.SetActive(false);
            }
        }
        reward.transform.FindChild(path+"Description").gameObject.SetActive(true);
        reward.transform.FindChild(path+"Description").GetComponent<Text>().text = "FREE CAR";
        reward.transform.FindChild(path+"Description").GetComponent<Text>().alignment = TextAnchor.UpperCenter;
        reward.transform.FindChild(path+"Car").gameObject.SetActive(true);
        reward.transform.FindChild(path+"Car").GetComponent<Image>().sprite = Singleton<GameSettings>.Instance.CarPreferences.carSettings[carID].uiSprite;
        Transform percentLabel = reward.transform.FindChild(path+"TextPercent");
        if (percentLabel != null)
        {
            percentLabel.GetComponent<Text>().text = unlockPercentage+"%";
        }
        if (instantiate)
        {
            rewards.Add(reward);
        }
    }

    /// <summary>
    /// Destroys every listed object and empties the list. Unity's Destroy takes effect at the end
    /// of the frame, but the list is emptied at once, so later appends start again at index 0.
    /// </summary>
    public void ClearRewards()
    {
        for (int i = 0 ; i < rewards.Count ; i++)
        {
            Destroy(rewards[i]);
        }
        rewards.Clear();
    }
    #endregion
}
