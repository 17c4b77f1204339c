/*
 * Message pairing a page name string with a flag telling whether that page is supported; both stay
 * settable after construction.
 */
namespace DriverDistributor.Common.Messages
{
    public class PageSupportedMessage
    {
        public PageSupportedMessage(string page, bool isSupported)
        {
            this.Page = page;
            this.IsSupported = isSupported;
        }

        public string Page { get; set; }

        public bool IsSupported { get; set; }
    }
}
