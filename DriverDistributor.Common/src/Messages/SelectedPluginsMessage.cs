/*
 * Wraps a list of Plugin models in one message object.
 */
namespace DriverDistributor.Common.Messages
{
    class SelectedPluginsMessage
    {
        public System.Collections.Generic.List<Models.Plugin> SelectedPlugins { get; set; }

        public SelectedPluginsMessage(System.Collections.Generic.List<Models.Plugin> selectedPlugins)
        {
            // Keeps the caller's list reference, so later changes to that list show here.
            SelectedPlugins = selectedPlugins;
        }
    }
}
