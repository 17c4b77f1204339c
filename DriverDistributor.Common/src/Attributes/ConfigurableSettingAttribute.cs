/*
 * Attribute that may only be placed on properties; it tags each one with the SettingEnum value it
 * maps to, stored in a public field.
 */
using DriverDistributor.Common.Models.DriverSettings;
using System;

namespace DriverDistributor.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ConfigurableSettingAttribute : Attribute
    {
        public SettingEnum Setting;
        public ConfigurableSettingAttribute(SettingEnum setting)
        {
            Setting = setting;
        }
    }
}
