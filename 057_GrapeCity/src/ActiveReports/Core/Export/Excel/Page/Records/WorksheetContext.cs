/*
 * Gives worksheet record contexts a worksheet, an index position and a row-block list that are
 * either owned or borrowed. A context built from another WorksheetContext reads all three from
 * that parent and passes IndexPosition writes through to it. Setting Worksheet or RowBlocks on
 * such a context throws NotSupportedException. Any other parent gives the context its own storage.
 * IndexedWorksheetContext adds an Index under the same owned-or-borrowed rule.
 */
using System;
using System.Collections;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class WorksheetContext : SheetContext
	{
		private WorksheetContextProxy _contextBase;

		/// <summary>
		/// The proxy is chosen once, from the runtime type of the parent, so later changes to what
		/// the parent holds are seen through this context.
		/// </summary>
		public WorksheetContext(RecordContext context):base(context)
		{
			WorksheetContext wbctx = context as WorksheetContext;
			if(wbctx!=null)
			{
				_contextBase = new ChildWorksheetProxy(wbctx);
			}
			else
			{
				_contextBase = new DetachedWorksheetProxy();
			}
		}

		public Worksheet4 Worksheet
		{
			get
			{
				return _contextBase.Worksheet;
			}
			set
			{
				_contextBase.Worksheet = value;
			}
		}

		/// <summary>
		/// Starts at -1 on a detached context, while a child writes straight into its parent, so
		/// the position is shared up the chain of nested contexts.
		/// </summary>
		public long IndexPosition
		{
			get
			{
				return _contextBase.IndexPosition;
			}
			set
			{
				_contextBase.IndexPosition = value;
			}
		}

		public IList RowBlocks
		{
			get
			{
				return _contextBase.RowBlocks;
			}
			set
			{
				_contextBase.RowBlocks = value;
			}
		}

		private abstract class WorksheetContextProxy
		{
			public abstract Worksheet4 Worksheet
			{
				get;
				set;
			}

			public abstract long IndexPosition
			{
				get;
				set;
			}

			public abstract IList RowBlocks
			{
				get;
				set;
			}
		}

		private sealed class DetachedWorksheetProxy : WorksheetContextProxy
		{
			/// <summary>
			/// -1 is what is read before any position has been assigned.
			/// </summary>
			private long _indexPosition = -1;
			private Worksheet4 _worksheet;
			IList _rowBlocks;
			
			public override Worksheet4 Worksheet
			{
				get
				{
					return _worksheet;
				}
				set
				{
					_worksheet = value;
				}
			}

			public override long IndexPosition
			{
				get
				{
					return _indexPosition;
				}
				set
				{
					_indexPosition = value;
				}
			}	

			public override IList RowBlocks
			{
				get
				{
					return _rowBlocks;
				}
				set
				{
					_rowBlocks = value;
				}
			}
			
		}

		/// <summary>
		/// Keeps the parent context and reads every value from it at call time, so no copied value
		/// can go stale.
		/// </summary>
		private sealed class ChildWorksheetProxy : WorksheetContextProxy
		{
			private WorksheetContext _wsc;

			public ChildWorksheetProxy(WorksheetContext wsc)
			{
				_wsc = wsc;
			}
			
			public override Worksheet4 Worksheet
			{
				get
				{
					return _wsc.Worksheet;
				}
				set
				{
                    throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 127, "Invalid usage of Worksheet property in proxy Worksheet Context"));
				}
			}

			public override long IndexPosition
			{
				get
				{
					return _wsc.IndexPosition;
				}
				set
				{
					// Unlike the other two setters, this one writes through, which lets nested
					// contexts update the parent's position.
					_wsc.IndexPosition = value;
				}
			}

			public override IList RowBlocks
			{
				get
				{
					return _wsc.RowBlocks;
				}
				set
				{
                    throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 127, "Invalid usage of RowBlocks property in proxy Worksheet Context"));
				}
			}
		}
	}

	/// <summary>
	/// The base constructor has already chosen the worksheet proxy, so a plain WorksheetContext
	/// parent gives borrowed worksheet data but an owned Index starting at -1.
	/// </summary>
	internal class IndexedWorksheetContext : WorksheetContext
	{
		private IndexedItemProxy _contextBase;

		public IndexedWorksheetContext(RecordContext context):base(context)
		{
			IndexedWorksheetContext wbiic = context as IndexedWorksheetContext;
			if (wbiic != null)
			{
				_contextBase = new ChildIndexedItemProxy(wbiic);
			}
			else
			{
				_contextBase = new DetachedIndexedItemProxy();
			}
		}

		public int Index
		{
			get
			{
				return _contextBase.Index;
			}
			set
			{
				_contextBase.Index = value;
			}
		}

		private abstract class IndexedItemProxy
		{
			public abstract int Index
			{
				get;
				set;
			}
		}

		private sealed class DetachedIndexedItemProxy : IndexedItemProxy
		{
			private int _index = -1;

			public override int Index
			{
				get
				{
					return _index;
				}
				set
				{
					_index = value;
				}
			}
		}

		/// <summary>
		/// Index is read from the parent and setting it throws, so code that loops over indexes
		/// must build its IndexedWorksheetContext from a context that is not itself indexed.
		/// </summary>
		private sealed class ChildIndexedItemProxy : IndexedItemProxy
		{
			private IndexedWorksheetContext _wbiic;

			public ChildIndexedItemProxy(IndexedWorksheetContext wbiic)
			{
				_wbiic = wbiic;
			}
			
			public override int Index
			{
				get
				{
					return _wbiic.Index;
				}
				set
				{
                    throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 129, "Invalid usage of Index property in proxy Worksheet Indexed Item Context"));
				}
			}
		}
	}
}
