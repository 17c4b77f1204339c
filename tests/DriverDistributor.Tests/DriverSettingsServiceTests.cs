/*
 * Exercises the three driver settings services, each pointed at a driver data file written to a
 * temporary folder: a KX XML model file, a PCL .gpd feature list and a KPDL .ppd file. Each test
 * reads the settings, the options and the current values the service parses from its file. The PCL
 * and KPDL tests then write values and read them back. xUnit builds a new class instance for each
 * test, so every test gets its own TestFiles, which Dispose removes afterwards.
 */
using System;
using System.Linq;
using DriverDistributor.Common.Models.DriverSettings;
using DriverDistributor.Common.Services.DriverSettings;
using Xunit;

namespace DriverDistributor.Tests
{
    public class DriverSettingsServiceTests : IDisposable
    {
        /// <summary>
        /// In this model file the second paper source item lacks a ValueID, and RAM_Disk is No,
        /// which the test expects to read as unsupported.
        /// </summary>
        private const string KxData = @"<?xml version=""1.0"" encoding=""utf-8""?>
<driver><model>
  <Color_mode><type>Full Color</type><type>2-Color</type><type>Monochrome</type></Color_mode>
  <MonochromeOnly>Full Color</MonochromeOnly>
  <Paper_Source>
    <Item name=""Auto""><StringID>Auto</StringID><ValueID>1</ValueID></Item>
    <Item name=""Cassette 1""><StringID>Cassette1</StringID></Item>
  </Paper_Source>
  <DefMediaSource>Auto</DefMediaSource>
  <Duplex_Unit>Yes</Duplex_Unit>
  <DuplexCompatible>2</DuplexCompatible>
  <Output><Item name=""Top Tray""><ValueID>7</ValueID></Item></Output>
  <DefOutputBIN>Top Tray</DefOutputBIN>
  <SupportKACT>Yes</SupportKACT>
  <RAM_Disk>No</RAM_Disk>
</model></driver>
";

        /// <summary>
        /// Only InputBin has options, and the test expects plain Tray1 as the second option's id,
        /// without the text from the asterisk on; Duplex, with an empty body, yields no setting.
        /// </summary>
        private const string PclData = @"*Feature: InputBin
{
    *DefaultOption: Auto
    *Option: Auto
    {
    }
    *Option: Tray1*%first cassette
    {
    }
}
*Feature: Duplex
{
}
";

        /// <summary>
        /// Each InputSlot line gives an option whose value is the key before the slash and whose id
        /// is the text after it; DefaultDuplex yields no setting, though its value is written
        /// later.
        /// </summary>
        private const string KpdlData = @"*DefaultInputSlot: Auto
*InputSlot Auto/Auto Select: ""0 setpapertray""
*InputSlot Tray1/Upper Tray: ""1 setpapertray""
*DefaultDuplex: None
";

        private readonly TestFiles _files = new TestFiles();

        [Fact]
        public void ReadsKxSettingsFromTheModelDataFile()
        {
            IDriverSettingsService service = new KXDriverSettingsService { DriverFileLocation = _files.Write("model.xml", KxData) };

            var settings = service.GetSettings().ToList();
            // Settings come out in this order, and RAM_DISK is absent from the list, matching the
            // false IsSupported check below.
            Assert.Equal(new[] { SettingEnum.COLOR_MODE, SettingEnum.PAPER_SOURCE, SettingEnum.DUPLEX, SettingEnum.PAPER_OUTPUT, SettingEnum.KACT }, settings.Select(s => s.Id).ToArray());

            var color = service.GetOptions(SettingEnum.COLOR_MODE).ToList();
            // The three Color_mode types yield just two options, valued COLOR and BW_MODE.
            Assert.Equal(new[] { "COLOR", "BW_MODE" }, color.Select(o => o.Value));
            Assert.Equal("Full Color", service.GetValue(SettingEnum.COLOR_MODE));

            // A child without a ValueID keeps the previous child's value.
            Assert.Equal(new[] { "Auto:1", "Cassette1:1" }, service.GetOptions(SettingEnum.PAPER_SOURCE).Select(o => o.Id + ":" + o.Value));
            Assert.Equal("7", service.GetOptions(SettingEnum.PAPER_OUTPUT).Single().Value);
            // Duplex options have ids 1 to 3, and the current duplex value, 2, is the
            // DuplexCompatible value in the file.
            Assert.Equal(new[] { "1", "2", "3" }, service.GetOptions(SettingEnum.DUPLEX).Select(o => o.Id));
            Assert.Equal("2", service.GetSetting(SettingEnum.DUPLEX).Value);
            Assert.True(((BooleanSetting)service.GetSetting(SettingEnum.KACT)).Value);
            Assert.False(service.IsSupported(SettingEnum.RAM_DISK));
            // A setting the file does not describe gives null options, not an empty list.
            Assert.Null(service.GetOptions(SettingEnum.PDL_MODE));
        }

        [Fact]
        public void ReadsAndWritesPclSettings()
        {
            IDriverSettingsService service = new PCLDriverSettingsService { DriverFileLocation = _files.Write("pcl.gpd", PclData) };

            var inputBin = Assert.Single(service.GetSettings());
            Assert.Equal(SettingEnum.PAPER_SOURCE, inputBin.Id);
            Assert.Equal(new[] { "Auto", "Tray1" }, service.GetOptions(SettingEnum.PAPER_SOURCE).Select(o => o.Id));
            Assert.Equal("Auto", service.GetValue(SettingEnum.PAPER_SOURCE));

            // SetValue accepts a value that is not among the parsed options and returns true, and
            // GetValue then returns it.
            Assert.True(service.SetValue(SettingEnum.PAPER_SOURCE, "3Tray"));
            Assert.Equal("3Tray", service.GetValue(SettingEnum.PAPER_SOURCE));
            // The long form hands on to the short one.
            Assert.True(service.SetValue(SettingEnum.PAPER_SOURCE, "Printer", new Version(8, 0), "Tray1"));
            Assert.Equal("Tray1", service.GetValue(SettingEnum.PAPER_SOURCE));
        }

        [Fact]
        public void ReadsAndWritesKpdlSettings()
        {
            IDriverSettingsService service = new KPDLDriverSettingsService { DriverFileLocation = _files.Write("kpdl.ppd", KpdlData) };

            var slot = (ListSetting)Assert.Single(service.GetSettings());
            Assert.Equal("Auto", slot.Value);
            Assert.Equal(new[] { "Auto Select:Auto", "Upper Tray:Tray1" }, slot.Options.Select(o => o.Id + ":" + o.Value));

            // Duplex has no setting of its own here, yet any string is stored for it, and it
            // survives the later paper source write checked at the end.
            Assert.True(service.SetValue(SettingEnum.DUPLEX, "600dpi"));
            Assert.Equal("600dpi", service.GetValue(SettingEnum.DUPLEX));
            // The four-argument form with null in the two middle arguments still sets the value
            // from its last argument.
            Assert.True(service.SetValue(SettingEnum.PAPER_SOURCE, null, null, "Tray1"));
            Assert.Equal("Tray1", service.GetValue(SettingEnum.PAPER_SOURCE));
            Assert.Equal("600dpi", service.GetValue(SettingEnum.DUPLEX));
        }

        /// <summary>
        /// Removes the temporary files after each test.
        /// </summary>
        public void Dispose() => _files.Dispose();
    }
}
