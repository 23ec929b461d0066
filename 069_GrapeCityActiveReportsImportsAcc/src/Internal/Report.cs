/*
 * Wraps a report object that AccessApplication.OpenReport has opened. Each Open method fetches a
 * fresh COM sub-object and wraps it in a new wrapper that the caller must dispose. The page,
 * picture and record-source properties are read live from the COM object. Disposing the report
 * asks its owner to close the report by name before the COM reference is released.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
	internal class Report : ComWrapper, IReport, IPictureProperties
	{
		private readonly AccessApplication _owner;
		private readonly string _reportName;

		#region Constructors

		internal Report(AccessApplication owner, object report, string reportName)
			: base(report)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}

			_owner = owner;
			_reportName = reportName;
		}

		#endregion

		#region IReport Members

		public IPrinterSettings OpenPrinter()
		{
			return new PrinterInfo(AccessReflection.GetProperty(UnmanagedObject, "Printer"));
		}

		public ISection OpenSection(Section3 sectionIndex)
		{
			// Passes the section's Value as the index of the Section property.
			return new Section2(AccessReflection.GetProperty(UnmanagedObject, "Section", new object[] { sectionIndex.Value }));
		}

		public IGroupLevel OpenGroupLevel(int groupLevel)
		{
			return new GroupLevel(AccessReflection.GetProperty(UnmanagedObject, "GroupLevel", new object[] { groupLevel }));
		}

		public bool HasModule()
		{
			return (bool)AccessReflection.GetProperty(UnmanagedObject, "HasModule");
		}

		public object Module()
		{
			// Returns the raw COM object without a wrapper; no wrapper here will release it.
			return AccessReflection.GetProperty(UnmanagedObject, "Module");
		}

		public IControlCollection OpenControlCollection()
		{
			return new ControlCollection(AccessReflection.GetProperty(this.UnmanagedObject, "Controls"));
		}

		public int Width
		{
			get
			{
				return Convert.ToInt32(AccessReflection.GetProperty(UnmanagedObject, "Width"), CultureInfo.InvariantCulture);
			}
		}

		public string RecordSource
		{
			get
			{
				return (string)AccessReflection.GetProperty(UnmanagedObject, "RecordSource");
			}
		}

		public byte SizeMode
		{
			get
			{
				return (byte)AccessReflection.GetProperty(UnmanagedObject, "PictureSizeMode");
			}
		}

		public object Picture
		{
			get
			{
				return AccessReflection.GetProperty(UnmanagedObject, "Picture");
			}
		}

		public byte PictureType
		{
			get
			{
				return (byte)AccessReflection.GetProperty(UnmanagedObject, "PictureType");
			}
		}

		public bool PictureTiling
		{
			get
			{
				return (bool)AccessReflection.GetProperty(UnmanagedObject, "PictureTiling");
			}
		}

		public byte PicturePages
		{
			get
			{
				return (byte)AccessReflection.GetProperty(UnmanagedObject, "PicturePages");
			}
		}

		public byte PageHeader
		{
			get
			{
				return (byte)AccessReflection.GetProperty(UnmanagedObject, "PageHeader");
			}
		}

		public byte PageFooter
		{
			get
			{
				return (byte)AccessReflection.GetProperty(UnmanagedObject, "PageFooter");
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only explicit disposal closes the report. When the finalizer runs instead, the
				// COM reference is released without calling the owner.
				_owner.CloseReport(_reportName);
			}
			base.Dispose(disposing);
		}
		#endregion
	}
}
