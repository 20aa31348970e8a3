/// <summary>
/// One queued popup request: its type plus, depending on that type, a title and text for
/// SimplePopup or a car index and blueprint cost for UnlockItemPopup. Every constructor sets all
/// fields, leaving unused strings empty and numbers zero.
/// </summary>
public struct PopupData
{
    public PopupType popupType;
    public string title;
    public string text;
    public int blueprints;
    public int carIndex;

    public PopupData(PopupType _popupType, string _title, string _text)
    {
        popupType = _popupType;
        title = _title;
        text = _text;

        blueprints = 0;
        carIndex = 0;
    }

    public PopupData(PopupType _popupType)
    {
        popupType = _popupType;
        title = string.Empty;
        text = string.Empty;

        blueprints = 0;
        carIndex = 0;
    }

    /// <summary>
    /// Takes the car index before blueprints, the reverse of the field order.
    /// </summary>
    public PopupData(PopupType _popupType, int carIndex, int blueprints)
    {
        popupType = _popupType;
        title = string.Empty;
        text = string.Empty;

        this.blueprints = blueprints;
        this.carIndex = carIndex;
    }
}

public enum PopupType
{
    Simple,
    DailyBonus,
    EnergyRefill,
    InAppConfirm,
    RateApp,
    UnlockItem,
    InApp1Sale,
    LeavingCarSale,
    iCloud,
    FreeCar,
    LastSave,
}
