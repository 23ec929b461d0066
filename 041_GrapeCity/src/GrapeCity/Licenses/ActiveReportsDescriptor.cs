/*
 * Base descriptor whose static constructor sets the shared product version and the vendor code
 * before any subclass member is read; subclasses replace the empty code, Guid and name.
 */
using System;
using GARRITO;

namespace GrapeCity.Licenses
{
	internal class ActiveReportsDescriptor : ProductDescriptor
	{
		protected static readonly Version ProductVersion;

		static ActiveReportsDescriptor()
		{
			// Keeps only the major part, so an assembly version of 14.2.5 becomes 14.0.
			ProductVersion = new Version(typeof (ActiveReportsPerpetual).Assembly.GetName().Version.Major, 0);
			Crypto.VendorCode = "1F";
		}

		public override string Code
		{
			get { return string.Empty; }
		}

		public override Guid Guid
		{
			get { return Guid.Empty; }
		}

		public override string ProductName
		{
			get { return string.Empty; }
		}

		public override Version Version
		{
			get { return ProductVersion; }
		}
	}
}
