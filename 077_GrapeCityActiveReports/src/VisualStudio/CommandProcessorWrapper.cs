/*
 * Wraps an untyped designer command processor and calls its ProcessMenuCommand and GetCommandState
 * members by name, mapping each DesignerAction through Designer.Map first; a null processor makes
 * every query report false or null.
 */
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.VisualStudio
{
    internal class CommandProcessorWrapper
    {
        private readonly object _commandProcessor;
        public CommandProcessorWrapper(object commandProcessor)
        {
            _commandProcessor = commandProcessor;
        }
        public bool ProcessMenuCommand(DesignerAction action, params object[] parameters)
        {
            var result = _commandProcessor?.CallMethod<object>("ProcessMenuCommand", Designer.Map(action), parameters);
            // A null reply, including the one produced when there is no processor, counts as not
            // handled.
            return result != null && (bool)result;
        }

        public object GetCommandStateValue(DesignerAction action)
        {
            var state = GetCommandState(action);
            if (state == null)
                return null;
            return state.GetField<object>("Value");
        }
        public bool GetCommandStateEnabled(DesignerAction action)
        {
            var state = GetCommandState(action);
            // A missing state or a null Enabled field yields false.
            var result = state?.GetField<object>("Enabled");
            return result != null && (bool)result;
        }

        object GetCommandState(DesignerAction action)
        {
            return _commandProcessor?.CallMethod<object>("GetCommandState", Designer.Map(action));
        }
    }
}
