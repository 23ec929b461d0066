/*
 * Wraps an untyped command processor and calls its ProcessMenuCommand and GetCommandState methods
 * by name, after mapping each DesignerAction through Designer.Map. A null processor or a missing
 * result reads as false or null.
 */
using System.Reflection;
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

        /// <summary>
        /// Returns true only when the call yields a boxed true; a null processor or a null result
        /// gives false.
        /// </summary>
        public bool ProcessMenuCommand(DesignerAction action, params object?[] parameters)
            => (bool?)_commandProcessor?.CallMethod<object?>("ProcessMenuCommand", Designer.Map(action), parameters) == true;

        public object? GetCommandStateValue(DesignerAction action)
             => GetCommandState(action)?.GetField<object?>("Value");

        public bool GetCommandStateEnabled(DesignerAction action)
             => (bool?)GetCommandState(action)?.GetField<object?>("Enabled") == true;

        private object? GetCommandState(DesignerAction action)
            => _commandProcessor?.CallMethod<object?>("GetCommandState", Designer.Map(action));
    }
}
