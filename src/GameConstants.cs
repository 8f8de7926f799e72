/*
 * Singleton list of countries keyed by two-letter flag code. CountryForFlag scans the list
 * linearly and returns the first entry with that flag.
 */
using System;

public class GameConstants
{
	public class Country
	{
		public string flag, countryName;
	}

	public static readonly GameConstants Instance = new GameConstants();

	public Country[] countries = {
		new Country { flag = "", countryName = "Unknown" },
		new Country { flag = "ca", countryName = "Canada" },
		new Country { flag = "gb", countryName = "Great Britain" },
		new Country { flag = "se", countryName = "Sweden" },
		new Country { flag = "ch", countryName = "Switzerland" },
		new Country { flag = "no", countryName = "Norway" },
		new Country { flag = "us", countryName = "United States" },
		new Country { flag = "si", countryName = "Slovenia" },
	};

	public Country CountryForFlag(string flag) {
		Country country = Array.Find(countries, c => c.flag == flag);
		// Any unmatched flag, including null, falls back to the first entry, "Unknown".
		if (country == null)
			return countries[0];
		return country;
	}
}
