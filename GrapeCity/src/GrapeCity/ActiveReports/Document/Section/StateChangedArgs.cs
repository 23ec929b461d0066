using System;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Contains information about the document's state
	/// </summary>
	public class StateChangedArgs : EventArgs
	{
		/// <summary>
		/// Readonly: the state is fixed for the life of the event args.
		/// </summary>
		private readonly State _state;

		/// <summary>
		/// Initializes a new instance of the StateChangedArgs class.
		/// </summary>
		/// <param name="state"></param>
		public StateChangedArgs(State state)
		{
			_state = state;
		}

		/// <summary>
		/// Initializes a new instance of the StateChangedArgs class.
		/// </summary>
		/// <remarks>
		/// Default constructor. Sets a state of the current instance to InProgress.
		/// This constructor is used for cases when a value of the state is not important.
		/// </remarks>
		public StateChangedArgs()
		{
			// InProgress is used when the caller does not care about the state value.
			_state = State.InProgress;
		}

		/// <summary>
		/// Document's state
		/// </summary>
		public State State
		{
			get { return _state; }
		}

		/// <summary>
		/// Comparing two instances of StateChangedArgs
		/// </summary>
		/// <param name="obj">Object for comparison</param>
		/// <returns>True if both objects specify the same state, otherwise false</returns>
		public override bool Equals(object obj)
		{
			// Equality depends only on the state, so any two args with the same State compare
			// equal. GetHashCode is not overridden to match.
			StateChangedArgs statechanged = obj as StateChangedArgs;
			return statechanged != null && statechanged._state == _state;
		}
	}
}
