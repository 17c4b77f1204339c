/*
 * Holds one selectable device entry for a list, raising change notification for selection and
 * image and falling back to a placeholder image when none is set.
 */
using GalaSoft.MvvmLight;

namespace DriverDistributor.Common.ViewModels
{
    public class DeviceViewModel : ViewModelBase
    {
        public const string IsSelectedPropertyName = "IsSelected";
        public const string ImagePropertyName = "Image";

        private string _name;
        private bool _isSelected;
        private string _image;

        public string Name
        {
            get { return _name; }
            // No change notification is raised, so the name must be set before a view reads it.
            set { _name = value; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(IsSelectedPropertyName, ref _isSelected, value); }
        }

        public string Image
        {
            get
            {
                // Null and empty both fall back to the bundled placeholder, so the getter never
                // returns an empty value.
                if (string.IsNullOrEmpty(_image))
                {
                    return "pack://application:,,,/DriverDistributor.Common;component/Resources/Images/ico_printer_placeholder.png";
                }
                return _image;
            }
            set { Set(ImagePropertyName, ref _image, value); }
        }
    }
}
