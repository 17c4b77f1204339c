/*
 * A printer's name and image, bindable through MvvmLight's ViewModelBase; opt-in serialization
 * writes only name and image.
 */
using Newtonsoft.Json;
using GalaSoft.MvvmLight;

namespace DriverDistributor.Common.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Printer : ViewModelBase
    {
        public const string ImagePropertyName = "Image";

        private string _image;

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonIgnore]
        public bool IsInDesignMode { get; }

        [JsonProperty(PropertyName = "image")]
        public string Image
        {
            // A null or empty image yields the packed placeholder icon, and since the serializer
            // reads this getter, that placeholder URI is what gets written to JSON; the setter
            // raises change notification for Image only when the value differs.
            get => string.IsNullOrEmpty(_image) ? "pack://application:,,,/DriverDistributor.Common;component/Resources/Images/ico_printer_placeholder.png" : _image;
            set => Set(ImagePropertyName, ref _image, value);

        }
    }
}
