/*
 * Reads a driver's XML model file and configures an installed driver through an external
 * command-line tool. GetSettings loads the file, converts it to JSON and walks the properties of
 * its "model" element, matching each name against AllSettings and filling list options, boolean
 * flags, current values (through GetValue, which reloads the XML) and descriptions. SetValue turns
 * a setting id and value into a "SET -n <driver> -v <values>" command line, with one builder per
 * composite setting, then runs KmSetKX32.exe from the Utils folder beside the executing assembly
 * and waits for it to exit. QuoteArgument escapes each name and value placed on that line.
 */
using DriverDistributor.Common.Models;
using DriverDistributor.Common.Models.DriverSettings;
using DriverDistributor.Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace DriverDistributor.Common.Services.DriverSettings
{
    public class KXDriverSettingsService : DriverSettingsService
    {
        /// <summary>
        /// Each access builds new setting objects, so options added in GetSettings never carry over
        /// between calls. PRINT_SIZE and PAGE_SIZE take the same two driver names and differ only
        /// in the last argument, so one file entry yields both.
        /// </summary>
        public IEnumerable<BaseSetting> AllSettings => new List<BaseSetting>
        {
            new ListSetting(SettingEnum.PAPER_SOURCE, "Paper_Source", "DefMediaSource", "SOURCE"),
            new ListSetting(SettingEnum.PAPER_OUTPUT, "Output", "DefOutputBIN", "DESTINATION"),
            new ListSetting(SettingEnum.COLOR_MODE, "Color_mode","MonochromeOnly","COLORMODE"),
            new ListSetting(SettingEnum.DUPLEX, "Duplex_Unit","DuplexCompatible","DUPLEX"),

            new BooleanSetting(SettingEnum.KACT, "SupportKACT","SupportKACT", "KACT"),

            new BooleanSetting(SettingEnum.RAM_DISK, "RAM_Disk","Default_RAM_Disk_Setting", "RAMDISK"){ TrueValue = "RAM Disk ON", FalseValue = "RAM Disk OFF"},

            new ListSetting(SettingEnum.PDL_MODE, "PDL", "Default_PDL_ID", "PCL"),
                        
            new ListSetting(SettingEnum.PRINT_SIZE, "Paper_Size_PCL-XL","PaperSizeInfo", "PRINT_SIZE"),
            new ListSetting(SettingEnum.PAGE_SIZE, "Paper_Size_PCL-XL","PaperSizeInfo", "PAGE_SIZE"),

            new BooleanSetting(SettingEnum.IS_MULTI_PAGES_PER_SHEET, "SupportNUPCount","SupportNUPCount","NUP"),
            new ListSetting(SettingEnum.DEVICE_OPTIONS, "Device_Options","NewDeviceSettingsUI","DEVICE_OPT"),
        };

        public override IEnumerable<BaseSetting> GetSettings()
        {
            var settings = new List<BaseSetting>();
            var xml = new XmlDocument();

            xml.Load(DriverFileLocation);
            // Removing the declaration leaves the root element as the first child, so the
            // omitRootObject flag passed below drops that root and the top-level JSON properties
            // are its children, one of which must be "model".
            if (xml.FirstChild.NodeType.ToString() == "XmlDeclaration")
            {
                xml.RemoveChild(xml.FirstChild);

            }
            var jsonText = JsonConvert.SerializeXmlNode(xml,Newtonsoft.Json.Formatting.None, true);

            JObject parsedObject = JObject.Parse(jsonText);

            // Children of an object token are JProperty values, so the cast holds; repeated XML
            // elements with one name become a single property holding an array.
            foreach (var item in parsedObject["model"])
            {
                var property = (JProperty)item;
                // Several settings can share one driver name, and a name matching none is skipped.
                foreach (var setting in AllSettings.Where(c => c.DriverId.Equals(property.Name)))
                {
                    if(setting == null) continue;

                    if (setting is ListSetting)
                    {
                        if (setting.Id == SettingEnum.DUPLEX)
                        {
                            // Duplex options are fixed to ids 1, 2 and 3, whatever the file lists
                            // under this entry.
                            var duplexOpt = new List<Option> {new Option(){Id = "1", Value = "1"}, new Option(){Id = "2", Value = "2"}, new Option(){Id = "3", Value = "3"}};
                            ((ListSetting) setting).Options.AddRange(duplexOpt);
                        }
                        else
                        {
                            SetListOptions(property, (ListSetting) setting);
                        }

                        // A list setting left with no option is dropped from the result, and
                        // GetValue is not called for it.
                        if (((ListSetting)setting).Options.Count == 0)
                        {
                            continue;
                        }
                        setting.Value = (string) GetValue(setting.Id);
                    }
                    else if(setting is BooleanSetting)
                    {
                        // A boolean setting is reported only when the entry's text equals
                        // YesIdentifier exactly; SetBooleanOption then compares ignoring case, so
                        // the Value it assigns here is true.
                        if (property.Value + "" != ((BooleanSetting) setting).YesIdentifier)
                        {
                            continue;
                        }
                        SetBooleanOption(property, (BooleanSetting)setting);
                    }
                    // The description is looked up by the XML element name, not by the setting id.
                    setting.Description = GetDescription(property.Name);
                    settings.Add(setting);
                }
            }
            
            return settings;
        }
        /// <summary>
        /// Reads two shapes of entry: a "type" array of plain strings, and "Item" elements carrying
        /// a name attribute, ValueID and sometimes StringID.
        /// </summary>
        private void SetListOptions(JProperty node, ListSetting setting)
        {
            if (node.Value.HasValues)
            {
                if (node.Value["type"] != null)
                {
                    var typeNode = node.Value["type"];
                    // HasValues is false for a plain string, so a "type" element that occurs once
                    // adds nothing; only arrays are read.
                    if (typeNode != null && typeNode.HasValues)
                    {
                        for (int i = 0; i < typeNode.Values().Count(); i++)
                        {
                            string value = typeNode[i] + "";
                            // Each option keeps the file text as Id and by default the upper-cased
                            // text as Value, e.g. "Plain" gives Id "Plain", Value "PLAIN".
                            string id = value.ToUpper();

                            // Color modes collapse to two values: entries containing "2-color" are
                            // dropped, any other containing "color" becomes COLOR and the rest
                            // BW_MODE, so "Full Color" gives "COLOR" and "Black & White" gives
                            // "BW_MODE".
                            if (setting.Id == SettingEnum.COLOR_MODE)
                            {
                                if (value.ToLower().Contains("2-color"))
                                    continue;

                                if(value.ToLower().Contains("color")) 
                                    id = "COLOR";
                                else
                                    id = "BW_MODE";
                            }
                            else if (setting.Id == SettingEnum.PDL_MODE)
                            {
                                // Any PDL name containing "kpdl" in any case maps to KPDL; others
                                // keep the upper-cased text.
                                if (value.ToLower().Contains("kpdl"))
                                    id = "KPDL";
                            }

                            setting.Options.Add(new Option { Id = value, Value = id});
                        }
                    }
                }

                if (node.Value["Item"] != null)
                {
                    var itemNode = node.Value["Item"];
                    if (itemNode != null && itemNode.HasValues)
                    {
                        string id = "";
                        string value = "";
                        // A single Item element converts to an object whose attributes are
                        // "@"-prefixed properties, so "@name" here means exactly one item, which
                        // is added before returning; otherwise the node is iterated as a list of
                        // items.
                        if (itemNode.SelectToken("@name") != null)
                        {
                            id = itemNode["@name"] + "";
                            value = itemNode["ValueID"].ToString();
                            setting.Options.Add(new Option { Id = id, Value = value });
                            return;
                        }
                        foreach (var child in itemNode)
                        {
                            id = child["@name"].ToString();
                            
                            // Device options and paper sources are labelled by StringID instead of
                            // the name attribute, though "@name" is still read first.
                            if (setting.Id == SettingEnum.DEVICE_OPTIONS)
                            {
                                id = child["StringID"].ToString();
                            }

                            if(setting.Id == SettingEnum.PAPER_SOURCE)
                            {
                                id = child["StringID"].ToString();
                            }

                            // value is declared outside the loop, so an item without ValueID takes
                            // the previous item's value, or the empty string for the first.
                            if (child["ValueID"] != null)
                                value = child["ValueID"] + "";
                            setting.Options.Add(new Option { Id = id, Value = value });
                            
                        }
                    }
                }
            }
        }
        private void SetBooleanOption(JProperty node, BooleanSetting setting)
        {
            
            setting.Value = (node.Value+"").Equals(setting.YesIdentifier, StringComparison.CurrentCultureIgnoreCase);
        }
        /// <summary>
        /// Returns true once the tool has exited; its exit code is not read.
        /// </summary>
        public override bool SetValue(SettingEnum settingId, string fullDriverName, Version fullDriverVersion, object value)
        {
            // Ids handled by the dedicated branches below (KNM_INTEGRATION, LOCK_SETTING_INFO,
            // MULTI_PAGES_PER_SHEET_INFO, JOB_STORAGE_INFO, PASSWORD_PROTECT, USER_LOGIN,
            // JOB_ACCOUNTING) have no AllSettings entry, so setting is null for them; it is
            // dereferenced only in the DEVICE_OPTIONS and final branches.
            var setting = AllSettings.FirstOrDefault(c => c.Id.Equals(settingId)); 
            // The tool is found relative to the executing assembly's folder, not the working
            // directory.
            string driverDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string setKxLocation = Path.Combine(driverDirectory, "Utils", "KmSetKX32.exe");

            if (setting is BooleanSetting)
            {
                // Booleans become ON or OFF before the final branch, which then sends
                // "<KMSetKXId>=ON" for true.
                value = Convert.ToBoolean(value) ? "ON" : "OFF";
            }
            string argument = "";
            if (settingId == SettingEnum.KNM_INTEGRATION)
            {
                argument = BuildArgumentForKNMIntegration(fullDriverName, (KNMData)value);
            }
            else if (settingId == SettingEnum.LOCK_SETTING_INFO)
            {
                var data = (LockSettingData) value;
                // With nothing to lock or unlock, argument stays empty and the tool starts with no
                // arguments.
                if (data.SettingsToLock.Count != 0 || data.SettingsToUnlock.Count != 0)
                {
                    argument = BuildArgumentForLockSettingInfo(fullDriverName, data);
                }
            }
            else if (settingId == SettingEnum.MULTI_PAGES_PER_SHEET_INFO)
            {
                argument = BuildArgumentForMultiPagesPerSheet(fullDriverName, (MultiPagesPerSheetInfo)value);
            }
            else if (settingId == SettingEnum.JOB_STORAGE_INFO)
            {
                argument = BuildArgumentForJobStorageInfo(fullDriverName, (JobStorageData)value);
            }
            else if (settingId == SettingEnum.PASSWORD_PROTECT)
            {
                argument = BuildArgumentForPasswordProtectSetting(fullDriverName, (PasswordProtectSetting)value);
            }
            else if (settingId == SettingEnum.USER_LOGIN)
            {
                // Drivers older than 8.6 get user login through a separate executable in the same
                // folder; a null version keeps the default tool.
                if (fullDriverVersion != null && fullDriverVersion < new Version(8, 6))
                {
                    Log.Warning("User Login configuration performed using alternative method.");
                    setKxLocation = Path.Combine(driverDirectory, "Utils", "KmSetKX32_USER_OPT.exe");
                }
                argument = BuildArgumentForUserLogin(fullDriverName, (UserLoginData)value);
            }
            else if (settingId == SettingEnum.JOB_ACCOUNTING)
            {
                argument = BuildArgumentForJobAccounting(fullDriverName, (JobAccountingData)value);
            }
            else if(settingId == SettingEnum.DEVICE_OPTIONS)
            {
                var deviceOption = value as List<DeviceOption>;

                var values = new StringBuilder();
                // Each selected option adds "<KMSetKXId>=<ID>:ON;", so two options give two
                // semicolon-terminated entries in one value string.
                foreach (DeviceOption option in deviceOption)
                {
                    values.AppendFormat("{0}={1}:ON;", setting.KMSetKXId, option.ID);
                }

                // An empty list uses a hand-built SET command with nothing after -v but a quote
                // character.
                argument = values.Length > 0
                    ? BuildSetArgument(fullDriverName, values.ToString())
                    : "SET -n " + QuoteArgument(fullDriverName) + " -v\"";
            }
            else
            {
                // Plain settings send one pair: value 7 for a setting whose KMSetKXId is SOURCE
                // gives SET -n "<driver>" -v "SOURCE=7".
                argument = BuildSetArgument(fullDriverName, setting.KMSetKXId + "=" + value);
            }


            // The tool runs without a window and this thread blocks until it exits.
            Process setKxProcess = CreateProcess(setKxLocation, argument);

            setKxProcess.Start();
            setKxProcess.WaitForExit();
            setKxProcess.Dispose();
            return true;
        }

        /// <summary>
        /// Quotes one value for standard Windows argument parsing so it reads back unchanged:
        /// backslashes stay literal unless they precede a quote, so a run before an embedded quote
        /// is doubled plus one to escape it, and a run at the end is doubled so the closing quote
        /// stays unescaped. E.g. a"b gives "a\"b", C:\x\ gives "C:\x\\", and null gives two quotes
        /// around nothing.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var builder = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    // Backslashes are held back until the next character shows whether they
                    // precede a quote.
                    backslashes++;
                    continue;
                }
                builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                builder.Append(c);
                backslashes = 0;
            }
            builder.Append('\\', backslashes * 2);
            return builder.Append('"').ToString();
        }

        private static string BuildSetArgument(string fullDriverName, string values)
        {
            // Both parts are quoted separately, giving SET -n "<driver>" -v "<values>".
            return "SET -n " + QuoteArgument(fullDriverName) + " -v " + QuoteArgument(values);
        }

        private string BuildArgumentForKNMIntegration(string fullDriverName, KNMData knm)
        {
            string values;
            SystemUtility utility = new SystemUtility();

            // Disabled or on an ARM system, the feature is switched off whatever the other fields
            // hold; enabled with no server, only KMPM_INSTALL=ON is sent.
            if (knm.IsEnabled == false || utility.IsArm)
            {
                values = "KNM=OFF";
                Log.Information("KNM Configuration OFF");
            }
            else if (string.IsNullOrEmpty(knm.Server))
            {
                values = "KMPM_INSTALL=ON";
                Log.Information("KNM ON without configuration");
            }
            else
            {
                Log.Information("KNM Configuration ON");
                string authType = knm.UseWindowsAuthentication ? "WINDOWS" : "SPECIFIC";
                string noPopupPolicyConflictSetting = knm.NoNotificationPolicyConflict ? "NO_POPUP_CONTINUE" : "POPUP";
                // The notify value is POPUP unless NoNotificationPolicyConflict is set, in which
                // case NoPopupPolicyConflictContinue picks NO_POPUP_CONTINUE or NO_POPUP_CANCEL.
                if (knm.NoNotificationPolicyConflict)
                {
                    noPopupPolicyConflictSetting = knm.NoPopupPolicyConflictContinue ? "NO_POPUP_CONTINUE" : "NO_POPUP_CANCEL";
                }

                // Credentials appear only for specific authentication; Windows auth, server host1,
                // port 9100 and popup give
                // KNM=ON;KNM_AUTH=WINDOWS;KNM_SERVER=host1;KNM_PORT=9100;KNM_NOTIFY=POPUP.
                string knmUser = knm.UseWindowsAuthentication ? "" : "KNM_USER=" + knm.Username + ";KNM_PASS=" + knm.Password + ";";
                values = $"KNM=ON;KNM_AUTH={authType};{knmUser}KNM_SERVER={knm.Server};KNM_PORT={knm.Port};KNM_NOTIFY={noPopupPolicyConflictSetting}";
            }

            return BuildSetArgument(fullDriverName, values);
        }

        private string BuildArgumentForLockSettingInfo(string fullDriverName, LockSettingData lockSettingData)
        {
            // Entries are comma-separated: locking A and unlocking B gives LOCK_A=ON,LOCK_B=OFF.
            string argument = "";

            foreach (var selectedLockSetting in lockSettingData.SettingsToLock)
            {
                argument = argument + "LOCK_" + selectedLockSetting + "=ON,";
            }

            foreach (var selectedUnlockSetting in lockSettingData.SettingsToUnlock)
            {
                argument = argument + "LOCK_" + selectedUnlockSetting + "=OFF,";
            }

            // With a password the trailing comma is kept as the separator before LOCK_PASSWORD;
            // without one it is trimmed.
            if (lockSettingData.WithPassword)
            {
                argument = argument + "LOCK_PASSWORD=" + lockSettingData.LockSettingPassword;
            }
            else
            {
                if (argument.EndsWith(","))
                {
                    argument = argument.Remove(argument.Length - 1, 1);
                }
            }

            return BuildSetArgument(fullDriverName, argument);
        }

        private string BuildArgumentForMultiPagesPerSheet(string fullDriverName, MultiPagesPerSheetInfo multiPagesPerSheetInfo)
        {
            string values;
            // Turning the feature off still sends one page per sheet with AUTO layout and no
            // border; enabled with 4 pages, layout L and borders gives NUP=4:L:PRINTBORDER_ON.
            if (!multiPagesPerSheetInfo.MultiplePagesPerSheetEnabled)
            {
                values = "NUP=1:AUTO:PRINTBORDER_OFF";
            }
            else
            {
                values = "NUP=" + multiPagesPerSheetInfo.PagesPerSheet + ":" + multiPagesPerSheetInfo.LayoutMode + ":";

                string borderSetting = multiPagesPerSheetInfo.IsPrintBorders ? "PRINTBORDER_ON" : "PRINTBORDER_OFF";
                values = values + borderSetting;
            }

            return BuildSetArgument(fullDriverName, values);
        }

        private string BuildArgumentForPasswordProtectSetting(string fullDriverName, PasswordProtectSetting passwordProtectSetting)
        {
            return BuildSetArgument(fullDriverName, "ADMIN_PWD=" + passwordProtectSetting.ProtectAdminSettingsPassword);
        }

        private string BuildArgumentForUserLogin(string fullDriverName, UserLoginData userLoginData)
        {
            if (userLoginData.IsUserLogin)
            {
                // Prompt mode sends PROMPT alone; specific mode places the literal markers
                // DDUSEROPTNAMEDD and DDUSEROPTPASSDD before the name and password, all separated
                // by colons.
                string userLoginMode = userLoginData.IsNamePromptChecked ? "PROMPT" : "SPECIFIC:DDUSEROPTNAMEDD:" + userLoginData.SpecificName
                    + ":DDUSEROPTPASSDD:" + userLoginData.SpecificNamePassword;
                return BuildSetArgument(fullDriverName, "USER_OPT=" + userLoginMode);
            }
            else
            {
                return BuildSetArgument(fullDriverName, "USER_OPT=OFF");
            }
        }

        private string BuildArgumentForJobAccounting(string fullDriverName, JobAccountingData jobAccountingData)
        {
            if (jobAccountingData.IsJobAccounting)
            {
                // A specific account id 123 gives JOBACC_OPT=SPECIFIC:123; prompting gives
                // JOBACC_OPT=PROMPT.
                string jobAccountingMode = jobAccountingData.IsAccountIdPromptChecked ? "PROMPT" : "SPECIFIC:" + jobAccountingData.SpecificAccountId;
                return BuildSetArgument(fullDriverName, "JOBACC_OPT=" + jobAccountingMode);
            }
            else
            {
                return BuildSetArgument(fullDriverName, "JOBACC_OPT=OFF");
            }
        }

        private string BuildArgumentForJobStorageInfo(string fullDriverName, JobStorageData jobStorageData)
        {
            string argument = "";

            if (jobStorageData.IsJobEnabled == false)
            {
                argument += "JOBSTORAGE=OFF";
                Log.Information("JOBSTORAGE Configuration OFF");
            }
            else
            {
                Log.Information("JOBSTORAGE Configuration ON");
                
                
                switch (jobStorageData.JobType)
                {
                    // PRIVATEPRINT and JOBSTORAGE build the same form: JOBSTORAGE=<type>:PROMPT,
                    // or JOBSTORAGE=<type>:SPECIFY:<password>.
                    case "PRIVATEPRINT":
                        argument = argument + "JOBSTORAGE=" + jobStorageData.JobType + ":";
                        if (jobStorageData.IsSpecifyPassword == false)
                        {
                            argument += "PROMPT";
                        }
                        else
                        {
                            argument = argument + "SPECIFY:" + jobStorageData.SpecificPassword;
                        }
                        break;
                    case "JOBSTORAGE":
                        argument = argument + "JOBSTORAGE=" + jobStorageData.JobType + ":";
                        if (jobStorageData.IsSpecifyPassword == false)
                        {
                            argument += "PROMPT";
                        }
                        else
                        {
                            argument = argument + "SPECIFY:" + jobStorageData.SpecificPassword;
                        }
                        break;
                    // CUSTOMBOX sends the type as CUSTOM when prompting for the box, but with a
                    // specific box only USERBOX_OPT=SPECIFIC:<number>:<password>, with no
                    // JOBSTORAGE part.
                    case "CUSTOMBOX":
                        if (jobStorageData.IsSpecifyBoxNumber == false)
                        {
                            argument += "JOBSTORAGE=CUSTOM:USERBOX_OPT=PROMPT";
                        }
                        else
                        {
                            argument = argument + "USERBOX_OPT=SPECIFIC:" + jobStorageData.BoxSpecificNumber + ":" + jobStorageData.BoxSpecificPassword;
                        }
                        break;
                    default:
                        // Any other job type is passed through as JOBSTORAGE=<type>.
                        argument = argument + "JOBSTORAGE=" + jobStorageData.JobType;
                        break;
                }
            }

            return BuildSetArgument(fullDriverName, argument);
        }

        /// <summary>
        /// Runs COMPRESS.EXE from the Utils folder with -r and the quoted file path, blocking until
        /// it exits.
        /// </summary>
        private void CompressNvramFile(string nvramFileLocation)
        {
            string driverDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string[] compArgs = { "-r", QuoteArgument(nvramFileLocation) };
            Process compress = CreateProcess(Path.Combine(driverDirectory, "Utils", "COMPRESS.EXE"),
                        string.Join(" ", compArgs));
            compress.Start();
            compress.WaitForExit();
            compress.Dispose();
        }

        /// <summary>
        /// Only configures the process. Callers must call Start, WaitForExit and Dispose themselves.
        /// </summary>
        private Process CreateProcess(string fileName, string argument = "")
        {
            var proc = new Process();
            // UseShellExecute set to false starts the file directly, which CreateNoWindow needs in
            // order to take effect.
            var info = new ProcessStartInfo(fileName, argument)
            {
                CreateNoWindow = true,
                UseShellExecute = false
            };
            proc.EnableRaisingEvents = true;
            proc.StartInfo = info;
            return proc;
        }

        public override object GetValue(SettingEnum settingId)
        {
            var setting = AllSettings.FirstOrDefault(c => c.Id.Equals(settingId));

            var xml = new XmlDocument();
            xml.Load(DriverFileLocation);
            // The XPath takes the first element with that name anywhere in the document; its
            // InnerText is the current value, and PDL_MODE falls back to a Default_PDL element.
            var valueNode = xml.SelectSingleNode("//" + setting.DefaultValueId);
            if (settingId == SettingEnum.PDL_MODE && valueNode == null)
            {
                valueNode = xml.SelectSingleNode("//Default_PDL");
            }
            return valueNode.InnerText;
        }
    }
}
