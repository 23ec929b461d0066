namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
    /// <summary>
    /// Result of interactive change operations (such as actions, sorting and other).
    /// </summary>
    public struct ChangeResult
    {
        private readonly ChangeType changeType;
        private readonly IAction action;

        /// <summary>
        /// A result made from a change type alone carries no action.
        /// </summary>
        public ChangeResult(ChangeType changeType) : this(null, changeType)
        {
        }

        public ChangeResult(IAction action, ChangeType changeType)
        {
            this.action = action;
            this.changeType = changeType;
        }

        /// <summary>
        /// Type of change that has occurred.
        /// </summary>
        public ChangeType ChangeType
        {
            get { return changeType; }
        }

        /// <summary>
        /// Target action of the change, if any.
        /// </summary>
        public IAction Action
        {
            get { return action; }
        }

        /// <summary>
        /// Returns result with <see cref="ChangeType.None"/>.
        /// </summary>
        public static ChangeResult None
        {
            // Built fresh on each read; being a struct, comparisons go by value, not by instance.
            get { return new ChangeResult(ChangeType.None); }
        }
    }
}
