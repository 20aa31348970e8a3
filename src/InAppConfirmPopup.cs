/// <summary>
/// Adds nothing to PopupTemplate; PopupManager shows it for PopupType.InAppConfirm with only the
/// base behaviour.
/// </summary>
public class InAppConfirmPopup : PopupTemplate
{

}
