// Stand-in for Plugin.DeviceOrientation (not served here): the members FenraLix calls. See README.md.
using System;
using Plugin.DeviceOrientation.Abstractions;

namespace Plugin.DeviceOrientation.Abstractions
{
    public enum DeviceOrientations
    {
        Landscape,
        Portrait,
        LandscapeRight
    }

    public class OrientationChangedEventArgs : EventArgs
    {
        public DeviceOrientations Orientation { get; set; }
    }

    public interface IDeviceOrientation
    {
        event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        void LockOrientation(DeviceOrientations orientation);

        void UnlockOrientation();
    }
}

namespace Plugin.DeviceOrientation
{
    public static class CrossDeviceOrientation
    {
        private static readonly Lazy<IDeviceOrientation> Implementation = new Lazy<IDeviceOrientation>(() => new DeviceOrientationImplementation());

        public static bool IsSupported => true;

        public static IDeviceOrientation Current => Implementation.Value;
    }

    /// <summary>
    /// The phone, held upright. Locking turns the screen to the given orientation, raising
    /// OrientationChanged when that is a change.
    /// </summary>
    internal class DeviceOrientationImplementation : IDeviceOrientation
    {
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        public DeviceOrientations CurrentOrientation { get; private set; } = DeviceOrientations.Portrait;

        public void LockOrientation(DeviceOrientations orientation)
        {
            if (orientation != CurrentOrientation)
            {
                CurrentOrientation = orientation;
                OrientationChanged?.Invoke(this, new OrientationChangedEventArgs { Orientation = orientation });
            }
        }

        /// <summary>
        /// Lets the sensor turn the screen; there is no sensor here, so the orientation stays.
        /// </summary>
        public void UnlockOrientation()
        {
        }
    }
}
