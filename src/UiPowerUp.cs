/*
 * Shows the active power-up's icon and remaining seconds, polling PowerUpManager every frame.
 * Update is a small state machine on isActive and currentType: it opens the panel and plays its
 * animation when a power-up appears, refreshes the timer while the duration is positive, and hides
 * the panel once the duration reaches zero. Start hides the panel so it begins closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiPowerUp : MonoBehaviour {
    public Sprite CopFreezer;
    public Sprite CopTime;
    public Sprite Micromachine;
    public Sprite BrushUP;
    public Sprite SuperSwitch;
    public Sprite CashOMagnet;
    public Sprite Turbo;
    public Sprite Invisible;

    public Image icon;
    public Text timeLabel;
    public Animation animation;
    public GameObject container;

    /// <summary>
    /// PowerUpType.Count is used as "no power-up" here and in the PuReturn checks below.
    /// </summary>
    private PowerUpType currentType = PowerUpType.Count;
    private bool isActive;

    // Use this for initialization
    void Start () {
        container.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {
        PowerUpManager.PuReturn activePowerUp = Singleton<PowerUpManager>.Instance.GetActivePowerUps();

        // If a different power-up replaces the shown one, clearing isActive lets the next block
        // set the new icon and replay the animation.
        if (isActive && (activePowerUp.type != PowerUpType.Count)) {
            if (currentType != activePowerUp.type) {
                isActive = false;
            }
        }

        if (!isActive && activePowerUp.type != PowerUpType.Count && activePowerUp.duration > 0) {
            currentType = activePowerUp.type;
            isActive = true;
            container.SetActive(true);
            SetIcon(activePowerUp.type);
            animation.Play();
        }

        if (isActive && activePowerUp.duration > 0) {
            // The seconds are truncated, so 4.7 remaining shows "4".
            timeLabel.text = ((int)activePowerUp.duration).ToString();
        }

        if (isActive && activePowerUp.duration <= 0) {
            isActive = false;
            container.SetActive(false);
        }
    }

    /// <summary>
    /// Types with no case here, such as Count, leave the previous sprite in place.
    /// </summary>
    void SetIcon(PowerUpType type) {
        switch (type) {
            case PowerUpType.BrushUP:
                icon.sprite = BrushUP;
                break;
            case PowerUpType.CashOMagnet:
                icon.sprite = CashOMagnet;
                break;
            case PowerUpType.CopFreezer:
                icon.sprite = CopFreezer;
                break;
            case PowerUpType.CopTime:
                icon.sprite = CopTime;
                break;
            case PowerUpType.Invisible:
                icon.sprite = Invisible;
                break;
            case PowerUpType.Micromachine:
                icon.sprite = Micromachine;
                break;
            case PowerUpType.SuperSwitch:
                icon.sprite = SuperSwitch;
                break;
            case PowerUpType.Turbo:
                icon.sprite = Turbo;
                break;
        }
    }
}
