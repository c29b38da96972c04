// Stand-in for Syncfusion's SfSwitch (assembly Syncfusion.Buttons.XForms, not served here): the members
// FenraLix uses. See README.md.
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SwitchStateChangingEventArgs : CancelEventArgs
    {
    }

    /// <summary>
    /// A Xamarin.Forms Switch whose state is IsOn (bool?, two-way). IsToggled shows IsOn; a change of
    /// IsToggled that does not come from IsOn is the user's toggle (what the platform switch does when
    /// touched): StateChanging is raised first, while IsOn still holds the old state; unless it is
    /// cancelled, IsOn then takes the new state, else IsToggled goes back. Setting IsOn (code, bindings)
    /// raises no StateChanging.
    /// </summary>
    public class SfSwitch : Switch
    {
        public static readonly BindableProperty IsOnProperty = BindableProperty.Create(nameof(IsOn), typeof(bool?), typeof(SfSwitch), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfSwitch)b).ShowState());

        private bool showingState;

        public event EventHandler<SwitchStateChangingEventArgs> StateChanging;

        public bool? IsOn
        {
            get => (bool?)GetValue(IsOnProperty);
            set => SetValue(IsOnProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == IsToggledProperty.PropertyName && !showingState)
            {
                OnUserToggled();
            }
        }

        private void OnUserToggled()
        {
            var args = new SwitchStateChangingEventArgs();
            StateChanging?.Invoke(this, args);
            if (args.Cancel)
            {
                ShowState();
                return;
            }
            IsOn = IsToggled;
        }

        private void ShowState()
        {
            showingState = true;
            try
            {
                IsToggled = IsOn == true;
            }
            finally
            {
                showingState = false;
            }
        }
    }
}
