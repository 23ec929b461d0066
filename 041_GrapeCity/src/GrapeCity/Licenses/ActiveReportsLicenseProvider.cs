namespace GrapeCity.Licenses
{
	/// <summary>
	/// Provides Active Reports license resolving
	/// </summary>
	internal abstract class ActiveReportsLicenseProvider : GcLicenseProvider<ActiveReportsDescriptor>
	{
		/// <summary> List of licensing products </summary>
		protected override GARRITO.ProductDescriptor[] Products
		{
			get
			{
				// Perpetual and subscription are both candidates; the chosen licence is decided by
				// GetLicensePriority, not by this array order.
				return new GARRITO.ProductDescriptor[] { new ActiveReportsPerpetual(), new ActiveReportsSubscription() };
			}
		}
	}
}
