/*
 * Carries the parameters of an address refresh request: an optional panel mode, an optional
 * project ID and whether task watch items should refresh as well. Each overload leaves the values
 * it does not take at null, and all but the last set RefreshTaskWatchItems to true.
 */
namespace Gartetix.GartetixX.Data
{
    public class AddressRefreshMessage
    {
        public AddressRefreshMessage()
        {
            this.AddressPanelMode = null;
            this.ProjectID = null;
            RefreshTaskWatchItems = true;
        }

        public AddressRefreshMessage(int? aProjectID)
        {
            this.AddressPanelMode = null;
            this.ProjectID = aProjectID;
            RefreshTaskWatchItems = true;
        }

        public AddressRefreshMessage(AddressPanelModes? aAddressPanelMode)
        {
            this.AddressPanelMode = aAddressPanelMode;
            this.ProjectID = null;
            RefreshTaskWatchItems = true;
        }

        public AddressRefreshMessage(AddressPanelModes? aAddressPanelMode, int? aProjectID)
        {
            this.AddressPanelMode = aAddressPanelMode;
            this.ProjectID = aProjectID;
            RefreshTaskWatchItems = true;
        }

        /// <summary>
        /// This is the only overload that lets a caller turn off the task watch refresh, by passing
        /// false.
        /// </summary>
        public AddressRefreshMessage(AddressPanelModes? aAddressPanelMode, int? aProjectID, bool aRefreshTaskWatchItems)
        {
            this.AddressPanelMode = aAddressPanelMode;
            this.ProjectID = aProjectID;
            RefreshTaskWatchItems = aRefreshTaskWatchItems;
        }

        public AddressPanelModes? AddressPanelMode { get; set; }
        public int? ProjectID { get; set; }
        public bool RefreshTaskWatchItems { get; set; }
    }
}
