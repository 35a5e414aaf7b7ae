using System;
using Microsoft.Xna.Framework;

namespace FendaLin
{
    /// What to do when a save device is requested.
    public enum SaveDeviceEventResponse
    {
        Nothing,
        Prompt,
        Force
    }

    /// Event data for returning the requested save device.
    public sealed class SaveDeviceEventArgs : EventArgs
    {
        /// Action to be taken in response to this event's firing.
        public SaveDeviceEventResponse Response { get; set; }

        /// The player to prompt. Use this to override the guide's default behavior.
        /// Set this to null for the guide to determine the chosen player.
        public PlayerIndex? PlayerToPrompt { get; set; }
    }
}
