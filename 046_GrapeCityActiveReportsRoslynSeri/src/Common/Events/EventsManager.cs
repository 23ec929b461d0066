/*
 * Keeps the event-to-handler bindings in the serialization state, keyed by "component.Event".
 * Setting a handler validates its name and makes sure a fitting method exists, generating one if
 * needed. Any change raises OnEventsChanged. Handler candidates are the methods from
 * IEventsCodeService whose return and parameter types match the event delegate's Invoke signature.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.RoslynSerializer.Common.CSharp;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.Events
{
    internal class EventsManager
    {
        private readonly ICodeDomSerializationManager _manager;
        private readonly IEventsCodeService _eventsCodeService;
        private readonly Func<object, System.ComponentModel.EventDescriptor, MethodDeclaration[], bool> _showCode;

        public EventsManager(ICodeDomSerializationManager manager, IEventsCodeService eventsCodeService, Func<object, System.ComponentModel.EventDescriptor, MethodDeclaration[], bool> showCode)
        {
            _manager = manager;
            _eventsCodeService = eventsCodeService;
            _showCode = showCode;
        }

        /// <summary>
        /// Raised after every change to a binding, including removals.
        /// </summary>
        public event EventHandler OnEventsChanged;

        public string GetValue(object obj, System.ComponentModel.EventDescriptor @event)
        {
            return _manager.GetEventHandler(obj, @event);
        }

        public void SetValue(object component, System.ComponentModel.EventDescriptor @event, string handlerName)
        {
            // A component with no name cannot be keyed, so the call does nothing.
            string componentName = _manager.GetName(component);
            if (componentName == null)
            {
                return;
            }
            // For example, component "button1" and event "Click" give the key "button1.Click".
            string eventName = componentName + "." + @event.Name;
            // A null or empty handler name removes the binding instead of storing it.
            if (string.IsNullOrEmpty(handlerName))
            {
                _manager.State.Events.Remove(eventName);
                OnEventsChanged?.Invoke(this, EventArgs.Empty);
                return;
            }
            if (!_eventsCodeService.ValidateMethodName(handlerName))
            {
                // The name is checked before any method lookup or code generation takes place.
                throw new ArgumentOutOfRangeException(nameof(handlerName), handlerName, "Invalid method name.");
            }

            // If no fitting method exists and none can be generated, any earlier binding for this
            // event is removed rather than kept.
            if (EnsureMethodExists(@event, handlerName))
            {
                _manager.State.Events[eventName] = handlerName;
            }
            else
            {
                _manager.State.Events.Remove(eventName);
            }

            OnEventsChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool EnsureMethodExists(System.ComponentModel.EventDescriptor @event, string handlerName)
        {
            // Only methods whose signature fits this event count, so a same-named method with
            // another signature leads to a generation attempt.
            bool item = GetAvailableMethods(@event).Contains(handlerName);
            if (item)
            {
                return true;
            }
            return _eventsCodeService.GenerateMethodFor(handlerName, @event);
        }

        public void ResetValue(object component, System.ComponentModel.EventDescriptor @event)
        {
            string componentName = _manager.GetName(component);
            if (componentName == null)
            {
                return;
            }
            string eventName = componentName + "." + @event.Name;
            _manager.State.Events.Remove(eventName);
            OnEventsChanged?.Invoke(this, EventArgs.Empty);
        }

        public string[] GetAvailableMethods(System.ComponentModel.EventDescriptor @event)
        {
            return GetAppropriateMethods(@event).Select(x => x.Name).ToArray();
        }

        /// <summary>
        /// Get methods with appropriate return type and arguments
        /// </summary>
        public MethodDeclaration[] GetAppropriateMethods(System.ComponentModel.EventDescriptor @event)
        {       
            var eventType = @event.EventType;
            var invokeMethod = eventType.GetMethod("Invoke");
            // Without an Invoke method, no handler can match the delegate.
            if (invokeMethod == null)
            {
                return Array.Empty<MethodDeclaration>();
            }
            var invokeMethodParameters = invokeMethod.GetParameters();
            return _eventsCodeService.GetAvailableMethods()
                .Where(method =>
                {
                    // A declared type matches if it resolves through Type.GetType to the same
                    // type, or if its text equals the reflected short name.
                    if (Type.GetType(method.ReturnType) == invokeMethod.ReturnType || method.ReturnType == invokeMethod.ReturnType.Name)
                    {
                        if (method.Parameters.Length == invokeMethodParameters.Length)
                        {
                            // Parameters are compared in order, one by one. With no parameters on
                            // either side, All over the empty sequence is true.
                            return method.Parameters.Select(x => x.Type)
                                .Zip(invokeMethodParameters, (methodType, invokeType) =>
                                    Type.GetType(methodType) == invokeType.ParameterType || methodType == invokeType.ParameterType.Name)
                                .All(x => x);
                        }
                    }

                    return false;
                }).ToArray();
        }

        public bool ShowCode(object instance, System.ComponentModel.EventDescriptor eventDescriptor)
        {
            // The callback receives the fitting methods so it can pick one to show.
            return _showCode(instance, eventDescriptor, GetAppropriateMethods(eventDescriptor));
        }
    }
}
