/*
 * Builds a driver package in a scratch folder and checks how PluginService and ProfilesService
 * read it. The package is a plug-in and profile list plus its string table. The constructor writes
 * the same package and Driver for every test, and Dispose deletes it. The installer tools are
 * shell scripts placed beside the assembly under the names the services pick for this host. Each
 * test that places a tool removes it in a finally block.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using DriverDistributor.Common.Models;
using DriverDistributor.Common.Services;
using DriverDistributor.Localization;
using Xunit;

namespace DriverDistributor.Tests
{
    [Collection("Tools")]
    public class PluginsAndProfilesTests : IDisposable
    {
        /// <summary>
        /// Package list: PlugModelN holds comma-separated models, %NAME% values are looked up in
        /// Str, and Plugin.0011 is the language section the Japanese case reads. Printer 200
        /// appears only under plug-in 1, and profile 3 names neither models nor excluded models.
        /// </summary>
        private const string Dat = @"[Setup]
Version=1

[Plugin]
PluginCount=2
SourcePath=Plugins\32bit
PlugName1=%PlugName1%
PlugDesc1=%PlugDesc1%
PlugFile1=Stamp.dl_
PlugModel1=Printer 100, Printer 200
PlugParam1=-quiet
PlugName2=%PlugName2%
PlugDesc2=%PlugDesc2%
PlugFile2=Missing.dll
PlugModel2=Printer 100

[Plugin.0011]
PluginCount=1
SourcePath=Plugins\32bit
PlugName1=%PlugName1%
PlugDesc1=%PlugDesc1%
PlugFile1=Stamp.dll
PlugModel1=Printer 100 (J)

[Profile]
ProfKxpName=%ProfFile%
ProfName1=%ProfName1%
ProfDesc1=%ProfDesc1%
ProfModel1=Printer 100
ProfName2=%ProfName2%
ProfDesc2=%ProfDesc2%
ProfNotModel2=Printer 100
ProfName3=%ProfName1%
ProfDesc3=%ProfDesc1%
";

        /// <summary>
        /// One section per language code; the tests expect the surrounding quotes to be dropped, so
        /// PlugName1 reads as Stamp.
        /// </summary>
        private const string Str = @"[Strings.u.0009]
PlugName1=""Stamp""
PlugDesc1=""Adds a stamp.""
PlugName2=""Ghost""
PlugDesc2=""Has no file.""
ProfFile=""Eco.kxp""
ProfName1=""Eco""
ProfDesc1=""Saves toner.""
ProfName2=""Draft""
ProfDesc2=""Fast.""

[Strings.u.0011]
PlugName1=""Stamp JP""
PlugDesc1=""Adds a stamp (JP).""
ProfFile=""EcoJP.kxp""
ProfName1=""Eco JP""
";

        private static readonly SystemUtility System = new SystemUtility();
        /// <summary>
        /// These names must match what the services launch on this host, or PlaceTool writes a
        /// script that is never run.
        /// </summary>
        private static readonly string PluginTool = System.IsArm ? "PostInstCoreARM.exe" : "PostInstCore64.exe";
        private static readonly string ProfileTool = System.Is64Bit ? "PostInstCore64.exe" : "PostInstCore32.exe";
        private readonly TestFiles _files = new TestFiles();
        private readonly Driver _driver;

        public PluginsAndProfilesTests()
        {
            // Turns the Windows separators in SourcePath into the host's, so the plug-in folder
            // resolves here.
            _files.Write("Utility/PostInst/KcInst32.dat", Dat.Replace('\\', Path.DirectorySeparatorChar));
            _files.Write("Utility/PostInst/Kcinst.str", Str);
            // Only Stamp's two files exist; Missing.dll is never written.
            _files.Write("Utility/PostInst/Plugins/32bit/Stamp.dl_", "");
            _files.Write("Utility/PostInst/Plugins/64bit/Stamp.dll", "");
            // ActualLocation is the package root; the services look under its Utility/PostInst
            // folder.
            _driver = new Driver { Name = "KX DRIVER", ActualLocation = _files.Root };
        }

        [Fact]
        public void ListsThePluginsOfAPackageForAPrinter()
        {
            var service = new PluginService(new LocalizationService(), System);

            // Printer 200 is listed only under plug-in 1, so exactly one plug-in comes back.
            var plugin = Assert.Single(service.RetrievePlugins(_driver, new Printer { Name = "Printer 200" }));
            Assert.Equal("Stamp", plugin.Name);
            Assert.Equal("Adds a stamp.", plugin.Description);
            Assert.Equal("-quiet", plugin.Parameter);
            // File holds the 32-bit source named in the list and the matching 64-bit file with a
            // .dll extension.
            Assert.Equal(new[] { Path.Combine("Plugins", "32bit", "Stamp.dl_"), Path.Combine("Plugins", "64bit", "Stamp.dll") }, plugin.File);
            // A model that no PlugModel entry names yields an empty list, not an exception.
            Assert.Empty(service.RetrievePlugins(_driver, new Printer { Name = "Printer 300" }));

            // A Japanese printer takes the language section of the older layout and its strings.
            var japanese = Assert.Single(service.RetrievePlugins(_driver, new Printer { Name = "Printer 100 (J)" }));
            Assert.Equal("Stamp JP", japanese.Name);
            Assert.Equal("ja", japanese.LanguageCode);

            Assert.Throws<FileNotFoundException>(() => service.RetrievePlugins(Path.Combine(_files.Root, "none.dat"), Path.Combine(_files.Root, "none.str"), new Printer { Name = "Printer 100" }));
        }

        [Fact]
        public void EnablesAPluginOnAPrinterThroughTheInstallerTool()
        {
            var service = new PluginService(new LocalizationService(), System);
            var plugin = _files.Write("plug.dll", "");
            // Makes %DD_TEST_PLUGINS% expand to the scratch folder that holds plug.dll.
            Environment.SetEnvironmentVariable("DD_TEST_PLUGINS", _files.Root);

            TestFiles.RemoveTool(PluginTool);
            // With no tool file the process cannot start, and the Win32Exception reaches the
            // caller.
            Assert.Throws<Win32Exception>(() => service.Enable("Office", plugin));

            // The tool answers 0 only for an absolute plug-in path, i.e. once %VARIABLES% are
            // expanded, and 7 otherwise.
            TestFiles.PlaceTool(PluginTool, "case \"$6\" in /*) printf 'PLUGINS \"0\"';; *) printf 'PLUGINS \"7\"';; esac");
            try
            {
                // Here $6 expands to an absolute path, so the tool prints 0 and Enable returns
                // true.
                Assert.True(service.Enable("Office", Path.Combine("%DD_TEST_PLUGINS%", "plug.dll")));
                // DD_TEST_NOTHING is not set, so the path is not absolute, the tool answers 7 and
                // Enable returns false.
                Assert.False(service.Enable("Office", Path.Combine("%DD_TEST_NOTHING%", "plug.dll")));
            }
            finally
            {
                TestFiles.RemoveTool(PluginTool);
            }
        }

        [Fact]
        public void ListsTheProfilesOfAPackageForAPrinter()
        {
            var service = new ProfilesService();

            // Printer 100 KX still matches profile 1, whose model is Printer 100, while profile 2
            // excludes that model.
            var eco = Assert.Single(service.ListProfiles(_driver, "Printer 100 KX"));
            Assert.Equal("Eco", eco.Name);
            Assert.Equal("Saves toner.", eco.Description);
            // FileLocation joins the PostInst folder with the ProfKxpName string, Eco.kxp.
            Assert.Equal(Path.Combine(_files.Root, "Utility", "PostInst", "Eco.kxp"), eco.FileLocation);
            Assert.Equal(new[] { "Printer 100" }, eco.Models);

            // Profile 2 is for every printer but Printer 100; profile 3 names no models at all.
            Assert.Equal(new[] { "Draft" }, service.ListProfiles(_driver, "Printer 200").Select(p => p.Name));
        }

        [Fact]
        public void ListsCustomKxpProfilesAndImportsOneWithTheLocalizedRetry()
        {
            var service = new ProfilesService();
            var kxp = _files.Write("custom.kxp", "");
            // GETLIST gets quoted names padded with spaces and CRLF. An import succeeds only when
            // the arguments hold EcoJP.kxp followed by "Eco JP", or mention Office.
            TestFiles.PlaceTool(ProfileTool,
                "case \"$*\" in *GETLIST*) printf '\"Office\"\\r\\n  \"Home\"  \\r\\n';;" +
                " *EcoJP.kxp*\"Eco JP\"*|*Office*) echo 'PROFILE successful';; *) echo 'PROFILE failed';; esac");
            try
            {
                var custom = service.ExtractProfilesFromCustomKXPFile(kxp, CancellationToken.None).ToList();
                // Names come back unquoted, trimmed and in listed order.
                Assert.Equal(new[] { "Office", "Home" }, custom.Select(p => p.Name));
                Assert.Equal(Resource.CUSTOM_PROFILE, custom[0].Description);
                Assert.Equal(kxp, custom[0].FileLocation);

                var eco = new Profile { Name = "Eco", FileLocation = Path.Combine(_files.Root, "Utility", "PostInst", "Eco.kxp") };
                // The first attempt passes Eco.kxp and "Eco" and fails, and the retry with the
                // 0011 strings, EcoJP.kxp and "Eco JP", succeeds.
                Assert.True(service.ImportProfile(eco, "Printer"));
                // Unknown fails and has no localized text to retry with.
                Assert.False(service.ImportProfile(new Profile { Name = "Unknown", FileLocation = eco.FileLocation }, "Printer"));
                // Draft has no Strings.u.0011 text, so there is nothing to retry with.
                Assert.False(service.ImportProfile(new Profile { Name = "Draft", FileLocation = eco.FileLocation }, "Printer"));
            }
            finally
            {
                TestFiles.RemoveTool(ProfileTool);
            }
            // A missing .kxp file throws even with no tool in place.
            Assert.Throws<FileNotFoundException>(() => service.ExtractProfilesFromCustomKXPFile(Path.Combine(_files.Root, "none.kxp"), CancellationToken.None));
        }

        public void Dispose() => _files.Dispose();
    }
}
