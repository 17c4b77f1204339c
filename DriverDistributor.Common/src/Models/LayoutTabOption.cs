/*
 * Maps a layout tab label to an internal value and a localized description through a fixed table
 * of page counts, an automatic mode and page ordering directions. A label not in the table is
 * returned unchanged for both, and the table is rebuilt for every instance.
 */
using DriverDistributor.Localization;
using System.Collections.Generic;

namespace DriverDistributor.Common.Models
{
    /// <summary>
    /// Container class for one LayoutTab option.
    /// </summary>
    public class LayoutTabOption
    {
        /// <summary>
        /// Numeric keys map to the same text as their value, so for them the lookup only swaps in a
        /// localized Description. "Auto" becomes "AUTO", and the direction labels become short
        /// codes. Keys match exactly and case-sensitively, so "auto" would not be found.
        /// </summary>
        private Dictionary<string, LayoutTabOptionDetails> engineSupport = new Dictionary<string, LayoutTabOptionDetails>()
        {
            { "2", new LayoutTabOptionDetails() { Description = Resource.TWO, Value = "2", IsSupported = true } },
            { "4", new LayoutTabOptionDetails() { Description =  Resource.FOUR, Value = "4", IsSupported = true} },
            { "6", new LayoutTabOptionDetails() { Description =  Resource.SIX, Value = "6", IsSupported = true} },
            { "8", new LayoutTabOptionDetails() { Description =  Resource.EIGHT, Value = "8", IsSupported = true } },
            { "9", new LayoutTabOptionDetails() { Description =  Resource.NINE, Value = "9", IsSupported = true} },
            { "12", new LayoutTabOptionDetails() { Description =  Resource.TWELVE, Value = "12", IsSupported = true} },
            { "16", new LayoutTabOptionDetails() { Description =  Resource.SIXTEEN, Value = "16", IsSupported = true } },
            { "25", new LayoutTabOptionDetails() { Description =   Resource.TWENTYFIVE, Value = "25", IsSupported = true} },
            { "Auto", new LayoutTabOptionDetails(){ Description = Resource.AUTO, Value = "AUTO", IsSupported = true } },
            { "Left to right", new LayoutTabOptionDetails() { Description = Resource.LEFT_TO_RIGHT, Value = "LEFTRIGHT", IsSupported = true } },
            { "Right to left", new LayoutTabOptionDetails() { Description = Resource.RIGHT_TO_LEFT, Value = "RIGHTLEFT", IsSupported = true } },
            { "Top to bottom to the right", new LayoutTabOptionDetails() { Description = Resource.TOP_TO_BOTTOM_TO_THE_RIGHT, Value = "BOTTOMRIGHT", IsSupported = true } },
            { "Top to bottom to the left", new LayoutTabOptionDetails() { Description = Resource.TOP_TO_BOTTOM_TO_THE_LEFT, Value = "BOTTOMLEFT", IsSupported = true } },
            { "Bottom to top to the right", new LayoutTabOptionDetails() { Description = Resource.BOTTOM_TO_TOP_TO_THE_RIGHT, Value = "BOTTOM_TOPRIGHT", IsSupported = true } },
            { "Bottom to top to the left", new LayoutTabOptionDetails() { Description = Resource.BOTTOM_TO_TOP_TO_THE_LEFT, Value = "BOTTOM_TOPLEFT", IsSupported = true } },
            { "Left to right to the bottom", new LayoutTabOptionDetails() { Description = Resource.LEFT_TO_RIGHT_TO_THE_BOTTOM, Value = "LEFT_RIGHTDOWN", IsSupported = true } },
            { "Left to right to the top", new LayoutTabOptionDetails() { Description = Resource.LEFT_TO_RIGHT_TO_THE_TOP, Value = "LEFT_RIGHTUP", IsSupported = true } },
            { "Right to left to the bottom", new LayoutTabOptionDetails() { Description = Resource.RIGHT_TO_LEFT_TO_THE_BOTTOM, Value = "RIGHT_LEFTDOWN", IsSupported = true } },
            { "Right to left to the top", new LayoutTabOptionDetails() { Description = Resource.RIGHT_TO_LEFT_TO_THE_TOP, Value = "RIGHT_LEFTUP", IsSupported = true } },
        };
        private string id;
        public string Id { get => id; set => id = value; }
        /// <summary>
        /// Example: Id "Top to bottom to the right" gives "BOTTOMRIGHT", while Id "3" is not a key
        /// and gives "3". Id must be set before reading, because ContainsKey throws
        /// ArgumentNullException on a null key.
        /// </summary>
        public string Value { get => engineSupport.ContainsKey(Id) ? engineSupport[Id].Value : Id; }
        /// <summary>
        /// Falls back to the raw Id when it is not a key, so an unknown label is shown
        /// untranslated.
        /// </summary>
        public string Description { get => engineSupport.ContainsKey(Id) ? engineSupport[Id].Description : Id; }

        /// <summary>
        /// Leaves Id null, so Id must be set before Value or Description is read.
        /// </summary>
        public LayoutTabOption()
        {
        }

        /// <summary>
        /// Stores the label only. The lookup happens on each read of Value or Description, not
        /// here.
        /// </summary>
        public LayoutTabOption(string id)
        {
            Id = id;
        }
    }

    /// <summary>
    /// Helper class for mapping the internal value and display description of a LayoutTab Option.
    /// </summary>
    public class LayoutTabOptionDetails
    {
        /// <summary>
        /// Every table entry sets IsSupported to true, and the Value and Description getters above
        /// never check it.
        /// </summary>
        private string description;
        private string value;
        private bool isSupported;
        public string Description { get => description; set => description = value; }
        public string Value { get => value; set => this.value = value; }
        public bool IsSupported { get => isSupported; set => isSupported = value; }
    }
}
