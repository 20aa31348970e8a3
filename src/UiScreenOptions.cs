/*
 * Toggles the sound, music and notification flags in the shared save data and labels each one ON
 * or OFF. Every toggle goes through Changed, which plays a click, saves everything and then
 * redraws, so a label never shows a value that has not been saved.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Options: sound, music and notifications switches kept in the save data (MusicManager follows the
/// options at once), and the iCloud save popup.
/// </summary>
public class UiScreenOptions : UiScreen
{
	public Text soundText;
	public Text musicText;
	public Text notificationsText;

	public override void Activate()
	{
		base.Activate();
		UpdateVisual();
	}

	void UpdateVisual()
	{
		SaveData data = Singleton<GameSettings>.Instance.data;
		soundText.text = "SOUND " + (data.options.sound ? "ON" : "OFF");
		musicText.text = "MUSIC " + (data.options.music ? "ON" : "OFF");
		notificationsText.text = "NOTIFICATIONS " + (data.notificationsEnabled ? "ON" : "OFF");
	}

	public void ExecuteSound()
	{
		SaveData data = Singleton<GameSettings>.Instance.data;
		data.options.sound = !data.options.sound;
		Changed();
	}

	public void ExecuteMusic()
	{
		SaveData data = Singleton<GameSettings>.Instance.data;
		data.options.music = !data.options.music;
		Changed();
	}

	public void ExecuteNotifications()
	{
		SaveData data = Singleton<GameSettings>.Instance.data;
		data.notificationsEnabled = !data.notificationsEnabled;
		Changed();
	}

	/// <summary>
	/// Only plays a click and opens the popup; no option is toggled or saved here.
	/// </summary>
	public void ExecuteICloud()
	{
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		Singleton<PopupManager>.Instance.ShowiCloudPopup();
	}

	void Changed()
	{
		Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
		Singleton<GameSettings>.Instance.SaveAll();
		UpdateVisual();
	}
}
