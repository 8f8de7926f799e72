/*
 * Formats a price with thousands separators in invariant culture; for example, 1234 becomes
 * "1,234".
 */
using System.Globalization;

public static class GGFormat {
	public static string FormatPrice(int price, bool withDollarSign) {
		return (withDollarSign ? "$" : "") + price.ToString("N0", CultureInfo.InvariantCulture);
	}
}
