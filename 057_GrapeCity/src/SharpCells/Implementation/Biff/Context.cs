/*
 * Base of a chain of serialization contexts: each context keeps the parent passed to its
 * constructor, exposed through Parent, while subclasses supply the unrecognized-record storage.
 */
namespace GrapeCity.SharpCells.Implementation.Biff
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public abstract class Context
	{
		#region Fields
		private Context parent;
		#endregion

		#region Properties
		public abstract StorageOfUnrecognizedRecords Storage {get;}
		#endregion

		#region Construction
		public Context(Context parent)
		{
			this.parent = parent;
		}
		#endregion

		#region Public
		/// <summary>
		/// Returns inner context
		/// </summary>
		public Context Parent
		{
			get
			{
				return parent;
			}
		}
		#endregion
	}
}
