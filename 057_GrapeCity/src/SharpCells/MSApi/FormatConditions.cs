/*
 * Maps a requested set of cell ranges on a worksheet onto the worksheet's conditional-format
 * groups (LinkFormatConditions). Each group pairs a list of locations with a list of conditions.
 * The constructor compares the requested ranges with each group's locations cell by cell, and the
 * first group that shares any cell sets the access mode. An exact match gives full access, a group
 * covering the request plus other cells gives read-only access, any other overlap gives none, and
 * no overlap at all leaves the conditions not created. Add, Delete, Count, the indexer and
 * enumeration all branch on that mode, and Delete() recomputes it after cutting the request out of
 * every group.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Globalization;
using System.Text;
using ELEXCEL = DocumentFormat.OpenXml.Office2010.Excel;

using Debug = System.Diagnostics.Debug;
using GrapeCity.SharpCells.Implementation;
using GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal;

namespace GrapeCity.SharpCells.MSApi
{
	/// <summary>
	/// Do not use
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class FormatConditions : IEnumerable
	{
		#region CellField
		/// <summary>
		/// Set of individual cells, stored as row -&gt; (column -&gt; marker) sorted lists, used
		/// only to measure how two lists of ranges overlap.
		/// </summary>
		private class CellField
		{
			private System.Collections.SortedList rows = new System.Collections.SortedList();

			/// <summary>
			/// True when the cell was added earlier; a row or column that was never added reads as
			/// false rather than throwing.
			/// </summary>
			public bool this[ int row, int column ]
			{
				get
				{
					if ( !rows.Contains( row ) )
						return false;
					if ( !( (System.Collections.SortedList)rows[ row ] ).Contains( column ) )
						return false;
					return true;
				}
			}

			/// <summary>
			/// Walks every cell of the inclusive range, adding to trueCount when the cell is in the
			/// set and to falseCount otherwise; counts accumulate across calls, so callers start
			/// both at zero.
			/// </summary>
			public void CellsCount( RangeAddress cr, ref int trueCount, ref int falseCount )
			{
				for ( int i = cr.Cell1.Row.Index; i < cr.Cell2.Row.Index + 1; i++ )
					for ( int j = cr.Cell1.Col.Index; j < cr.Cell2.Col.Index + 1; j++ )
						if ( this[ i, j ] )
							trueCount++;
						else
							falseCount++;
			}

			public void Add( int row, int column )
			{
				if ( !rows.Contains( row ) )
					rows.Add( row, new System.Collections.SortedList() );
				System.Collections.SortedList columns = (System.Collections.SortedList)rows[ row ];
				// Duplicate cells are ignored, so overlapping ranges store each cell only once.
				if ( !columns.Contains( column ) )
					columns.Add( column, 1 );
			}

			/// <summary>
			/// Returns the range's area, not the number of newly added cells: rows 1-2 by columns
			/// 1-3 returns 6 even if some of those cells were already present.
			/// </summary>
			public int AddRange( RangeAddress cr )
			{
				for ( int i = cr.Cell1.Row.Index; i < cr.Cell2.Row.Index + 1; i++ )
					for ( int j = cr.Cell1.Col.Index; j < cr.Cell2.Col.Index + 1; j++ )
						Add( i, j );
				return ( cr.Cell2.Row.Index - cr.Cell1.Row.Index + 1 ) * ( cr.Cell2.Col.Index - cr.Cell1.Col.Index + 1 );
			}
		}
		#endregion

		#region Enumerator
		/// <summary>
		/// Walks the matched group's conditions and wraps each one in a FormatCondition tied back
		/// to this collection; every read of Current makes a fresh wrapper.
		/// </summary>
		private class Enumerator : IEnumerator
		{
			private IEnumerator parent;
			private FormatConditions fcs;

			public Enumerator( FormatConditions conditions )
			{
				parent = conditions.currentConditions.Conditions.GetEnumerator();
				fcs = conditions;
			}
			#region IEnumerator Members

			public void Reset()
			{
				parent.Reset();
			}

			public object Current
			{
				get
				{
					return new FormatCondition( (TheCondition)parent.Current, fcs );
				}
			}

			public bool MoveNext()
			{
				return parent.MoveNext();
			}

			#endregion
		}
		#endregion

		/// <summary>
		/// Do not use
		/// </summary>
		public enum AccessMode { ReadOnly, All, None, NotCreated	};
		/// <summary>
		/// Set by FindConditionsAndDefineAccessMode and read by every public member; Add moves it
		/// from NotCreated to All.
		/// </summary>
		private AccessMode accessMode;
		private WorksheetData worksheet;
		/// <summary>
		/// The requested ranges (RangeAddress items) this object stands for.
		/// </summary>
		private ArrayList location;
		/// <summary>
		/// The matched group, or null when the mode is None or NotCreated.
		/// </summary>
		private LinkFormatConditions currentConditions;
		
		private enum IntersectionMode { Equal, Contains, Subset, Intersects, NotIntersects };

		public FormatConditions( WorksheetData worksheet, ArrayList location )
		{
			this.location = location;
			this.worksheet = worksheet;
			FindConditionsAndDefineAccessMode( out accessMode, out currentConditions, worksheet );
		}
		
		/// <summary>
		/// Groups that share no cell with the request are skipped, and the first group that does
		/// share a cell decides both outputs.
		/// </summary>
		internal void FindConditionsAndDefineAccessMode( out AccessMode mode, out LinkFormatConditions fcs, WorksheetData ws )
		{
			foreach ( LinkFormatConditions item in worksheet.FormatConditions )
			{
				IntersectionMode intersection = DefineIntersectMode( location, item.Locations );
				switch ( intersection )
				{
					case IntersectionMode.Equal:
						fcs = item;
						mode = AccessMode.All;
						return;
					// The group covers every requested cell plus others, so its conditions can be
					// read, but changing them would also affect cells outside the request.
					case IntersectionMode.Subset:
						mode = AccessMode.ReadOnly;
						fcs = item;
						return;
					// The group covers only part of the request, so no single set of conditions
					// applies to all of it.
					case IntersectionMode.Contains:
					case IntersectionMode.Intersects:
						mode = AccessMode.None;
						fcs = null;
						return;
				}
			}
			fcs = null;
			mode = AccessMode.NotCreated;
		}

		/// <summary>
		/// Classifies second relative to first: trueCount counts cells of second inside first, and
		/// falseCount counts those outside. Example: first is rows 1-2 by cols 1-2 (4 cells) and
		/// second is rows 1-2 by cols 1-3. That gives trueCount 4 and falseCount 2, so the result
		/// is Subset. The Equal and no-overlap tests run before the partial cases.
		/// </summary>
		private IntersectionMode DefineIntersectMode( ArrayList first, ArrayList second )
		{
			int firstCount = 0;
			CellField cf = new CellField();
			foreach ( RangeAddress rad in first )
				firstCount += cf.AddRange( rad );
			int trueCount = 0, 
				falseCount = 0;
			foreach ( RangeAddress rad in second )
				cf.CellsCount( rad, ref trueCount, ref falseCount );

			if ( falseCount == 0 && trueCount == firstCount )
				return IntersectionMode.Equal;
			if ( trueCount == 0 )
				return IntersectionMode.NotIntersects;
			if ( falseCount != 0 && trueCount == firstCount )
				return IntersectionMode.Subset;
			// Every cell of second lies inside first, but second does not cover all of first.
			if ( falseCount == 0 && trueCount < firstCount )
				return IntersectionMode.Contains;
			return IntersectionMode.Intersects;
		}

		/// <summary>
		/// Do not use
		/// </summary>
		public AccessMode Mode
		{
			get
			{
				return accessMode;
			}
		}

		/// <summary>
		/// Do not use
		/// </summary>
		public void Delete()
		{
			// Groups left with no ranges are collected here and removed after the loop, so
			// worksheet.FormatConditions is not changed while it is being enumerated.
			ArrayList finds = new ArrayList();
			foreach ( LinkFormatConditions fc in worksheet.FormatConditions ) 
			{	
				ArrayList newRegions = new ArrayList();
				foreach( RangeAddress cr1 in fc.Locations )
				{
					// Every requested range is subtracted in turn from each remaining piece, so
					// the pieces end up covering the original range minus all requested cells.
					ArrayList pieces = new ArrayList();
					pieces.Add( cr1 );
					foreach ( RangeAddress cr2 in location )
					{
						ArrayList next = new ArrayList();
						foreach ( RangeAddress piece in pieces )
							next.AddRange( DeleteRange( cr2, piece ) );
						pieces = next;
					}
					newRegions.AddRange( pieces );
				}
				// The existing Locations list is refilled in place rather than replaced.
				fc.Locations.Clear();
				fc.Locations.AddRange( newRegions );
				if ( newRegions.Count == 0 )
					finds.Add( fc );
			}
			foreach( LinkFormatConditions fc in finds )
				worksheet.FormatConditions.Remove( fc );

			// Recomputed so that Mode, Count and Add reflect the groups as they are after the cut.
			FindConditionsAndDefineAccessMode( out accessMode, out currentConditions, worksheet );
		}

		/// <summary>
		/// Do not use
		/// </summary>
		public void Delete( int index )
		{
			// Acts only with full access and more than one condition; with a single condition the
			// call does nothing, so the last condition can go only through Delete().
			if ( Count > 1 )
				if( Mode == AccessMode.All )
					currentConditions.Conditions.RemoveAt( index );
		}

		/// <summary>
		/// The index goes straight to the group's conditions list, so it is zero-based here; None
		/// and NotCreated throw.
		/// </summary>
		internal FormatCondition this[ int index ]
		{
			get
			{
				if( Mode == AccessMode.All || Mode == AccessMode.ReadOnly )
					return new FormatCondition((TheCondition)currentConditions.Conditions[ index ], this );
				throw new NotSupportedException( string.Format( CultureInfo.InvariantCulture, Strings.GetString( "NotFound" ),
					"Format Condition", index ) );
			}
		}

		/// <summary>
		/// Both formulas are parsed in A1 style against this worksheet before any state changes.
		/// With full access, a condition is added only while fewer than three exist. With
		/// NotCreated, a new group for exactly the requested ranges is registered on the worksheet
		/// first. Every other case throws, including a full group with three conditions.
		/// </summary>
		internal FormatCondition Add(FormatConditionType conditionType, FormatConditionOperator conditionOperator, string f1, string f2)
		{
			Formula formula1 = Formula.Parse(f1, Worksheet.Workbook, Worksheet, ReferenceStyle.A1, 0, 0);
			Formula formula2 = Formula.Parse(f2, Worksheet.Workbook, Worksheet, ReferenceStyle.A1, 0, 0);

			if ( accessMode == AccessMode.All )
				if ( Count < 3 )
					return AddCondition( conditionType, conditionOperator, formula1, formula2 );
			if ( accessMode == AccessMode.NotCreated )
			{
				currentConditions = new LinkFormatConditions( );
				currentConditions.Locations.AddRange( location );
				worksheet.FormatConditions.Add( currentConditions );
				accessMode = AccessMode.All;
				return AddCondition( conditionType, conditionOperator, formula1, formula2 );
			}
			throw new NotSupportedException( Strings.GetString( "FormatConditionReadOnly" ) );
		}

		private FormatCondition AddCondition( FormatConditionType conditionType,
			FormatConditionOperator conditionOperator, Formula formula1, Formula formula2 )
		{
			TheCondition cond =  new TheCondition();
			cond.Type = conditionType;
			cond.CondOperator = conditionOperator;
			cond.Formula1 = formula1;
			cond.Formula2 = formula2;
			currentConditions.Conditions.Add( cond );
			return new FormatCondition( cond, this );
		}

		/// <summary>
		/// Returns the parts of from that what does not cover: nothing when they are equal, from
		/// itself when they do not overlap, otherwise up to four rectangles. Example: from is rows
		/// 1-10 by cols 1-10 and what is rows 4-6 by cols 4-6. The pieces are left (rows 4-10, cols
		/// 1-3), bottom (rows 7-10, cols 4-10), right (rows 1-6, cols 7-10) and top (rows 1-3, cols
		/// 1-6). That is 21+28+24+18 = 91 cells, or 100 minus 9, with no overlap.
		/// </summary>
		private static ArrayList DeleteRange( RangeAddress what, RangeAddress from )
		{
			ArrayList newRange = new ArrayList();
			if ( !what.Equals( from ) )
				if ( !Intersects( what, from ) )
					newRange.Add( from );
				else
				{
					// RangeAddress.Cell takes the column first and then the row here.
					RangeAddress left = new RangeAddress(
						new RangeAddress.Cell( from.Cell1.Col.Index, what.Cell1.Row.Index ),
						new RangeAddress.Cell( what.Cell1.Col.Index - 1, from.Cell2.Row.Index ) );
					RangeAddress bottom = new RangeAddress(
						new RangeAddress.Cell( what.Cell1.Col.Index, what.Cell2.Row.Index + 1 ),
						new RangeAddress.Cell( from.Cell2.Col.Index, from.Cell2.Row.Index ) );
					RangeAddress right = new RangeAddress(
						new RangeAddress.Cell( what.Cell2.Col.Index + 1, from.Cell1.Row.Index ),
						new RangeAddress.Cell( from.Cell2.Col.Index, what.Cell2.Row.Index ) );
					RangeAddress top = new RangeAddress(
						new RangeAddress.Cell( from.Cell1.Col.Index, from.Cell1.Row.Index ),
						new RangeAddress.Cell( what.Cell2.Col.Index, what.Cell1.Row.Index - 1 ) );

					// A piece can reach outside from, or end before it starts, when what touches
					// or passes an edge of from; each piece is clipped against from, and only
					// pieces that IsValid accepts are kept.
					RangeAddressHelper.Trunc( from, ref left );
					RangeAddressHelper.Trunc( from, ref bottom );
					RangeAddressHelper.Trunc( from, ref right );
					RangeAddressHelper.Trunc( from, ref top );

					if ( RangeAddressHelper.IsValid( left ) )
						newRange.Add( left );
					if ( RangeAddressHelper.IsValid( bottom ) )
						newRange.Add( bottom );
					if ( RangeAddressHelper.IsValid( right ) )
						newRange.Add( right );
					if ( RangeAddressHelper.IsValid( top ) )
						newRange.Add( top );

				}
			return newRange;
		}

		/// <summary>
		/// Inclusive overlap on both axes, so ranges sharing just one edge row or column count as
		/// intersecting.
		/// </summary>
		private static bool Intersects( RangeAddress first, RangeAddress second )
		{
			if (first.Cell1.Row.Index <= second.Cell2.Row.Index &&
				second.Cell1.Row.Index <= first.Cell2.Row.Index &&
				first.Cell1.Col.Index <= second.Cell2.Col.Index &&
				second.Cell1.Col.Index <= first.Cell2.Col.Index)
				return true;
			return false;
		}

		#region IConditions Members

		/// <summary>
		/// Do not use
		/// </summary>
		public int Count
		{
			get
			{
				// NotCreated counts as zero conditions, but None throws because no single group
				// matches the requested ranges.
				if ( Mode == AccessMode.NotCreated )
					return 0;
				if ( accessMode != AccessMode.None )
					return currentConditions.Conditions.Count;
				throw new NotSupportedException( string.Format( CultureInfo.InvariantCulture, 
					Strings.GetString( "Unsupported" ), "property Count. You have more than one different format conditions on this area" ) );
			}
		}
		#endregion
		#region IEnumerable Members
		/// <summary>
		/// Do not use
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			// Needs a matched group: None and NotCreated both throw, even though Count returns 0
			// for NotCreated.
			if( Mode == AccessMode.All || Mode == AccessMode.ReadOnly )
				return new Enumerator( this );
			throw new NotSupportedException( string.Format( CultureInfo.InvariantCulture, 
				Strings.GetString( "Unsupported" ), "property Count. You have more than one different format conditions on this area" ) );
		}
		#endregion

		/// <summary>
		/// Do not use
		/// </summary>
		public WorksheetData Worksheet
		{
			get
			{
				return worksheet;
			}
		}
	}
}
