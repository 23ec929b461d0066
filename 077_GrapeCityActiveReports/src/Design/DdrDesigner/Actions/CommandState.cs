namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
    /// <summary>
    /// Defines status of command
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public struct CommandState
    {
        /// <summary>
        /// Immutable value. default(CommandState) has all three flags false, the same as Hidden.
        /// </summary>
        private bool visible;
        private bool latched;
        private bool enabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandState"/> struct
        /// </summary>
        /// <param name="visible">Determines whether the command visible or hidden</param>
        /// <param name="enabled">Determines whether the command is enabled</param>
        /// <param name="latched">Determines whether the command state latched</param>
        public CommandState(bool visible, bool enabled, bool latched)
        {
            // The shorter constructors default to visible, and the one-argument form also defaults
            // to enabled. For example, new CommandState(false, true) is visible, disabled and
            // latched.
            this.visible = visible;
            this.enabled = enabled;
            this.latched = latched;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandState"/> struct
        /// </summary>
        /// <param name="enabled">Determines whether the command is enabled</param>
        /// <param name="latched">Determines whether the command state latched</param>
        public CommandState(bool enabled, bool latched) : this(true, enabled, latched)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandState"/> struct
        /// </summary>
        /// <param name="latched">Determines whether the command state latched</param>
        public CommandState(bool latched) : this(true, true, latched)
        {
        }

        /// <summary>
        /// Gets a value determining whether command is visible.
        /// </summary>
        public bool Visible
        {
            get
            {
                return this.visible;
            }
        }

        /// <summary>
        /// Gets a value determining whether command is latched.
        /// </summary>
        public bool Latched
        {
            get
            {
                return this.latched;
            }
        }

        /// <summary>
        /// Gets a value determining whether command is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
        }

        /// <summary>
        /// Gets a command state that is hidden, disabled and not latched.
        /// </summary>
        public CommandState Hidden
        {
            get
            {
                // Always returns a new hidden state, independent of the instance it is read from.
                return new CommandState(false, false, false);
            }
        }
    }
}
