using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	internal static class TableExtension
	{
        /// <summary>
        /// Indicates whether the table has multiple default collections.
        /// </summary>
		public static bool HasMultipleDefaultCollections( this Table table )
		{
			return table.GetNumberOfDefaultCollections() > 1;
		}

		/// <summary>
		/// Indicates whether the table has default collections. 
		/// </summary>
		/// <param name="table">Any table.</param>
		public static bool HasDefaultCollection( this Table table )
		{
			return table.GetNumberOfDefaultCollections() > 0;
		}

		/// <summary>
		/// Counts the non-empty sections among header, details and footer, from 0 to 3. Details may
		/// be null; Header and Footer are read without a null check.
		/// </summary>
		private static int GetNumberOfDefaultCollections( this Table table )
		{
			var hasHeader = table.Header.TableRows.Count > 0;
			var hasDetails = table.Details != null && table.Details.TableRows.Count > 0;
			var hasFooter = table.Footer.TableRows.Count > 0;

			return ( hasHeader ? 1 : 0 ) + ( hasDetails ? 1 : 0 ) + ( hasFooter ? 1 : 0 );
		}
    }
}
