using System.Globalization;

public static class Functions
{
	static readonly NumberFormatInfo grouping = new NumberFormatInfo { NumberGroupSeparator = " ", NumberGroupSizes = new int[] { 3 } };

	/// <summary>
	/// Thousands grouped with a space: 12500 gives "12 500".
	/// </summary>
	public static string GetCurrencyFormat(int value)
	{
		return value.ToString("#,0", grouping);
	}

	/// <summary>
	/// Grouped like currency, with the unit: 1250 gives "1 250 m".
	/// </summary>
	public static string GetMetersFormat(int meters)
	{
		return GetCurrencyFormat(meters) + " m";
	}
}
