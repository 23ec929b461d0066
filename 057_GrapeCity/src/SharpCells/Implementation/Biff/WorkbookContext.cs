/*
 * Holds workbook-wide read/write state behind a private State strategy: workbook data, sheet
 * position maps, the shared string list with its offsets, the string count, the window number and
 * the external data. A context built over a WorkbookContext parent gets a Proxy that forwards to
 * that parent, so nested contexts share one set of collections and one string count. Any other
 * parent, including null, gets an Impl with fresh state of its own. Through a proxy, Workbook,
 * WindowNumber and BiffExternalData are read-only and throw NotSupportedException when set.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace GrapeCity.SharpCells.Implementation.Biff
{
	/// <summary>
	/// Context of the start workbook - creates a container for the inner Workbook data
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class WorkbookContext : Context
	{
		#region State - Pattern
		[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		private abstract class State
		{
			#region Data abstraction
			public abstract WorkbookData Workbook { get; set; }

			public abstract IDictionary BoundSheetPositions { get; }

			public abstract StringCollection Sst { get; }

			public abstract IList StringPositions { get; }

			public abstract uint StringsCount { get; set; }

			public abstract IDictionary SheetPositions { get; }

			public abstract int WindowNumber { get; set; }

			public abstract BiffExternalData BiffExternalData { get; set; }
			#endregion
		}
		/// <summary>
		/// Owns the real data; its collections are created along with the object and never
		/// replaced, so references handed out stay valid. WindowNumber starts at -1 and
		/// StringsCount at 0.
		/// </summary>
		private class Impl : State
		{
			private WorkbookData workbook;
			private Hashtable positions = new Hashtable();
			private Hashtable sheetPositions = new Hashtable();
			private StringCollection sst = new StringCollection();
			private ArrayList stringPositions = new ArrayList();
			private uint stringsCount;
			private int windowNumber = -1;
			private BiffExternalData biffExternalData;

			#region Data

			public override WorkbookData Workbook
			{
				get
				{
					return workbook;
				}
				set
				{
					workbook = value;
				}
			}

			public override IDictionary BoundSheetPositions
			{
				get
				{
					return positions;
				}
			}

			public override IDictionary SheetPositions
			{
				get
				{
					return sheetPositions;
				}
			}

			public override StringCollection Sst
			{
				get
				{
					return sst;
				}
			}

			public override IList StringPositions
			{
				get
				{
					return stringPositions;
				}
			}

			public override uint StringsCount
			{
				get
				{
					return stringsCount;
				}
				set
				{
					stringsCount = value;
				}
			}

			public override int WindowNumber
			{
				get
				{
					return windowNumber;
				}
				set
				{
					windowNumber = value;
				}
			}

			public override BiffExternalData BiffExternalData
			{
				get
				{
					return biffExternalData;
				}
				set
				{
					biffExternalData = value;
				}
			}
			#endregion
		}
		/// <summary>
		/// Forwards each read to the parent's public property, which may itself be a proxy, so a
		/// chain resolves to the first ancestor that owns an Impl. StringsCount is the one value
		/// whose writes pass through.
		/// </summary>
		private class Proxy : State
		{
			private WorkbookContext wbc;
			public Proxy(WorkbookContext wbc)
			{
				this.wbc = wbc;
			}

			#region Data

			public override WorkbookData Workbook
			{
				get
				{
					return wbc.Workbook;
				}
				set
				{
					throw new System.NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 122, "Invalid usage of Workbook property in proxy Workbook Context"));
				}
			}

			public override IDictionary BoundSheetPositions
			{
				get
				{
					return wbc.BoundSheetPositions;
				}
			}

			public override IDictionary SheetPositions
			{
				get
				{
					return wbc.SheetPositions;
				}
			}

			public override StringCollection Sst
			{
				get
				{
					return wbc.Sst;
				}
			}

			public override IList StringPositions
			{
				get
				{
					return wbc.StringPositions;
				}
			}

			public override uint StringsCount
			{
				get
				{
					return wbc.StringsCount;
				}
				set
				{
					wbc.StringsCount = value;
				}
			}

			public override int WindowNumber
			{
				get
				{
					return wbc.WindowNumber;
				}
				set
				{
					throw new System.NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 123, "Invalid usage of WindowNumber property in proxy Workbook Context"));
				}
			}

			public override BiffExternalData BiffExternalData
			{
				get
				{
					return wbc.BiffExternalData;
				}
				set
				{
					throw new System.NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 122, "Invalid usage of BiffExternalData property in proxy Workbook Context"));
				}
			}
			#endregion
		}
		#endregion

		#region Fields

		#region State
		private State state;
		#endregion
		#endregion

		#region Construction
		public WorkbookContext(Context context)
			: base(context)
		{
			// Only a WorkbookContext parent leads to sharing; a null parent or another Context
			// subclass yields independent state.
			WorkbookContext context2 = context as WorkbookContext;
			if (context2 != null)
			{
				state = new Proxy(context2);
			}
			else
			{
				state = new Impl();
			}
		}
		#endregion

		#region Inherited interface implementation
		/// <summary>
		/// Reads Workbook on each call, so Workbook must be set first; while it is null, this
		/// getter throws NullReferenceException.
		/// </summary>
		public override StorageOfUnrecognizedRecords Storage { get { return Workbook.Storage; } }
		#endregion

		#region Extended interface
		/// <summary>
		/// Workbook data
		/// </summary>
		public WorkbookData Workbook
		{
			get
			{
				return state.Workbook;
			}
			// Throws NotSupportedException in a proxied context, so the workbook must be set on
			// the context that owns the state.
			set
			{
				state.Workbook = value;
			}
		}

		/// <summary>
		/// Workbook positions
		/// </summary>
		public IDictionary BoundSheetPositions
		{
			get
			{
				return state.BoundSheetPositions;
			}
		}

		/// <summary>
		/// Workbook positions
		/// </summary>
		public IDictionary SheetPositions
		{
			get
			{
				return state.SheetPositions;
			}
		}

		/// <summary>
		/// Shared string table
		/// </summary>
		public StringCollection Sst
		{
			get
			{
				return state.Sst;
			}
		}

		/// <summary>
		/// List of all string offsets inside the SST record
		/// </summary>
		public IList StringPositions
		{
			get
			{
				return state.StringPositions;
			}
		}

		/// <summary>
		/// String count
		/// </summary>
		public uint StringsCount
		{
			get
			{
				return state.StringsCount;
			}
			set
			{
				state.StringsCount = value;
			}
		}

		/// <summary>
		/// Reads -1 until it is set; it can be set only on a context that owns its state.
		/// </summary>
		public int WindowNumber
		{
			get
			{
				return state.WindowNumber;
			}
			set
			{
				state.WindowNumber = value;
			}
		}
		/// <summary>
		/// WorkbookReadDirector.Read assigns this, so passing it a proxied context throws at that
		/// assignment.
		/// </summary>
		internal BiffExternalData BiffExternalData
		{
			get
			{
				return state.BiffExternalData;
			}
			set
			{
				state.BiffExternalData = value;
			}
		}
		#endregion
	}
}
