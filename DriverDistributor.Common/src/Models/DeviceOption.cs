/*
 * Plain data holder for one selectable device option: an ID, a description, a selection flag and a
 * string value, each stored in a private backing field without change notification.
 */
using GalaSoft.MvvmLight;
using System;

namespace DriverDistributor.Common.Models
{
    public class DeviceOption : IEquatable<DeviceOption>
    {
        private int _id;

        public int ID
        {
            get => _id;
            set => _id = value;
        }

        private string _description;

        public string Description
        {
            get => _description;
            set => _description = value;
        }

        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set => _isSelected = value;
        }

        private string _value;

        public string Value
        {
            get => _value;
            set => _value = value;
        }

        /// <summary>
        /// Only Description decides equality, using ordinal case-sensitive comparison, so two
        /// options with different IDs, values or selection states but the same description are
        /// equal.
        /// </summary>
        public bool Equals(DeviceOption other)
        {
            if (other == null)
            {
                return false;
            }

            return string.Equals(Description, other.Description);
        }
    }
}
