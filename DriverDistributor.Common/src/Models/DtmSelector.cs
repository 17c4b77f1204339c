/*
 * WPF template selector that picks one of three data templates for a driver task according to its
 * action type. The templates are supplied through the properties.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace DriverDistributor.Common.Models
{
    public class DtmSelector : DataTemplateSelector
    {
        private DataTemplate installTemplate;
        private DataTemplate deleteTemplate;
        private DataTemplate configureTemplate;

        public DataTemplate InstallTemplate { get => installTemplate; set => installTemplate = value; }
        public DataTemplate DeleteTemplate { get => deleteTemplate; set => deleteTemplate = value; }
        public DataTemplate ConfigureTemplate { get => configureTemplate; set => configureTemplate = value; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item gets the install template. Otherwise DELETE and CONFIGURE each get their
            // own template, and every other action type falls back to the install template.
            if (item != null)
            {
                DriverTask task = item as DriverTask;
                if (task.Type == DriverAction.DELETE)
                {
                    return DeleteTemplate;
                }
                else if (task.Type == DriverAction.CONFIGURE)
                {
                    return ConfigureTemplate;
                }

                return InstallTemplate;
            }

            return InstallTemplate;
        }
    }

}
