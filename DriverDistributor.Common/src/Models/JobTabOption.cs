/*
 * Maps a job tab option label to an internal value and a localized description through a fixed
 * table. A label not in the table is returned unchanged as both its value and its description.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using DriverDistributor.Localization;
using Resource = DriverDistributor.Localization.Resource;

namespace DriverDistributor.Common.Models
{
    /// <summary>
    /// Container class for one JobTab option.
    /// </summary>
    public class JobTabOption
    {
        /// <summary>
        /// Rebuilt for each instance. Keys are exact, case-sensitive English labels, and
        /// Description comes from the localized resources. IsSupported is set on every entry, but
        /// the getters here do not use it.
        /// </summary>
        private Dictionary<string, JobTabOptionDetails> engineSupport = new Dictionary<string, JobTabOptionDetails>()
        {
            { "Custom Box", new JobTabOptionDetails() { Description = Resource.CUSTOM_BOX, Value = "CUSTOMBOX", IsSupported = true } },
            { "Quick Copy", new JobTabOptionDetails() { Description = Resource.QUICK_COPY, Value = "QUICKCOPY", IsSupported = true} },
            { "Proof and Hold", new JobTabOptionDetails() { Description = Resource.PROOF_AND_HOLD, Value = "PROOFHOLD", IsSupported = true} },
            { "Private Print", new JobTabOptionDetails() { Description = Resource.PRIVATE_PRINT, Value = "PRIVATEPRINT", IsSupported = true } },
            { "Job Storage", new JobTabOptionDetails() { Description = Resource.JOB_STORAGE, Value = "JOBSTORAGE", IsSupported = true} },
        };
        private string id;
        public string Id { get => id; set => id = value; }
        /// <summary>
        /// For Id "Quick Copy" this returns "QUICKCOPY"; for an Id that is not a key, such as
        /// "Hold", it returns "Hold". Id must be set first, because ContainsKey throws
        /// ArgumentNullException on a null key.
        /// </summary>
        public string Value { get => engineSupport.ContainsKey(Id) ? engineSupport[Id].Value : Id; }
        public string Description { get => engineSupport.ContainsKey(Id) ? engineSupport[Id].Description : Id; }

        public JobTabOption()
        {
        }

        public JobTabOption(string id)
        {
            Id = id;
        }
    }

    /// <summary>
    /// Helper class for mapping the internal value and display description of a JobTab Option.
    /// </summary>
    public class JobTabOptionDetails
    {
        private string description;
        private string value;
        private bool isSupported;
        public string Description { get => description; set => description = value; }
        public string Value { get => value; set => this.value = value; }
        public bool IsSupported { get => isSupported; set => isSupported = value; }
    }
}
