/*
 * Perpetual product descriptor with a fixed code and Guid. Its name adds the shared major version,
 * so version 14.0 gives a name ending in 14.
 */
using System;

namespace GrapeCity.Licenses
{
	internal class ActiveReportsPerpetual : ActiveReportsDescriptor
	{
		private static readonly Guid ProductId = new Guid("43e54b05-ff61-4339-b52d-b0308373feb1");
		private static readonly string Name = string.Format("ActiveReports {0}", ProductVersion.Major);

		public override string Code
		{
			get { return "ARP"; }
		}

		public override Guid Guid
		{
			get { return ProductId; }
		}

		public override string ProductName
		{
			get { return Name; }
		}
	}
}
