/*
 * LicenseInfo2 is an immutable snapshot of one license check: usage mode, existence, validity,
 * trial, expiry, build date and machine, feature flags and a display text. ProductLicense2 wraps
 * it as a System.ComponentModel.License so GetLicense can return it and callers can cast back to
 * reach Info.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
	internal sealed class LicenseInfo2
	{
		public readonly string LicenseText;

		/// <summary>
		/// Only the usage mode is set; every flag stays false, DaysLeft is 0, CompiledDate is
		/// MinValue and the strings are null, so Exist and Valid read false.
		/// </summary>
		internal LicenseInfo2(LicenseUsageMode usageMode)
		{
			this.UsageMode = usageMode;
		}

		internal LicenseInfo2(
			LicenseUsageMode usageMode,
			bool isSubscriptionLicense,
			bool exist,
			bool valid,
			bool isTrial,
			bool expired,
			int daysLeft,
			System.DateTime compiledDate,
			string computerName,
			GrapeCity.Licenses.Features features,
			string licenseText)
		{
			this.IsSubscription = isSubscriptionLicense;
			this.UsageMode = usageMode;
			this.Exist = exist;
			this.Valid = valid;
			this.IsTrial = isTrial;
			this.Expired = expired;
			this.DaysLeft = daysLeft;
			this.CompiledDate = compiledDate;
			this.ComputerName = computerName;
			// IsPRO is derived from the Professional bit rather than passed in separately.
			this.IsPRO = features.HasFlag(GrapeCity.Licenses.Features.Professional);
			this.Features = features;
			this.LicenseText = licenseText;
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public LicenseUsageMode UsageMode { get; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool Exist { get; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool Valid { get; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsTrial { get; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool Expired { get; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int DaysLeft { get; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public System.DateTime CompiledDate { get; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public string ComputerName { get; }

		/// <summary>
		/// All seven conditions must hold, including IsTrial being true; GetEndApplicationMessage
		/// checks this first to choose the no-license message.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsEmpty => !this.Exist && !this.Valid && this.IsTrial && !this.Expired && this.DaysLeft == 0 && this.CompiledDate == System.DateTime.MinValue && string.IsNullOrEmpty(this.ComputerName);

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsPRO { get; }

		public GrapeCity.Licenses.Features Features { get; }

		public bool IsSubscription { get; }

		/// <summary>
		/// Means non-trial and non-PRO; Exist and Valid are not consulted.
		/// </summary>
		public bool IsStandard => !this.IsTrial && !this.IsPRO;
	}

	internal class ProductLicense2 : System.ComponentModel.License
	{
		public ProductLicense2(LicenseInfo2 licenseInfoInfo)
		{
			this.Info = licenseInfoInfo;
		}

		/// <summary>
		/// LicenseKey exposes LicenseText, which CreateLicense fills with the expiration summary.
		/// </summary>
		public override string LicenseKey => this.Info.LicenseText;

		public override void Dispose()
		{
		}

		public LicenseInfo2 Info { get; }
	}
}
