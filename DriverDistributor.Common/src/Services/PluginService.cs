/*
 * Reads post-install plugin definitions for a printer from two INI files in a driver's
 * Utility\PostInst tree, then enables or configures them. RetrievePlugins picks a section of
 * KcInst32.dat and a language. GetPluginData turns each numbered entry into a Plugin, with texts
 * taken from that language's strings section in Kcinst.str. GetCorrectRelativePath then finds each
 * entry's file on disk, and plugins are kept by model and, for ARM runners, by arm64 files. Enable
 * hands a plugin file to the PostInstCore executable chosen in the constructor, and SetChinaRed
 * writes a value into a printer's driver data through winspool.
 */
using DriverDistributor.Common.Models;
using IniParser;
using IniParser.Model;
using IniParser.Model.Configuration;
using IniParser.Parser;
using KmToolsWrapper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DriverDistributor.Common.Services
{
    public class PluginService : IPluginService
    {
        private readonly ILocalizationService _localizationService;
        private readonly SystemUtility _systemUtility;
        /// <summary>
        /// Set once by the constructor and used by every Enable call.
        /// </summary>
        private string _postInstCoreLocation;

        public PluginService(ILocalizationService localizationService, SystemUtility systemUtility)
        {
            _localizationService = localizationService;
            _systemUtility = systemUtility;
            // The executable is looked for in a Utils folder beside this assembly. Is64Bit is
            // tested before IsArm, so when both hold the 64-bit executable is chosen.
            var runningPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (_systemUtility.Is64Bit)
            {
                _postInstCoreLocation = Path.Combine(runningPath, "Utils", "PostInstCore64.exe");
            }
            else if (_systemUtility.IsArm)
            {
                _postInstCoreLocation = Path.Combine(runningPath, "Utils", "PostInstCoreARM.exe");
            }
            else
            {
                _postInstCoreLocation = Path.Combine(runningPath, "Utils", "PostInstCore32.exe");
            }
        }

        /// <summary>
        /// Searches the driver's Utility\PostInst folder and all of its subfolders, taking the
        /// first match for each file. A file that is not found leaves null, which the other
        /// overload rejects with FileNotFoundException.
        /// </summary>
        public List<Plugin> RetrievePlugins(Driver driver, Printer printer, bool isRunner = false)
        {
            var directory = Path.Combine(driver.ActualLocation, "Utility", "PostInst");
            var datFileLocation = Directory.GetFiles(directory, "KcInst32.dat", SearchOption.AllDirectories).FirstOrDefault();
            var strFileLocation = Directory.GetFiles(directory, "Kcinst.str", SearchOption.AllDirectories).FirstOrDefault();

            return RetrievePlugins(datFileLocation, strFileLocation, printer, isRunner);
        }

        public List<Plugin> RetrievePlugins(string datFileLocation, string strFileLocation, Printer printer, bool isRunner = false)
        {
            if (!File.Exists(datFileLocation) || !File.Exists(strFileLocation))
            {
                throw new FileNotFoundException();
            }
            var pluginDataList = new List<Plugin>();
            var pluginSections = new List<string>();

            // The parser tolerates duplicate keys, duplicate sections and malformed lines instead
            // of failing.
            var parser = new FileIniDataParser(new IniDataParser(
                new IniParserConfiguration()
                {
                    SkipInvalidLines = true,
                    AllowDuplicateKeys = true,
                    AllowDuplicateSections = true
                })
            );

         
            var datData = parser.ReadFile(datFileLocation);
            var mergedStrData = parser.ReadFile(strFileLocation);

            // A KXVersion key in the Setup section marks the newer layout, which changes only how
            // "(J)" printers pick their section.
            var newKCInstCheck = datData.Sections["Setup"].FirstOrDefault(c => c.KeyName == "KXVersion") != null;

            // A section name with a dot, such as "Plugin.0011", carries an installer language code
            // after the first dot; a name without a dot is the language-neutral section.
            foreach (var section in datData.Sections)
            {
                if (section.SectionName.StartsWith("Plugin"))
                {
                    pluginSections.Add(section.SectionName);
                }
            }

            string pluginSection = "";
            string languageCode = "";

            // Printers whose name contains "(J)" get Japanese texts. The newer layout reads the
            // undotted section with code "0011", which maps to "ja". The older layout takes the
            // first dotted section whose suffix is a known installer code and derives the key from
            // that suffix. Every other printer uses the undotted section with "0009", which maps
            // to "en". When no section qualifies, FirstOrDefault returns null and ToString throws
            // NullReferenceException.
            if (printer.Name.Contains("(J)"))
            {
                if (newKCInstCheck)
                {
                    pluginSection = pluginSections.Where(c => c.Split('.').Length == 1).FirstOrDefault().ToString();
                    languageCode = _localizationService.GetTwoLanguageCode("0011");
                }
                else
                {
                    pluginSection = pluginSections.Where(c => c.Split('.').Length > 1).Where(c => CheckKCInstLanguageCode(c)).FirstOrDefault().ToString();
                    languageCode = _localizationService.GetTwoLanguageCode(pluginSection.Split('.')[1]);
                }
            }
            else
            {
                pluginSection = pluginSections.Where(c => c.Split('.').Length == 1).FirstOrDefault().ToString();
                languageCode = _localizationService.GetTwoLanguageCode("0009");
            }

            // Plugin files are resolved relative to the folder that holds KcInst32.dat.
            var sectionPluginDataList = GetPluginData(datData, mergedStrData, pluginSection, languageCode, Path.GetDirectoryName(datFileLocation));
            foreach (var pluginData in sectionPluginDataList)
            {
                // Models holds trimmed entries, so the printer name must equal one of them
                // exactly.
                if (pluginData.Models.Contains(printer.Name))
                {
                    pluginDataList.Add(pluginData);
                }
            }

            var retList = new List<Plugin>();
            // Only when isRunner is set on ARM is a plugin kept solely if one of its resolved
            // paths contains "arm64", as a file found in the arm64 folder does.
            if (isRunner && _systemUtility.IsArm)
            {
                foreach (var pluginData in pluginDataList)
                {
                    if (pluginData.File.Where(c => c.Contains("arm64")).FirstOrDefault() != null)
                    {
                        retList.Add(pluginData);
                    }
                }
            }
            else
            {
                retList = pluginDataList;
            }
            return retList;
        }

        /// <summary>
        /// Reads the entries numbered 1 to PluginCount from the chosen section. Name and
        /// description values are key names wrapped in percent signs, so "%Name1%" becomes "Name1".
        /// That key is looked up in "Strings.u." plus the language's installer code, for example
        /// "Strings.u.0009" for "en", and double quotes are stripped from the result. PlugParam is
        /// optional and becomes ""; the other keys are read through Value directly. Entries whose
        /// file resolves to no path are dropped.
        /// </summary>
        public List<Plugin> GetPluginData(IniData datFile, IniData instStrFile, string pluginSection, string sectionLanguageCode, string directoryName)
        {
            var pluginDataList = new List<Plugin>();
            var pluginCount = int.Parse(datFile.Sections[pluginSection].GetKeyData("PluginCount").Value);
            var pluginCountARM = datFile.Sections[pluginSection].GetKeyData("PluginCountARM");
            // A missing PluginCountARM key and a value of 0 both mean that no arm64 folder is
            // searched.
            var hasArm = pluginCountARM != null ? int.Parse(pluginCountARM.Value) != 0 : false;
            var sectionName = "Strings.u." + _localizationService.GetKCInstLanguageCodeFromTwoLetterCode(sectionLanguageCode);

            for (int i = 1; i <= pluginCount; i++)
            {
                var nameKey = datFile.Sections[pluginSection].GetKeyData($"PlugName{i}").Value.Replace("%", "");
                var descriptionKey = datFile.Sections[pluginSection].GetKeyData($"PlugDesc{i}").Value.Replace("%", "");
                Plugin pluginData = new Plugin()
                {
                    Name = instStrFile.Sections[sectionName].GetKeyData(nameKey).Value.Replace("\"", ""),
                    Description = instStrFile.Sections[sectionName].GetKeyData(descriptionKey).Value.Replace("\"", ""),
                    Parameter = datFile.Sections[pluginSection].GetKeyData($"PlugParam{i}") == null ? "" : datFile.Sections[pluginSection].GetKeyData($"PlugParam{i}").Value,
                    LanguageCode = sectionLanguageCode,
                    File = GetCorrectRelativePath(directoryName
                                                  , datFile.Sections[pluginSection].GetKeyData("SourcePath").Value
                                                  , hasArm
                                                  , datFile.Sections[pluginSection].GetKeyData($"PlugFile{i}").Value
                                                  ),
                    Models = datFile.Sections[pluginSection].GetKeyData($"PlugModel{i}").Value.Split(',').Select(c => c.Trim()).ToList()
                };
                if (pluginData.File.Count != 0)
                {
                    pluginDataList.Add(pluginData);
                }
            }

            return pluginDataList;
        }

        /// <summary>
        /// Returns paths relative to directoryName, at most one per candidate folder. The
        /// candidates, in order, are the source folder, a sibling "64bit" folder and, with ARM
        /// support, a sibling "arm64" folder. The search pattern drops partialName's last character
        /// and appends "*", so "Plug.dll" searches for "Plug.dl*". The first match in each existing
        /// folder is taken, and an empty partialName makes Remove throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public List<string> GetCorrectRelativePath(string directoryName, string sourcePath, bool isARMSupport, string partialName)
        {
            var retList = new List<string>();

            // 21C has invalid folders and needs this to find correct folder.
            if (!sourcePath.ToLower().Contains("prndrv"))
            {
                // Each folder containing "prndrv" rewrites sourcePath, so when several match, the
                // last one wins; only the first subfolder of each is used, or the folder itself
                // when it has none.
                foreach (var dir in Directory.GetDirectories(Path.GetFullPath(Path.Combine(directoryName, Path.GetDirectoryName(sourcePath)))))
                {
                    if (dir.ToLower().Contains("prndrv"))
                    {
                        var dirs = Directory.GetDirectories(dir);
                        // With sourcePath "Drv\Setup" and a folder "Drv\PrnDrv" whose first
                        // subfolder is "x64", the result is "Drv\PrnDrv\x64\Setup". With no
                        // subfolder the empty segment is omitted by Path.Combine, giving
                        // "Drv\PrnDrv\Setup".
                        sourcePath = Path.Combine(Path.GetDirectoryName(sourcePath), Path.GetFileName(dir), Path.GetFileName(dirs.FirstOrDefault()) ?? "", Path.GetFileName(sourcePath));
                    }
                }
            }

            // The 64bit and arm64 candidates replace the last segment of sourcePath, so
            // "Drv\Setup" also tries "Drv\64bit".
            var pathList = new List<string> { sourcePath, Path.Combine(Path.GetDirectoryName(sourcePath), "64bit") };
            if (isARMSupport)
            {
                pathList.Add(Path.Combine(Path.GetDirectoryName(sourcePath), "arm64"));
            }
            foreach (var path in pathList)
            {
                var dinfo = new DirectoryInfo(Path.GetFullPath(Path.Combine(directoryName, path)));
                if (Directory.Exists(dinfo.FullName))
                {
                    var files = dinfo.GetFiles(partialName.Remove(partialName.Length - 1) + "*");
                    if (files.Length != 0)
                    {
                        if (File.Exists(files[0].FullName))
                        {
                            retList.Add(Path.Combine(path, files[0].Name));
                        }
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// Called only on dotted section names; the text between the first and second dot must be
        /// an installer code such as "0011".
        /// </summary>
        private bool CheckKCInstLanguageCode(string sectionName)
        {
            return _localizationService.CheckKCInstLanguageCode(sectionName.Split('.')[1]);
        }

        /// <summary>
        /// Returns true when the code parsed from PostInstCore's message is 0 or 1.
        /// </summary>
        public bool Enable(string deviceName, string pluginLocation)
        {
            // pluginLocation can contain environment variables (%windir%)
            // if it is a file, ExpandFile will do nothing.
            var expandedFilePath = _systemUtility.ExpandFile(pluginLocation);
            if (File.Exists(expandedFilePath))
            {
                pluginLocation = expandedFilePath;
            }

            // Each call gets a new instance name built from a fresh GUID, and Clean in the finally
            // block runs whether the command succeeds or throws.
            var km = new KmToolsFunctions(_postInstCoreLocation, $"PostInstCore32-{Guid.NewGuid()}");
            try
            {
                // Produces, for example, PLUGINS -ENABLE -p "Printer A" -dll "C:\p.dll", with the
                // device name and the path each in double quotes.
                var command = "PLUGINS -ENABLE -p \"" + deviceName + "\" -dll \"" + pluginLocation + "\"";
                string errorMessage = "";
                var result = km.ProcessCommand(command, ref errorMessage);

                // In OPS we can get empty string after last stdout 
                string enablePluginErrNum = errorMessage.Split(' ')[1];
                // The value returned by ProcessCommand is replaced with a code parsed from
                // errorMessage. The second space-separated token is used, quotes trimmed, when it
                // is nonempty and all digits; otherwise the first token is used. The emptiness
                // test is needed because All returns true for an empty string. For example, "x
                // \"1\"" gives 1, and "0 " has an empty second token and falls back to 0. A
                // message with no space throws IndexOutOfRangeException, which the catch rethrows
                // after Clean runs.
                if (enablePluginErrNum.Trim('"').All(char.IsDigit) && !String.IsNullOrEmpty(enablePluginErrNum.Trim('"')))
                {
                    result = int.Parse(enablePluginErrNum.Trim('"'));
                }
                else
                {
                    result = int.Parse(errorMessage.Split(' ')[0]);
                }

                return result == 0 || result == 1;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                km.Clean();
            }
        
        }

        /// <summary>
        /// Mirrors the Win32 PRINTER_DEFAULTS structure passed to OpenPrinter; only DesiredAccess
        /// is set, and the data-type and DEVMODE pointers stay zero.
        /// </summary>
        public struct PRINTER_DEFAULTS
        {
            public IntPtr PDatatype;
            public IntPtr DevMode;
            public int DesiredAccess;
        }

        [DllImportAttribute("kernel32.dll", EntryPoint = "GetLastError", SetLastError = false, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetLastError();

        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool ClosePrinter(IntPtr hPrinter);

        public const int PRINTER_ACCESS_ADMINISTER = 0x00000004;
        public const int PRINTER_ACCESS_USE = 0x00000008;
        public const int STANDARD_RIGHTS_REQUIRED = 0x000F0000;
        /// <summary>
        /// Combines to 0x000F000C.
        /// </summary>
        public const int PRINTER_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED | PRINTER_ACCESS_ADMINISTER | PRINTER_ACCESS_USE);

        [DllImport("winspool.drv", EntryPoint = "SetPrinterDataEx", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern uint SetPrinterDataEx(IntPtr hPrinter, string pKeyName, string pValueName, uint type, byte[] pData, uint cbData);

        [DllImport("winspool.drv", EntryPoint = "OpenPrinter", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern int OpenPrinter(string pPrinterName, out IntPtr phPrinter, ref PRINTER_DEFAULTS pDefault);

        /// <summary>
        /// Enables China Red in the printer driver data.
        /// </summary>
        public bool SetChinaRed(string sPrinterName, out string errorMessage)
        {
            try
            {
                errorMessage = string.Empty;
                bool grantAccess = false;
                IntPtr hPrinter = new IntPtr();
                PRINTER_DEFAULTS defaults = new PRINTER_DEFAULTS();
                int openResult = 0;
                defaults.DesiredAccess = PRINTER_ALL_ACCESS;
                openResult = OpenPrinter(sPrinterName, out hPrinter, ref defaults);

                // A zero result or a zero handle both count as failure. Last error 5 selects the
                // access-denied message and any other code selects the printer-name message; false
                // is then returned with no handle to close.
                if ((openResult == 0) | (hPrinter == IntPtr.Zero))
                {
                    if (GetLastError() == 5)
                        errorMessage = "Access denied -- See the article for more info.";
                    else
                        errorMessage = "Cannot open the printer specified (make sure the printer name is correct).";
                    return grantAccess;
                }
                // Writes the DWORD value 1 (type 0x4, four bytes from BitConverter) under
                // PrinterDriverData; a nonzero return is a Win32 error code.
                if (SetPrinterDataEx(hPrinter, "PrinterDriverData", "ChinaRedEnabled", 0x00000004, BitConverter.GetBytes(1), 4) != 0)
                {
                    errorMessage = "Unable to enable china red in the printer data.";
                }
                // The result reflects only the open, so a failed write still returns true with
                // errorMessage set, and callers need to check both.
                grantAccess = Convert.ToBoolean(openResult);
                if (hPrinter != IntPtr.Zero)
                    ClosePrinter(hPrinter);
                return grantAccess;
            }
            catch (Exception)
            {

            }
            // Reached only when an exception raised above has been swallowed.
            errorMessage = "Unknown error";
            return false;
        }
    }
}
