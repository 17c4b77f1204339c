/*
 * Turns a raw option id into display details: assigning Id strips whitespace and asterisks into a
 * normalized key, and the key is looked up in a per-instance table that maps it to a localized
 * description, an icon path and a supported flag. Each constructor fills its own copy of that
 * table, covering color modes, duplex modes, output destinations, input bins, print languages,
 * paper sizes and numbered device options. Description, Icon and IsSupported share that one
 * lookup, and each has its own fallback when the key is absent. Id must be assigned before any of
 * the three is read; the string constructor does this as its last step.
 */
using DriverDistributor.Common.Models.DriverSettings;
using DriverDistributor.Localization;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DriverDistributor.Common.Models.DriverSettings
{
    /// <summary>
    /// Holds a raw id, its normalized key and a free Value string; only the key takes part in
    /// lookups, so two ids that differ only in spaces or asterisks produce the same description,
    /// icon and flag.
    /// </summary>
    public class Option
    {
        /// <summary>
        /// Raw id exactly as assigned, with spaces and asterisks kept; Description returns this
        /// form when the key is unknown, so the caller's text is shown unchanged.
        /// </summary>
        private string id;
        /// <summary>
        /// Normalized copy of id and the only key used against optionDetails; it is recomputed only
        /// when the Id setter calls FixId, so writing the id field directly would leave this
        /// holding the key of an earlier id.
        /// </summary>
        private string fixedId;
        /// <summary>
        /// Backing store for Value; no lookup in this class reads it, so changing it never changes
        /// Description, Icon or IsSupported.
        /// </summary>
        private string value;
        /// <summary>
        /// Per-instance lookup table keyed by the normalized id.
        /// </summary>
        private Dictionary<string, OptionDetails> optionDetails;
        /// <summary>
        /// The setter is the single place where id and its key are kept in step, e.g. assigning "
        /// A4 *" stores " A4 *" in id and "A4" in fixedId; code that needs a different key must go
        /// through here rather than the field.
        /// </summary>
        public string Id
        {  
            // Returns the raw form, not the normalized key, so callers that compare ids see the
            // spaces and asterisks they passed in.
            get { return id; }
            set 
            { 
                // Stored before FixId runs because FixId reads this.Id; swapping the two lines
                // would normalize the previous value and leave the key one assignment behind.
                id = value;
                // On a null value Regex.Replace throws ArgumentNullException, but id has already
                // been set to null by then while fixedId keeps the old key, so the three lookups
                // keep answering for the previous id.
                this.FixId();
            }
        }

        /// <summary>
        /// Private and written only by FixId; it stays null until Id is first assigned, which is
        /// the state an object from the parameterless constructor is in.
        /// </summary>
        private string FixedId { get => fixedId; set => fixedId = value; }

        /// <summary>
        /// Rebuilds the lookup key from the current Id; called only by the Id setter, so the key
        /// always reflects the last successful Id assignment.
        /// </summary>
        private void FixId()
        {
            // The pattern matches each run of whitespace characters or literal asterisks and
            // removes it, leaving case and all other punctuation intact: "Top Tray" becomes
            // "TopTray" and "Env #10" becomes "Env#10", both keys in the table, while "Full Color"
            // becomes "FullColor", which misses the key "Fullcolor" because the dictionary uses
            // the default case-sensitive string comparison.
            this.FixedId = Regex.Replace(this.Id, @"[\s\*]+", "");
        }

        /// <summary>
        /// Plain get and set with no side effects; unlike Id, setting it does not touch the key or
        /// the table.
        /// </summary>
        public string Value { get => value; set => this.value = value; }
        /// <summary>
        /// Localized text for a known key, otherwise the raw Id, so a non-null string comes back
        /// for any assigned id as long as the stored descriptions are non-null.
        /// </summary>
        public string Description
        {
            get
            {
                // ContainsKey followed by the indexer makes two lookups on the same key; if Id was
                // never assigned the key is null and ContainsKey throws ArgumentNullException,
                // which holds for Icon and IsSupported as well.
                if (optionDetails.ContainsKey(this.FixedId))
                {
                    // Returns the text stored when this instance's table was built; the Resource
                    // values are read once, in the constructor, so the text reflects what Resource
                    // returned at that moment.
                    return optionDetails[this.FixedId].Description;
                }
                else
                {
                    // Falls back to the raw Id rather than the normalized key, e.g. an id of
                    // "Custom Size *" that is not in the table is shown as "Custom Size *", not
                    // "CustomSize".
                    return this.Id;
                }
            }
        }
        /// <summary>
        /// Icon path for a known key, otherwise the full-color image path; a known key whose entry
        /// carries no icon yields null, so callers must allow for null here.
        /// </summary>
        public string Icon
        {
            get
            {
                // Uses the same normalized key as Description, so an id gets its icon only when
                // its description also comes from the table.
                if (optionDetails.ContainsKey(this.FixedId))
                {
                    // Every entry after the duplex group, including all destination, input bin,
                    // print language, paper size and numbered device entries, sets Icon to null,
                    // so for those keys this returns null and not the fallback below: "TopTray"
                    // gives null while an unknown "Tabloid" gives the full-color path.
                    return optionDetails[this.FixedId].Icon;
                }
                else
                {
                    // Same path as the "Color" and "Fullcolor" entries, so an unknown id is shown
                    // with the full-color image; the path is a component-relative resource
                    // reference into the DriverDistributor.Common assembly, and renaming that
                    // image means changing it here and in both tables.
                    return "../DriverDistributor.Common;component/Resources/Images/ico_colorselection_fullcolor.svg";
                }
            }
        }
        /// <summary>
        /// Support flag for a known key; ids missing from the table count as supported.
        /// </summary>
        public bool IsSupported
        {
            get
            {
                // Same key and the same null precondition as the other two lookups; nothing here
                // checks Value.
                if (optionDetails.ContainsKey(this.FixedId))
                {
                    // "8bpp" and "24bpp" are the only entries set to false explicitly; the entries
                    // for "1036", "6813", "9169", "9170" and "1062" omit IsSupported and so return
                    // whatever default OptionDetails gives that property.
                    return optionDetails[this.FixedId].IsSupported;
                }
                else
                {
                    // Unknown ids are treated as supported, so filtering a list on this flag
                    // removes only ids that the table marks unsupported and keeps every id it has
                    // never seen.
                    return true;
                }
            }
        }

        /// <summary>
        /// Builds the lookup table but leaves Id unset, so the key is null; the caller must assign
        /// Id before reading Description, Icon or IsSupported, or the lookup throws.
        /// </summary>
        public Option()
        {
            // Keys are normalized forms and must contain no whitespace or asterisks, since FixId
            // strips those and such a key could never match. Matching is case-sensitive, so "NONE"
            // and "None" are separate entries with identical details. The collection initializer
            // calls Add for each pair, so adding a key that is already present throws
            // ArgumentException the next time any Option is built. Several keys are aliases for
            // one setting: "Monochrome" and "Mono" both give BLACK, "2", "VERTICAL" and "LongEdge"
            // all give long-edge duplex, and "3", "HORIZONTAL" and "ShortEdge" all give short-edge
            // duplex.
            this.optionDetails = new Dictionary<string, OptionDetails>()
            {
                { "Color", new OptionDetails(){Description = Resource.FULL_COLOR, IsSupported=true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_colorselection_fullcolor.svg"}},
                { "Fullcolor", new OptionDetails(){Description = Resource.FULL_COLOR, IsSupported= true , Icon= "../DriverDistributor.Common;component/Resources/Images/ico_colorselection_fullcolor.svg"}},
                { "Monochrome", new OptionDetails(){Description = Resource.BLACK, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_colorselection_bw.svg"} },
                { "Mono", new OptionDetails(){Description = Resource.BLACK, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_colorselection_bw.svg"}},
                { "Black&&White", new OptionDetails(){Description = Resource.BLACK, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_colorselection_bw.svg"}},
                { "8bpp", new OptionDetails(){Description = Resource.BLACK, IsSupported = false , Icon= "../DriverDistributor.Common;component/Resources/Images/ico_colorselection_fullcolor.svg"}},
                { "24bpp", new OptionDetails(){Description = Resource.BLACK, IsSupported = false , Icon= "../DriverDistributor.Common;component/Resources/Images/ico_colorselection_fullcolor.svg"}},
                { "1", new OptionDetails(){Description = Resource.OFF, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_off.svg"}},
                { "2", new OptionDetails(){Description = Resource.FLIP_ON_LONG_EDGE, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_on_longedge.svg"}},
                { "3", new OptionDetails(){Description = Resource.FLIP_ON_SHORT_EDGE, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_on_shortedge.svg"}},
                { "NONE", new OptionDetails(){Description = Resource.OFF, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_off.svg"}},
                { "HORIZONTAL", new OptionDetails(){Description = Resource.FLIP_ON_SHORT_EDGE, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_on_shortedge.svg"}},
                { "VERTICAL", new OptionDetails(){Description = Resource.FLIP_ON_LONG_EDGE, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_on_longedge.svg"}},
                { "None", new OptionDetails(){Description = Resource.OFF, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_off.svg"}},
                { "ShortEdge", new OptionDetails(){Description = Resource.FLIP_ON_SHORT_EDGE, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_on_shortedge.svg"}},
                { "LongEdge", new OptionDetails(){Description = Resource.FLIP_ON_LONG_EDGE, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_on_longedge.svg"}},
                //Destination
                { "PrinterDefault", new OptionDetails(){Description = Resource.PRINTER_DEFAULT, Icon= null, IsSupported = true}},
                { "Printersettings", new OptionDetails(){Description = Resource.PRINTER_DEFAULT, Icon= null , IsSupported = true}},
                { "DestPrinterDefault", new OptionDetails(){Description = Resource.PRINTER_DEFAULT, Icon= null , IsSupported = true}},
                { "DestTopTray", new OptionDetails(){Description = Resource.TOP_TRAY_FACE_DOWN, Icon= null, IsSupported = true }},
                { "TopTray(Face-Down)",new OptionDetails(){Description = Resource.TOP_TRAY_FACE_DOWN, Icon= null , IsSupported = true}},
                { "TopTray",new OptionDetails(){Description = Resource.TOP_TRAY_FACE_DOWN, Icon= null, IsSupported = true }},
                { "RearTray",new OptionDetails(){Description = Resource.REAR_TRAY_FACE_UP, Icon= null , IsSupported = true}},
                { "InnerTray",new OptionDetails(){Description = Resource.INNER_TRAY, Icon= null, IsSupported = true }},
                { "InnerTray(JobSeparator/AK)",new OptionDetails(){Description = Resource.INNER_TRAY, Icon= null, IsSupported = true }},
                { "JobSeparatorTray",new OptionDetails(){Description = Resource.SEPARATOR_TRAY, Icon= null , IsSupported = true}},
                { "LeftTray[F/D]", new OptionDetails(){Description = Resource.LEFT_TRAY_FACE_DOWN, Icon= null, IsSupported = true }},
                { "TrayA[F/D]--MainTray", new OptionDetails(){Description = Resource.TRAY_A_FACE_DOWN, Icon= null , IsSupported = true}},
                { "TrayA[F/D]", new OptionDetails(){Description = Resource.TRAY_A_FACE_DOWN, Icon= null, IsSupported = true }},
                { "TrayB[F/D]--SubTrayLeft", new OptionDetails(){Description = Resource.TRAY_B_FACE_DOWN, Icon= null, IsSupported = true }},
                { "TrayB[F/D]", new OptionDetails(){Description = Resource.TRAY_B_FACE_DOWN, Icon= null, IsSupported = true }},
                { "TrayC[F/D]", new OptionDetails(){Description = Resource.TRAY_C_FACE_DOWN, Icon= null , IsSupported = true}},
                { "Mailbox1-7[F/D]", new OptionDetails(){Description = Resource.MAILBOX_FACE_DOWN, Icon= null, IsSupported = true }},
                { "Mailbox[F/D]", new OptionDetails(){Description = Resource.MAILBOX_FACE_DOWN, Icon= null, IsSupported = true }},
                { "FoldingTray", new OptionDetails(){Description = Resource.FOLDING_TRAY, Icon= null , IsSupported = true}},
                //InputBin
                { "320", new OptionDetails(){Description = Resource.AUTO, Icon= null, IsSupported = true }},
                { "321", new OptionDetails(){Description = Resource.CASSETTE1, Icon= null, IsSupported = true }},
                { "322", new OptionDetails(){Description =Resource.CASSETTE2 , Icon= null , IsSupported = true}},
                { "323", new OptionDetails(){Description = Resource.CASSETTE3, Icon= null, IsSupported = true }},
                { "324", new OptionDetails(){Description = Resource.CASSETTE4, Icon= null , IsSupported = true}},
                { "325", new OptionDetails(){Description = Resource.CASSETTE5, Icon= null , IsSupported = true}},
                { "329", new OptionDetails(){Description = Resource.MULTIPURPOSE_TRAY, Icon= null, IsSupported = true }},
                { "330", new OptionDetails(){Description = Resource.BULK_FEEDER, Icon= null, IsSupported = true }},
                { "338", new OptionDetails(){Description = Resource.MULTIPURPOSE_TRAY, Icon= null, IsSupported = true }},
                { "337", new OptionDetails(){Description = Resource.SIDE_FEEDER, Icon= null, IsSupported = true }},
                { "245", new OptionDetails(){Description = Resource.INSERTER_1, Icon= null, IsSupported = true }},
                { "246", new OptionDetails(){Description = Resource.INSERTER_2, Icon= null, IsSupported = true }},
                //Printlanguage
                { "PCLXL3.0", new OptionDetails(){Description = Resource.PCL_XL_3, Icon= null , IsSupported = true}},
                { "PCL5C", new OptionDetails(){Description = Resource.PCL_5C, Icon= null , IsSupported = true}},
                { "PCL5E", new OptionDetails(){Description = Resource.PCL_5E, Icon= null , IsSupported = true}},
                { "KPDL3.0", new OptionDetails(){Description = Resource.KPDL_3, Icon= null , IsSupported = true}},
                //Papersize
                { "Letter", new OptionDetails(){Description = Resource.LETTER, Icon= null , IsSupported = true}},
                { "Legal", new OptionDetails(){Description = Resource.LEGAL, Icon= null , IsSupported = true}},
                { "Ledger", new OptionDetails(){Description =Resource.LEDGER , Icon= null , IsSupported = true}},
                { "Statement", new OptionDetails(){Description =Resource.STATEMENT , Icon= null, IsSupported = true }},
                { "Executive", new OptionDetails(){Description =Resource.EXECUTIVE , Icon= null , IsSupported = true}},
                { "A0", new OptionDetails(){Description = Resource.A0, Icon= null , IsSupported = true}},
                { "A1", new OptionDetails(){Description = Resource.A1, Icon= null , IsSupported = true}},
                { "A2", new OptionDetails(){Description = Resource.A2, Icon= null, IsSupported = true }},
                { "SRA3", new OptionDetails(){Description = Resource.SRA3, Icon= null, IsSupported = true }},
                { "A3", new OptionDetails(){Description = Resource.A3, Icon= null, IsSupported = true }},
                { "A4", new OptionDetails(){Description = Resource.A4, Icon= null , IsSupported = true}},
                { "A5", new OptionDetails(){Description = Resource.A5, Icon= null , IsSupported = true}},
                { "A6", new OptionDetails(){Description = Resource.A6, Icon= null , IsSupported = true}},
                { "Folio", new OptionDetails(){Description = Resource.FOLIO, Icon= null , IsSupported = true}},
                { "B1", new OptionDetails(){Description =Resource.B1 , Icon= null , IsSupported = true}},
                { "B2", new OptionDetails(){Description =Resource.B2 , Icon= null , IsSupported = true}},
                { "B3", new OptionDetails(){Description = Resource.B3, Icon= null, IsSupported = true }},
                { "JISB4", new OptionDetails(){Description = Resource.JIS_B4, Icon= null, IsSupported = true }},
                { "JISB5", new OptionDetails(){Description =Resource.JIS_B5 , Icon= null , IsSupported = true}},
                { "JISB6", new OptionDetails(){Description = Resource.JIS_B6, Icon= null, IsSupported = true }},
                { "ISOB5", new OptionDetails(){Description = Resource.ISO_B5, Icon= null , IsSupported = true}},
                { "Env#10", new OptionDetails(){Description =Resource.ENV_10 , Icon= null , IsSupported = true}},
                { "Env#9", new OptionDetails(){Description =Resource.ENV_9 , Icon= null, IsSupported = true }},
                { "EnvMon", new OptionDetails(){Description = Resource.ENV_MON, Icon= null , IsSupported = true}},
                { "Env#6", new OptionDetails(){Description = Resource.ENV_6, Icon= null , IsSupported = true}},
                { "EnvC4", new OptionDetails(){Description =Resource.ENV_C4 , Icon= null, IsSupported = true }},
                { "EnvC5", new OptionDetails(){Description =Resource.ENV_C5 , Icon= null, IsSupported = true }},
                { "EnvDL", new OptionDetails(){Description = Resource.ENV_DL, Icon= null, IsSupported = true }},
                { "OficioII", new OptionDetails(){Description = Resource.OFICIO_II, Icon= null, IsSupported = true }},
                { "8K", new OptionDetails(){Description =Resource.EIGHT_K , Icon= null , IsSupported = true}},
                { "16K", new OptionDetails(){Description =Resource.SIXTEEN_K , Icon= null , IsSupported = true}},
                { "216x340mm", new OptionDetails(){Description =Resource.TWO16_X_340_MM , Icon= null , IsSupported = true}},
                { "12x18", new OptionDetails(){Description = Resource.TWELVE_X_18, Icon= null, IsSupported = true }},
                { "Hagaki", new OptionDetails(){Description =Resource.HAGAKI , Icon= null, IsSupported = true }},
                { "OufukuHagaki", new OptionDetails(){Description = Resource.OUFUKU_HAGAKI, Icon= null , IsSupported = true}},
                { "Youkei2", new OptionDetails(){Description = Resource.YOUKEI_2, Icon= null, IsSupported = true }},
                { "Youkei4", new OptionDetails(){Description = Resource.YOUKEI_4, Icon= null , IsSupported = true}},
                { "Kakugata2", new OptionDetails(){Description =Resource.KAKUGATA_2 , Icon= null , IsSupported = true}},
                { "Nagagata3", new OptionDetails(){Description = Resource.NAGAGATA_3, Icon= null, IsSupported = true }},
                { "Nagagata4", new OptionDetails(){Description = Resource.NAGAGATA_4, Icon= null, IsSupported = true }},
                { "Younaga3", new OptionDetails(){Description = Resource.YOUNAGA_3, Icon= null , IsSupported = true}},
                { "StockForm", new OptionDetails(){Description =Resource.STOCK_FORM , Icon= null , IsSupported = true}},
                { "3R", new OptionDetails(){Description = Resource.THREE_R, Icon= null , IsSupported = true}},
                //XMLOptionName
                { "1035",new OptionDetails(){Description =Resource.DEVOPT_PAPER_FEEDER_1_2 , Icon= null , IsSupported = true}},
                { "1036", new OptionDetails(){Description = Resource.DEVOPT_PAPER_FEEDER_3_4, Icon= null }},
                { "6807", new OptionDetails(){Description = Resource.DEVOPT_LARGE__CAP_FEEDER_3_4, Icon= null , IsSupported = true}},
                { "6812", new OptionDetails(){Description = Resource.DEVOPT_SIDE_FEEDER_5, Icon= null , IsSupported = true}},
                { "6818", new OptionDetails(){Description = Resource.DEVOPT_INSERTER_1_2, Icon= null, IsSupported = true }},
                { "1089",new OptionDetails(){Description =Resource.DEVOPT_JOB_SEPARATOR , Icon= null, IsSupported = true }},
                { "6809", new OptionDetails(){Description = Resource.DEVOPT_RIGHT_JOB_SEPARATOR, Icon= null , IsSupported = true}},
                { "6811", new OptionDetails(){Description = Resource.DEVOPT_SHEET_4000_SHEET_FINISHER, Icon= null , IsSupported = true}},
                { "6823",new OptionDetails(){Description =Resource.DEVOPT_SHEET_4000_SHEET_FINISHER_DF1750 , Icon= null , IsSupported = true}},
                { "1078", new OptionDetails(){Description = Resource.DEVOPT_MAILBOX, Icon= null , IsSupported = true}},
                { "1095",new OptionDetails(){Description =Resource.DEVOPT_FOLDING_UNIT , Icon= null, IsSupported = true }},
                { "6819", new OptionDetails(){Description = Resource.DEVOPT_Z_FOLD_UNIT ,  Icon= null, IsSupported = true }},
                { "1023",new OptionDetails(){Description =Resource.DEVOPT_HARD_DISK , Icon= null , IsSupported = true}},
                { "1031",new OptionDetails(){Description =Resource.DEVOPT_PAPER_FEEDER_1 , Icon= null, IsSupported = true }},
                { "1032",new OptionDetails(){Description =Resource.DEVOPT_PAPER_FEEDER_2 , Icon= null, IsSupported = true }},
                { "1033", new OptionDetails(){Description = Resource.DEVOPT_PAPER_FEEDER_3, Icon= null , IsSupported = true}},
                { "1034", new OptionDetails(){Description = Resource.DEVOPT_PAPER_FEEDER_4, Icon= null, IsSupported = true }},
                { "1049",new OptionDetails(){Description =Resource.DEVOPT_PAPER_FEEDER_5 , Icon= null, IsSupported = true }},
                { "6813", new OptionDetails(){Description = Resource.DEVOPT_SSD ,  Icon= null}},
                { "6814",new OptionDetails(){Description =Resource.DEVOPT_SD_CARD , Icon= null, IsSupported = true }},
                { "1024",new OptionDetails(){Description =Resource.RAM_DISK , Icon= null , IsSupported = true}},
                { "1060",new OptionDetails(){Description =Resource.DEVOPT_SHEET_1000_SHEET_FINISHER , Icon= null, IsSupported = true }},
                { "1061",new OptionDetails(){Description =Resource.DEVOPT_SHEET_3000_SHEET_FINISHER , Icon= null, IsSupported = true }},
                { "9169", new OptionDetails(){Description = Resource.DEVOPT_SHEET_3000_SHEET_FINISHER_A4, Icon= null }},
                { "9170", new OptionDetails(){Description = Resource.DEVOPT_SHEET_3500_SHEET_FINISHER_A3, Icon= null }},
                { "9190", new OptionDetails(){Description = Resource.DEVOPT_SHEET_4000_SHEET_FINISHER_DF7210, Icon= null, IsSupported = true }},
                { "6817", new OptionDetails(){Description = Resource.DEVOPT_INNER_SHIFT_TRAY, Icon= null, IsSupported = true }},
                { "1136", new OptionDetails(){Description = Resource.DEVOPT_INNER_FINISHER, Icon= null, IsSupported = true }},
                { "6806", new OptionDetails(){Description = Resource.DEVOPT_SIDE_FEEDER_CASS_5, Icon= null, IsSupported = true }},
                { "6808",new OptionDetails(){Description =Resource.DEVOPT_SIDE_FEEDER_CASS_5_6_7 , Icon= null, IsSupported = true }},
                { "6822",new OptionDetails(){Description =Resource.DEVOPT_SHEET_4000_SHEET_FINISHER_DF7130 , Icon= null , IsSupported = true}},
                { "1080",new OptionDetails(){Description =Resource.DEVOPT_LARGE_CAP_FEEDER , Icon= null , IsSupported = true}},
                { "1086", new OptionDetails(){Description = Resource.DEVOPT_INTERNAL_FINISHER, Icon= null, IsSupported = true }},
                { "1062", new OptionDetails(){Description = Resource.DEVOPT_SHEET_500_SHEET_FINISHER, Icon= null }}

            };

        }

        /// <summary>
        /// Builds the same table as the parameterless constructor, then assigns id through the
        /// property so the key is ready once construction returns; a null id makes Regex.Replace
        /// throw ArgumentNullException, and no object is produced.
        /// </summary>
        public Option(string id)
        {
            // Must list the same entries as the parameterless constructor, since the set of ids an
            // Option knows would otherwise depend on which constructor created it. Every instance
            // allocates its own dictionary and OptionDetails objects and reads each Resource value
            // again, so two Options built at different times can hold different text for the same
            // key. Some entries share a description but not an icon: "8bpp" and "24bpp" give BLACK
            // with the full-color image and are marked unsupported.
            this.optionDetails = new Dictionary<string, OptionDetails>()
            {
                { "Color", new OptionDetails(){Description = Resource.FULL_COLOR, IsSupported=true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_colorselection_fullcolor.svg"}},
                { "Fullcolor", new OptionDetails(){Description = Resource.FULL_COLOR, IsSupported= true , Icon= "../DriverDistributor.Common;component/Resources/Images/ico_colorselection_fullcolor.svg"}},
                { "Monochrome", new OptionDetails(){Description = Resource.BLACK, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_colorselection_bw.svg"} },
                { "Mono", new OptionDetails(){Description = Resource.BLACK, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_colorselection_bw.svg"}},
                { "Black&&White", new OptionDetails(){Description = Resource.BLACK, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_colorselection_bw.svg"}},
                { "8bpp", new OptionDetails(){Description = Resource.BLACK, IsSupported = false , Icon= "../DriverDistributor.Common;component/Resources/Images/ico_colorselection_fullcolor.svg"}},
                { "24bpp", new OptionDetails(){Description = Resource.BLACK, IsSupported = false , Icon= "../DriverDistributor.Common;component/Resources/Images/ico_colorselection_fullcolor.svg"}},
                { "1", new OptionDetails(){Description = Resource.OFF, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_off.svg"}},
                { "2", new OptionDetails(){Description = Resource.FLIP_ON_LONG_EDGE, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_on_longedge.svg"}},
                { "3", new OptionDetails(){Description = Resource.FLIP_ON_SHORT_EDGE, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_on_shortedge.svg"}},
                { "NONE", new OptionDetails(){Description = Resource.OFF, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_off.svg"}},
                { "HORIZONTAL", new OptionDetails(){Description = Resource.FLIP_ON_SHORT_EDGE, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_on_shortedge.svg"}},
                { "VERTICAL", new OptionDetails(){Description = Resource.FLIP_ON_LONG_EDGE, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_on_longedge.svg"}},
                { "None", new OptionDetails(){Description = Resource.OFF, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_off.svg"}},
                { "ShortEdge", new OptionDetails(){Description = Resource.FLIP_ON_SHORT_EDGE, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_on_shortedge.svg"}},
                { "LongEdge", new OptionDetails(){Description = Resource.FLIP_ON_LONG_EDGE, IsSupported = true, Icon= "../DriverDistributor.Common;component/Resources/Images/ico_duplex_on_longedge.svg"}},
                //Destination
                { "PrinterDefault", new OptionDetails(){Description = Resource.PRINTER_DEFAULT, Icon= null, IsSupported = true}},
                { "Printersettings", new OptionDetails(){Description = Resource.PRINTER_DEFAULT, Icon= null , IsSupported = true}},
                { "DestPrinterDefault", new OptionDetails(){Description = Resource.PRINTER_DEFAULT, Icon= null , IsSupported = true}},
                { "DestTopTray", new OptionDetails(){Description = Resource.TOP_TRAY_FACE_DOWN, Icon= null, IsSupported = true }},
                { "TopTray(Face-Down)",new OptionDetails(){Description = Resource.TOP_TRAY_FACE_DOWN, Icon= null , IsSupported = true}},
                { "TopTray",new OptionDetails(){Description = Resource.TOP_TRAY_FACE_DOWN, Icon= null, IsSupported = true }},
                { "RearTray",new OptionDetails(){Description = Resource.REAR_TRAY_FACE_UP, Icon= null , IsSupported = true}},
                { "InnerTray",new OptionDetails(){Description = Resource.INNER_TRAY, Icon= null, IsSupported = true }},
                { "InnerTray(JobSeparator/AK)",new OptionDetails(){Description = Resource.INNER_TRAY, Icon= null, IsSupported = true }},
                { "JobSeparatorTray",new OptionDetails(){Description = Resource.SEPARATOR_TRAY, Icon= null , IsSupported = true}},
                { "LeftTray[F/D]", new OptionDetails(){Description = Resource.LEFT_TRAY_FACE_DOWN, Icon= null, IsSupported = true }},
                { "TrayA[F/D]--MainTray", new OptionDetails(){Description = Resource.TRAY_A_FACE_DOWN, Icon= null , IsSupported = true}},
                { "TrayA[F/D]", new OptionDetails(){Description = Resource.TRAY_A_FACE_DOWN, Icon= null, IsSupported = true }},
                { "TrayB[F/D]--SubTrayLeft", new OptionDetails(){Description = Resource.TRAY_B_FACE_DOWN, Icon= null, IsSupported = true }},
                { "TrayB[F/D]", new OptionDetails(){Description = Resource.TRAY_B_FACE_DOWN, Icon= null, IsSupported = true }},
                { "TrayC[F/D]", new OptionDetails(){Description = Resource.TRAY_C_FACE_DOWN, Icon= null , IsSupported = true}},
                { "Mailbox1-7[F/D]", new OptionDetails(){Description = Resource.MAILBOX_FACE_DOWN, Icon= null, IsSupported = true }},
                { "Mailbox[F/D]", new OptionDetails(){Description = Resource.MAILBOX_FACE_DOWN, Icon= null, IsSupported = true }},
                { "FoldingTray", new OptionDetails(){Description = Resource.FOLDING_TRAY, Icon= null , IsSupported = true}},
                //InputBin
                { "320", new OptionDetails(){Description = Resource.AUTO, Icon= null, IsSupported = true }},
                { "321", new OptionDetails(){Description = Resource.CASSETTE1, Icon= null, IsSupported = true }},
                { "322", new OptionDetails(){Description =Resource.CASSETTE2 , Icon= null , IsSupported = true}},
                { "323", new OptionDetails(){Description = Resource.CASSETTE3, Icon= null, IsSupported = true }},
                { "324", new OptionDetails(){Description = Resource.CASSETTE4, Icon= null , IsSupported = true}},
                { "325", new OptionDetails(){Description = Resource.CASSETTE5, Icon= null , IsSupported = true}},
                { "329", new OptionDetails(){Description = Resource.MULTIPURPOSE_TRAY, Icon= null, IsSupported = true }},
                { "330", new OptionDetails(){Description = Resource.BULK_FEEDER, Icon= null, IsSupported = true }},
                { "338", new OptionDetails(){Description = Resource.MULTIPURPOSE_TRAY, Icon= null, IsSupported = true }},
                { "337", new OptionDetails(){Description = Resource.SIDE_FEEDER, Icon= null, IsSupported = true }},
                { "245", new OptionDetails(){Description = Resource.INSERTER_1, Icon= null, IsSupported = true }},
                { "246", new OptionDetails(){Description = Resource.INSERTER_2, Icon= null, IsSupported = true }},
                //Printlanguage
                { "PCLXL3.0", new OptionDetails(){Description = Resource.PCL_XL_3, Icon= null , IsSupported = true}},
                { "PCL5C", new OptionDetails(){Description = Resource.PCL_5C, Icon= null , IsSupported = true}},
                { "PCL5E", new OptionDetails(){Description = Resource.PCL_5E, Icon= null , IsSupported = true}},
                { "KPDL3.0", new OptionDetails(){Description = Resource.KPDL_3, Icon= null , IsSupported = true}},
                //Papersize
                { "Letter", new OptionDetails(){Description = Resource.LETTER, Icon= null , IsSupported = true}},
                { "Legal", new OptionDetails(){Description = Resource.LEGAL, Icon= null , IsSupported = true}},
                { "Ledger", new OptionDetails(){Description =Resource.LEDGER , Icon= null , IsSupported = true}},
                { "Statement", new OptionDetails(){Description =Resource.STATEMENT , Icon= null, IsSupported = true }},
                { "Executive", new OptionDetails(){Description =Resource.EXECUTIVE , Icon= null , IsSupported = true}},
                { "A0", new OptionDetails(){Description = Resource.A0, Icon= null , IsSupported = true}},
                { "A1", new OptionDetails(){Description = Resource.A1, Icon= null , IsSupported = true}},
                { "A2", new OptionDetails(){Description = Resource.A2, Icon= null, IsSupported = true }},
                { "SRA3", new OptionDetails(){Description = Resource.SRA3, Icon= null, IsSupported = true }},
                { "A3", new OptionDetails(){Description = Resource.A3, Icon= null, IsSupported = true }},
                { "A4", new OptionDetails(){Description = Resource.A4, Icon= null , IsSupported = true}},
                { "A5", new OptionDetails(){Description = Resource.A5, Icon= null , IsSupported = true}},
                { "A6", new OptionDetails(){Description = Resource.A6, Icon= null , IsSupported = true}},
                { "Folio", new OptionDetails(){Description = Resource.FOLIO, Icon= null , IsSupported = true}},
                { "B1", new OptionDetails(){Description =Resource.B1 , Icon= null , IsSupported = true}},
                { "B2", new OptionDetails(){Description =Resource.B2 , Icon= null , IsSupported = true}},
                { "B3", new OptionDetails(){Description = Resource.B3, Icon= null, IsSupported = true }},
                { "JISB4", new OptionDetails(){Description = Resource.JIS_B4, Icon= null, IsSupported = true }},
                { "JISB5", new OptionDetails(){Description =Resource.JIS_B5 , Icon= null , IsSupported = true}},
                { "JISB6", new OptionDetails(){Description = Resource.JIS_B6, Icon= null, IsSupported = true }},
                { "ISOB5", new OptionDetails(){Description = Resource.ISO_B5, Icon= null , IsSupported = true}},
                { "Env#10", new OptionDetails(){Description =Resource.ENV_10 , Icon= null , IsSupported = true}},
                { "Env#9", new OptionDetails(){Description =Resource.ENV_9 , Icon= null, IsSupported = true }},
                { "EnvMon", new OptionDetails(){Description = Resource.ENV_MON, Icon= null , IsSupported = true}},
                { "Env#6", new OptionDetails(){Description = Resource.ENV_6, Icon= null , IsSupported = true}},
                { "EnvC4", new OptionDetails(){Description =Resource.ENV_C4 , Icon= null, IsSupported = true }},
                { "EnvC5", new OptionDetails(){Description =Resource.ENV_C5 , Icon= null, IsSupported = true }},
                { "EnvDL", new OptionDetails(){Description = Resource.ENV_DL, Icon= null, IsSupported = true }},
                { "OficioII", new OptionDetails(){Description = Resource.OFICIO_II, Icon= null, IsSupported = true }},
                { "8K", new OptionDetails(){Description =Resource.EIGHT_K , Icon= null , IsSupported = true}},
                { "16K", new OptionDetails(){Description =Resource.SIXTEEN_K , Icon= null , IsSupported = true}},
                { "216x340mm", new OptionDetails(){Description =Resource.TWO16_X_340_MM , Icon= null , IsSupported = true}},
                { "12x18", new OptionDetails(){Description = Resource.TWELVE_X_18, Icon= null, IsSupported = true }},
                { "Hagaki", new OptionDetails(){Description =Resource.HAGAKI , Icon= null, IsSupported = true }},
                { "OufukuHagaki", new OptionDetails(){Description = Resource.OUFUKU_HAGAKI, Icon= null , IsSupported = true}},
                { "Youkei2", new OptionDetails(){Description = Resource.YOUKEI_2, Icon= null, IsSupported = true }},
                { "Youkei4", new OptionDetails(){Description = Resource.YOUKEI_4, Icon= null , IsSupported = true}},
                { "Kakugata2", new OptionDetails(){Description =Resource.KAKUGATA_2 , Icon= null , IsSupported = true}},
                { "Nagagata3", new OptionDetails(){Description = Resource.NAGAGATA_3, Icon= null, IsSupported = true }},
                { "Nagagata4", new OptionDetails(){Description = Resource.NAGAGATA_4, Icon= null, IsSupported = true }},
                { "Younaga3", new OptionDetails(){Description = Resource.YOUNAGA_3, Icon= null , IsSupported = true}},
                { "StockForm", new OptionDetails(){Description =Resource.STOCK_FORM , Icon= null , IsSupported = true}},
                { "3R", new OptionDetails(){Description = Resource.THREE_R, Icon= null , IsSupported = true}},
                //XMLOptionName
                { "1035",new OptionDetails(){Description =Resource.DEVOPT_PAPER_FEEDER_1_2 , Icon= null , IsSupported = true}},
                { "1036", new OptionDetails(){Description = Resource.DEVOPT_PAPER_FEEDER_3_4, Icon= null }},
                { "6807", new OptionDetails(){Description = Resource.DEVOPT_LARGE__CAP_FEEDER_3_4, Icon= null , IsSupported = true}},
                { "6812", new OptionDetails(){Description = Resource.DEVOPT_SIDE_FEEDER_5, Icon= null , IsSupported = true}},
                { "6818", new OptionDetails(){Description = Resource.DEVOPT_INSERTER_1_2, Icon= null, IsSupported = true }},
                { "1089",new OptionDetails(){Description =Resource.DEVOPT_JOB_SEPARATOR , Icon= null, IsSupported = true }},
                { "6809", new OptionDetails(){Description = Resource.DEVOPT_RIGHT_JOB_SEPARATOR, Icon= null , IsSupported = true}},
                { "6811", new OptionDetails(){Description = Resource.DEVOPT_SHEET_4000_SHEET_FINISHER, Icon= null , IsSupported = true}},
                { "6823",new OptionDetails(){Description =Resource.DEVOPT_SHEET_4000_SHEET_FINISHER_DF1750 , Icon= null , IsSupported = true}},
                { "1078", new OptionDetails(){Description = Resource.DEVOPT_MAILBOX, Icon= null , IsSupported = true}},
                { "1095",new OptionDetails(){Description =Resource.DEVOPT_FOLDING_UNIT , Icon= null, IsSupported = true }},
                { "6819", new OptionDetails(){Description = Resource.DEVOPT_Z_FOLD_UNIT ,  Icon= null, IsSupported = true }},
                { "1023",new OptionDetails(){Description =Resource.DEVOPT_HARD_DISK , Icon= null , IsSupported = true}},
                { "1031",new OptionDetails(){Description =Resource.DEVOPT_PAPER_FEEDER_1 , Icon= null, IsSupported = true }},
                { "1032",new OptionDetails(){Description =Resource.DEVOPT_PAPER_FEEDER_2 , Icon= null, IsSupported = true }},
                { "1033", new OptionDetails(){Description = Resource.DEVOPT_PAPER_FEEDER_3, Icon= null , IsSupported = true}},
                { "1034", new OptionDetails(){Description = Resource.DEVOPT_PAPER_FEEDER_4, Icon= null, IsSupported = true }},
                { "1049",new OptionDetails(){Description =Resource.DEVOPT_PAPER_FEEDER_5 , Icon= null, IsSupported = true }},
                { "6813", new OptionDetails(){Description = Resource.DEVOPT_SSD ,  Icon= null}},
                { "6814",new OptionDetails(){Description =Resource.DEVOPT_SD_CARD , Icon= null, IsSupported = true }},
                { "1024",new OptionDetails(){Description =Resource.RAM_DISK , Icon= null , IsSupported = true}},
                { "1060",new OptionDetails(){Description =Resource.DEVOPT_SHEET_1000_SHEET_FINISHER , Icon= null, IsSupported = true }},
                { "1061",new OptionDetails(){Description =Resource.DEVOPT_SHEET_3000_SHEET_FINISHER , Icon= null, IsSupported = true }},
                { "9169", new OptionDetails(){Description = Resource.DEVOPT_SHEET_3000_SHEET_FINISHER_A4, Icon= null }},
                { "9170", new OptionDetails(){Description = Resource.DEVOPT_SHEET_3500_SHEET_FINISHER_A3, Icon= null }},
                { "9190", new OptionDetails(){Description = Resource.DEVOPT_SHEET_4000_SHEET_FINISHER_DF7210, Icon= null, IsSupported = true }},
                { "6817", new OptionDetails(){Description = Resource.DEVOPT_INNER_SHIFT_TRAY, Icon= null, IsSupported = true }},
                { "1136", new OptionDetails(){Description = Resource.DEVOPT_INNER_FINISHER, Icon= null, IsSupported = true }},
                { "6806", new OptionDetails(){Description = Resource.DEVOPT_SIDE_FEEDER_CASS_5, Icon= null, IsSupported = true }},
                { "6808",new OptionDetails(){Description =Resource.DEVOPT_SIDE_FEEDER_CASS_5_6_7 , Icon= null, IsSupported = true }},
                { "6822",new OptionDetails(){Description =Resource.DEVOPT_SHEET_4000_SHEET_FINISHER_DF7130 , Icon= null , IsSupported = true}},
                { "1080",new OptionDetails(){Description =Resource.DEVOPT_LARGE_CAP_FEEDER , Icon= null , IsSupported = true}},
                { "1086", new OptionDetails(){Description = Resource.DEVOPT_INTERNAL_FINISHER, Icon= null, IsSupported = true }},
                { "1062", new OptionDetails(){Description = Resource.DEVOPT_SHEET_500_SHEET_FINISHER, Icon= null }}
            
            };
            // Set through the property, not the field, so FixId runs and the key matches; e.g. new
            // Option("Long Edge") stores the key "LongEdge", which yields the long-edge
            // description, the long-edge duplex icon and IsSupported true.
            this.Id = id;
        }
    }
}
