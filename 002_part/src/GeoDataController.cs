using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

// The player's country, from this machine's region setting, and the countries the game shows flags for.
public class GeoDataController : Singleton<GeoDataController>
{
    [Serializable]
    public class GeoData
    {
        // Two-letter ISO code, upper case; empty when the machine names no region.
        public string countryCode = string.Empty;
    }
    public GeoData geoData = new GeoData();

    [Serializable]
    public class Country
    {
        public string Code;
        public string Name;
    }

    [Serializable]
    public class Countries
    {
        public List<Country> ListCountry = new List<Country>()
        {
            new Country { Code = "US", Name = "United States" },
            new Country { Code = "GB", Name = "United Kingdom" },
            new Country { Code = "DE", Name = "Germany" },
            new Country { Code = "FR", Name = "France" },
            new Country { Code = "BR", Name = "Brazil" },
            new Country { Code = "RU", Name = "Russia" },
            new Country { Code = "IN", Name = "India" },
            new Country { Code = "JP", Name = "Japan" },
            new Country { Code = "KR", Name = "South Korea" },
            new Country { Code = "VN", Name = "Vietnam" },
            new Country { Code = "TH", Name = "Thailand" },
            new Country { Code = "ID", Name = "Indonesia" }
        };
    }
    public Countries countries = new Countries();

    public void GetGeoData(Action onComplete = null)
    {
        // Reads the region synchronously on every call, so onComplete runs before this method
        // returns and sees the new code.
        geoData.countryCode = GetRegionCode();
        Debug.Log("Country: " + (geoData.countryCode == string.Empty ? "unknown" : geoData.countryCode));
        if (onComplete != null)
        {
            onComplete();
        }
    }

    static string GetRegionCode()
    {
        try
        {
            // Upper-cased so the check below and the codes in ListCountry share one case. Any
            // exception here leaves the result empty rather than failing the caller.
            string code = RegionInfo.CurrentRegion.TwoLetterISORegionName.ToUpperInvariant();
            // "IV" is the invariant region: no region is set.
            if (code != "IV" && Regex.IsMatch(code, "^[A-Z]{2}$"))
            {
                return code;
            }
        }
        catch (Exception)
        {
        }
        // Empty stands for an unknown region, and also for a region name that is not two letters.
        return string.Empty;
    }
}
