/*
 * Lets a ListView's selection and tap events run bound commands, passing the selected or tapped
 * item as the parameter. Attaching stores the list and subscribes three handlers; detaching
 * removes the same three and clears the stored list, so one behavior instance must be attached to
 * at most one list at a time. When the list's BindingContext changes, the behavior copies it onto
 * itself so command bindings written on the behavior resolve against the list's view model.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
namespace FenraLix.Converters
{
	public class ListViewItemTappedBehavior : Behavior<ListView>
	{

		ListView associatedObject;
		public ListView AssociatedObject
		{
			get
			{
				return associatedObject;
			}
			private set
			{
				if (Equals(associatedObject, value))
					return;
				associatedObject = value;
				OnPropertyChanged(nameof(AssociatedObject));
			}
		}
		/// <summary>
		/// The getters read through GetValue rather than a field, so a value supplied by a XAML
		/// binding is what the event handlers see.
		/// </summary>
		public static BindableProperty ItemSelectionCommandProperty = BindableProperty.Create(nameof(ItemSelectionCommand), typeof(ICommand), typeof(ListViewItemTappedBehavior), null, BindingMode.OneWay);


		public ICommand ItemSelectionCommand
		{
			get
			{
				return GetCommandItemSelected();
			}
			set
			{
				// Skips SetValue when the command is unchanged, so an identical assignment raises
				// no extra notification.
				if (Equals(ItemSelectionCommand, value))
					return;
				SetValue(ItemSelectionCommandProperty, value);
				OnPropertyChanged(nameof(ItemSelectionCommand));
			}
		}
		public static BindableProperty ItemTappedCommandProperty = BindableProperty.Create(nameof(ItemTappedCommand), typeof(ICommand), typeof(ListViewItemTappedBehavior), null, BindingMode.OneWay);


		public ICommand ItemTappedCommand
		{
			get
			{
				return GetCommandItemTapped();
			}
			set
			{
				if (Equals(ItemTappedCommand, value))
					return;
				SetValue(ItemTappedCommandProperty, value);
				OnPropertyChanged(nameof(ItemTappedCommand));
			}
		}
		public static BindableProperty ConverterProperty = BindableProperty.Create("Converter", typeof(IValueConverter), typeof(ListViewItemTappedBehavior), null, BindingMode.TwoWay);
		public IValueConverter Converter
		{
			get
			{
				return (IValueConverter)GetValue(ConverterProperty);
			}
			set
			{
				if (Equals(Converter, value))

				{
					return;
				}
				SetValue(ConverterProperty, value);
				OnPropertyChanged(nameof(Converter));
			}
		}
		public ListViewItemTappedBehavior()
		{

		}
		private ICommand GetCommandItemSelected()
		{
			return (ICommand)GetValue(ItemSelectionCommandProperty);
		}
		private ICommand GetCommandItemTapped()
		{
			return (ICommand)GetValue(ItemTappedCommandProperty);
		}
		protected override void OnAttachedTo(ListView bindable)
		{
			base.OnAttachedTo(bindable);
			// Stored before subscribing because the BindingContextChanged handler reads
			// AssociatedObject.
			AssociatedObject = bindable;
			bindable.BindingContextChanged += Bindable_BindingContextChanged;
			bindable.ItemSelected += OnListViewItemSelected;
			bindable.ItemTapped += OnListViewItemTapped;

		}

		void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
		{
			ICommand cmd = GetCommandItemTapped();
			// Does nothing when no command is bound or CanExecute rejects the tapped item;
			// otherwise the item itself, e.g. a course row, is the parameter.
			if (cmd == null || !cmd.CanExecute(e.Item))
			{
				return;
			}
			cmd.Execute(e.Item);
		}

		void Bindable_BindingContextChanged(object sender, EventArgs e)
		{
			OnBindingContextChanged();
			// Without this copy, bindings on ItemSelectionCommand and ItemTappedCommand would have
			// no source and stay null, so taps would be ignored.
			BindingContext = AssociatedObject.BindingContext;
		}

		void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			ICommand cmd = GetCommandItemSelected();
			// SelectedItem is null when a selection is cleared, so the command is asked
			// CanExecute(null) and may run with a null parameter.
			if (cmd == null || !cmd.CanExecute(e.SelectedItem))
			{
				return;
			}
			cmd.Execute(e.SelectedItem);
		}

		protected override void OnDetachingFrom(ListView bindable)
		{
			base.OnDetachingFrom(bindable);
			bindable.BindingContextChanged -= Bindable_BindingContextChanged;

			bindable.ItemSelected -= OnListViewItemSelected;
			bindable.ItemTapped -= OnListViewItemTapped;
			// Cleared after unsubscribing so no handler can run against a list the behavior no
			// longer owns.
			AssociatedObject = null;
		}
	}
}
