// Stand-in for Google Material for Android (Xamarin.Google.Android.Material; not runnable here): the bottom navigation bar the 002 renderers call. See README.md.
using System;
using Android.Content;
using Android.Widget;

namespace Google.Android.Material.BottomNavigation
{
    /// <summary>
    /// The bar of tabs at the bottom of the screen. Its items are numbered; selecting the item that is
    /// already selected (as a tap on the current tab does) raises NavigationItemReselected.
    /// </summary>
    public class BottomNavigationView : FrameLayout
    {
        private int _selectedItemId;

        public BottomNavigationView(Context context) : base(context)
        {
        }

        public event EventHandler<NavigationItemReselectedEventArgs> NavigationItemReselected;

        public int SelectedItemId
        {
            get => _selectedItemId;
            set
            {
                if (value == _selectedItemId)
                {
                    NavigationItemReselected?.Invoke(this, new NavigationItemReselectedEventArgs());
                    return;
                }
                _selectedItemId = value;
            }
        }

        public class NavigationItemReselectedEventArgs : EventArgs
        {
        }
    }
}
