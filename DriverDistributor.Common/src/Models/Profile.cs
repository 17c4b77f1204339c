/*
 * A named driver profile with description, models, file location and IsChecked flag; equality
 * depends on Name alone, compared ordinally and case-sensitively, so profiles differing only in
 * other fields count as equal.
 */
using System;
using System.Collections.Generic;

namespace DriverDistributor.Common.Models
{
    public class Profile : IEquatable<Profile>
    {
        public string Name { get; set; }
        public bool IsChecked { get; set; }
        public string Description { get; set; }
        public List<string> Models { get; set; } = new List<string>();
        public string FileLocation { get; set; }

        public bool Equals(Profile other)
        {
            if (other == null)
            {
                return false;
            }

            return this.Name.Equals(other.Name);
        }
    }
}
