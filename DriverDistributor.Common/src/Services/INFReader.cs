/*
 * Reads printer driver INF files and their PNF companions with an INI parser set to tolerate messy
 * input, and answers questions about them: the driver family, the version, the model list, each
 * model's data file, and a device's full model name. PNF lookups resolve an INF path first, and
 * the INF is then parsed for model sections. Unique names come from the installed printer list,
 * which is read by running a bundled Utils executable chosen once in the constructor from the
 * system architecture. Every public method parses its file again on each call, and no parsed data
 * is cached between calls.
 */
using DriverDistributor.Common.Models;
using KmToolsWrapper;
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using IniParser;
using IniParser.Model;
using IniParser.Model.Configuration;
using IniParser.Parser;
using System.Windows.Resources;
using Newtonsoft.Json.Linq;
using System.Security.AccessControl;
using Serilog;

namespace DriverDistributor.Common.Services
{
    /// <summary>
    /// Holds no per-file state, so one instance can read any number of INF and PNF files in turn.
    /// </summary>
    public class INFReader : IINFReader
    {
        private readonly ILocalizationService _localizationService;
        private readonly SystemUtility _systemUtility;

        /// <summary>
        /// Section and key names looked up in the parsed INF and PNF files; keys are matched
        /// exactly as written here.
        /// </summary>
        private const string VersionSection = "Version";
        private const string DriverVerKey = "DriverVer";
        private const string INFSectionManufacturer = "Manufacturer";
        private const string DataFileKey = "DataFile";
        private const string PnfSectionPrivate = "Private";
        private const string PnfSectionPrivateX64 = "Private.x64";
        private const string PnfSectionPrivateArm = "Private.InfARM64";
        private const string InfKey = "Inf";
        private const string PnfSectionDefault = "Default";
        private const string EnableDuplex = "EnableDuplex";

        /// <summary>
        /// Locale ID of the current culture, used to build the language-specific PNF section name;
        /// for example, an ID of 7 is padded to "0007", giving the section "Private.0007".
        /// </summary>
        public int LanguageCode;
        private string _kmInstLocation;
        public FileIniDataParser IniParser { get; set; }

        public INFReader(
            ILocalizationService localizationService,
            SystemUtility systemUtility)
        {
            _localizationService = localizationService;
            _systemUtility = systemUtility;
            // The tool path is resolved against the executing assembly's folder rather than the
            // working directory, so it stays the same whatever directory the process was started
            // from.
            DirectoryInfo currentDir = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            // Is64Bit is tested before IsArm, so a system reporting both gets the 64-bit tool; the
            // 32-bit tool is used only when neither flag is set.
            if (_systemUtility.Is64Bit)
            {
                _kmInstLocation = Path.Combine(currentDir.FullName, "Utils", "kminst64.exe");
            }
            else if(_systemUtility.IsArm)
            {
                _kmInstLocation = Path.Combine(currentDir.FullName, "Utils", "kminstarm.exe");
            }
            else
            {
                _kmInstLocation = Path.Combine(currentDir.FullName, "Utils", "kminst32.exe");
            }

            LanguageCode = _localizationService.GetLocaleID(System.Globalization.CultureInfo.CurrentCulture);
            // These settings let files with malformed lines, repeated keys or repeated sections be
            // read instead of making ReadFile throw.
            IniParserConfiguration config = new IniParserConfiguration()
            {
                SkipInvalidLines = true,
                AllowDuplicateKeys = true,
                AllowDuplicateSections = true
            };
            IniParser = new FileIniDataParser(new IniDataParser(config));
        }

        /// <summary>
        /// Reads the models with dontClearOEM set, so the KX, GX and (KPDL) suffixes survive for
        /// the checks below; the first model's suffix decides the family, and any other ending
        /// falls through to the PCL name.
        /// </summary>
        public string GetName(string infFile)
        {
            var firstModel = GetModels(infFile, true).FirstOrDefault();
            if (firstModel.Name.EndsWith("KX"))
            {
                return "KX DRIVER";
            }
            else if (firstModel.Name.EndsWith("GX"))
            {
                return "GX DRIVER";
            }
            else if (firstModel.Name.EndsWith("(KPDL)"))
            {
                return "KPDL mini-driver";
            }
            else
            {
                return "PCL mini-driver";
            }
        }

        public string GetVersion(string infFile)
        {
            IniData ini = IniParser.ReadFile(infFile);

            var version = ini[VersionSection][DriverVerKey];
            if (version.Contains(","))
            {
                version = version.Split(',').LastOrDefault();
            }
            return version;
        }

        /// <summary>
        /// The first key of the Manufacturer section names the manufacturer, and the last
        /// comma-separated entry of its value is the suffix; for a key "M" with value "M,NTamd64",
        /// the models are read from section "M.NTamd64".
        /// </summary>
        public IEnumerable<DriverModelInfo> GetModels(string infFile, bool dontClearOEM = false)
        {
            List<DriverModelInfo> models = new List<DriverModelInfo>();
            IniData ini = IniParser.ReadFile(infFile);

            string manufacturerSection = ini[INFSectionManufacturer].FirstOrDefault().KeyName;
            manufacturerSection = manufacturerSection.Trim('"', ' ').Trim();

            string manufacturerModelSections = ini[INFSectionManufacturer].FirstOrDefault().Value.Split(',').LastOrDefault().Trim();

            string modelSection = manufacturerSection + "." + manufacturerModelSections;
            foreach (var model in ini[modelSection])
            {
                var modelName = model.KeyName;
                // The manufacturer name is used as a case-insensitive regex pattern, so every
                // occurrence of it is removed from the key before quotes and spaces are trimmed.
                modelName = Regex.Replace(modelName, manufacturerSection, "", RegexOptions.IgnoreCase).Trim('"', ' ').Trim();
                if (!dontClearOEM)
                {
                    // Removing the family suffixes makes variants of one model produce the same
                    // name, so they merge in the duplicate check that follows.
                    modelName = modelName.Replace("KX", "").Replace("GX", "").Replace("(KPDL)", "").Trim('"', ' ').Trim();
                }
                // When names repeat, the first entry wins; its install section is the first
                // comma-separated part of the entry's value, and that section's DataFile key
                // supplies the data file.
                if (!models.Any(x => x.Name.Equals(modelName)))
                {
                    var modelInstallSection = model.Value.Split(',').FirstOrDefault();
                    var modelDataFile = ini[modelInstallSection][DataFileKey];
                    models.Add(new DriverModelInfo(modelName, modelDataFile));
                }
            }
            return models;
        }

        public string GetDataFile(string infFile, string modelName)
        {
            // Matches against the cleaned names from GetModels, so modelName must be given without
            // manufacturer or family suffix, and the comparison is case-sensitive.
            var model = GetModels(infFile).FirstOrDefault(x => x.Name.Equals(modelName));
            if (model == null)
            {
                throw new KeyNotFoundException();
            }
            return model.DataFile;
        }

        public string GetDataFileFullPath(string infFile, string modelName)
        {
            var dataFile = GetDataFile(infFile, modelName);
            // The last character of the data file name becomes a wildcard, so "D.XML" searches for
            // "D.XM*" in the INF's folder and also finds a compressed "D.XM_"; the first match is
            // taken.
            var datafilePath = Directory.EnumerateFiles(Path.GetDirectoryName(infFile), dataFile.Substring(0, dataFile.Length -1) + "*").FirstOrDefault();
            // A trailing underscore marks a compressed file, which is expanded in place by cmd's
            // expand /r; the call waits for it to finish, and the returned path is then rebuilt
            // with an .xml extension beside the source.
            if (datafilePath.EndsWith("_"))
            {
                var extractArgs = new string[] { "/c", "expand", "\"" + datafilePath + "\"", "/r" };

                var extractProcess = CreateProcess("cmd.exe", string.Join(" ", extractArgs));
                extractProcess.Start();
                extractProcess.WaitForExit();
                extractProcess.Dispose();

                datafilePath = Path.Combine(Path.GetDirectoryName(datafilePath), Path.GetFileNameWithoutExtension(datafilePath) + ".xml");
            }
            else
            {
                // An uncompressed data file has its read-only attribute cleared before its path is
                // returned.
                var fileInfo = new FileInfo(datafilePath);
                fileInfo.IsReadOnly = false;
            }
            return datafilePath;
        }

        /// <summary>
        /// Resolves the INF path from the PNF file first, then looks the device up in that INF.
        /// </summary>
        public async Task<string> GetFullModelNameViaPNF(Printer device, string pnfLocation, bool isUnique = false)
        {
            var infLocation = GetInfLocation(pnfLocation);
            var fullModelName = await GetFullModelName(device, infLocation, isUnique);
            return fullModelName;
        }

        /// <summary>
        /// Precedence for the Inf key: the language section, then Private.x64 on 64-bit systems,
        /// then Private.InfARM64 on ARM, and finally plain Private; the value is stripped of quotes
        /// and leading dots and backslashes and then joined to the PNF's folder, so
        /// "\"..\\KX.inf\"" becomes "&lt;pnf folder&gt;\KX.inf".
        /// </summary>
        public string GetInfLocation(string pnfLocation)
        {
            Log.Information("Retrieving INF location from {PnfLocation}", pnfLocation);
            try
            {
                IniData data = IniParser.ReadFile(pnfLocation);
                var infLocation = data[PnfSectionPrivate][InfKey];
                var pnfPrivateLangsSection = $"{PnfSectionPrivate}.{LanguageCode.ToString().PadLeft(4, '0')}";

                infLocation = data[pnfPrivateLangsSection][InfKey];
                if (infLocation == null)
                {
                  
                    if (_systemUtility.Is64Bit)
                    {
                        infLocation = data[PnfSectionPrivateX64][InfKey];
                    }

                    if (_systemUtility.IsArm)
                    {
                        if (infLocation == null)
                        {
                            infLocation = data[PnfSectionPrivateArm][InfKey];
                        }
                        
                        if (infLocation != null)
                        {
                            infLocation = infLocation.Trim('\\', '\"');
                            infLocation = infLocation.TrimStart('.','\\');
                            infLocation = Path.Combine(Path.GetDirectoryName(pnfLocation), infLocation);

                            // On ARM, the INF path is returned early only if the file really
                            // exists next to the PNF.
                            if (File.Exists(infLocation))
                            {
                                Log.Information("Finished retrieving INF location: {InfLocation}", infLocation);
                                return infLocation;
                            }
                            // When the ARM entry points to a missing file, the plain Private entry
                            // is used and normalized below.
                            infLocation = data[PnfSectionPrivate][InfKey];
                        }
                    }
                }

                if (infLocation == null)
                {
                    infLocation = data[PnfSectionPrivate][InfKey];
                }

                // Quotes and backslashes are trimmed from both ends first, and leading dots and
                // backslashes second, so any relative prefix is dropped before the path is
                // combined.
                infLocation = infLocation.Trim('\\', '\"');
                infLocation = infLocation.TrimStart('.', '\\');
                infLocation = Path.Combine(Path.GetDirectoryName(pnfLocation), infLocation);

                Log.Information("Finished retrieving INF location: {InfLocation}", infLocation);
                return infLocation;
            }
            catch(Exception ex)
            {
                Log.Error(ex, "Error while retrieving INF location from {PnfLocation}", pnfLocation);
                throw;
            }
        }

        /// <summary>
        /// Picks the Manufacturer suffix containing "amd64", "arm64" or "x86" to match the system
        /// (ARM falls back to the last entry), and prefixes the first, untrimmed entry to form the
        /// model section name.
        /// </summary>
        private async Task<string> GetFullModelName(Printer device, string infLocation, bool isUnique = false)
        {
            Log.Information("Retrieving Full Model Name of {Device} from {InfLocation}", device.Name, infLocation);
            try
            {
                IniData ini = IniParser.ReadFile(infLocation);

                var manufactureValue = ini[INFSectionManufacturer].FirstOrDefault().Value.Split(',');

                var modelSecSrc = manufactureValue.Last();

                if (_systemUtility.Is64Bit)
                {
                    modelSecSrc = manufactureValue.FirstOrDefault(x => x.Contains("amd64"));
                }
                else if (_systemUtility.IsArm)
                {
                    modelSecSrc = manufactureValue.FirstOrDefault(x => x.Contains("arm64"));
                    if (modelSecSrc == null) {
                        modelSecSrc = manufactureValue.Last();
                    }
                }
                else
                {
                    modelSecSrc = manufactureValue.FirstOrDefault(x => x.Contains("x86"));
                }

                modelSecSrc = modelSecSrc.Trim();

                modelSecSrc = manufactureValue.First() + "." + modelSecSrc;
                Log.Information("Model section used is {ModelSection}", modelSecSrc);

                // Takes the first key whose text contains the device name as a case-sensitive
                // substring, so a short device name can match a longer model name that starts or
                // ends with it.
                var modelSecDef = ini[modelSecSrc].FirstOrDefault(x => x.KeyName.Contains(device.Name));
                if (modelSecDef == null)
                {
                    Log.Error("Cannot find {Device} in {InfLocation}", device.Name, infLocation);
                    throw new KeyNotFoundException();
                }
                
                var printerName = modelSecDef.KeyName;
                printerName = printerName.Trim('\\', '\"');

                var newPrinterName = printerName;
                if(isUnique)
                {
                    // Only the first comma-separated field of each installed entry is compared,
                    // with quotes removed.
                    var existingPrintersModels = (await GetDriversList()).Select(x => x.Split(',')[0].Replace("\"", "")).ToList();

                    int counter = 0;

                    // Numbers are tried upward from 1; with "P" and "P (1)" already installed, "P
                    // (1)" is skipped and "P (2)" is returned.
                    while (existingPrintersModels.Contains(newPrinterName))
                    {
                        newPrinterName = $"{printerName} ({++counter})";

                        if(!existingPrintersModels.Contains(newPrinterName))
                        {
                            break;
                        }
                    }
                }

                Log.Information("Finished retrieving Full model name {FullModelName}", printerName);
                return newPrinterName;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while retrieving full model name of {Device} from {InfLocation}", device.Name, infLocation);
                throw;
            }
        }

        /// <summary>
        /// Applies the same numbering scheme as GetFullModelName to any given name: the name
        /// unchanged if it is free, or else the first free "name (n)".
        /// </summary>
        public async Task<string> GetUniquePrinterName(string printerName)
        {
            var existingPrintersModels = (await GetDriversList()).Select(x => x.Split(',')[0].Replace("\"", "")).ToList();
            var newPrinterName = printerName;

            int counter = 0;

            while (existingPrintersModels.Contains(newPrinterName))
            {
                newPrinterName = $"{printerName} ({++counter})";

                if (!existingPrintersModels.Contains(newPrinterName))
                {
                    break;
                }
            }
            return newPrinterName;
        }

        /// <summary>
        /// Runs the tool's ENUMDEVICES command for the Printer category synchronously and wraps the
        /// result in an already-completed task; Clean in the finally block runs on both success and
        /// failure.
        /// </summary>
        private Task<IEnumerable<string>> GetDriversList()
        {
            KmToolsFunctions kmTools = new KmToolsFunctions(_kmInstLocation, "KmInst");

            try
            {
                var taskCompletionSource = new TaskCompletionSource<IEnumerable<string>>();

                string options = @"ENUMDEVICES -i """" -c ""Printer""";
                string[] outWords = new string[0];

                kmTools.ProcessCommand(options, ref outWords);

                // Keeps only the first comma-separated field of each output line.
                IEnumerable<string> fullModelNames = outWords.Select(x => x.Split(',')[0]);

                taskCompletionSource.SetResult(fullModelNames);
                return taskCompletionSource.Task;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error whie retrieving drivers list");
            }
            finally
            {
                kmTools.Clean();
            }
            // On failure an empty list is handed back, so callers see no installed printers.
            return Task.FromResult(Enumerable.Empty<string>());
        }

        /// <summary>
        /// The keys match the family names GetName returns, plus a fax entry; a known name is
        /// searched for under ActualLocation, including all subfolders, and the first hit is
        /// returned, so both an unknown name and a missing file give null.
        /// </summary>
        public string GetEntryPoint(Driver driver)
        {
            Dictionary<string, string> pnfMap = new Dictionary<string, string>
            {
                { "KX DRIVER", "KX.pnf" },
                { "GX DRIVER", "GX.pnf" },
                { "KPDL mini-driver", "KPDL.pnf" },
                { "PCL mini-driver", "PCL.pnf" },
                { "FAX Driver", "FAX.pnf" }
            };

            if (pnfMap.TryGetValue(driver.Name, out string pnfFileName))
            {
                var pnfFile = Directory.GetFiles(driver.ActualLocation, pnfFileName, SearchOption.AllDirectories).FirstOrDefault();
                return pnfFile;
            }

            return null;
        }

        /// <summary>
        /// True only when the Default section's EnableDuplex value is exactly "1"; a missing key or
        /// any other value gives false, while read errors are logged and rethrown.
        /// </summary>
        public bool GetEnableDuplex(string pnfLocation)
        {
            Log.Information("Retrieving Duplex value from {PnfLocation}", pnfLocation);
            try
            {
                IniData ini = IniParser.ReadFile(pnfLocation);
                var enableDuplex = ini[PnfSectionDefault][EnableDuplex] == "1";
                return enableDuplex;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while retrieving Duplex value from {PnfLocation}", pnfLocation);
                throw;
            }
        }

        /// <summary>
        /// Builds the process without starting it; it runs with no shell and no window, and the
        /// caller starts, waits on and disposes it.
        /// </summary>
        private Process CreateProcess(string filename, string arguments = "")
        {
            var process = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo(filename, arguments);
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = false;
            process.EnableRaisingEvents = true;
            process.StartInfo = startInfo;
            return process;
        }
    }
}
