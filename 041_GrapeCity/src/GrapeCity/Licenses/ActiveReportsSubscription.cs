/*
 * Subscription product descriptor with its own code and Guid. Its name is built the same way as
 * the perpetual one, so both descriptors get the same name.
 */
using System;

namespace GrapeCity.Licenses
{
	internal class ActiveReportsSubscription : ActiveReportsDescriptor
	{
		private static readonly Guid ProductId = new Guid("47237e7a-c301-4986-bb7f-4d4b3fd9e7cd");
		private static readonly string Name = string.Format("ActiveReports {0}", ProductVersion.Major);

		public override string Code
		{
			get { return "ARS"; }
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
