using System;

/// <summary>
/// The one-time in-app sale: ActivateInApp1Sale opens a window of saleHours from that moment; later
/// calls change nothing. The sale popup opens once, the next time the menu is on screen (its BUY
/// shows the menu's loading screen).
/// </summary>
public class InAppSales : Singleton<InAppSales>
{
	public float saleHours = 24;

	public void ActivateInApp1Sale()
	{
		SaveData data = Singleton<GameSettings>.Instance.data;
		if (data.inApp1SaleActivated)
			return;

		data.inApp1SaleActivated = true;
		data.inApp1SaleTime = DateTime.UtcNow;
	}

	/// <summary>
	/// Called when the menu is loaded.
	/// </summary>
	public void CheckInApp1SalePopUp()
	{
		SaveData data = Singleton<GameSettings>.Instance.data;
		if (IsInApp1Available && !data.wasShowedInApp1SalePopUp)
		{
			data.wasShowedInApp1SalePopUp = true;
			Singleton<PopupManager>.Instance.ShowInApp1SalePopup();
		}
	}

	/// <summary>
	/// Zero before the sale starts and after it ends.
	/// </summary>
	public TimeSpan InApp1RemainingTime
	{
		get
		{
			SaveData data = Singleton<GameSettings>.Instance.data;
			if (!data.inApp1SaleActivated)
				return TimeSpan.Zero;
			TimeSpan left = data.inApp1SaleTime.AddHours(saleHours) - DateTime.UtcNow;
			return left > TimeSpan.Zero ? left : TimeSpan.Zero;
		}
	}

	public bool IsInApp1Available
	{
		get { return InApp1RemainingTime > TimeSpan.Zero; }
	}

	public bool IsInApp1SaleFinished
	{
		get { return Singleton<GameSettings>.Instance.data.inApp1SaleActivated && !IsInApp1Available; }
	}
}
