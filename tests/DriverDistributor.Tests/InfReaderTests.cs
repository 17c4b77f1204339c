/*
 * Checks INFReader against INF and PNF files written to a temporary folder: describing a driver
 * package from its INF, finding the PNF entry point and the INF it names, and building printer
 * names. The last test places a fake installer tool that prints a list of installed printers, so
 * name collisions can be tested. The Tools collection keeps tests that place or remove that shared
 * tool from running at the same time.
 */
using System.Linq;
using System.Threading.Tasks;
using DriverDistributor.Common.Models;
using DriverDistributor.Common.Services;
using Xunit;

namespace DriverDistributor.Tests
{
    [Collection("Tools")]
    public class InfReaderTests
    {
        /// <summary>
        /// An INF with a DriverVer line and two models, each mapped to an install section that
        /// names its XML data file.
        /// </summary>
        private const string Inf = @"[Version]
Signature=""$Windows NT$""
DriverVer=05/01/2024,8.4.1.2

[Manufacturer]
""Example""=Example,NTamd64

[Example.NTamd64]
""Example Printer 100 KX""=P100_INST,USBPRINT\ExampleP100
""Example Printer 200 KX""=P200_INST,USBPRINT\ExampleP200

[P100_INST]
DataFile=P100.XML

[P200_INST]
DataFile=P200.XML
";

        /// <summary>
        /// A PNF with a generic Private section, a language section, a platform section and a
        /// Default section that turns duplex on.
        /// </summary>
        private const string Pnf = @"[Private]
Inf=.\Generic.inf

[Private.0009]
Inf=.\KX.inf

[Private.x64]
Inf=.\KX64.inf

[Default]
EnableDuplex=1
";

        /// <summary>
        /// Each test gets a fresh reader over real localization and system services.
        /// </summary>
        private static INFReader NewReader() => new INFReader(new LocalizationService(), new SystemUtility());

        [Fact]
        public void DescribesAPackageFromItsInf()
        {
            using (var files = new TestFiles())
            {
                var inf = files.Write("KX.inf", Inf);
                files.Write("P200.XML", "<model/>");
                var reader = NewReader();

                // The package name is KX DRIVER, and the version is the part of DriverVer after
                // the date.
                Assert.Equal("KX DRIVER", reader.GetName(inf));
                Assert.Equal("8.4.1.2", reader.GetVersion(inf));
                var models = reader.GetModels(inf).ToList();
                // The manufacturer and the family marker are stripped from the model names.
                Assert.Equal(new[] { "Printer 100", "Printer 200" }, models.Select(m => m.Name));
                Assert.Equal("P100.XML", models[0].DataFile);
                // A data file is looked up by the short model name, and GetDataFileFullPath places
                // it in the INF's folder.
                Assert.Equal("P200.XML", reader.GetDataFile(inf, "Printer 200"));
                Assert.Equal(System.IO.Path.Combine(files.Root, "P200.XML"), reader.GetDataFileFullPath(inf, "Printer 200"));
                // An unknown model throws KeyNotFoundException rather than returning null.
                Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => reader.GetDataFile(inf, "Printer 300"));
            }
        }

        [Fact]
        public void FindsTheEntryPointTheInfItNamesAndTheDuplexDefault()
        {
            using (var files = new TestFiles())
            {
                var pnf = files.Write("Drivers/KX.pnf", Pnf);
                var reader = NewReader();

                // GetEntryPoint finds the PNF in a subfolder for the matching driver name, and
                // gives null for a name with none.
                Assert.Equal(pnf, reader.GetEntryPoint(new Driver { Name = "KX DRIVER", ActualLocation = files.Root }));
                Assert.Null(reader.GetEntryPoint(new Driver { Name = "Other", ActualLocation = files.Root }));
                // The language section (Private.0009 for English) wins over the platform one.
                Assert.Equal(System.IO.Path.Combine(files.Root, "Drivers", "KX.inf"), reader.GetInfLocation(pnf));
                // EnableDuplex=1 under Default reads as true; a PNF without it reads as false.
                Assert.True(reader.GetEnableDuplex(pnf));

                // Without a language section the x64 section wins over the generic one, and the
                // quotes around its file name are dropped.
                var noLanguage = files.Write("Other.pnf", "[Private]\nInf=.\\Generic.inf\n[Private.x64]\nInf=\"KX64.inf\"\n");
                Assert.Equal(System.IO.Path.Combine(files.Root, "KX64.inf"), reader.GetInfLocation(noLanguage));
                Assert.False(reader.GetEnableDuplex(noLanguage));
            }
        }

        [Fact]
        public async Task GivesTheFullModelNameAndAPrinterNameNotYetTaken()
        {
            using (var files = new TestFiles())
            {
                files.Write("Generic.inf", Inf);
                var pnf = files.Write("KX.pnf", "[Private]\nInf=.\\Generic.inf\n");
                // The tool name depends on the architecture, so the test places or removes the
                // same tool the reader would run.
                var tool = new SystemUtility().IsArm ? "kminstarm.exe" : "kminst64.exe";
                var reader = NewReader();
                var device = new Printer { Name = "Printer 200" };

                // With no tool there is no printer list, so names come back unchanged.
                TestFiles.RemoveTool(tool);
                Assert.Equal("Office", await reader.GetUniquePrinterName("Office"));
                // The full model name is read through the INF the PNF names, and true asks for a
                // name that is not yet taken.
                Assert.Equal("Example Printer 200 KX", await reader.GetFullModelNameViaPNF(device, pnf, true));

                // The fake tool prints name and port lines, one of them quoted; Office and Office
                // (1) are both taken.
                TestFiles.PlaceTool(tool, "printf '\"Office\",USB001\\r\\nOffice (1),LPT1\\r\\nExample Printer 200 KX,USB002\\r\\n'");
                try
                {
                    // Office (1) is already taken, so numbering goes on to Office (2).
                    Assert.Equal("Office (2)", await reader.GetUniquePrinterName("Office"));
                    Assert.Equal("Example Printer 200 KX (1)", await reader.GetFullModelNameViaPNF(device, pnf, true));
                    // Without the flag the taken name is returned as it is.
                    Assert.Equal("Example Printer 200 KX", await reader.GetFullModelNameViaPNF(device, pnf));
                    await Assert.ThrowsAsync<System.Collections.Generic.KeyNotFoundException>(() => reader.GetFullModelNameViaPNF(new Printer { Name = "Printer 300" }, pnf));
                }
                finally
                {
                    // Removed in finally so a failed check does not leave the tool behind for
                    // other tests.
                    TestFiles.RemoveTool(tool);
                }
            }
        }
    }
}
