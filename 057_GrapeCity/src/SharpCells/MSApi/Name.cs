/*
 * Wraps one KernelName entry of a workbook's name dictionary. It keeps the dictionary key in step
 * with the name on rename and delete, and caches the range the name's formula refers to. The cache
 * is cleared whenever the formula changes through RefersTo or UpdateFormula, so RefersToRange
 * reparses on its next read.
 */
using System;
using System.Collections;
using Debug = System.Diagnostics.Debug;
using GrapeCity.SharpCells.Implementation;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal;

namespace GrapeCity.SharpCells.MSApi
{
	/// <summary>
	/// Do not use
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class Name
	{
		private KernelName name;
		private IDictionary names;
		private WorkbookData workbook;
		/// <summary>
		/// Cached parse of the formula; null means it has not been computed yet.
		/// </summary>
		private Range _refersToRange = null;
		/// <summary>
		/// Kept only on this wrapper, not on the underlying KernelName.
		/// </summary>
		private bool visible = true;

		internal Name( KernelName name, IDictionary names, WorkbookData workbook )
		{
			this.name = name;
			this.names = names;
			this.workbook = workbook;
		}

		/// <summary>
		/// Do not use
		/// </summary>
		public int Index 
		{
			get
			{
				// Position, in the dictionary's key enumeration order, of the first key equal to
				// the full or local name; -1 when there is none.
				int index = 0;
				foreach ( string key in names.Keys )
				{
					if ( key == TheName || key == NameLocal )
						return index;
					index++;
				}
				return -1;
			}
		}

		/// <summary>
		/// Do not use
		/// </summary>
		public string TheName
		{
			get
			{
				return name.TheName;
			}
			set
			{
				// The key is moved before the name changes. If Add throws ArgumentException, for
				// example because the new name is already a key, the old key is restored and the
				// error is rethrown, so the dictionary and the name stay consistent.
				string oldName = name.TheName;
				names.Remove( oldName );
				try
				{
					names.Add( value, name );
				}
				catch ( ArgumentException )
				{
					names.Add( oldName, name );
					throw;
				}
				name.TheName = value;
			}
		}

		/// <summary>
		/// Do not use
		/// </summary>
		public string RefersTo
		{
			get
			{
				return name.Formula.ToString( );
			}
			set
			{
				// Parsed at workbook level, with no sheet, in A1 style.
				name.Formula = Formula.Parse( value, workbook, null, ReferenceStyle.A1, 0, 0 );
				_refersToRange = null;
			}
		}

		/// <summary>
		/// Do not use
		/// </summary>
		public Range RefersToRange
		{
			get
			{
				try
				{
					// The setter stores the formula with a leading '=', which Substring(1) drops
					// before the text is parsed as a range; text that is not a range yields null.
					if ( _refersToRange == null )
						_refersToRange = Range.Parse( workbook, name.Formula.ToString( ).Substring( 1 ),
							RangeAddress.Cell.TopLeft );
					return _refersToRange;
				}
				catch ( ArgumentException )
				{
					return null;
				}
			}
			set
			{
				// Stores the range's absolute A1 address as the formula and caches the given range
				// directly.
				name.Formula = Formula.Parse( "=" + value.Address( true, true, ReferenceStyle.A1, true, null ), workbook, null, ReferenceStyle.A1, 0, 0 );
				_refersToRange = value;
			}
		}

		internal void UpdateFormula( ShiftDirection shift, RangeAddress cr )
		{			
			// Insertions (Down, Right) and deletions (Up, Left) shift the formula's references;
			// the cache is cleared in every case.
			switch ( shift )
			{
				case ShiftDirection.Down:
				case ShiftDirection.Right:
					name.Formula.Insert( cr, shift );
					break;
				case ShiftDirection.Up:
				case ShiftDirection.Left:
					name.Formula.Delete( cr, shift );
					break;
			}
			_refersToRange = null;
		}

		/// <summary>
		/// Do not use
		/// </summary>
		public bool Visible 
		{ 
			get
			{
				return visible;
			}
			set
			{
				visible = value;
			}
		}

		/// <summary>
		/// Do not use
		/// </summary>
		public void Delete()
		{
			names.Remove( name.TheName );
		}

		/// <summary>
		/// Do not use
		/// </summary>
		public string NameLocal
		{
			get
			{
				// Text after the first '!', or the whole name when there is none, since IndexOf
				// returns -1: "Data!Total" gives "Total".
				return name.TheName.Substring( name.TheName.IndexOf( '!' ) + 1 );
			}
		}

		internal string SheetName
		{
			get
			{
				// Empty for names without '!'.
				if (name.TheName != NameLocal)
					return name.TheName.Substring( 0, name.TheName.IndexOf( '!' ) );
				return string.Empty;
			}
		}
		
		internal Formula Formula 
		{ 
			get
			{
				return name.Formula;
			}
		}
	}
}
