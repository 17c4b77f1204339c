/*
 * JSON-mapped settings for printing several pages on one sheet: an enable flag, the page count,
 * the layout mode and whether borders are printed.
 */
using Newtonsoft.Json;

namespace DriverDistributor.Common.Models
{
    public class MultiPagesPerSheetInfo
    {
        private bool multiplePagesPerSheetEnabled;

        [JsonProperty(PropertyName = "multiple_pages_per_sheet_enabled")]
        public bool MultiplePagesPerSheetEnabled { get => multiplePagesPerSheetEnabled; set => multiplePagesPerSheetEnabled = value; }

        /// <summary>
        /// The page count and layout mode are strings, not numbers or enums, so any JSON text is
        /// accepted as it is.
        /// </summary>
        private string pagesPerSheet;

        [JsonProperty(PropertyName = "pages_per_sheet")]
        public string PagesPerSheet { get => pagesPerSheet; set => pagesPerSheet = value; }

        private string layoutMode;
        [JsonProperty(PropertyName = "layout_mode")]
        public string LayoutMode { get => layoutMode; set => layoutMode = value; }

        private bool isPrintBorders;

        [JsonProperty(PropertyName = "is_print_borders")]
        public bool IsPrintBorders { get => isPrintBorders; set => isPrintBorders = value; }
    }
}
