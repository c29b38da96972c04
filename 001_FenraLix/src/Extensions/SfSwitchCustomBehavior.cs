/*
 * Forwards an SfSwitch's StateChanging event to an ICommand bound in XAML. On attach it stores the
 * switch and subscribes to StateChanging and BindingContextChanged; from then on it copies the
 * switch's BindingContext onto itself so that a Command binding resolves against the switch's page
 * model. Each state change runs Command, when set and allowed by CanExecute, with either the raw
 * SwitchStateChangingEventArgs or the Converter's output. Detaching removes both handlers and
 * clears AssociatedObject.
 */
using System;
using System.Windows.Input;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace FenraLix.Extensions
{
    public class SfSwitchCustomBehavior : Behavior<SfSwitch>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SfSwitchCustomBehavior));

        /// <summary>
        /// Registered under the bindable name "Converter", so XAML sets it as Converter even though
        /// the field is named InputConverterProperty.
        /// </summary>
        public static readonly BindableProperty InputConverterProperty = BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(SfSwitchCustomBehavior), null);

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set
            {
                // The equality check skips SetValue and the extra OnPropertyChanged when the same
                // command is assigned again.
                if (Equals(Command, value)) return;
                SetValue(CommandProperty, value);
                this.OnPropertyChanged(nameof(Command));
            }
        }

        public IValueConverter Converter
        {
            get => (IValueConverter)GetValue(InputConverterProperty);
            set
            {
                if (Equals(Converter, value)) return;
                SetValue(InputConverterProperty, value);
                this.OnPropertyChanged(nameof(Converter));
            }
        }

        private SfSwitch associatedObject;

        public SfSwitch AssociatedObject
        {
            get => associatedObject;
            private set
            {
                if (Equals(associatedObject, value)) return;
                associatedObject = value;
                this.OnPropertyChanged(nameof(AssociatedObject));
            }
        }

        protected override void OnAttachedTo(SfSwitch bindable)
        {
            base.OnAttachedTo(bindable);
            this.AssociatedObject = bindable;
            // Behaviors do not take their attached element's BindingContext on their own, so this
            // subscription copies it across.
            bindable.BindingContextChanged += OnBindingContextChanged;
            bindable.StateChanging += Bindable_StateChanging;
        }

        void Bindable_StateChanging(object sender, SwitchStateChangingEventArgs e)
        {
            if (Command == null) return;
            // With no Converter set, the event args are passed to the Command as they are.
            var parameter = Converter == null ? e : Converter.Convert(e, typeof(object), null, null);
            if (Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }

        protected override void OnDetachingFrom(SfSwitch bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            bindable.StateChanging -= Bindable_StateChanging;
            // Clearing the reference ends the window in which OnBindingContextChanged below may
            // read AssociatedObject.
            AssociatedObject = null;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Reads AssociatedObject, so this only works while the behavior is attached.
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
