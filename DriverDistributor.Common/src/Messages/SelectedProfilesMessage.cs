/*
 * Wraps a list of Profile models in one message object.
 */
namespace DriverDistributor.Common.Messages
{
    internal class SelectedProfilesMessage
    {
        public System.Collections.Generic.List<Models.Profile> SelectedProfiles { get; set; }

        public SelectedProfilesMessage(System.Collections.Generic.List<Models.Profile> selectedProfiles)
        {
            // Keeps the caller's list reference without copying; a null argument is stored as
            // null.
            SelectedProfiles = selectedProfiles;
        }
    }
}
