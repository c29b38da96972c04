using System;
using System.Reflection;
using System.Windows.Input;
using Syncfusion.XForms.Buttons;

using Xamarin.Forms;

namespace FenraLix.Extensions
{
    /// <summary>
    /// Behavior class for to perform the command on the syncfusion switch button.
    /// </summary>
    public class SfSwitchEventToCommandBehavior : BehaviorBase<SfSwitch>
	{
        /// <summary>
        /// Represents the EventName BindableProperty. This field is readonly.
        /// </summary>
		public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(SfSwitchEventToCommandBehavior), null, BindingMode.TwoWay, propertyChanged: OnEventNameChanged);

        /// <summary>
        /// Represents the Command BindableProperty. This field is readonly.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SfSwitchEventToCommandBehavior), null, BindingMode.TwoWay);

        /// <summary>
        /// Represents the CommandParameter BindableProperty. This field is readonly.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SfSwitchEventToCommandBehavior), null, BindingMode.TwoWay);

        /// <summary>
        /// Represents the InputConverter BindableProperty. This field is readonly.
        /// </summary>
        public static readonly BindableProperty InputConverterProperty = BindableProperty.Create("Converter", typeof(IValueConverter), typeof(SfSwitchEventToCommandBehavior), null, BindingMode.TwoWay);
		/// <summary>
		/// Holds the delegate built for the current event so the same instance can be removed
		/// later; null while nothing is registered.
		/// </summary>
		private Delegate eventHandler;

        /// <summary>
        /// Gets or sets the value of event name.
        /// </summary>
		public string EventName
		{
			get { return (string)GetValue(EventNameProperty); }
			set
			{
				// Ordinal comparison, so names differing only in case count as different events.
				if (string.Equals(EventName, value, StringComparison.Ordinal))
					return;

				SetValue(EventNameProperty, value);
				OnPropertyChanged(nameof(EventName));
			}
		}

        /// <summary>
        /// Gets or sets the value of command.
        /// </summary>
		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set
			{
				if (object.Equals(Command, value))
					return;

				SetValue(CommandProperty, value);
				OnPropertyChanged(nameof(Command));
			}
		}

        /// <summary>
        /// Gets or sets the value of command parameter.
        /// </summary>
        public object CommandParameter
		{
			get { return GetValue(CommandParameterProperty); }
			set
			{
				if (object.Equals(CommandParameter, value))
					return;

				SetValue(CommandParameterProperty, value);
				OnPropertyChanged(nameof(CommandParameter));
			}
		}


        /// <summary>
        /// Gets or sets the value of converter.
        /// </summary>
		public IValueConverter Converter
		{
			get
			{
				return (IValueConverter)GetValue(InputConverterProperty);
			}
			set
			{
				if (object.Equals(Converter, value))
				{
					return;
				}

				SetValue(InputConverterProperty, value);
				OnPropertyChanged(nameof(Converter));
			}
		}

        /// <summary>
        /// Invoked when the behavior has attached to a switch button.
        /// </summary>
        /// <param name="bindable"></param>
		protected override void OnAttachedTo(SfSwitch bindable)
		{
			base.OnAttachedTo(bindable);
			// Registers only if EventName was set before attaching; a later change is handled by
			// OnEventNameChanged.
			this.RegisterEvent(EventName);
		}

        /// <summary>
        /// Invoked when the behavior has detached from a switch button.
        /// </summary>
        /// <param name="bindable"></param>
        protected override void OnDetachingFrom(SfSwitch bindable)
		{
			base.OnDetachingFrom(bindable);
			// Must run before the switch is released, since deregistration looks the event up on
			// AssociatedObject.
			this.DeregisterEvent(EventName);
		}

        /// <summary>
        /// Method invoked to register event to the switch button.
        /// </summary>
        /// <param name="name"></param>
		void RegisterEvent(string name)
		{
			// A null, empty or whitespace name means no event, so nothing is hooked and nothing is
			// thrown.
			if (string.IsNullOrWhiteSpace(name))
				return;

			EventInfo eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name);
			if (eventInfo == null)
			{
				// Throws rather than ignoring the name, so a misspelled event name in markup shows
				// up at attach time.
				throw new ArgumentException(string.Format("EventToCommandBehavior: Can't register the '{0}' event.", EventName));
			}

			// OnEvent takes (object, object), so the delegate can be bound to any event type whose
			// arguments are reference types.
			MethodInfo methodInfo = typeof(SfSwitchEventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
			this.eventHandler = methodInfo.CreateDelegate(eventInfo.EventHandlerType, this);
			eventInfo.AddEventHandler(AssociatedObject, this.eventHandler);
		}

        /// <summary>
        /// Method invoked to detached the registered event.
        /// </summary>
        /// <param name="name"></param>
		private void DeregisterEvent(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
				return;

			// Nothing was registered, so there is nothing to remove; this also makes a second
			// detach a no-op.
			if (eventHandler == null)
				return;

			EventInfo eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name);
			if (eventInfo == null)
			{
				throw new ArgumentException(string.Format("EventToCommandBehavior: Can't de-register the '{0}' event.", EventName));
			}

			eventInfo.RemoveEventHandler(AssociatedObject, eventHandler);
			eventHandler = null;
		}

        /// <summary>
        /// Method invoked while event occurs on switch button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
		void OnEvent(object sender, object eventArgs)
		{
			if (Command == null)
				return;

			object resolvedParameter;
			// A set CommandParameter always wins; the converter is used only when no parameter is
			// set, and raw event args only when neither is.
			if (CommandParameter != null)
			{
				resolvedParameter = CommandParameter;
			}
			else if (Converter != null)
			{
				// The switch itself is passed as the converter parameter, so a converter can read
				// its state.
				resolvedParameter = Converter.Convert(eventArgs, typeof(object), AssociatedObject, null);
			}
			else
			{
				resolvedParameter = eventArgs;
			}

			// The command runs only if CanExecute accepts the same resolved parameter.
			if (Command.CanExecute(resolvedParameter))
			{
				Command.Execute(resolvedParameter);
			}
		}

        /// <summary>
        /// Method invoked while the event name changes.
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var behavior = (SfSwitchEventToCommandBehavior)bindable;
			// Before attachment there is no object to hook; OnAttachedTo registers the name set by
			// then.
			if (behavior.AssociatedObject == null)
				return;

			string oldEventName = (string)oldValue;
			string newEventName = (string)newValue;

			// Old handler is removed before the new one is added, so at most one event is hooked
			// at a time.
			behavior.DeregisterEvent(oldEventName);
			behavior.RegisterEvent(newEventName);
		}
	}
}
