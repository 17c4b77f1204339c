/*
 * Reads and edits a driver text file at DriverFileLocation for four list settings, each matched by
 * its DriverId. GetSettings scans for "*Feature:" header lines and collects the "*Option:" entries
 * in the braced block after each. GetValue reads, and SetValue rewrites, the text after the
 * "*DefaultOption:" that follows a feature header, using regular expressions over the whole file.
 */
using DriverDistributor.Common.Models.DriverSettings;
using DriverDistributor.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace DriverDistributor.Common.Services.DriverSettings
{
    public class PCLDriverSettingsService : DriverSettingsService
    {
        /// <summary>
        /// Builds new ListSetting objects on every read, so options collected by GetSettings never
        /// carry over between calls.
        /// </summary>
        public IEnumerable<BaseSetting> AllSettings
        {
            get
            {
                return new List<BaseSetting>()
                {
                    new ListSetting(SettingEnum.PAPER_SOURCE, "InputBin"),
                    new ListSetting(SettingEnum.PAPER_OUTPUT, "OutputBin"),
                    new ListSetting(SettingEnum.COLOR_MODE, "ColorMode"),
                    new ListSetting(SettingEnum.DUPLEX, "Duplex"),
                };
            }
        }

        public override IEnumerable<BaseSetting> GetSettings()
        {
            var settings = new List<BaseSetting>();
            string[] lines = File.ReadAllLines(DriverFileLocation);

            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                // The untrimmed line must equal "*Feature: " followed by a DriverId exactly; a
                // feature that appears again adds its options to the entry already in settings.
                var baseFeature = AllSettings.FirstOrDefault(b => line.Equals("*Feature: " + b.DriverId));
                if (baseFeature is ListSetting feature)
                {
                    var savedFeature = (ListSetting)settings.FirstOrDefault(b => b.DriverId.Equals(feature.DriverId));
                    if (savedFeature == null)
                    {
                        savedFeature = feature;
                    }
                    var foundSetting = true;
                    var openbraces =  new List<char>();
                    // Lines after the header are read trimmed, and reading stops at the first line
                    // where the brace count is back to zero, so the header must be followed by
                    // "{". Nested braces are counted, so options inside them are collected too:
                    // "{", "*Option: A*%x", "*Option: B", "}" gives A and B.
                    while (foundSetting)
                    {
                        line = lines[++i].Trim();

                        if (line.Equals("{"))
                        {
                            openbraces.Add('{');
                        }
                        else if (line.Equals("}"))
                        {
                            openbraces.Remove('{');
                        }
                        if (line.StartsWith("*Option: "))
                        {
           
                            var option = line.Replace("*Option: ", "");
                            // Text from "*%" onward is dropped and the rest serves as both Id and
                            // Value, so "*Option: Simplex*%One side" yields "Simplex".
                            option = option.Split(new string[] { "*%" }, StringSplitOptions.None)[0];
                            savedFeature.Options.Add(new Option() { Id = option, Value = option });
                            savedFeature.Description = GetDescription(savedFeature.DriverId);

                            if (!settings.Any(b => b.DriverId.Equals(savedFeature.DriverId)))
                            {
                                // A feature joins the result only once it has an option, so a
                                // feature with an empty block is left out.
                                settings.Add(savedFeature);
                            }
                        }
                        foundSetting = openbraces.Count() > 0;


                    }
                }
            }

            return settings;
        }



        public override bool SetValue(SettingEnum settingId, object value)
        {
            // settingId must be one of the four in AllSettings, since setting is used without a
            // null check.
            var setting = AllSettings.FirstOrDefault(b => b.Id.Equals(settingId));

            var settingsData = File.ReadAllText(DriverFileLocation);

            // With Singleline, ".+?" can cross lines. This targets the first "*DefaultOption:"
            // after the feature line up to the next CRLF or LF, or the end of the file.
            string matcherStr = $@"(\*Feature:\s*?{setting.DriverId}.+?\*DefaultOption:\s).+?(\r?\n|$)";
            // ${1} in braces keeps a value starting with a digit from being read as part of the
            // group number; it keeps the text through "*DefaultOption: " and $2 keeps the line
            // break. For example, "*DefaultOption: Simplex\r\n" with value "LongEdge" becomes
            // "*DefaultOption: LongEdge\r\n", and Regex.Replace rewrites every non-overlapping
            // match.
            string replacementStr = $"${{1}}{value}$2";
            var updatedSettingData = Regex.Replace(settingsData, matcherStr, replacementStr, RegexOptions.Singleline);

            File.WriteAllText(DriverFileLocation, updatedSettingData);
            return true;
        }

        /// <summary>
        /// Returns the raw option text, or null when the feature has no DefaultOption.
        /// </summary>
        public override object GetValue(SettingEnum settingId)
        {
            var setting = AllSettings.FirstOrDefault(b => b.Id.Equals(settingId));

            var settingsData = File.ReadAllText(DriverFileLocation);

            // The "\r?" sits outside the capture, so a CRLF file yields "Color" rather than
            // "Color\r"; only the first match is returned.
            string matcherStr = $@"\*Feature:\s*?{setting.DriverId}.+?\*DefaultOption:\s(.+?)\r?(\n|$)";

            var match = Regex.Match(settingsData, matcherStr, RegexOptions.Singleline);

            if (match.Success && match.Groups.Count > 1)
                return match.Groups[1].Value;

            return null;
        }
    }
}
