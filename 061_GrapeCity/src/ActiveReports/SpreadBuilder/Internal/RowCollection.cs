/*
 * Stores a sheet's SheetRow objects in an OrderedDictionary keyed by row number and kept in
 * ascending row order. The two-argument indexer is the only member here that adds rows, and it
 * puts each new row at its sorted position. The first and last row queries read the ends of that
 * order, while the column queries scan every row's cells.
 */
namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	using System.Collections.Generic;
	using System.Collections.Specialized;
    using GrapeCity.SpreadBuilder;

    /// <summary> Holds the rows of a sheet, keyed and ordered by row number.</summary>
    internal class RowCollection 
	{
       private DDSheet sheet;

       /// <summary>
       /// Keys are boxed ints; a lookup with another boxed int of the same value finds the entry
       /// because boxed Int32 compares by value.
       /// </summary>
       internal System.Collections.Specialized.OrderedDictionary Rows = new System.Collections.Specialized.OrderedDictionary ( );

       /// <summary> Creates a new row collection for the given sheet.</summary>
       internal RowCollection ( DDSheet ownerSheet ) 
		{
          Sheet = ownerSheet;
       }

      /// <summary>
      /// Returns -1 when empty; otherwise the first entry, which holds the lowest row number
      /// because inserts keep the order sorted.
      /// </summary>
      internal int GetFirstRowIndex ( )
      {
         if ( Rows.Count == 0 )
            return -1;
         else
            return ( Rows [ 0 ] as SheetRow ).RowNumber;
      }

      internal int GetLastRowIndex ( )
      {
         if ( Rows.Count > 0 )
            return ( Rows [ Rows.Count - 1 ] as SheetRow ).RowNumber;
         else
            return -1;
      }

      /// <summary>
      /// Returns -1 when there are no rows; the first row's value always replaces the starting -1.
      /// </summary>
      internal int GetMinColumnIndex ( )
      {
         int lowestColNum = -1;
         foreach ( object row in Rows.Values )
         {
            int thisnum = ( ( SheetRow ) row ).BiffCells.FirstColumn ( );
            lowestColNum = thisnum < lowestColNum || lowestColNum == -1 ? thisnum : lowestColNum;
         }
         return lowestColNum;
      }

      internal int GetMaxColumnIndex ( )
      {
         int highestColNum = -1;
         foreach ( object row in Rows.Values )
         {
            int thisnum = ( ( SheetRow ) row ).BiffCells.LastColumn ( );
            if ( thisnum > highestColNum )
               highestColNum = thisnum;
         }
         return highestColNum;
      }

      /// <summary> Gets the enumerator for this collection. </summary>
      public System.Collections.IEnumerator GetEnumerator ( )
      {
         return Rows.Values.GetEnumerator ( );
      }

      internal GrapeCity.SpreadBuilder.DDSheet Sheet
      {
         get
         {
             return this.sheet;
         }
         set
         {
             this.sheet = value;
         }
      }

      internal void Clear ( )
      {
          this.Rows.Clear();
      }

      /// <summary> Gets the row with the given number, optionally creating it.</summary>
      [System.Runtime.CompilerServices.IndexerName ( "RowAt" )]
      internal SheetRow this [ int iRow, bool bCreateIfNotExists ]
      {
         get
         {
            object hr = this.Rows [ ( object ) iRow ];
            if ( hr == null )
            {
               // Without the create flag a missing row yields null, so callers must check the
               // result.
               if ( bCreateIfNotExists )
               {
                  SheetRow newrow = new SheetRow ( Sheet, iRow );

                  // Scans from the end for the last row with a smaller number and inserts after
                  // it. With rows 2, 5 and 9, asking for 7 passes 9, stops at 5 and inserts at
                  // position 2, giving 2, 5, 7, 9. Rows added in ascending order match on the
                  // first check; if no row is smaller, the new row goes to the front.
                  for ( int i = this.Rows.Count - 1; i > -1; i-- )
                  {
                     if ( iRow > ( this.Rows [ i ] as SheetRow ).RowNumber )
                     {
                        this.Rows.Insert ( i + 1, iRow, newrow );
                        return newrow;
                     }
                  }
                  this.Rows.Insert ( 0, iRow, newrow );
                  return newrow;
               }
               else
                  return null;
            }
            else
               return ( SheetRow ) hr;
         }
      }

      internal int Count
      {
         get
         {
            return this.Rows.Count;
         }
      }
	}
}
