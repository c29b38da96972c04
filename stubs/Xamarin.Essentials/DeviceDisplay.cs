// Stand-in for Xamarin.Essentials.DeviceDisplay (a reference assembly off-device): the screen's change event.
using System;

namespace Xamarin.Essentials
{
    public enum DisplayOrientation
    {
        Portrait = 1,
        Landscape = 2
    }

    public readonly struct DisplayInfo
    {
        public DisplayOrientation Orientation { get; }
    }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        public DisplayInfo DisplayInfo { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// Raised when the screen turns or changes size; the screen here does neither.
        /// </summary>
        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;
    }
}
