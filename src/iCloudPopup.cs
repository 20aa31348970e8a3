/*
 * Lets the player save game data to iCloud or load it, and shows the date of the stored save. Show
 * resets the popup to its starting layout. Pressing either button disables both, runs the save or
 * load in a coroutine and waits half a second. It then swaps the buttons for a close button and a
 * status message.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class iCloudPopup : PopupTemplate
{
    public Button loadButton;
    public Button saveButton;

    public GameObject closeButton;

    public Text iCloudDataText;
    public Text iCloudStatusText;

    
    public override void Show()
    {
        base.Show();
        closeButton.SetActive(false);

        iCloudStatusText.gameObject.SetActive(false);
        saveButton.gameObject.SetActive(true);
        loadButton.gameObject.SetActive(true);

        saveButton.interactable = true;
        loadButton.interactable = true;

        string date = Singleton<iCloudSave>.Instance.GetiCloudSaveDate();
        // A null date from iCloudSave is shown as NONE.
        iCloudDataText.text = "iCLOUD DATA: " + (date != null ? date : "NONE");
    }

    public void ExecuteLoad()
    {
        // Both buttons are disabled first, so a second tap cannot start another load or save.
        loadButton.interactable = false;
        saveButton.interactable = false;

        StartCoroutine(IE_Load());

        Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
    }

    IEnumerator IE_Load()
    {
        // The load call returns before the wait, so the half second only delays the result screen.
        bool result = Singleton<iCloudSave>.Instance.LoadFromCloud();
        yield return new WaitForSeconds(0.5f);
        closeButton.SetActive(true);
        saveButton.gameObject.SetActive(false);
        loadButton.gameObject.SetActive(false);

        iCloudStatusText.gameObject.SetActive(true);

        iCloudStatusText.text = "LOADED!";
    }

    public void ExecuteSave()
    {
        loadButton.interactable = false;
        saveButton.interactable = false;

        StartCoroutine(IE_Save());

        Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
    }

    public void ExecuteHide()
    {
        Hide();

        Singleton<MusicManager>.Instance.PlayOneShotSound(MusicManager.SoundType.Click);
    }

    IEnumerator IE_Save()
    {
        // The "f" format gives the full date with a short time; it is taken before saving and then
        // shown as the stored save date.
        string date = DateTime.Now.ToString("f");

        bool result = Singleton<iCloudSave>.Instance.SaveToCloud();
        yield return new WaitForSeconds(0.5f);
        closeButton.SetActive(true);
        saveButton.gameObject.SetActive(false);
        loadButton.gameObject.SetActive(false);

        iCloudDataText.text = "iCLOUD DATA: " + date;

        iCloudStatusText.gameObject.SetActive(true);
        iCloudStatusText.text = "SAVED!";
    }
}
