using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner
{
    /// <summary>
    /// Holds the current status of a command.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public struct CommandStatus
    {
        /// <summary>
        /// Returns true if the item is from a known command set.
        /// </summary>
        public bool IsGroupKnown { get { return groupKnown; } }
        /// <summary>
        /// Returns true if the command is supported.
        /// </summary>
        public bool IsSupported { get { return commandSupported; } }
        /// <summary>
        /// Returns true if the command is enabled.
        /// </summary>
        public bool IsEnabled { get { return commandEnabled; } }
        /// <summary>
        /// Returns true if the command is visible.
        /// </summary>
        public bool IsVisible { get { return commandVisible; } }
        /// <summary>
        /// Returns true if the command is selected
        /// </summary>
        public bool IsSelected { get { return commandSelected; } }
        /// <summary>
        /// Returns true if the command was canceled
        /// </summary>
        public bool IsCanceled { get { return commandCanceled; } }
        /// <summary>
        /// Returns true if problems were encountered during the execution of the command.
        /// </summary>
        public bool HasExecutionErrors { get { return hasExecutionError; } }
        /// <summary>
        /// Returns the message describing the errors encountered during the execution of the command.
        /// </summary>
        public string ErrorMessage {  get { return errorMessage; } }

        /// <summary>
        /// Creates a new CommandStatus object
        /// </summary>
        /// <param name="groupKnown">if <c>true</c> the command is from a known command set</param>
        /// <param name="commandSupported">if <c>true</c> the command is supported</param>
        /// <param name="commandEnabled">if <c>true</c> the command is enabled</param>
        /// <param name="commandVisible">if <c>true</c> the command is visible</param>
        /// <param name="commandSelected">if <c>true</c> the command is selected</param>
        /// <param name="commandCanceled">if <c>true</c> the command is canceled</param>
        /// <param name="commandExecutionError">if <c>true</c> problems were encountered during the execution of the command</param>
        /// <param name="errorMessage">the message describing the errors encountered during the execution of the command</param>
        public CommandStatus( bool groupKnown, bool commandSupported, bool commandEnabled, bool commandVisible, bool commandSelected, bool commandCanceled, bool commandExecutionError, string errorMessage )
        {
            // Fields are assigned in parameter order; the shorter constructors chain here and fill
            // every flag not passed with false and the message with an empty string.
            this.groupKnown = groupKnown;
            this.commandSupported = commandSupported;
            this.commandEnabled = commandEnabled;
            this.commandVisible = commandVisible;
            this.commandSelected = commandSelected;
            this.commandCanceled = commandCanceled;
            this.hasExecutionError = commandExecutionError;
            this.errorMessage = errorMessage;
        }

        /// <summary>
        /// Creates a new CommandStatus object
        /// </summary>
        /// <param name="groupKnown">if <c>true</c> the command is from a known command set</param>
        /// <param name="commandSupported">if <c>true</c> the command is supported</param>
        /// <param name="commandEnabled">if <c>true</c> the command is enabled</param>
        /// <param name="isVisible">if <c>true</c> the command is visible</param>
        /// <param name="isSelected">if <c>true</c> the command is selected</param>
        public CommandStatus( bool groupKnown, bool commandSupported, bool commandEnabled, bool isVisible, bool isSelected ) : this( groupKnown, commandSupported, commandEnabled, isVisible, isSelected, false, false, string.Empty )
        {
        }

        /// <summary>
        /// Creates a new CommandStatus object
        /// </summary>
        /// <param name="groupKnown">if <c>true</c> the command is from a known command set</param>
        /// <param name="commandSupported">if <c>true</c> the command is supported</param>
        /// <param name="commandEnabled">if <c>true</c> the command is enabled</param>
        /// <param name="isVisible">if <c>true</c> the command is visible</param>
        public CommandStatus( bool groupKnown, bool commandSupported, bool commandEnabled, bool isVisible ) : this( groupKnown, commandSupported, commandEnabled, isVisible, false )
        {
        }

        /// <summary>
        /// Creates a new CommandStatus object
        /// </summary>
        /// <param name="groupKnown">if <c>true</c> the command is from a known command set</param>
        public CommandStatus( bool groupKnown ) : this( groupKnown, false, false, false )
        {
        }

        /// <summary>
        /// Creates a new CommandStatus object
        /// </summary>
        /// <param name="groupKnown">if <c>true</c> the command is from a known command set</param>
        /// <param name="commandSupported">if <c>true</c> the command is supported</param>
        public CommandStatus( bool groupKnown, bool commandSupported ) : this( groupKnown, commandSupported, false, false )
        {
        }

        /// <summary>
        /// A CommandStatus that is supported and disabled.
        /// </summary>
        public static CommandStatus SupportedCommand { get { return new CommandStatus( true, true, false, true ); } }

        /// <summary>
        /// A CommandStatus that is not supported.
        /// </summary>
        public static CommandStatus UnsupportedCommand { get { return new CommandStatus( true, false, false, false ); } }

        /// <summary>
        /// A CommandStatus that is supported, enabled and visible.
        /// </summary>
        public static CommandStatus VisibleCommand { get { return new CommandStatus( true, true, true, true ); } }

        /// <summary>
        /// A CommandStatus that is supported, enabled but invisible.
        /// </summary>
        public static CommandStatus InvisibleCommand { get { return new CommandStatus( true, true, true, false ); } }

        /// <summary>
        /// A CommandStatus that comes from an unknown command set.
        /// </summary>
        public static CommandStatus UnknownGroup { get { return new CommandStatus( false ); } }

        /// <summary>
        /// A CommandStatus that is supported, enabled, visible and selected.
        /// </summary>
        public static CommandStatus LatchedCommand { get { return new CommandStatus( true, true, true, true, true ); } }

        /// <summary>
        /// A CommandStatus that is supported.
        /// </summary>
        public static CommandStatus NoError { get { return new CommandStatus( true, true ); } }

        /// <summary>
        /// Create a new CommandStatus that is supported, enabled, visible, but has problems.
        /// </summary>
        public static CommandStatus CreateExecutionError(string errorMessage)
        {
            // Execution errors are reported as supported, enabled and visible, not selected and
            // not canceled, so the command stays usable after a failure and only the error flag
            // and message differ from VisibleCommand.
            return new CommandStatus( true, true, true, true, false, false, true, errorMessage );
        }

        /// <summary>
        /// A default-constructed CommandStatus has every flag false and a null ErrorMessage rather
        /// than an empty string, and reads the same as UnknownGroup apart from that message.
        /// </summary>
        private readonly bool groupKnown;

        private readonly bool commandSupported;

        private readonly bool commandEnabled;

        private readonly bool commandVisible;

        private readonly bool commandSelected;

        private readonly bool commandCanceled;

        /// <summary>
        /// Unlike the other fields this one is not readonly, yet the shown code only assigns it in
        /// the constructor, so a status still cannot change after creation.
        /// </summary>
        private bool hasExecutionError;

        private readonly string errorMessage;
    }
}
