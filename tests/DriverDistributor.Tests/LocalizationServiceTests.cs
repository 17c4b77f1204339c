/*
 * Checks how LocalizationService turns a culture into the codes other code needs: two-letter UI
 * codes, KCInst codes, EULA and LOT4 names, and locale ids. It also checks how the service
 * switches the UI language and how it decides LOT4 support from the registry region and the time
 * zone. Each nested culture overrides one property, so the Windows names for Norwegian and Chinese
 * can be tested on a runtime that names them otherwise. The region test writes the current user's
 * Geo key and, through SetTimeZone, the process time zone, and it restores the zone afterwards.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using DriverDistributor.Common.Services;
using Microsoft.Win32;
using WPFLocalizeExtension.Engine;
using Xunit;

namespace DriverDistributor.Tests
{
    public class LocalizationServiceTests
    {
        /// <summary>Windows names the neutral Norwegian culture "no"; Mono calls it "nb".</summary>
        private class WindowsNorwegian : CultureInfo
        {
            public WindowsNorwegian() : base("nb-NO") { }
            public override string TwoLetterISOLanguageName => "no";
        }

        /// <summary>Windows names the neutral Chinese culture "Chinese", with no script.</summary>
        private class WindowsChinese : CultureInfo
        {
            public WindowsChinese() : base("zh") { }
            public override string EnglishName => "Chinese";
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own service.
        /// </summary>
        private readonly LocalizationService _service = new LocalizationService();

        [Fact]
        public void MapsACultureToTheInstallerEulaLot4AndLocaleCodes()
        {
            var german = new CultureInfo("de-DE");
            Assert.Equal("de", _service.GetTwoLanguageCode(german));
            Assert.Equal("0007", _service.GetKCInstLanguageCode(german));
            Assert.Equal("DE", _service.GetEULALanguageCode(german));
            Assert.Equal("German", _service.GetLOT4LanguageCode(german));
            Assert.Equal("Dutch", _service.GetLOT4LanguageCode(new CultureInfo("nl-NL")));
            // The locale id is a number: 7 for German, and 20 for the culture whose two-letter
            // name is no.
            Assert.Equal(7, _service.GetLocaleID(german));
            Assert.Equal(20, _service.GetLocaleID(new WindowsNorwegian()));

            // KCInst codes are four characters, checked case-sensitively: 001F is accepted but
            // 001f is rejected.
            Assert.Equal("0014", _service.GetKCInstLanguageCodeFromTwoLetterCode("no"));
            // The reverse lookup gives null for an unknown KCInst code, whereas the forward lookup
            // from a two-letter code throws for an unknown one.
            Assert.Equal("ja", _service.GetTwoLanguageCode("0011"));
            Assert.Null(_service.GetTwoLanguageCode("9999"));
            Assert.True(_service.CheckKCInstLanguageCode("001F"));
            Assert.False(_service.CheckKCInstLanguageCode("001f"));
        }

        [Fact]
        public void SeparatesPortugueseAndChineseVariantsAndFallsBackToEnglish()
        {
            // Portuguese keeps its region, since the two variants map to different codes.
            Assert.Equal("pt-PT", _service.GetTwoLanguageCode(new CultureInfo("pt-PT")));
            Assert.Equal("0816", _service.GetKCInstLanguageCode(new CultureInfo("pt-PT")));
            Assert.Equal("PT-BR", _service.GetEULALanguageCode(new CultureInfo("pt-BR")));
            // Chinese is told apart by script: zh-CN gives zh-Hans, and zh-TW gives TCH for the
            // EULA.
            Assert.Equal("zh-Hans", _service.GetTwoLanguageCode(new CultureInfo("zh-CN")));
            Assert.Equal("TCH", _service.GetEULALanguageCode(new CultureInfo("zh-TW")));
            // A neutral Chinese culture whose English name has no script falls back to the English
            // codes in every lookup.
            Assert.Equal("EN", _service.GetEULALanguageCode(new WindowsChinese()));
            Assert.Equal("English", _service.GetLOT4LanguageCode(new WindowsChinese()));
            Assert.Equal("0009", _service.GetKCInstLanguageCode(new WindowsChinese()));

            var swahili = new CultureInfo("sw-KE");
            // An unlisted language falls back to English in every lookup that takes a culture, but
            // the lookup by two-letter code throws for it.
            Assert.Equal("en", _service.GetTwoLanguageCode(swahili));
            Assert.Equal("0009", _service.GetKCInstLanguageCode(swahili));
            Assert.Equal(9, _service.GetLocaleID(swahili));
            Assert.Throws<KeyNotFoundException>(() => _service.GetKCInstLanguageCodeFromTwoLetterCode("sw"));
        }

        [Fact]
        public void SwitchesTheUiLanguage()
        {
            var before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // SetLanguage maps nb-NO to the neutral culture no, keeps pt-PT but reduces pt-BR
                // to pt, and uses zh-Hant for zh-TW.
                _service.SetLanguage(new CultureInfo("nb-NO"));
                Assert.Equal("no", LocalizeDictionary.Instance.Culture.Name);
                _service.SetLanguage(new CultureInfo("pt-PT"));
                Assert.Equal("pt-PT", LocalizeDictionary.Instance.Culture.Name);
                _service.SetLanguage(new CultureInfo("pt-BR"));
                Assert.Equal("pt", LocalizeDictionary.Instance.Culture.Name);
                _service.SetLanguage(new CultureInfo("zh-TW"));
                // The last check reads the thread's UI culture, which setting the culture also
                // updates.
                Assert.Equal("zh-Hant", Thread.CurrentThread.CurrentUICulture.Name);
            }
            finally
            {
                // Restored because SetLanguage changes the test thread's UI culture.
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }

        [Fact]
        public void TellsALot4RegionFromTheRegistryAndTheTimeZone()
        {
            // The machines that run these tests keep UTC, an offset Germany is listed with.
            Assert.Equal(System.TimeSpan.Zero, System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now));
            // CreateSubKey opens the key if it already exists, so the test also runs on a machine
            // that already has a region set.
            using (var geo = Registry.CurrentUser.CreateSubKey(@"Control Panel\International\Geo"))
            {
                // Nation holds a GeoId; at UTC this one is accepted and the next one is refused.
                geo.SetValue("Nation", "94");
                Assert.True(_service.IsLOT4Supported());
                geo.SetValue("Nation", "122");
                Assert.False(_service.IsLOT4Supported());
                // No region has this GeoId.
                geo.SetValue("Nation", "999999");
                Assert.False(_service.IsLOT4Supported());

                // Toronto is four or five hours west of UTC, a time Canada keeps and Japan does not.
                var zone = System.Environment.GetEnvironmentVariable("TZ");
                // The previous TZ value is kept so the zone can be restored even when a check
                // fails.
                SetTimeZone("America/Toronto");
                try
                {
                    geo.SetValue("Nation", "122");
                    // Under the Toronto offset, 122 is still refused while 39 is now accepted.
                    Assert.False(_service.IsLOT4Supported());
                    geo.SetValue("Nation", "39");
                    Assert.True(_service.IsLOT4Supported());
                }
                finally
                {
                    // Passing the saved value, null when TZ was unset, removes the variable again.
                    SetTimeZone(zone);
                }
            }
        }

        /// <summary>Mono reads TZ and keeps TimeZone.CurrentTimeZone until its cache is dropped.</summary>
        private static void SetTimeZone(string zone)
        {
            // The runtime reads TZ for the whole process, so every thread sees the new zone.
            System.Environment.SetEnvironmentVariable("TZ", zone);
            // Clearing TimeZoneInfo's cache is not enough on its own; the reflection below also
            // clears the cached TimeZone instance, so the next read picks up the new zone.
            System.TimeZoneInfo.ClearCachedData();
            typeof(System.TimeZone).GetField("currentTimeZone", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }
    }
}
