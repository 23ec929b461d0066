using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors
{
	/// <summary>
	/// Specifies a command state.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class CommandState
	{
		/// <summary>
		/// An indication if the command can be executed (<c>true</c> - command can be executed, <c>false</c> - command is disabled).
		/// </summary>
		public readonly bool Enabled;

		/// <summary>
		/// A value that indicates a command state.
		/// </summary>
		public readonly object Value;

        /// <summary>
        /// An indication if the command is be visible in MenuCommandController (<c>true</c> - command is visible, <c>false</c> - command is invisible).
        /// </summary>
        public readonly bool Visible;

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandState"/> class.
		/// </summary>
		/// <param name="enabled">An indication if the command can be executed (<c>true</c> - command can be executed, <c>false</c> - command is disabled).</param>
		public CommandState(bool enabled)
			: this(enabled, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandState"/> class.
		/// </summary>
		/// <param name="enabled">An indication if the command can be executed (<c>true</c> - command can be executed, <c>false</c> - command is disabled).</param>
		/// <param name="value">A value that indicates a command state.</param>
		public CommandState(bool enabled, object value)
			: this(true, enabled, value)
		{
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandState"/> class.
        /// </summary>
        /// <param name="visible">An indication if the command is be visible in MenuCommandController (<c>true</c> - command is visible, <c>false</c> - command is invisible).</param>
        /// <param name="enabled">An indication if the command can be executed (<c>true</c> - command can be executed, <c>false</c> - command is disabled).</param>
        /// <param name="value">A value that indicates a command state.</param>
        public CommandState(bool visible, bool enabled, object value)
		{
			// Visible comes last and defaults to true in the shorter constructors, so only the
			// three-argument form can hide a command.
			this.Enabled = enabled;
			this.Value = value;
            this.Visible = visible;
		}
	}
}
