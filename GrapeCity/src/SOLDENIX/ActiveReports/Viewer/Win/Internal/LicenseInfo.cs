/*
 * An immutable snapshot of one license check. It holds the usage mode, the existence, validity,
 * trial and expiry flags, the days left, a recorded date and computer name, and the parsed feature
 * set. The one-argument constructor leaves every flag at its default, which is exactly what
 * IsEmpty detects.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	using System;
	using System.Diagnostics;
	using System.ComponentModel;

	internal sealed class LicenseInfo
	{
		public readonly string LicenseText;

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
		public DateTime CompiledDate { get; }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public string ComputerName { get; }

		/// <summary>
		/// UsageMode, IsPRO, Features and LicenseText are not checked. So an info from the short
		/// constructor is always empty, and so is a fully built one whose flags are all false,
		/// whose count is zero and whose date is default.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsEmpty =>
			this.Exist == default(bool)
			&& this.Valid == default(bool)
			&& this.IsTrial == default(bool)
			&& this.Expired == default(bool)
			&& this.DaysLeft == 0
			&& this.CompiledDate == default(DateTime)
			&& string.IsNullOrEmpty(this.ComputerName);

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsPRO { get; }

		/// <summary>
		/// 获取当前许可支持的功能
		/// </summary>
		public GrapeCity.Licenses.Features Features { get; }

		internal LicenseInfo(LicenseUsageMode usageMode)
		{
			this.UsageMode = usageMode;
		}

		internal LicenseInfo(
			LicenseUsageMode usageMode,
			bool exist, bool valid,
			bool isTrial, bool expired, int daysLeft,
			DateTime compiledDate, string computerName,
			GrapeCity.Licenses.Features features, string licenseText)
		{
			this.UsageMode = usageMode;
			this.Exist = exist;
			this.Valid = valid;
			this.IsTrial = isTrial;
			this.Expired = expired;
			this.DaysLeft = daysLeft;
			this.CompiledDate = compiledDate;
			this.ComputerName = computerName;
			// Taken from Features when the object is built, so IsPRO and Features always agree.
			this.IsPRO = features.HasFlag(GrapeCity.Licenses.Features.Professional);
			this.Features = features;
			this.LicenseText = licenseText;
		}
	}
}
