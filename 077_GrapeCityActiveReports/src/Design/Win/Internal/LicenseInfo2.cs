using System;
using System.ComponentModel;
using System.Diagnostics;
using GrapeCity.Licenses;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class LicenseInfo2
	{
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
		/// Empty means nothing exists, IsTrial is set, and days, compile date and machine name are
		/// all unset. GetEndApplicationMessage reports this as no license at all.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsEmpty => !Exist && !Valid && IsTrial && !Expired && DaysLeft == 0 && CompiledDate == DateTime.MinValue && string.IsNullOrEmpty(ComputerName);

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsPRO { get; }

		public Features Features { get; }

		public readonly string LicenseText;

		/// <summary>
		/// Leaves every flag false and Features at zero. GetLicense uses this when no license could
		/// be read.
		/// </summary>
		internal LicenseInfo2(LicenseUsageMode a)
		{
			UsageMode = a;
		}

		internal LicenseInfo2(LicenseUsageMode a, bool b, bool c, bool d, bool e, int f, DateTime g, string h, Features i, string j)
		{
			UsageMode = a;
			Exist = b;
			Valid = c;
			IsTrial = d;
			Expired = e;
			DaysLeft = f;
			CompiledDate = g;
			ComputerName = h;
			// ParseFeatures sets only Professional for "all", so this flag is what marks a full
			// license.
			IsPRO = i.HasFlag(Features.Professional);
			Features = i;
			LicenseText = j;
		}
	}
}
