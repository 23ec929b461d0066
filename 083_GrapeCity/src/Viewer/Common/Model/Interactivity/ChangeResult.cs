/*
 * Pairs a change type with an action. Empty uses ChangeType.None and a private action type.
 */
using System.ComponentModel;

namespace GrapeCity.Viewer.Common.Model.Interactivity
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ChangeResult
	{
		public ChangeResult(ChangeType changeType, IAction action)
		{
			this.ChangeType = changeType;
			this.Action = action;
		}
		/// <summary>
		/// NullAction matches none of the action types that DefaultActionHandler checks, so
		/// processing it returns false.
		/// </summary>
		public static readonly ChangeResult Empty = new ChangeResult(ChangeType.None, new ChangeResult.NullAction());
		public ChangeType ChangeType { get; private set; }
		public IAction Action { get; private set; }
		private class NullAction : IAction
		{
		}
	}
}
