/*
 * Holds the state a designer reports for one command: whether its group is recognised, and whether
 * the command is supported, enabled, visible, selected, canceled or failed with a message. Every
 * shorter constructor chains into the eight-argument one, so any flag it does not take is false
 * and the message is an empty string. The static properties and CreateExecutionError build a new
 * value on each call. A default(CommandStatus) has all flags false and a null ErrorMessage, unlike
 * any constructed value.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public struct CommandStatus
	{
		private readonly bool groupKnown;
		private readonly bool commandSupported;
		private readonly bool commandEnabled;
		private readonly bool commandVisible;
		private readonly bool commandSelected;
		private readonly bool commandCanceled;
		/// <summary>
		/// Unlike the other fields this one is not readonly, but within this struct it is only
		/// assigned in the constructor.
		/// </summary>
		private bool hasExecutionError;
		private readonly string errorMessage;

		public CommandStatus(bool groupKnown, bool commandSupported, bool commandEnabled, bool commandVisible, bool commandSelected, bool commandCanceled, bool commandExecutionError, string errorMessage)
		{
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
		/// Selected, canceled and execution-error flags are false here, and the message is
		/// string.Empty rather than null.
		/// </summary>
		public CommandStatus(bool groupKnown, bool commandSupported, bool commandEnabled, bool isVisible)
			: this(groupKnown, commandSupported, commandEnabled, isVisible, false, false, false, string.Empty)
		{
		}

		/// <summary>
		/// Used by UnknownGroup with false, which makes every flag false.
		/// </summary>
		public CommandStatus(bool groupKnown)
			: this(groupKnown, false, false, false)
		{
		}

		public CommandStatus(bool groupKnown, bool commandSupported)
			: this(groupKnown, commandSupported, false, false)
		{
		}

		public CommandStatus(bool groupKnown, bool commandSupported, bool commandEnabled, bool isVisible, bool isSelected)
			: this(groupKnown, commandSupported, commandEnabled, isVisible, isSelected, false, false, string.Empty)
		{
		}

		public bool IsGroupKnown
		{
			get { return groupKnown; }
		}

		public bool IsSupported
		{
			get { return commandSupported; }
		}

		public bool IsEnabled
		{
			get { return commandEnabled; }
		}

		public bool IsVisible
		{
			get { return commandVisible; }
		}

		public bool IsSelected
		{
			get { return commandSelected; }
		}

		public bool IsCanceled
		{
			get { return commandCanceled; }
		}

		public bool HasExecutionErrors
		{
			get { return hasExecutionError; }
		}

		public string ErrorMessage
		{
			get { return errorMessage; }
		}

		/// <summary>
		/// Supported and visible but disabled, so the command shows but cannot run.
		/// </summary>
		public static CommandStatus SupportedCommand
		{
			get { return new CommandStatus(true, true, false, true); }
		}

		public static CommandStatus UnsupportedCommand
		{
			get { return new CommandStatus(true, false, false, false); }
		}

		public static CommandStatus VisibleCommand
		{
			get { return new CommandStatus(true, true, true, true); }
		}

		public static CommandStatus InvisibleCommand
		{
			// Enabled but hidden.
			get { return new CommandStatus(true, true, true, false); }
		}

		public static CommandStatus UnknownGroup
		{
			get { return new CommandStatus(false); }
		}

		public static CommandStatus LatchedCommand
		{
			// The only preset with IsSelected set, marking a toggled-on command.
			get { return new CommandStatus(true, true, true, true, true); }
		}

		public static CommandStatus NoError
		{
			// Group known and supported, but neither enabled nor visible, since the two-argument
			// constructor leaves those false.
			get { return new CommandStatus(true, true); }
		}

		public static CommandStatus CreateExecutionError(string errorMessage)
		{
			// The error status still reports the command as known, supported, enabled and visible,
			// and carries the caller's message as given.
			return new CommandStatus(true, true, true, true, false, false, true, errorMessage);
		}
	}
}
