/*
 * Keeps BuiltInStyle entries in insertion order and exposes them read-only through Styles.
 * AddDefaults appends every entry of SheetConversions.DEFAULT_BUILTINSTYLES without checking what
 * is already present, so calling it twice duplicates them. Clear empties the list.
 */
namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
   using System.Collections;
   using System.Collections.Generic;
   using GrapeCity.SpreadBuilder;

   internal class StyleTable
   {
      private readonly List<BuiltInStyle> styles = new List<BuiltInStyle>(10);

      public StyleTable()
      {
      }

      internal IEnumerable<BuiltInStyle> Styles
      {
         get
         {
            return styles;
         }
      }

      public void AddRec ( BuiltInStyle style )
      {
         styles.Add ( style );
      }

      public void AddDefaults()
      {
         foreach ( BuiltInStyle defstyle in SheetConversions.DEFAULT_BUILTINSTYLES )
         {
            AddRec ( defstyle );
         }
      }

      public void Clear()
      {
         styles.Clear();
      }
   }
}
