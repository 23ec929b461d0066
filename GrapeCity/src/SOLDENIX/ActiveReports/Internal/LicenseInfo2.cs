/*
 * Carries the outcome of one license check as read-only values: usage mode, existence, validity,
 * trial and expiry flags, days left, compile date, computer name, feature flags and raw license
 * text. The full constructor sets them all and derives IsPRO from Features, while the short one
 * sets only the usage mode.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class LicenseInfo2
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
		public bool Expired {get;}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int DaysLeft {get;}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public DateTime CompiledDate {get;}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public string ComputerName { get; }
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsEmpty
		{
			// True only for a missing, invalid, unexpired trial with zero days left, a
			// DateTime.MinValue compile date and a null or empty computer name; usage mode,
			// features and license text are not checked. The one-argument constructor leaves
			// IsTrial false, so its instances are not empty.
			get
			{
				if (!Exist)
				{
					if (!Valid)
					{
						if (IsTrial)
						{
							if (!Expired && DaysLeft == 0 && CompiledDate == DateTime.MinValue)
							{
								return String.IsNullOrEmpty(ComputerName);
							}
						}
					}
				}
				return false;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bool IsPRO { get; }

		public Features3 Features { get; }

		/// <summary>
		/// Leaves every other field at its default and Features at none.
		/// </summary>
		internal LicenseInfo2(LicenseUsageMode usageMode)
		{
			UsageMode = usageMode;
		}

		internal LicenseInfo2(LicenseUsageMode usageMode, bool exist, bool valid, bool isTrial, bool expired, int daysLeft, DateTime compiledDate,
			string computerName, Features3 features, string licenseText)
		{
			UsageMode = usageMode;
			Exist = exist;
			Valid = valid;
			IsTrial = isTrial;
			Expired = expired;
			DaysLeft = daysLeft;
			CompiledDate = compiledDate;
			ComputerName = computerName;
			// IsPRO is derived from the Professional flag, so it always agrees with Features.
			IsPRO = features.HasFlag(Features3.Professional);
			Features = features;
			LicenseText = licenseText;
		}
	}
}
