namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
    /// <summary>
    /// Represents the possible states of a command.
    /// </summary>
    public struct CommandState
    {
        /// <summary>
        /// default(CommandState) has all three flags false, the same state as Hidden.
        /// </summary>
        private bool visible;
        private bool latched;
        private bool enabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandState"/> class.
        /// </summary>
        /// <param name="visible">A value indicating whether or not the command is visible.</param>
        /// <param name="enabled">A value indicating whether or not the command is enabled.</param>
        /// <param name="latched">A value indicating whether or not the command is latched.</param>
        public CommandState(bool visible, bool enabled, bool latched)
        {
            // The argument order is visible, enabled, latched. The shorter constructors default
            // visible, and the one-argument form also enabled, to true. For example, new
            // CommandState(true) is visible, enabled and latched.
            this.visible = visible;
            this.enabled = enabled;
            this.latched = latched;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandState"/> class.
        /// </summary>
        /// <param name="enabled">A value indicating whether or not the command is enabled.</param>
        /// <param name="latched">A value indicating whether or not the command is latched.</param>
        public CommandState(bool enabled, bool latched)
            : this(true, enabled, latched)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandState"/> class.
        /// </summary>
        /// <param name="latched">A value indicating whether or not the command is latched.</param>
        public CommandState(bool latched)
            : this(true, true, latched)
        {
        }

        /// <summary>
        /// Gets a value indicating whether or not the command is visible.
        /// </summary>
        public bool Visible => visible;

        /// <summary>
        /// Gets a value indicating whether or not the command is latched.
        /// </summary>
        public bool Latched => latched;

        /// <summary>
        /// Gets a value indicating whether or not the command is enabled.
        /// </summary>
        public bool Enabled => enabled;

        /// <summary>
        /// Gets a value that indicates a hidden command state.
        /// </summary>
        public CommandState Hidden => new CommandState(false, false, false);
    }
}
