/*
 * Maps a Windows CultureInfo to the language codes that different consumers need, and sets the WPF
 * UI culture. GetTwoLanguageCode is the hub: it reduces a culture to a key of the EULA table,
 * which is a two-letter name or "pt-PT", "zh-Hans" or "zh-Hant", with "en" as the fallback. The
 * EULA, LOT4 and locale-ID lookups all index their tables with that key. A parallel set of methods
 * applies the same reduction to the installer-code table, and that table also converts installer
 * codes back to keys. IsLOT4Supported stands apart: it decides from the user's registry nation
 * setting and the current UTC offset, and SetLanguage pushes a culture into WPFLocalizeExtension.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using WPFLocalizeExtension;
using WPFLocalizeExtension.Engine;

namespace DriverDistributor.Common.Services
{
    public class LocalizationService : ILocalizationService
    {
        #region Language code

        /// <summary>
        /// Keys are the language keys that GetTwoLanguageCode produces, and values are EULA codes,
        /// with many languages sharing "EN". GetTwoLanguageCode also uses these keys to decide
        /// which languages survive. A key added here therefore reaches the LOT4 and locale-ID
        /// lookups too, so the LOT4 table needs the same key or its indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, string> _languageDictForEULA = new Dictionary<string, string>()
        {
            { "ar", "EN"  },
            { "ca", "EN"  },
            { "zh-Hans", "SCH"  },
            { "zh-Hant", "TCH"  },
            { "cs", "EN"  },
            { "da", "EN"  },
            { "nl", "DU"  },
            { "en", "EN"  },
            { "fi", "EN"  },
            { "fr", "FR"  },
            { "de", "DE"  },
            { "el", "EN"  },
            { "hu", "EN"  },
            { "ja", "JA"  },
            { "it", "IT"  },
            { "ko", "KR"  },
            { "no", "EN"  },
            { "pl", "EN"  },
            { "pt", "PT-BR"  },
            { "pt-PT", "EN"  },
            { "ro", "EN"  },
            { "ru", "RU"  },
            { "es", "ES"  },
            { "sv", "EN"  },
            { "tr", "EN"  }
        };

        /// <summary>
        /// Holds the same 25 keys as the EULA table, so indexing it with a GetTwoLanguageCode
        /// result always finds an entry; languages without their own name map to "English".
        /// </summary>
        private Dictionary<string, string> _languageDictForLOT4 = new Dictionary<string, string>()
        {
            { "ar", "English"  },
            { "ca", "English"  },
            { "zh-Hans", "English"  },
            { "zh-Hant", "English"  },
            { "cs", "Czech"  },
            { "da", "Danish"  },
            { "nl", "Dutch"  },
            { "en", "English"  },
            { "fi", "Finnish"  },
            { "fr", "French"  },
            { "de", "German"  },
            { "el", "Greek"  },
            { "hu", "Hungarian"  },
            { "ja", "Japanese"  },
            { "it", "Italian"  },
            { "ko", "English"  },
            { "no", "English"  },
            { "pl", "Polish"  },
            { "pt", "Brazilian_Portuguese"  },
            { "pt-PT", "Portugal_Portuguese"  },
            { "ro", "English"  },
            { "ru", "English"  },
            { "es", "Spanish"  },
            { "sv", "Swedish"  },
            { "tr", "English"  }
        };

        /// <summary>
        /// Reduces the culture to a table key first: an fr-CA culture gives "fr" and then "FR", and
        /// a culture outside the table gives "en" and so "EN".
        /// </summary>
        public string GetEULALanguageCode(CultureInfo cultureInfo)
        {
            var languageCode = GetTwoLanguageCode(cultureInfo);
            return this._languageDictForEULA[languageCode];
        }

        /// <summary>
        /// Does the same two-step lookup as the EULA code, against the LOT4 table: de-DE yields
        /// "de" and then "German", while ko-KR yields "ko" and then "English".
        /// </summary>
        public string GetLOT4LanguageCode(CultureInfo cultureInfo)
        {
            var languageCode = GetTwoLanguageCode(cultureInfo);
            return this._languageDictForLOT4[languageCode];
        }

        /// <summary>
        /// Rebuilds the ID table on every call and indexes it with the GetTwoLanguageCode key. For
        /// example, a pt-BR culture, whose three-letter Windows name is not "PTG", gives "pt" and
        /// then 1046. The table has the same 25 keys as the EULA table.
        /// </summary>
        public int GetLocaleID(CultureInfo cultureInfo)
        {
            var languageCode = GetTwoLanguageCode(cultureInfo);
            var dictLocaleID = new Dictionary<string, int>()
            {
                { "ar", 1 },
                { "ca", 3 },
                { "zh-Hans", 192 },
                { "zh-Hant", 193 },
                { "cs", 5 },
                { "da", 6 },
                { "nl", 19 },
                { "en", 9 },
                { "fi", 11 },
                { "fr", 12 },
                { "de", 7 },
                { "el", 8 },
                { "hu", 14 },
                { "ja", 17 },
                { "it", 16 },
                { "ko", 18 },
                { "no", 20 },
                { "pl", 21 },
                { "pt", 1046 },
                { "pt-PT", 22 },
                { "ro", 24 },
                { "ru", 25 },
                { "es", 10 },
                { "sv", 29 },
                { "tr", 31 },
            };
            // Unknown codes fall through to the English ID rather than throwing.
            if (dictLocaleID.TryGetValue(languageCode, out int localeID))
            {
                return localeID;
            }
            else
            {
                return dictLocaleID["en"];//English is defalut!
            }
        }

        #endregion

        #region Installer language code

        // LSB to MSB
        // Primary Language
        private Dictionary<string, string> _kcInstLanguageCodeDict = new Dictionary<string, string>()
        {
            { "ar", "0001" },
            { "ca", "0003" },
            { "zh-Hans", "00c0" },
            { "zh-Hant", "00c1" },
            { "cs", "0005" },
            { "da", "0006" },
            { "nl", "0013" },
            { "en", "0009" },
            { "fi", "000b" },
            { "fr", "000c" },
            { "de", "0007" },
            { "el", "0008" },
            { "hu", "000e" },
            { "ja", "0011" },
            { "it", "0010" },
            { "ko", "0012" },
            { "no", "0014" },
            { "pl", "0015" },
            { "pt", "0016" },
            { "pt-PT", "0816" },
            { "ro", "0018" },
            { "ru", "0019" },
            { "es", "000a" },
            { "sv", "001d" },
            { "tr", "001F"},
            { "lt", "0027"},
            { "he", "000d"},
            { "th", "001e"},
            { "vi", "002a"}
        };

        /// <summary>
        /// Tests installer codes, not language keys, and the match is exact and case-sensitive:
        /// "001F" is found but "001f" is not.
        /// </summary>
        public bool CheckKCInstLanguageCode(string languageCode)
        {
            return this._kcInstLanguageCodeDict.ContainsValue(languageCode);
        }

        /// <summary>
        /// Looks up a language key from an installer code. FirstOrDefault over the dictionary
        /// yields a default pair when no value matches, so an unknown code returns null instead of
        /// throwing; "0011" returns "ja".
        /// </summary>
        public string GetTwoLanguageCode(string kcInstLangCode)
        {
            return this._kcInstLanguageCodeDict.FirstOrDefault(x => x.Value == kcInstLangCode).Key;
        }

        #endregion

        #region Two letter language code

        /// <summary>
        /// The fallback to "en" covers languages that have no key and a "zh" culture naming
        /// neither script.
        /// </summary>
        public string GetKCInstLanguageCode(CultureInfo cultureInfo)
        {
            string languageCode = "en";
            // Membership is tested against the installer table here, so "lt", "he", "th" and "vi"
            // are kept, although GetTwoLanguageCode turns them into "en".
            if (this._kcInstLanguageCodeDict.ContainsKey(cultureInfo.TwoLetterISOLanguageName))
            {
                // The Windows three-letter name splits Portuguese: "PTG" selects "pt-PT" and code
                // "0816", and anything else selects "pt" and "0016".
                if (cultureInfo.TwoLetterISOLanguageName == "pt")
                {
                    if (cultureInfo.ThreeLetterWindowsLanguageName == "PTG")
                    {
                        languageCode = "pt-PT";
                    }
                    else
                    {
                        languageCode = "pt";
                    }
                }
                else
                {
                    languageCode = cultureInfo.TwoLetterISOLanguageName;
                }
            }
            else if (cultureInfo.TwoLetterISOLanguageName == "zh")
            {
                // "zh" is not itself a key, so the script is read from the English name; a name
                // containing "Simplified" gives "zh-Hans" and then "00c0".
                if (cultureInfo.EnglishName.Contains("Simplified"))
                {
                    languageCode = "zh-Hans";
                }
                else if (cultureInfo.EnglishName.Contains("Traditional"))
                {
                    languageCode = "zh-Hant";
                }
            }
            else
            {
                languageCode = "en";
            }

            // Every branch leaves a key that the table holds, so this indexer finds an entry;
            // fr-FR ends as "000c".
            return this._kcInstLanguageCodeDict[languageCode];
        }

        /// <summary>
        /// Indexes directly, so a key missing from the table throws KeyNotFoundException and a null
        /// key throws ArgumentNullException; "ja" gives "0011".
        /// </summary>
        public string GetKCInstLanguageCodeFromTwoLetterCode(string twoLetterCode)
        {
            return this._kcInstLanguageCodeDict[twoLetterCode];
        }

        /// <summary>
        /// Membership is tested against the EULA table, so only its languages are kept; everything
        /// else, and a "zh" culture naming neither script, becomes "en".
        /// </summary>
        public string GetTwoLanguageCode(CultureInfo cultureInfo)
        {
            string languageCode = "en";
            if (this._languageDictForEULA.ContainsKey(cultureInfo.TwoLetterISOLanguageName))
            {
                // Both Portuguese keys exist in the EULA table, and the Windows three-letter name
                // picks between them: "PTG" gives "pt-PT" and any other name gives "pt".
                if (cultureInfo.TwoLetterISOLanguageName == "pt")
                {
                    if (cultureInfo.ThreeLetterWindowsLanguageName == "PTG")
                    {
                        languageCode = "pt-PT";
                    }
                    else
                    {
                        languageCode = "pt";
                    }
                }
                else
                {
                    languageCode = cultureInfo.TwoLetterISOLanguageName;
                }
            }
            else if (cultureInfo.TwoLetterISOLanguageName == "zh")
            {
                if (cultureInfo.EnglishName.Contains("Simplified"))
                {
                    languageCode = "zh-Hans";
                }
                else if (cultureInfo.EnglishName.Contains("Traditional"))
                {
                    languageCode = "zh-Hant";
                }
            }
            else
            {
                languageCode = "en";
            }

            // The result is always a key of the EULA, LOT4 and locale-ID tables, which is what
            // lets those lookups index without a membership check.
            return languageCode;
        }

        #endregion

        #region LOT 4

        /// <summary>
        /// Returns true only when the registry nation matches one of the listed regions and the
        /// current UTC offset is one accepted for that region. A region whose offset does not match
        /// falls through to the later checks and finally to false.
        /// </summary>
        public bool IsLOT4Supported()
        {
            // Reads the current user's nation setting as a string; the filter below parses it as a
            // GeoId, and int.Parse runs once for each candidate culture.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Control Panel\International\Geo");
            var nationCode = (string)key.GetValue("Nation");
            key.Dispose();
            // Builds a RegionInfo for every specific culture and keeps the first whose GeoId
            // equals the nation code; region is null when none matches, and no region check below
            // then holds.
            var region = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(b => new RegionInfo(b.ToString())).FirstOrDefault(b => b.GeoId == int.Parse(nationCode));

            // DateTime.Now is read once, so every offset check sees the same instant. GetUtcOffset
            // includes any daylight-saving shift in force at that instant, so Germany passes with
            // either "01:00:00" or "02:00:00".
            var now = DateTime.Now;
            var timeZone = TimeZone.CurrentTimeZone;
            var europeanRegions = new string[] { "Austria", "Belgium", "Bulgaria", "Cyprus", "Czech Republic", "Denmark", "Estonia", "Finland", "France", "Germany", "Greece", "Hungary", "Ireland", "Italy", "Latvia", "Lithuania", "Luxembourg", "Malta", "Netherlands", "Poland", "Romania", "Slovakia", "Slovenia", "Spain", "Sweden", "United Kingdom" };
            var ChST = new string[] { "Guam", "Northern Mariana Islands" };
            var AST = new string[] { "Puerto Rico", "Virgin Islands" };
            // Offsets are compared as TimeSpan.ToString() text, which prints whole hours as
            // "01:00:00" and negative offsets as "-05:00:00". A half-hour offset such as +05:30
            // prints "05:30:00" and matches none of these lists.
            var europeanOffsets = new string[] { "00:00:00", "01:00:00", "02:00:00" };
            var unitedStatesOffsets = new string[] { "-05:00:00", "-06:00:00", "-07:00:00", "-08:00:00", "-09:00:00", "-10:00:00" };
            var australiaOffsets = new string[] { "08:00:00", "09:00:00", "10:00:00" };
            var canadaOffsets = new string[] { "-03:00:00", "-04:00:00", "-05:00:00", "-06:00:00", "-07:00:00", "-08:00:00" };

            // Region names must equal RegionInfo.EnglishName exactly. A null region gives a null
            // name, which neither Contains nor == ever matches.
            if (europeanRegions.Contains(region?.EnglishName))
            {
                if (europeanOffsets.Contains(timeZone.GetUtcOffset(now).ToString()))
                {
                    return true;
                }
            }

            if (region?.EnglishName == "United States")
            {
                if (unitedStatesOffsets.Contains(timeZone.GetUtcOffset(now).ToString()))
                {
                    return true;
                }
            }

            if (ChST.Contains(region?.EnglishName))
            {
                if (timeZone.GetUtcOffset(now).ToString().Equals("10:00:00"))
                {
                    return true;
                }
            }

            if (AST.Contains(region?.EnglishName))
            {
                if (timeZone.GetUtcOffset(now).ToString().Equals("-04:00:00"))
                {
                    return true;
                }
            }

            if (region?.EnglishName == "Australia")
            {
                if (australiaOffsets.Contains(timeZone.GetUtcOffset(now).ToString()))
                {
                    return true;
                }
            }

            // New Zealand passes only at exactly "12:00:00", so a +13 offset returns false.
            if (region?.EnglishName == "New Zealand")
            {
                if (timeZone.GetUtcOffset(now).ToString().Equals("12:00:00"))
                {
                    return true;
                }
            }

            if (region?.EnglishName == "Canada" && canadaOffsets.Contains(timeZone.GetUtcOffset(now).ToString()))
            {
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Switches the WPFLocalizeExtension culture through its SetCultureCommand, splitting pt
        /// and zh in the same way as the lookups. A zh culture that names neither script executes
        /// nothing and leaves the current culture in place. No table is consulted, so any other
        /// two-letter name is passed on unchanged.
        /// </summary>
        public void SetLanguage(CultureInfo cultureInfo)
        {
            if (cultureInfo.TwoLetterISOLanguageName == "pt")
            {
                if (cultureInfo.ThreeLetterWindowsLanguageName == "PTG")
                {
                    LocalizeDictionary.Instance.SetCultureCommand.Execute("pt-PT");
                }
                else
                {
                    LocalizeDictionary.Instance.SetCultureCommand.Execute("pt");
                }
            }
            else if (cultureInfo.TwoLetterISOLanguageName == "zh")
            {
                if (cultureInfo.EnglishName.Contains("Simplified"))
                {
                    LocalizeDictionary.Instance.SetCultureCommand.Execute("zh-Hans");
                }
                else if (cultureInfo.EnglishName.Contains("Traditional"))
                {
                    LocalizeDictionary.Instance.SetCultureCommand.Execute("zh-Hant");
                }
            }
            else
            {
                // Any culture whose English name contains "Norwegian" is sent as "no", whatever
                // its two-letter name.
                if (cultureInfo.EnglishName.Contains("Norwegian"))
                {
                    LocalizeDictionary.Instance.SetCultureCommand.Execute("no");
                }
                else
                {
                    LocalizeDictionary.Instance.SetCultureCommand.Execute(cultureInfo.TwoLetterISOLanguageName);
                }
            }
        }

        /// <summary>
        /// Applies the current thread culture.
        /// </summary>
        public void SetLanguageCurrentCulture()
        {
            SetLanguage(CultureInfo.CurrentCulture);
        }
    }
}
