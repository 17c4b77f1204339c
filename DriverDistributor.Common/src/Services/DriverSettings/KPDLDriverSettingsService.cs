/*
 * Reads and edits a line-based driver file at DriverFileLocation as plain text. GetSettings scans
 * each line for entries of the four list settings, gathers their options onto one ListSetting per
 * keyword and fills the current value through GetValue, which regex-matches the keyword's default
 * line. SetValue rewrites that default line and saves the whole file back.
 */
using DriverDistributor.Common.Models.DriverSettings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace DriverDistributor.Common.Services.DriverSettings
{
    public class KPDLDriverSettingsService : DriverSettingsService
    {
        /// <summary>
        /// A new list and new setting objects are built on every access, so each GetSettings call
        /// starts with empty option lists and must swap a later match for the instance it already
        /// collected.
        /// </summary>
        public IEnumerable<BaseSetting> AllSettings => new List<BaseSetting>
        {
            new ListSetting(SettingEnum.PAPER_SOURCE, "InputSlot", "DefaultInputSlot"),
            new ListSetting(SettingEnum.PAPER_OUTPUT, "OutputBin", "DefaultOutputBin"),
            new ListSetting(SettingEnum.COLOR_MODE, "ColorModel","DefaultColorModel"),
            new ListSetting(SettingEnum.DUPLEX, "Duplex","DefaultDuplex"),
        };

        public override IEnumerable<BaseSetting> GetSettings()
        {
            var settings = new List<BaseSetting>();
            var lines = File.ReadAllLines(DriverFileLocation);

            foreach (var line in lines)
            {
                // The trailing space stops a longer keyword that merely begins with the same
                // driver name from matching.
                var matchedSetting = AllSettings.FirstOrDefault(c => line.StartsWith("*" + c.DriverId + " "));
                var setting = matchedSetting as ListSetting;

                if (setting != null)
                {
                    // Reusing the earlier instance puts all options of one keyword on a single
                    // setting.
                    var existingMatch = settings.FirstOrDefault(c => c.DriverId.Equals(setting.DriverId));
                    if (existingMatch != null)
                        setting = existingMatch as ListSetting;

                    // For a line like "*InputSlot Tray1/Upper Tray: ...", the part before ':'
                    // gives optionId "Upper Tray", optionValue "Tray1" and descriptionId
                    // "InputSlot". With no "/Upper Tray", optionId is "Tray1".
                    var parts = line.Split(':');
                    var optionId = parts[0].Contains("/") ? parts[0].Split('/').LastOrDefault() : parts[0].Split(' ').LastOrDefault();
                    var optionValue = parts[0].Split('/')[0].Split(' ').LastOrDefault();
                    var descriptionId = parts[0].Split('/')[0].Split(' ').FirstOrDefault().Trim('*');

                    // The value is reread from the file for every option line and comes from the
                    // default line, not this one.
                    setting.Value = (string)GetValue(setting.Id);
                    setting.Options.Add(new Option { Id = optionId, Value = optionValue });
                    setting.Description = GetDescription(descriptionId);
                    
                    // descriptionId always equals the matched driver name, so a setting is added
                    // only on its first line.
                    if (!settings.Any(c => c.DriverId.Equals(descriptionId)))
                    {
                        settings.Add(setting);
                    }
                }
            }

            return settings;
        }

        public override bool SetValue(SettingEnum settingId, object value)
        {
            var setting = AllSettings.FirstOrDefault(c => c.Id.Equals(settingId));

            var text = File.ReadAllText(DriverFileLocation);

            // The lazy ".+?" followed by a line break or the end of the file replaces only the
            // rest of the default line, whether the file uses CRLF or LF.
            var pattern = @"(\*"+ setting.DefaultValueId + @":\s*).+?(\r?\n|$)";
            // The braces keep a value that starts with a digit from joining the group number:
            // value "2" with a plain "$1" would read as "$12". The doubled braces are
            // string.Format escapes, so value "Tray2" gives "${1}Tray2$2".
            var replacement = string.Format(@"${{1}}{0}$2", value);
            // Every matching default line is rewritten; with no match the text is written back
            // unchanged and true is still returned.
            var newText = Regex.Replace(text, pattern, replacement);

            File.WriteAllText(DriverFileLocation, newText);

            return true;
        }

        public override object GetValue(SettingEnum settingId)
        {
            var setting = AllSettings.FirstOrDefault(c => c.Id.Equals(settingId));

            var text = File.ReadAllText(DriverFileLocation);
            // The value ends at a CRLF or LF, or at the end of the file.
            var pattern = @"\*" + setting.DefaultValueId + @":\s*(.+?)\r?(\n|$)";
            // Only the first match counts; null means the file has no such default line.
            var match = Regex.Match(text, pattern);
            if (match.Success && match.Groups.Count > 1)
            {
                return match.Groups[1].Value;
            }

            return null;
        }
    }
}
