namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// This struct provides the parameters getting state after the event handler executed.
	/// </summary>
	public struct ChangeResult
	{
		private readonly ChangeType changeType;
		private readonly IAction action;

		/// <summary>
		/// Create a <see cref="ChangeResult"/> instance with the specified ChangeType.
		/// </summary>
		public ChangeResult(ChangeType changeType)
			: this(null, changeType)
		{
		}

		/// <summary>
		/// Create a <see cref="ChangeResult"/> instance with the specified <see cref="IAction"/> and <see cref="ChangeType"/>.
		/// </summary>
		public ChangeResult(IAction action, ChangeType changeType)
		{
			// A null action is allowed, as in the single-argument constructor.
			this.action = action;
			this.changeType = changeType;
		}

		/// <summary>
		/// Return a value presents the <see cref="ChangeType"/> of this instance.
		/// </summary>
		public ChangeType ChangeType
		{
			get { return changeType; }
		}

		/// <summary>
		/// Return a value presents the <see cref="IAction"/> of this instance.
		/// </summary>
		public IAction Action
		{
			get { return action; }
		}

		/// <summary>
		/// Return a value presents no any changes with this instance.
		/// </summary>
		public static ChangeResult None
		{
			get
			{
				// Creates a result with no action, so Action is null.
				return new ChangeResult(ChangeType.None);
			}
		}
	}
}
