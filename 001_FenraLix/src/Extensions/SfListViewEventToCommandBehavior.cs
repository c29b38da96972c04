/*
 * Binds any SfListView event, chosen by name, to an ICommand using reflection. Attaching
 * subscribes OnEvent to the event named by EventName, and the delegate is kept in eventHandler so
 * the same instance can be removed again. Changing EventName while attached removes the old
 * subscription and adds the new one; before attachment the name is only stored. When the event
 * fires, OnEvent resolves a single parameter, checked in order: CommandParameter, then the
 * Converter's output, then the raw event args. It then calls Execute only if CanExecute agrees.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace FenraLix.Extensions
{
    public class SfListViewEventToCommandBehavior : BehaviorBase<SfListView>
    {
        /// <summary>
        /// The propertyChanged callback is what lets EventName be changed after attachment and
        /// still rewire the subscription.
        /// </summary>
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(SfListViewEventToCommandBehavior), null, propertyChanged: OnEventNameChanged);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SfListViewEventToCommandBehavior), null);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SfListViewEventToCommandBehavior), null);

        public static readonly BindableProperty InputConverterProperty = BindableProperty.Create(nameof(Converter), typeof(IValueConverter), typeof(SfListViewEventToCommandBehavior), null);
        /// <summary>
        /// Holds the one live delegate; a null value means no event is currently subscribed.
        /// </summary>
        private Delegate eventHandler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set
            {
                // Ordinal comparison, so "itemtapped" and "ItemTapped" count as different names.
                if (string.Equals(EventName, value, StringComparison.Ordinal)) return;
                SetValue(EventNameProperty, value);
                this.OnPropertyChanged(nameof(EventName));
            }
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set
            {
                if (Equals(Command, value)) return;
                SetValue(CommandProperty, value);
                this.OnPropertyChanged(nameof(Command));
            }
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set
            {
                if (Equals(CommandParameter, value)) return;
                SetValue(CommandParameterProperty, value);
                this.OnPropertyChanged(nameof(CommandParameter));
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

        protected override void OnAttachedTo(SfListView bindable)
        {
            base.OnAttachedTo(bindable);
            RegisterEvent(EventName);
        }

        protected override void OnDetachingFrom(SfListView bindable)
        {
            base.OnDetachingFrom(bindable);
            DeregisterEvent(EventName);
        }

        void RegisterEvent(string name)
        {
            // A null, empty or whitespace name means no event is wired; no exception is thrown.
            if (string.IsNullOrWhiteSpace(name)) return;
            var eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name);
            if (eventInfo == null)
            {
                // An unknown or misspelled event name fails loudly at attach or rename time
                // instead of silently never firing.
                throw new ArgumentException($"EventToCommandBehavior: Can't register the '{EventName}' event.");
            }
            var methodInfo = typeof(SfListViewEventToCommandBehavior).GetTypeInfo().GetDeclaredMethod("OnEvent");
            // OnEvent takes (object, object), so it can be bound to any event's handler type whose
            // sender and args are reference types, which lets one method serve every event name.
            eventHandler = methodInfo.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(AssociatedObject, eventHandler);
        }

        void DeregisterEvent(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return;
            // Nothing was registered, for example because the earlier name was blank, so there is
            // nothing to remove.
            if (eventHandler == null) return;
            var eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name);
            if (eventInfo == null)
            {
                throw new ArgumentException($"EventToCommandBehavior: Can't de-register the '{EventName}' event.");
            }
            eventInfo.RemoveEventHandler(AssociatedObject, eventHandler);
            eventHandler = null;
        }

        void OnEvent(object sender, object eventArgs)
        {
            if (Command == null) return;
            object resolvedParameter;
            // Example: with CommandParameter = "x" and a Converter also set, the command receives
            // "x", and the Converter is never called.
            if (CommandParameter != null)
            {
                resolvedParameter = CommandParameter;
            }
            else if (Converter != null)
            {
                // The list itself is passed as the converter parameter, so a converter can inspect
                // the SfListView that raised the event.
                resolvedParameter = Converter.Convert(eventArgs, typeof(object), AssociatedObject, null);
            }
            else
            {
                resolvedParameter = eventArgs;
            }
            if (Command.CanExecute(resolvedParameter))
            {
                Command.Execute(resolvedParameter);
            }
        }

        static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (SfListViewEventToCommandBehavior)bindable;
            // Not attached yet: OnAttachedTo will register whatever EventName holds at that time.
            if (behavior.AssociatedObject == null) return;
            var oldEventName = (string)oldValue;
            var newEventName = (string)newValue;
            // Deregistration uses the stored delegate, so the old name only finds the event to
            // remove it from.
            behavior.DeregisterEvent(oldEventName);
            behavior.RegisterEvent(newEventName);
        }
    }
}
