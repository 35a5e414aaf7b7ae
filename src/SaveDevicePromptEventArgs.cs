using System;
using Microsoft.Xna.Framework;

namespace FendaLin
{
    /// Event data for requesting a save device be chosen.
    public sealed class SaveDevicePromptEventArgs : EventArgs
    {
        private bool showDeviceSelector;

        /// True if a guide for device selection should be shown to the user.
        public bool ShowDeviceSelector
        {
            get { return showDeviceSelector; }
            // Internal setter: only this assembly decides, and handlers can only read it.
            internal set { showDeviceSelector = value; }
        }
    }
}
