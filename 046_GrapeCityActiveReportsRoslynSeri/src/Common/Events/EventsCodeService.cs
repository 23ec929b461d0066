/*
 * Links event handlers to the main source file. It reads the file's content through the
 * source-code object and asks the code service for the methods of the class named in the
 * serialization state. It can also add an empty handler method and write the changed content back.
 */
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.Events
{
    internal class EventsCodeService : IEventsCodeService
    {
        private readonly IElneRelCode _sourceCode;
        private readonly SerializationState _state;
        private readonly ICodeService _service;

        public EventsCodeService(IElneRelCode sourceCode, SerializationState state, ICodeService service)
        {
            _sourceCode = sourceCode;
            _state = state;
            _service = service;
        }

        public MethodDeclaration[] GetAvailableMethods()
        {
            string mainContent = _sourceCode.GetContent(CodeType.Main, null);
            return _service.GetMethods(mainContent, _state.ClassName);
        }

        public bool GenerateMethodFor(string handlerName, System.ComponentModel.EventDescriptor @event)
        {
            // The handler's signature is taken from the delegate's Invoke method.
            MethodInfo eventHandlerInvokeInfo = @event.EventType.GetMethod("Invoke");
            ParameterInfo[] methodParams = eventHandlerInvokeInfo.GetParameters();
            string mainContent = _sourceCode.GetContent(CodeType.Main, null);
            // mainContent is updated through ref. It is written back only when the code service
            // reports success, and otherwise the file is left untouched.
            if (!_service.AddEmptyMethod(
                new MethodDeclaration
                {
                    Name = handlerName,
                    Parameters = methodParams.Select(p => new MethodParameter {Name = p.Name, Type = p.ParameterType.FullName.Replace('+', '.') })
                        .ToArray(),
                    ReturnType = eventHandlerInvokeInfo.ReturnType.FullName
                }, ref mainContent, _state.ClassName))
            {
                return false;
            }
            _sourceCode.SetContent(CodeType.Main, mainContent, null);
            return true;

        }

        public bool ValidateMethodName(string handlerName)
        {
            return _service.ValidateMethodName(handlerName);
        }        
    }
}
