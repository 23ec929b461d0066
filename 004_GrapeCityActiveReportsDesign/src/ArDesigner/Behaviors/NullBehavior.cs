namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    /// <summary>
    /// A behavior that does nothing. Returned by a surface delegate when no other behavior can be returned.
    /// </summary>
    internal sealed class NullBehavior : BehaviorBase
    {
        #region Fields (1)

        private static IBehavior __instance;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="NullBehavior"/> class.
        /// </summary>
        private NullBehavior(BehaviorsGroup group) : base(group)
        { }

        #endregion Constructors

        #region Properties (1)

        /// <summary>
        /// Gets the singleton instance of this class.
        /// </summary>
        /// <value>The instance.</value>
        public static IBehavior Instance
        {
            get
            {
                // Lazily created and not locked; two threads reaching this at once could each
                // build an instance, though callers only keep the one returned.
                if (__instance == null)
                {
                    // The singleton's group is built from null, so it belongs to no real surface
                    // and must not rely on group state.
                    __instance = new NullBehavior(new BehaviorsGroup(null));
                }
                return __instance;
            }
        }

        #endregion Properties
    }
}
