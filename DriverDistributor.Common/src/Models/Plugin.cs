/*
 * Describes a plugin with its files, models, parameter and language code, plus an IsChecked flag.
 */
using System;
using System.Collections.Generic;

namespace DriverDistributor.Common.Models
{
    public class Plugin : IEquatable<Plugin>
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public List<string> File = new List<string>();
        public bool IsChecked { get; set; }
        public List<string> Models { get; set; } = new List<string>();
        public string Parameter;
        public string LanguageCode;

        /// <summary>
        /// Two plugins are equal when both Name and LanguageCode match by ordinal, case-sensitive
        /// comparison; null is never equal, and this instance needs non-null Name and LanguageCode.
        /// </summary>
        public bool Equals(Plugin other)
        {
            if (other == null)
            {
                return false;
            }
            
            return this.Name.Equals(other.Name) && this.LanguageCode.Equals(other.LanguageCode);
        }
    }
}
