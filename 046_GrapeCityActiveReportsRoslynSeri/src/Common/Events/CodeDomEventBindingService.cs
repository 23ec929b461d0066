/*
 * Adapts the designer's IEventBindingService to EventsManager. Each event is exposed as a string
 * property whose value is the name of the handler method. Reads, writes and resets of that
 * property are forwarded to the manager. The nested type converter offers the handler methods
 * whose signature fits the event as the property's choices.
 */
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Events;
using System;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.Events
{
    internal class CodeDomEventBindingService : IEventBindingService
    {
        private readonly EventsManager _manager;

        public CodeDomEventBindingService(EventsManager manager)
        {
            _manager = manager;
        }

        #region IEventBindingService Members

        /// <summary>
        /// No compatible methods are reported here. The handler choices come from
        /// EventPropertyDescriptorTypeConverter.GetStandardValues instead.
        /// </summary>
        public ICollection GetCompatibleMethods(EventDescriptor e)
        {
            return new string[0];
        }

        public EventDescriptor GetEvent(PropertyDescriptor property)
        {
            // A descriptor that this service did not create maps to no event.
            if (!(property is EventPropertyDescriptor pd))
            {
                return null;
            }
            return pd.EventDescriptor;
        }

        public PropertyDescriptorCollection GetEventProperties(EventDescriptorCollection events)
        {
            // Wraps every event in its own EventPropertyDescriptor, keeping the order of the
            // collection.
            return new PropertyDescriptorCollection((
                from e in events.Cast<EventDescriptor>() 
                select GetEventProperty(e)).ToArray());
        }

        public string CreateUniqueMethodName(IComponent component, EventDescriptor e)
        {
            // For example, a component named "button1" and an event "Click" give "button1_Click".
            // An unnamed component gives "OnClick".
            string componentName = TypeDescriptor.GetComponentName(component);
            if (string.IsNullOrEmpty(componentName))
            {
                return "On" + e.Name;
            }
            return componentName + "_" + e.Name;
        }

        public PropertyDescriptor GetEventProperty(EventDescriptor e)
        {
            return new EventPropertyDescriptor(e, _manager);
        }

        /// <summary>
        /// Both overloads without an event report that no code was shown. Only the
        /// component-and-event overload reaches the manager.
        /// </summary>
        public bool ShowCode()
        {
            return false;
        }

        public bool ShowCode(int lineNumber)
        {
            return false;
        }

        public bool ShowCode(IComponent component, EventDescriptor e)
        {
            return _manager.ShowCode(component, e);
        }

        #endregion

        /// <summary>
        /// Presents one event as a writable string property bound to an EventsManager. The attached
        /// type converter supplies the dropdown of handler names.
        /// </summary>
        public class EventPropertyDescriptor : PropertyDescriptor
        {
            private readonly EventDescriptor _event;
            private readonly EventsManager _eventsManager;
            private readonly AttributeCollection _attributes;

            public EventPropertyDescriptor(EventDescriptor eventDescriptor, EventsManager eventsManager) : base(eventDescriptor)
            {
                _event = eventDescriptor;
                _eventsManager = eventsManager;
                _attributes = new AttributeCollection(new TypeConverterAttribute(typeof(EventPropertyDescriptorTypeConverter)));
            }

            public override AttributeCollection Attributes => _attributes;

            public override Type ComponentType => _event.ComponentType;

            public override bool IsReadOnly => false;

            public override Type PropertyType => typeof(string);

            public EventDescriptor EventDescriptor => _event;

            public override bool CanResetValue(object component)
            {
                return true;
            }

            public override bool SupportsChangeEvents => true;

            public override object GetValue(object obj)
            {
                return _eventsManager.GetValue(obj, _event);
            }

            /// <summary>
            /// A non-string value becomes null, and EventsManager treats null as removing the
            /// binding. Listeners are notified after the manager has been updated.
            /// </summary>
            public override void SetValue(object component, object value)
            {
                _eventsManager.SetValue(component, _event, value as string);
                OnValueChanged(component, EventArgs.Empty);
            }

            public override void ResetValue(object component)
            {
                _eventsManager.ResetValue(component, _event);
            }

            /// <summary>
            /// Always returns false, so the property system never treats this value as something to
            /// serialize.
            /// </summary>
            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }

            public string[] GetAvailableMethods(object contextInstance)
            {
                return _eventsManager.GetAvailableMethods(_event);
            }
        }

        public class EventPropertyDescriptorTypeConverter : TypeConverter
        {
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    // A null value stays null instead of becoming an empty string.
                    return value?.ToString();
                }

                return base.ConvertTo(context, culture, value, destinationType);
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                {
                    return true;
                }
                return base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                // The incoming value is returned as it is, so any typed text passes through as the
                // handler name.
                return value;
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // Outside an EventPropertyDescriptor context the list of choices is empty.
                if (!(context.PropertyDescriptor is EventPropertyDescriptor eventPropertyDescriptor))
                {
                    return new StandardValuesCollection(Array.Empty<string>());
                }

                return new StandardValuesCollection(eventPropertyDescriptor.GetAvailableMethods(context.Instance));
            }
        }
    }
}
