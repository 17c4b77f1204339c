/*
 * Bindable data for one radio button: group, command and parameter, description, image, value and
 * a width derived from the image.
 */
using System;
using System.Linq;

using GalaSoft.MvvmLight.Command;

namespace DriverDistributor.Common.Models
{
    public class RadioButtonTemplate
    {
        public string GroupName { get; set; }
        public RelayCommand<string> Command { get; set; }
        public bool IsSelected { get; set; }
        public string Description { get; set; }
        public string CommandParameter { get; set; }
        public string ImageSource { get; set; }

        public string Value { get; set; }

        public string Width
        {
            get
            {
                // Width is text for binding: an ImageSource containing
                // ico_colorselection_autocolor_bw gets "45", any other gets "35".
                if (ImageSource.Contains("ico_colorselection_autocolor_bw"))
                {
                    return "45";
                }
                else
                {
                    return "35";
                }
            }
        }
    }
}
