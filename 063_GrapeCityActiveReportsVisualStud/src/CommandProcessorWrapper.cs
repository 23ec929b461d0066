/*
 * Forwards designer actions to an untyped command processor object through reflection, mapping
 * each DesignerAction with Designer.Map; a null processor, a missing member or a missing field
 * comes back as false or null.
 */
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.VisualStudio;

namespace GrapeCity.ActiveReports.VisualStudio
{
    public class CommandProcessorWrapper
    {
        private readonly object _commandProcessor;

        public CommandProcessorWrapper(object commandProcessor)
        {
            _commandProcessor = commandProcessor;
        }

        public bool ProcessMenuCommand(DesignerAction action, params object[] parameters)
        {
            // The parameters array reaches the target as a single second argument and is not
            // spread; only a boxed true result counts as success.
            return _commandProcessor?.CallMethod("ProcessMenuCommand", Designer.Map(action), parameters) is true;
        }

        public object GetCommandStateValue(DesignerAction action)
        {
            return GetCommandState(action)?.GetField("Value");
        }

        public bool GetCommandStateEnabled(DesignerAction action)
        {
            return GetCommandState(action)?.GetField("Enabled") is true;
        }

        private object GetCommandState(DesignerAction action)
        {
            return _commandProcessor?.CallMethod("GetCommandState", Designer.Map(action));
        }
    }
}
