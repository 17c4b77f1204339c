/*
 * Checks the small model types: an Option's description, icon and support flag, how the Layout and
 * Job tab options map UI text to codes, and a DriverTask's JSON round trip with its localized type
 * name.
 */
using DriverDistributor.Common.Models;
using DriverDistributor.Common.Models.DriverSettings;
using DriverDistributor.Localization;
using Newtonsoft.Json;
using Xunit;

namespace DriverDistributor.Tests
{
    public class ModelsTests
    {
        [Fact]
        public void OptionDescribesKnownIdsFromItsTableAndFallsBackToTheRawId()
        {
            // The constructor takes the id; a known id gets its resource description, and this one
            // has no icon and is supported.
            var topTray = new Option("Top Tray (Face-Down) *");
            Assert.Equal(Resource.TOP_TRAY_FACE_DOWN, topTray.Description);
            Assert.Null(topTray.Icon);
            Assert.True(topTray.IsSupported);

            // Setting Id through the initializer gives the same lookup as the constructor.
            var mono = new Option { Id = "Monochrome" };
            Assert.Equal("Black & White", mono.Description);
            Assert.EndsWith("ico_colorselection_bw.svg", mono.Icon);
            // 8bpp is a known id that is marked unsupported.
            Assert.False(new Option("8bpp").IsSupported);

            // An unknown id is its own description, gets the full-color icon and counts as
            // supported.
            var unknown = new Option("Tray Z *");
            Assert.Equal("Tray Z *", unknown.Description);
            Assert.EndsWith("ico_colorselection_fullcolor.svg", unknown.Icon);
            Assert.True(unknown.IsSupported);
        }

        [Fact]
        public void TabOptionsMapUiIdsToCodesAndPassUnknownIdsThrough()
        {
            var layout = new LayoutTabOption("Top to bottom to the right");
            Assert.Equal("BOTTOMRIGHT", layout.Value);
            Assert.Equal(Resource.TOP_TO_BOTTOM_TO_THE_RIGHT, layout.Description);
            // Text with no mapping is used unchanged as the value.
            Assert.Equal("3", new LayoutTabOption("3").Value);

            var job = new JobTabOption("Proof and Hold");
            Assert.Equal("PROOFHOLD", job.Value);
            Assert.Equal(Resource.PROOF_AND_HOLD, job.Description);
            Assert.Equal("Foo", new JobTabOption("Foo").Description);
        }

        [Fact]
        public void DriverTaskRoundTripsThroughJsonAndLocalizesItsType()
        {
            var task = new DriverTask
            {
                Type = DriverAction.UPGRADE,
                FilterType = "Model",
                Settings = new TaskSettings { PrinterName = "Office", Duplex = "LongEdge" },
            };
            var json = JsonConvert.SerializeObject(task);
            // Type is written as a lower-case string, not as a number.
            Assert.Contains("\"type\":\"upgrade\"", json);

            var back = JsonConvert.DeserializeObject<DriverTask>(json);
            Assert.Equal(DriverAction.UPGRADE, back.Type);
            Assert.Equal("Office", back.Settings.PrinterName);
            Assert.Equal("LongEdge", back.Settings.Duplex);
            Assert.Equal("Upgrade", back.TypeLocalized);
            // NONE has no localized text, so its enum name is shown.
            Assert.Equal("NONE", new DriverTask { Type = DriverAction.NONE }.TypeLocalized);
        }
    }
}
