using System;
using System.ComponentModel;
using System.Diagnostics;

namespace GrapeCity.Licenses
{
	/// <summary>
	/// License contents info
	/// </summary>
	internal sealed class GcLicenseInfo
	{
		public readonly string LicenseText;
		/// <summary>
		/// Leaves every flag at its default, so Exist and Valid are false and IsTrial is false.
		/// </summary>
		internal GcLicenseInfo(LicenseUsageMode usageMode)
		{
			UsageMode = usageMode;
		}

		/// <summary>
		/// IsPRO is derived from the Professional flag when the object is built; it does not change
		/// if Features is read later.
		/// </summary>
		internal GcLicenseInfo(LicenseUsageMode usageMode, bool isSubscriptionLicense, bool exist, bool valid, bool isTrial, bool expired, int daysLeft, DateTime compiledDate, string computerName, Features features, string licenseText)
		{
			IsSubscription = isSubscriptionLicense;
			UsageMode = usageMode;
			Exist = exist;
			Valid = valid;
			IsTrial = isTrial;
			Expired = expired;
			DaysLeft = daysLeft;
			CompiledDate = compiledDate;
			ComputerName = computerName;
			IsPRO = features.HasFlag(Features.Professional);
			Features = features;
			LicenseText = licenseText;
		}

		/// <summary>
		/// Usage mode
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public LicenseUsageMode UsageMode { get; }

		/// <summary>
		/// Flag shows that license exist
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool Exist { get; }

		/// <summary>
		/// Flag shows that license is valid
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool Valid { get; }

		/// <summary>
		/// True if this license wat issued as trial
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsTrial { get; }

		/// <summary>
		/// True if subscription license is expired
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool Expired { get; }

		/// <summary>
		/// How much days left for subscription license, valid only if IsSubscription is true
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int DaysLeft { get; }

		/// <summary>
		/// Development machine date and time, used in runtime environment only
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public DateTime CompiledDate { get; }

		/// <summary>
		/// Development machine name, used in runtime environment only
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public string ComputerName { get; }

		/// <summary>
		/// True if this license is undefined
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsEmpty => !Exist && !Valid && IsTrial && !Expired && DaysLeft == 0 && CompiledDate == DateTime.MinValue && string.IsNullOrEmpty(ComputerName);


		/// <summary>
		/// True if this license is Reporting Pro License
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsPRO { get; }

		public Features Features { get; }

		public bool IsSubscription { get; }

		/// <summary>
		/// A licence that is neither trial nor Professional. Existence, validity and expiry are not
		/// checked here.
		/// </summary>
		public bool IsStandard => !IsTrial && !IsPRO;
	}
}
