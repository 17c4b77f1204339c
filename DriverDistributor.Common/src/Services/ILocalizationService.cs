/*
 * Contract for mapping a CultureInfo or a language code into the several language-code formats the
 * program uses, and for setting the active language.
 */
using System.Globalization;

namespace DriverDistributor.Common.Services
{
    public interface ILocalizationService
    {
        bool CheckKCInstLanguageCode(string languageCode);

        string GetEULALanguageCode(CultureInfo cultureInfo);

        string GetKCInstLanguageCode(CultureInfo cultureInfo);

        /// <summary>
        /// Returns the locale as a numeric ID rather than as a code string.
        /// </summary>
        int GetLocaleID(CultureInfo cultureInfo);
        string GetLOT4LanguageCode(CultureInfo cultureInfo);

        string GetTwoLanguageCode(CultureInfo cultureInfo);

        /// <summary>
        /// This overload starts from a KCInst code string rather than from a CultureInfo.
        /// </summary>
        string GetTwoLanguageCode(string kcInstLangCode);

        string GetKCInstLanguageCodeFromTwoLetterCode(string twoLetterCode);

        bool IsLOT4Supported();

        void SetLanguage(CultureInfo cultureInfo);

        void SetLanguageCurrentCulture();
    }
}
