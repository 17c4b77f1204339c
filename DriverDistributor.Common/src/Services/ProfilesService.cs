/*
 * Reads printer profiles from a driver's setup data file and its Kcinst.str strings file, and
 * imports profiles into a printer through the PostInstCore tool. ListProfiles parses the setup INI
 * for numbered profile entries, filters them by the printer name and resolves their names,
 * descriptions and KXP file through the English or Japanese strings section.
 * ExtractProfilesFromCustomKXPFile and ImportProfile run PROFILE commands through KmToolsFunctions
 * and clean it up afterwards. When an import response lacks the success text, ImportProfile finds
 * the profile's key in Kcinst.str and retries with the name and file from the other language
 * section.
 */
using DriverDistributor.Common.Models;
using DriverDistributor.Localization;
using IniParser;
using IniParser.Model.Configuration;
using IniParser.Parser;
using KmToolsWrapper;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace DriverDistributor.Common.Services
{
    /// <summary>
    /// Profiles managing service from KM TOOLS CORE
    /// </summary>
    public class ProfilesService : IProfilesService
    {
        private string _kmToolsLocation;
        public string KmToolsLocation { get { return _kmToolsLocation; } set { _kmToolsLocation = value; } }

        private FileIniDataParser _iniParser;
        public FileIniDataParser IniParser { get { return _iniParser; } set { _iniParser = value; } }

        private const string PROFILES_SECTION = "Profile";
        private const string PROFILES_SECTION_JP = "Profile.0011";
        private const string KEYDATA_KXPNAME = "ProfKxpName";
        private const string KEYDATA_PRFNAME = "ProfName";
        private const string KEYDATA_PRFDESC = "ProfDesc";
        private const string KEYDATA_PRFMODEL = "ProfModel";
        private const string KEYDATA_PRFNOTMODEL = "ProfNotModel";

        private const string STRINGS_FG = "Strings.u.0009";
        private const string STRINGS_JP = "Strings.u.0011";

        /// <summary>
        /// Instantiate the service
        /// </summary>
        public ProfilesService()
        {
            // The tool path follows the process bitness: Utils\PostInstCore64.exe or
            // Utils\PostInstCore32.exe beside this assembly.
            string location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            KmToolsLocation = CommonUtility.Is64Bit ? Path.Combine(location, "Utils", "PostInstCore64.exe") : Path.Combine(location, "Utils", "PostInstCore32.exe");
            // The parser skips invalid lines and accepts duplicate keys and sections, so irregular
            // driver INI files still load.
            IniParser = new FileIniDataParser(new IniDataParser(new IniParserConfiguration() { SkipInvalidLines = true, AllowDuplicateKeys = true, AllowDuplicateSections = true }));
        }

        /// <summary>
        /// List the supported Profiles from the current driver
        /// </summary>
        /// <param name="driver">Driver to check it's Profiles</param>
        /// <param name="printerName">Name of the printer to check compatibility</param>
        /// <returns>List of Profiles</returns>
        public IEnumerable<Profile> ListProfiles(Driver driver, string printerName)
        {
            // Searches the driver's Utility\PostInst tree for the first KcInst32.dat; with no
            // match the path is null and the overload below throws FileNotFoundException.
            var setupFile = Directory.GetFiles(Path.Combine(driver.ActualLocation, "Utility", "PostInst"), "KcInst32.dat", SearchOption.AllDirectories).FirstOrDefault();

            return ListProfiles(setupFile, printerName);
        }

        /// <summary>
        /// List the supported Profiles from the current driver
        /// </summary>
        /// <param name="fileLocation">Location of the driver's setup data file</param>
        /// <param name="printerName">Name of the printer to check compatibility</param>
        /// <returns>List of Profiles</returns>
        public IEnumerable<Profile> ListProfiles(string fileLocation, string printerName)
        {
            var profileList = new List<Profile>();
            // A "(J)" in the printer name selects the Japanese profile section and, in GetString,
            // the Japanese strings section.
            bool isJP = printerName.Contains("(J)");
            string profilesSection = isJP ? PROFILES_SECTION_JP : PROFILES_SECTION;

            if (!File.Exists(fileLocation)) { throw new FileNotFoundException(fileLocation + " doesn't exists."); }

            try
            {
                var data = IniParser.ReadFile(fileLocation);

                // A Japanese setup file with a KXVersion key in Setup reads the plain Profile
                // section instead, while isJP still selects the Japanese strings; the single &
                // evaluates both sides.
                if (isJP & data.Sections["Setup"]?.FirstOrDefault(x => x.KeyName == "KXVersion") != null)
                {
                    profilesSection = PROFILES_SECTION;
                }

                string stringFile = Path.Combine(Path.GetDirectoryName(fileLocation), "Kcinst.str");

                // Names, descriptions and the KXP file name are keys into this strings file, so
                // without it no profile can be resolved.
                if (!File.Exists(stringFile)) { throw new FileNotFoundException("Cannot find Kcinst.str"); }

                // One KXP file name is shared by every profile in the section.
                string kxpName = data[profilesSection][KEYDATA_KXPNAME];

                // Profiles are numbered from 1: ProfName1, ProfDesc1, ProfModel1 and
                // ProfNotModel1, then 2, and so on.
                int iteration = 1;

                while (true)
                {
                    try
                    {
                        string profName = data[profilesSection][KEYDATA_PRFNAME + iteration];
                        string profDesc = data[profilesSection][KEYDATA_PRFDESC + iteration];

                        string profModel = data[profilesSection][KEYDATA_PRFMODEL + iteration];
                        string profNotModel = data[profilesSection][KEYDATA_PRFNOTMODEL + iteration];

                        // The first number with an empty or absent name or description ends the
                        // scan, so a gap in the numbering hides every later profile.
                        if (string.IsNullOrEmpty(profName) || string.IsNullOrEmpty(profDesc)) { break; }

                        List<string> profModels = null;

                        // An entry with neither a model list nor an exclusion list is skipped
                        // rather than offered for every printer.
                        if (string.IsNullOrEmpty(profModel) && string.IsNullOrEmpty(profNotModel))
                        {
                            iteration++;
                            continue;
                        }

                        if (!string.IsNullOrEmpty(profModel))
                        {
                            // ProfModel wins when both lists are set; the profile is kept if any
                            // listed model is a substring of the printer name, e.g. "A100, B200"
                            // keeps it for "A100 KX" and drops it for "C300 KX".
                            var models = profModel.Split(',').Select(x => x.Trim()).ToList();

                            if (!models.Any(x => printerName.Contains(x)))
                            {
                                iteration++;
                                continue;
                            }

                            profModels = models;
                        }
                        else
                        {
                            // With an exclusion list the profile is dropped when any entry is a
                            // substring of the printer name; otherwise the exclusion list itself
                            // is stored as Models.
                            var notModels = profNotModel.Split(',').Select(x => x.Trim()).ToList();

                            if (notModels.Any(x => printerName.Contains(x)))
                            {
                                iteration++;
                                continue;
                            }

                            profModels = notModels;
                        }

                        // The KXP path is the strings file's directory joined with the file name
                        // looked up in the strings section; each GetString call parses the strings
                        // file again.
                        profileList.Add(new Profile()
                        {
                            Name = GetString(stringFile, profName, isJP),
                            Description = GetString(stringFile, profDesc, isJP),
                            FileLocation = Path.Combine(Path.GetDirectoryName(stringFile), GetString(stringFile, kxpName, isJP)),
                            Models = profModels
                        });

                        iteration++;
                    }
                    catch
                    {
                        // Any error while resolving one entry, such as a key missing from the
                        // strings section, ends the scan and keeps the profiles found so far.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the numbered loop, including a missing Kcinst.str, are logged and
                // rethrown to the caller.
                Log.Error(ex, "Error while retrieving Profiles from {FileLocation}", fileLocation);
                throw;
            }

            return profileList;
        }

        /// <summary>
        /// Extracts profiles from a customizable KXP file.
        /// </summary>
        public IEnumerable<Profile> ExtractProfilesFromCustomKXPFile(string fileLocation, CancellationToken cancellationToken)
        {
            // Cancellation is checked only before the tool runs and after its output is read, not
            // while the command runs.
            if (cancellationToken.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }

            if (!File.Exists(fileLocation))
            {
                throw new FileNotFoundException(fileLocation + " doesn't exists.");
            }

            KmToolsFunctions kmTools = new KmToolsFunctions(KmToolsLocation, "KmTools");

            try
            {
                string cmd = "PROFILE" + " -kxpfile \"" + fileLocation + "\" -GETLIST";
                string[] output = new string[] { };

                // ProcessCommand fills output with the tool's lines; the exit code is only logged.
                int exit = kmTools.ProcessCommand(cmd, ref output);

                Log.Information("Listing Profiles: Command: {Command} ===== Returns: {Response} ===== ExitCode: {ExitCode}", cmd, output, exit);
               
                // The projection is deferred: each enumeration by the caller trims spaces and then
                // quotes from every line and builds new Profile objects, all checked and pointing
                // to the same KXP file.
                var profiles = output.Select(x => x.Trim()).Select(x => x.Trim('"')).Select(x =>
                new Profile()
                    {
                        Name = x,
                        Description = Resource.CUSTOM_PROFILE,
                        FileLocation = fileLocation,
                        IsChecked = true
                    });

                if (cancellationToken.IsCancellationRequested)
                {
                    throw new OperationCanceledException();
                }

                return profiles;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while retrieving Profiles from {FileLocation}", fileLocation);
                throw;
            }
            finally
            {
                // The tool helper is cleaned up on success, failure and cancellation alike.
                kmTools.Clean();
            }
        }

        /// <summary>
        /// Imports (and enables) de Profile to the target device
        /// </summary>
        /// <param name="profile">Profile to import</param>
        /// <param name="printerName">Name of the target printer</param>
        /// <returns>True if success, False otherwise</returns>
        public bool ImportProfile(Profile profile, string printerName)
        {
            // Each import gets its own name with a new Guid, unlike the fixed name used for
            // listing.
            KmToolsFunctions kmTools = new KmToolsFunctions(KmToolsLocation, $"KmTools-{Guid.NewGuid()}");

            try
            {
                var cmd = "PROFILE" + " -IMPORT" + " -p \"" + printerName + "\"" + " -kxpfile \"" + profile.FileLocation + "\" -profile \"" + profile.Name + "\"";

                var response = string.Empty;
                int exit = kmTools.ProcessCommand(cmd, ref response);

                Log.Information("Setting Profile: Command: {Command} ===== Returns: {Response} ===== ExitCode: {ExitCode}", cmd, response, exit);

                // Success is judged only by the response containing "PROFILE successful"; the exit
                // code is logged but not checked.
                var success = response.Contains("PROFILE successful");

                // Sometimes, JP is not able to import profiles with english names, so we can use Japanese profiles based on the OS setting
                if (!success)
                {
                    Log.Warning("Using localized Profile Names for installation, based on system's region settings.");

                    string kxpDir = Path.GetDirectoryName(profile.FileLocation);
                    string stringFile = Path.Combine(kxpDir, "Kcinst.str");

                    // The fallback finds which strings key holds the profile's display name, then
                    // reads that key and ProfFile from the other language section; e.g. a name
                    // found under ProfName2 in Strings.u.0009 is retried with ProfName2 and
                    // ProfFile from Strings.u.0011.
                    var (profileId, prevStringIdentifier) = GetProfileIdStringIdentifier(profile, stringFile);

                    // If either lookup fails, the first result, false, is returned without a
                    // retry.
                    if (profileId == null || prevStringIdentifier == null) { return success; }

                    Log.Information("Profile ID: {profileId}", profileId);
                    Log.Information("Previous String Identifier: {prevStringIdentifier}", prevStringIdentifier);

                    var profName = GetOtherLanguageString(stringFile, profileId, prevStringIdentifier);
                    var profFile = GetOtherLanguageString(stringFile, "ProfFile", prevStringIdentifier);

                    if (profFile == null || profName == null) { return success; }

                    // The translated KXP file name is taken relative to the original KXP file's
                    // directory.
                    profFile = Path.Combine(kxpDir, profFile);

                    cmd = "PROFILE" + " -IMPORT" + " -p \"" + printerName + "\"" + " -kxpfile \"" + profFile + "\" -profile \"" + profName + "\"";

                    response = string.Empty;
                    exit = kmTools.ProcessCommand(cmd, ref response);

                    Log.Information("Setting Profile: Command: {Command} ===== Returns: {Response} ===== ExitCode: {ExitCode}", cmd, response, exit);

                    success = response.Contains("PROFILE successful");
                }

                return success;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while setting Profile {Profile} to {Printer}", profile.Name, printerName);
                throw;
            }
            finally
            {
                kmTools.Clean();
            }
        }

        private static string GetOtherStringsSection(string stringsSection)
        {
            // Every section other than Strings.u.0011 maps to it, and Strings.u.0011 maps back to
            // Strings.u.0009.
            if (stringsSection != STRINGS_JP)
            {
                return STRINGS_JP;
            }

            return STRINGS_FG;
        }

        /// <summary>
        /// Scans all sections and keys in file order and returns the first key whose quote-trimmed
        /// value equals the profile name exactly, with its section name; with no match both are
        /// null.
        /// </summary>
        private (string,string) GetProfileIdStringIdentifier(Profile profile, string stringLocation)
        {
            var profileName = profile.Name;
            string profileId = null;
            string prevStringIdentifier = null;

            using (FileStream iniStream = new FileStream(stringLocation, FileMode.Open, FileAccess.Read))
            using (StreamReader iniStreamReader = new StreamReader(iniStream))
            {
                var data = IniParser.ReadFile(stringLocation);

                foreach (var section in data.Sections)
                {
                    foreach (var key in data[section.SectionName])
                    {
                        var translatedText = key.Value.Trim('"');

                        if (profileName == translatedText)
                        {
                            profileId = key.KeyName;
                            prevStringIdentifier = section.SectionName;

                            return (profileId, prevStringIdentifier);
                        }
                    }
                }
            }

            return (profileId, prevStringIdentifier);
        }

        private string GetOtherLanguageString(string stringLocation, string keyName, string stringSection)
        {
            var localizedSection = GetOtherStringsSection(stringSection);

            // Percent signs are trimmed as in GetString, so a Kcinst-style %KEY% reference and a
            // bare key name both work.
            keyName = keyName.Trim('%');

            using (FileStream iniStream = new FileStream(stringLocation, FileMode.Open, FileAccess.Read))
            using (StreamReader iniStreamReader = new StreamReader(iniStream))
            {
                var data = IniParser.ReadFile(stringLocation);

                // The null-conditional lookups give null for an absent section or key, which
                // ImportProfile treats as no retry.
                var translatedText = data[localizedSection]?[keyName]?.Trim('"');

                return translatedText;
            }
        }

        /// <summary>
        /// Gets a localized string
        /// </summary>
        /// <param name="iniLocation">Location from the INI file</param>
        /// <param name="keyName">Kcinst style name of the key (%key%)</param>
        /// <param name="isJP">Is it a JP device</param>
        /// <returns>English text, or Japanese text for JP devices</returns>
        private string GetString(string iniLocation, string keyName, bool isJP = false)
        {
            // Keys arrive as Kcinst references such as %PROF_NAME%; trimming the percent signs
            // gives PROF_NAME, looked up in the English or Japanese strings section.
            var stringSection = isJP ? STRINGS_JP : STRINGS_FG;

            keyName = keyName.Trim('%');

            using (FileStream iniStream = new FileStream(iniLocation, FileMode.Open, FileAccess.Read))
            using (StreamReader iniStreamReader = new StreamReader(iniStream))
            {
                var data = IniParser.ReadFile(iniLocation);

                // There is no null check here, so a lookup that yields null throws, which the
                // inner catch in ListProfiles turns into the end of its scan.
                var translatedText = data[stringSection][keyName].Trim('"');

                return translatedText;
            }
        }
    }
}
