/*
 * Holds the outcome of one license lookup: whether a license exists, is valid, is a trial, has
 * expired, how many days are left, the date and machine it is tied to, and its parsed feature
 * flags. Providers build it once and only read it afterwards, for example when
 * GetEndApplicationMessage checks IsEmpty before the other flags.
 */
using System;
using System.ComponentModel;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal sealed class LicenseInfo
	{
		public readonly string LicenseText;

		/// <summary>
		/// Sets only the usage mode, so every flag is false, DaysLeft is 0, CompiledDate is
		/// DateTime.MinValue and the strings are null; GetLicense uses this when no license could
		/// be read.
		/// </summary>
		internal LicenseInfo( LicenseUsageMode usageMode )
		{
			UsageMode = usageMode;
		}

		internal LicenseInfo( LicenseUsageMode usageMode , bool exist , bool valid , bool isTrial , bool expired , int daysLeft , DateTime compiledDate , string computerName , Features features , string licenseText )
		{
			UsageMode = usageMode;
			Exist = exist;
			Valid = valid;
			IsTrial = isTrial;
			Expired = expired;
			DaysLeft = daysLeft;
			CompiledDate = compiledDate;
			ComputerName = computerName;
			// IsPRO is worked out here from every bit of Features.Professional being set and is
			// never recomputed.
			IsPRO = features.HasFlag( Features.Professional );
			Features = features;
			LicenseText = licenseText;
		}

		public LicenseUsageMode UsageMode { get; }

		public bool Exist { get; }

		public bool Valid { get; }

		public bool IsTrial { get; }

		public bool Expired { get; }

		public int DaysLeft { get; }

		public DateTime CompiledDate { get; }

		public string ComputerName { get; }

		public bool IsEmpty
		{
			get
			{
				// True only for this exact combination: not existing, not valid, trial, not
				// expired, zero days, CompiledDate at DateTime.MinValue and an empty or null
				// computer name.
				if( !Exist && !Valid && IsTrial && !Expired && DaysLeft == 0 && CompiledDate == DateTime.MinValue )
					return string.IsNullOrEmpty( ComputerName );

				return false;
			}
		}

		public bool IsPRO { get; }
		public Features Features { get; }
	}
}
