/*
 * Turns a LicenseInfo2 into the parts of a license dialog: a severity kind, a title, a header, a
 * body with an optional web-link target, and the caption for that link. The header and body
 * methods use the same decision ladder. They split first by design-time or run-time usage, then by
 * missing, invalid, trial (expired or not) and non-PRO licenses, so a state added to one should be
 * added to the other. A caller takes the link target from the body call and passes it to
 * GetDialogWebLinkText. The product name used in several headers is formatted once into a static
 * field.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	using System;
	using System.ComponentModel;
	using GrapeCity.ActiveReports.Licensing;
	using GrapeCity.ActiveReports.Licensing.Resources;

	/// <summary>
	/// Utility class of message string
	/// </summary>
	internal static class LicenseDialogContent
	{
		/// <summary>
		/// Get dialog kind of license
		/// </summary>
		public static LicenseDialogKind2 GetDialogKind( LicenseInfo2 lic )
		{
			// Empty, missing or invalid licenses are errors. This test comes first, so an invalid
			// trial is an Error and never a Warning.
			if ( lic.IsEmpty || !lic.Exist || !lic.Valid )
			{
				return LicenseDialogKind2.Error;
			}
			// Only an expired trial warns. An expired non-trial license that exists and is valid
			// falls through to Info.
			if ( lic.IsTrial && lic.Expired )
			{
				return LicenseDialogKind2.Warning;
			}
			else
			{
				return LicenseDialogKind2.Info;
			}
		}

		/// <summary>
		/// Get dialog title of license
		/// </summary>
		public static string GetDialogTitle( LicenseInfo2 lic )
		{
			if ( lic.IsTrial )
			{
				return LicenseResource2.TrialVersion;
			}
			else
			{
				return LicenseResource2.DialogText;
			}
		}

		/// <summary>
		/// Get dialog heading text of license
		/// </summary>
		public static string GetDialogHeaderText( Type licenseComponent, LicenseInfo2 lic )
		{
			return GetDialogHeaderText( licenseComponent, lic, Environment.NewLine );
		}

		/// <summary>
		/// Get dialog heading text of license
		/// </summary>
		public static string GetDialogHeaderText( Type licenseComponent, LicenseInfo2 lic, string newLineString )
		{
			// This is the simple type name without the namespace; for example, a type N.S.Viewer
			// gives Viewer.
			var componentName = licenseComponent.Name;

			// The checks run in a fixed order: existence, validity, trial, then edition. The first
			// failing test picks the text, so reordering changes which message a license with
			// several faults gets. Design time has no IsEmpty test, unlike run time.
			if ( lic.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime )
			{
				if ( !lic.Exist )
				{
					return string.Format( LicenseResource2.DesignNotExistHeader, ProductName, newLineString );
				}
				if ( !lic.Valid )
				{
					return string.Format( LicenseResource2.DesignInvalidHeader, componentName, newLineString );
				}
				if ( lic.IsTrial )
				{
					if ( !lic.Expired )
					{
						return string.Format( LicenseResource2.DesignTrialNotExpiredHeader, ProductName, newLineString, lic.DaysLeft );
					}
					else
					{
						return string.Format( LicenseResource2.DesignTrialExpiredHeader, ProductName, newLineString );
					}
				}
				else // non-Trial
				{
					if ( !lic.IsPRO )
					{
						// A non-trial license that is not PRO uses the never-expired trial text. A
						// valid non-trial PRO license reaches no return here and falls through to
						// the exception.
						return string.Format( LicenseResource2.DesignTrialNeverExpiredHeader, ProductName, componentName, newLineString );
					}
				}
			}
			else // runtime
			{
				if ( lic.IsEmpty )
				{
					// No arguments are passed, so this resource must contain no format items, or
					// string.Format throws FormatException.
					return string.Format( LicenseResource2.RunNoLicenseHeader );
				}
				if ( !lic.Exist )
				{
					return string.Format( LicenseResource2.RunNotExistHeader, ProductName, componentName, newLineString );
				}
				if ( !lic.Valid )
				{
					return string.Format( LicenseResource2.RunInvalidHeader, componentName, newLineString );
				}
				if ( lic.IsTrial )
				{
					if ( !lic.Expired )
					{
						return string.Format( LicenseResource2.RunTrialNotExpiredHeader, newLineString, lic.DaysLeft );
					}
					else
					{
						return string.Format( LicenseResource2.RunTrialExpiredHeader, newLineString );
					}
				}
				else // non-Trial
				{
					if ( !lic.IsPRO )
					{
						return string.Format( LicenseResource2.RunTrialNeverExpiredHeader, newLineString );
					}
				}
			}

			// This is reached only for an existing, valid, non-trial PRO license in either mode,
			// so callers must not ask for a header in that case.
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Get dialog body text of license
		/// </summary>
		public static string GetDialogBodyText( Type licenseComponent, LicenseInfo2 lic, out LicenseDialogWebLinkTarget2 linkTarget )
		{
			return GetDialogBodyText( licenseComponent, lic, Environment.NewLine, out linkTarget );
		}

		/// <summary>
		/// Get dialog body text of license
		/// </summary>
		public static string GetDialogBodyText( Type licenseComponent, LicenseInfo2 lic, string newLineString, out LicenseDialogWebLinkTarget2 linkTarget )
		{
			// The out value starts as None. Only the design-time trial and non-PRO branches set
			// GotoWebShop, so run-time bodies never carry a link.
			linkTarget = LicenseDialogWebLinkTarget2.None;
			var componentName = licenseComponent.Name;

			if ( lic.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime )
			{
				if ( !lic.Exist )
				{
					return string.Format( LicenseResource2.DesignNotExistBody );
				}
				if ( !lic.Valid )
				{
					return string.Format( LicenseResource2.DesignInvalidBody );
				}
				if ( lic.IsTrial )
				{
					if ( !lic.Expired )
					{
						linkTarget = LicenseDialogWebLinkTarget2.GotoWebShop;
						return string.Format( LicenseResource2.DesignTrialNotExpiredBodyShop, lic.DaysLeft );
					}
					else
					{
						linkTarget = LicenseDialogWebLinkTarget2.GotoWebShop;
						// The same newLineString fills format items 2, 3 and 4, after the two
						// addresses in items 0 and 1.
						return string.Format( LicenseResource2.DesignTrialExpiredBody, ProductResources.ActiveReportsSalesEmail, ProductResources.ActiveReportsSupportEmail, newLineString, newLineString, newLineString );
					}
				}
				else // non-Trial
				{
					if ( !lic.IsPRO )
					{
						linkTarget = LicenseDialogWebLinkTarget2.GotoWebShop;
						return string.Format( LicenseResource2.DesignTrialNeverExpiredBody );
					}
				}
			}
			else // runtime
			{
				if ( lic.IsEmpty )
				{
					return string.Format( LicenseResource2.RunNoLicenseBody, licenseComponent.Name );
				}
				if ( !lic.Exist )
				{
					return string.Format( LicenseResource2.RunNotExistBody, componentName );
				}
				if ( !lic.Valid )
				{
					return string.Format( LicenseResource2.RunInvalidBody, componentName );
				}
				if ( lic.IsTrial )
				{
					if ( !lic.Expired )
					{
						return string.Format( LicenseResource2.RunTrialNotExpiredBody, componentName );
					}
					else
					{
						return string.Format( LicenseResource2.RunTrialExpiredBody, componentName );
					}
				}
				else // non-Trial
				{
					if ( !lic.IsPRO )
					{
						return string.Format( LicenseResource2.RunTrialNeverExpiredBody, componentName );
					}
				}
			}

			// This mirrors the header method: a valid non-trial PRO license has no body text and
			// throws.
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Get dialog WebLink text of license
		/// </summary>
		public static string GetDialogWebLinkText( LicenseDialogWebLinkTarget2 linkTarget )
		{
			// None, the default from the body methods, is not handled and throws, so call this
			// only when the link target is not None.
			switch ( linkTarget )
			{
				case LicenseDialogWebLinkTarget2.GotoWebFAQ:
					return LicenseResource2.DesignLinkFAQ;
				case LicenseDialogWebLinkTarget2.GotoWebActivation:
					return LicenseResource2.DesignLinkActivation;
				case LicenseDialogWebLinkTarget2.GotoWebShop:
					return LicenseResource2.DesignLinkShop;
				default:
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// The product name is formatted with the major version of the executing assembly, read by
		/// ProductIdentityFallback.
		/// </summary>
		private static readonly string ProductName = string.Format( LicenseResource2.About_ProductName, ProductIdentityFallback.MajorVersion );
	}
}
