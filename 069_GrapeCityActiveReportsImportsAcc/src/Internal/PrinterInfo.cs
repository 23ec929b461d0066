/*
 * Exposes a report's page margins, column layout, orientation and paper size as an
 * IPrinterSettings. Each value is read live from the COM object on every access. Most integers are
 * converted with Convert and the invariant culture. PaperSize instead needs a boxed int, and
 * IsDefaultSize needs a boxed bool.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{


	internal class PrinterInfo : ComWrapper, IPrinterSettings
	{
		internal PrinterInfo(object unmanagedControlObject)
			: base(unmanagedControlObject)
		{
		}

		#region IPrinterSettings Members

		public int TopMargin
		{
			get
			{
				return Convert.ToInt32(AccessReflection.GetProperty(UnmanagedObject, "TopMargin"), CultureInfo.InvariantCulture);
			}
		}

		public int BottomMargin
		{
			get
			{
				return Convert.ToInt32(AccessReflection.GetProperty(UnmanagedObject, "BottomMargin"), CultureInfo.InvariantCulture);
			}
		}

		public int LeftMargin
		{
			get
			{
				return Convert.ToInt32(AccessReflection.GetProperty(UnmanagedObject, "LeftMargin"), CultureInfo.InvariantCulture);
			}
		}

		public int RightMargin
		{
			get
			{
				return Convert.ToInt32(AccessReflection.GetProperty(UnmanagedObject, "RightMargin"), CultureInfo.InvariantCulture);
			}
		}

		public int ColumnSpacing
		{
			get
			{
				return Convert.ToInt32(AccessReflection.GetProperty(UnmanagedObject, "ColumnSpacing"), CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// The interface's column count is read from the ItemsAcross property.
		/// </summary>
		public int ColumnCount
		{
			get
			{
				return Convert.ToInt32(AccessReflection.GetProperty(UnmanagedObject, "ItemsAcross"), CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// The interface's column width is read from the ItemSizeWidth property.
		/// </summary>
		public int ColumnWidth
		{
			get
			{
				return Convert.ToInt32(AccessReflection.GetProperty(UnmanagedObject, "ItemSizeWidth"), CultureInfo.InvariantCulture);
			}
		}

		public bool IsDefaultSize
		{
			get
			{
				return (bool)AccessReflection.GetProperty(UnmanagedObject, "DefaultSize");
			}
		}

		public int Orientation
		{
			get
			{
				return Convert.ToInt32(AccessReflection.GetProperty(UnmanagedObject, "Orientation"), CultureInfo.InvariantCulture);
			}
		}

		public int PaperSize
		{
			get
			{
				// A direct unbox: unlike the other integer getters, any boxed type other than int
				// throws InvalidCastException.
				return (int)AccessReflection.GetProperty(UnmanagedObject, "PaperSize");
			}
		}

		#endregion

	}


}
