/*
 * Forwards taps on an SfListView to an ICommand bound in XAML. On attach it stores the list,
 * subscribes to ItemTapped and BindingContextChanged, and from then on copies the list's
 * BindingContext onto itself so that a Command binding resolves against the same page model as the
 * list. Each tap runs Command, if it is set and CanExecute allows it, with either the raw event
 * args or the Converter's output. Detaching removes both handlers and clears AssociatedObject.
 */
using System;
using System.Windows.Input;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace FenraLix.Extensions
{
    public class CustomBehavior : Behavior<SfListView>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CustomBehavior));

        /// <summary>
        /// Registered under the bindable name "Converter", so XAML sets it as Converter even though
        /// the field is named InputConverterProperty.
        /// </summary>
        public static readonly BindableProperty InputConverterProperty = BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(CustomBehavior), null);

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

        private SfListView associatedObject;

        public SfListView AssociatedObject
        {
            get => associatedObject;
            private set
            {
                if (Equals(associatedObject, value)) return;
                associatedObject = value;
                this.OnPropertyChanged(nameof(AssociatedObject));
            }
        }

        protected override void OnAttachedTo(SfListView bindable)
        {
            base.OnAttachedTo(bindable);
            this.AssociatedObject = bindable;
            // Behaviors do not take their attached element's BindingContext on their own, so this
            // subscription lets it be copied across.
            bindable.BindingContextChanged += OnBindingContextChanged;
            bindable.ItemTapped += Bindable_ItemTapped;
        }

        void Bindable_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (Command == null) return;
            // With no Converter set, the event args are passed to the Command as they are.
            var parameter = Converter == null ? e : Converter.Convert(e, typeof(object), null, null);
            if (Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }

        protected override void OnDetachingFrom(SfListView bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            bindable.ItemTapped -= Bindable_ItemTapped;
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
            // Reads AssociatedObject, so this only works while the behavior is attached, between
            // OnAttachedTo and OnDetachingFrom.
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
