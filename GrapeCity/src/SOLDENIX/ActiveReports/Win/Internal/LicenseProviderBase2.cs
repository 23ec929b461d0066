/*
 * Implements a component LicenseProvider. GetLicense reads the run-time license, or the
 * design-time one when the context is design time or when the process looks like a designer host.
 * CreateLicense turns each loaded license into a LicenseInfo. AllowShowDialog and ShouldShowDialog
 * then decide whether a dialog launcher is created, and the static launcher field is what limits
 * repeats. ShouldEndApplication decides whether EndApplication throws. Subclasses override the
 * dialog, message and environment hooks, and the base dialog methods do nothing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using GrapeCity.ActiveReports.Licensing;
using GrapeCity.Common;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Win.Internal
{
	[EditorBrowsable( EditorBrowsableState.Never )]
	internal abstract class LicenseProviderBase2<TProduct> : LicenseProvider where TProduct : LicenseProduct, new()
	{
		/// <summary>
		/// Runs once per closed generic type, before any member formats a Strings message.
		/// </summary>
		static LicenseProviderBase2()
		{
			LicenseResourceBinder.InjectTo( typeof( Strings ) );
		}

		/// <summary>
		/// Returns null after OnError when no LicenseInfo could be built, otherwise a
		/// RuntimeLicense wrapping it. When allowExceptions is false, lookup exceptions are
		/// swallowed, no dialog starts and nothing ends the application.
		/// </summary>
		public sealed override License GetLicense( LicenseContext context , Type type , object instance , bool allowExceptions )
		{
			object instance2 = instance;
			Assembly licenseLocation = Assembly.GetEntryAssembly();
			LicenseInfo licenseInfo = null;
			// Starts as the context's mode and switches to Designtime on the designer-host
			// fallback. The closure reads it when invoked, so dialogs see the switched mode.
			LicenseUsageMode actualUsageMode = context.UsageMode;
			Action<LicenseInfo> action = delegate( LicenseInfo info )
			{
				if( allowExceptions && AllowShowDialog( actualUsageMode , info , instance2 ) && ShouldShowDialog( actualUsageMode , info , instance2 ) )
					CreateShowDialogDummy( actualUsageMode , type , info , licenseLocation , instance2 );
			};
			try
			{
				if( context.UsageMode == LicenseUsageMode.Designtime )
				{
					licenseInfo = GetDesignTimeLicense( type );
				}
				else
				{
					licenseInfo = GetRunTimeLicense( type );
					// A missing or non-existent run-time license may mean a designer is hosting a
					// run-time context, so the design-time license is tried instead.
					if( licenseInfo == null || !licenseInfo.Exist )
					{
						try
						{
							// Throws where code access security denies full trust; the empty catch
							// then keeps the run-time result.
							new PermissionSet( PermissionState.Unrestricted ).Demand();
							// AssemblyLoadContext resolves only on .NET Core and later, so a null
							// result selects the .NET Framework designer checks.
							if( Type.GetType( "System.Runtime.Loader.AssemblyLoadContext" ) == null )
							{
								if( VerifyDesignTimeEnvironment() )
								{
									licenseInfo = GetDesignTimeLicense( type );
									actualUsageMode = LicenseUsageMode.Designtime;
								}
							}
							else if( VerifyNetCoreDesignTimeEnvironment() )
							{
								licenseInfo = GetDesignTimeLicense( type );
								actualUsageMode = LicenseUsageMode.Designtime;
							}
						}
						catch
						{
						}
					}
				}
			}
			catch( Exception ex )
			{
				// When the exception is not rethrown, licenseInfo keeps whatever was assigned
				// before the failure, which can be null.
				if( allowExceptions )
					throw ex;
			}
			if( licenseInfo == null )
			{
				licenseInfo = new LicenseInfo( actualUsageMode );
				action( licenseInfo );
				if( allowExceptions )
					OnError( actualUsageMode , type );

				return null;
			}
			ActivationState state = LicenseLoader<TProduct>.DesignTimeLicense.State;
			// Only a design-time request that may throw writes the license context, and only for
			// an activated trial or product.
			if( context.UsageMode == LicenseUsageMode.Designtime && allowExceptions )
			{
				if( state == ActivationState.TrialActivated || state == ActivationState.ProductActivated )
					LicenseLoader<TProduct>.WriteLicenseContext( context );
			}
			action( licenseInfo );
			// The mode-aware overload lets subclasses end the application differently per mode.
			if( allowExceptions && ShouldEndApplication( licenseInfo , actualUsageMode ) )
				EndApplication( actualUsageMode , type , licenseInfo );

			return new RuntimeLicense( licenseInfo );
		}

		/// <summary>
		/// Maps the activation state to flags. For example, TrialExpired gives Exist, Valid,
		/// IsTrial and Expired all true. NoLicense gives Exist false but Valid true, because Valid
		/// excludes only InvalidLicense.
		/// </summary>
		private LicenseInfo CreateLicense( LicenseUsageMode usageMode , ProductLicense<TProduct> info , DateTime compiledDate , string computerName )
		{
			return new LicenseInfo( usageMode , info.State != ActivationState.NoLicense , info.State != ActivationState.InvalidLicense , info.State == ActivationState.TrialExpired || info.State == ActivationState.TrialActivated , info.State == ActivationState.ProductExpired || info.State == ActivationState.TrialExpired , info.GetLeftDays() , compiledDate , computerName , ParseFeatures( info.Features ) , info.LicenseText );
		}

		/// <summary>
		/// "all" maps to Professional alone. Otherwise the result starts from Standard and ORs in
		/// one flag per recognised comma-separated token. Tokens are trimmed, matched
		/// case-sensitively, and unknown ones are ignored: "designer, export-pro" gives Standard,
		/// WinDesigner and ExportPro.
		/// </summary>
		private Features ParseFeatures( string features )
		{
			if( features == "all" )
				return Features.Professional;

			Features features2 = Features.Standard;
			if( string.IsNullOrEmpty( features ) )
				return features2;

			string[] array = features.Split( new char[1]
			{
				','
			} ).Select( (string s) => s.Trim() ).ToArray();
			if( array.Contains( "web-viewer" ) )
				features2 |= Features.WebViewer;

			if( array.Contains( "web-designer" ) )
				features2 |= Features.WebDesigner;

			if( array.Contains( "designer" ) )
				features2 |= Features.WinDesigner;

			if( array.Contains( "control-pro" ) )
				features2 |= Features.EnginePro;

			if( array.Contains( "export-pro" ) )
				features2 |= Features.ExportPro;

			if( array.Contains( "web-forms-viewer" ) )
				features2 |= Features.WebFormsViewer;

			return features2;
		}

		/// <summary>
		/// A subclass names the feature its component needs; None means any valid license suffices.
		/// </summary>
		internal virtual Features FeatureRequired => Features.None;

		/// <summary>
		/// Never true in the license compiler. At run time, a license that should end the
		/// application always allows the dialog. Otherwise the dialog is allowed only until the
		/// first launcher exists.
		/// </summary>
		internal virtual bool AllowShowDialog( LicenseUsageMode usageMode , LicenseInfo info , object instance )
		{
			if( IsLicenseCompiler )
				return false;

			if( usageMode == LicenseUsageMode.Runtime && ShouldEndApplication( info ) )
				return true;

			return !IsShowDialogDummyCreated();
		}

		/// <summary>
		/// In app-tools mode only an unexpired, existing, valid non-trial license hides the dialog.
		/// Otherwise a full license hides it when it is PRO, when no feature is required, or when
		/// it carries the required feature. A trial hides it only at design time with no feature
		/// required.
		/// </summary>
		internal virtual bool ShouldShowDialog( LicenseUsageMode usageMode , LicenseInfo info , object instance )
		{
			if( LicensingTools.IsAppToolsLicensingMode )
			{
				if( !info.IsTrial && info.Exist && info.Valid )
					return info.Expired;

				return true;
			}
			if( info.Exist && info.Valid )
			{
				if( info.IsTrial )
				{
					if( usageMode == LicenseUsageMode.Designtime && FeatureRequired == Features.None )
						return false;
				}
				else
				{
					if( info.IsPRO || FeatureRequired == Features.None )
						return false;

					return !info.Features.HasFlag( FeatureRequired );
				}
			}
			// At run time, an unexpired trial dated today skips the dialog when the current
			// machine name is known and differs, ignoring case, from the one recorded. A match or
			// an unknown name falls through to showing it.
			if( info.Exist && info.Valid && info.IsTrial && !info.Expired && usageMode == LicenseUsageMode.Runtime && info.CompiledDate == DateTime.Today )
			{
				string machineName = LicensingTools.GetMachineName();
				if( !string.IsNullOrEmpty( machineName ) && !machineName.Equals( info.ComputerName , StringComparison.OrdinalIgnoreCase ) )
					return false;
			}
			return true;
		}

		/// <summary>
		/// The launcher shows the dialog inside its constructor, and storing it is what
		/// IsShowDialogDummyCreated reports.
		/// </summary>
		internal virtual object CreateShowDialogDummy( LicenseUsageMode usageMode , Type componentType , LicenseInfo info , Assembly licenseLocation , object instance )
		{
			_showDialogDummy = new LicenseDialogLauncher( usageMode , this , componentType , info , licenseLocation , instance );
			return _showDialogDummy;
		}

		internal bool IsShowDialogDummyCreated()
		{
			return _showDialogDummy != null;
		}

		internal virtual void ShowDesignTimeLicenseDialog( Type componentType , LicenseInfo info , object instance )
		{
		}

		internal virtual void ShowRunTimeLicenseDialog( Type componentType , LicenseInfo info , Assembly licenseLocation , object instance )
		{
		}

		/// <summary>
		/// An existing, valid license ends the application only when expired; a missing or invalid
		/// one always does.
		/// </summary>
		internal virtual bool ShouldEndApplication( LicenseInfo info )
		{
			if( info.Exist && info.Valid )
				return info.Expired;

			return true;
		}

		internal virtual bool ShouldEndApplication( LicenseInfo info , LicenseUsageMode usageMode )
		{
			return ShouldEndApplication( info );
		}

		/// <summary>
		/// Always throws; the message-less constructor is used when GetEndApplicationMessage finds
		/// no case that applies.
		/// </summary>
		internal virtual void EndApplication( LicenseUsageMode usageMode , Type componentType , LicenseInfo info )
		{
			string endApplicationMessage = GetEndApplicationMessage( info , componentType );
			if( string.IsNullOrEmpty( endApplicationMessage ) )
				throw new LicenseException( componentType );

			throw new LicenseException( componentType , null , endApplicationMessage );
		}

		/// <summary>
		/// The order makes the most specific case win: IsEmpty, then not existing, then not valid,
		/// then expired. It returns null when none holds.
		/// </summary>
		internal virtual string GetEndApplicationMessage( LicenseInfo info , Type componentType )
		{
			string result = null;
			string name = componentType.Name;
			if( info.IsEmpty )
			{
				result = string.Format( Strings.Exception_NoLicense , name );
			}
			else if( !info.Exist )
			{
				result = string.Format( Strings.Exception_LicenseNotExist , name );
			}
			else if( !info.Valid )
			{
				result = string.Format( Strings.Exception_LicenseInvalid , name );
			}
			else if( info.Expired )
			{
				result = Strings.Exception_LicenseExpired;
			}
			return result;
		}

		/// <summary>
		/// Always throws with the generic error-code message.
		/// </summary>
		internal virtual void OnError( LicenseUsageMode usageMode , Type componentType )
		{
			string errorCodeMessage = Strings.ErrorCodeMessage;
			throw new LicenseException( componentType , null , errorCodeMessage );
		}

		internal virtual void ShowAboutBox( Type componentType )
		{
		}

		/// <summary>
		/// Recognises a .NET Framework designer host, checking in this order: the domain manager
		/// type name; with no domain manager, the entry assembly name, plus the public key token
		/// for Blend; a base directory under the per-user Visual Studio folder; a process named
		/// devenv.
		/// </summary>
		internal virtual bool VerifyDesignTimeEnvironment()
		{
			AppDomainManager domainManager = AppDomain.CurrentDomain.DomainManager;
			if( domainManager != null && ( string.CompareOrdinal( domainManager.GetType().Name , "VsAppDomainManager" ) == 0 || string.CompareOrdinal( domainManager.GetType().Name , "ProcessAppDomainManager" ) == 0 ) )
				return true;

			if( domainManager == null )
			{
				StringComparer instance = StringComparer.InvariantCultureIgnoreCase;
				Assembly entryAssembly = Assembly.GetEntryAssembly();
				if( entryAssembly != null )
				{
					string publicKeyToken = AssemblyUtilities.GetPublicKeyToken( entryAssembly );
					if( instance.Equals( "Blend" , entryAssembly.GetName().Name ) && instance.Equals( "31bf3856ad364e35" , publicKeyToken ) )
						return true;

					if( new string[2]
					{
						"WpfSurface",
						"XDesProc"
					}.Contains( entryAssembly.GetName().Name ) )
						return true;
				}
			}
			if( AppDomain.CurrentDomain.BaseDirectory.IndexOf( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) + "\\microsoft\\visualstudio\\" , StringComparison.OrdinalIgnoreCase ) >= 0 )
				return true;

			if( System.Diagnostics.Process.GetCurrentProcess().ProcessName == "devenv" )
				return true;

			return false;
		}

		/// <summary>
		/// Only the entry assembly name is compared here, ignoring case; a null entry assembly
		/// means no designer.
		/// </summary>
		internal virtual bool VerifyNetCoreDesignTimeEnvironment()
		{
			StringComparer instance = StringComparer.InvariantCultureIgnoreCase;
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			if( entryAssembly == null )
				return false;

			if( instance.Equals( "WpfSurface" , entryAssembly.GetName().Name ) )
				return true;

			if( instance.Equals( "DesignToolsServer" , entryAssembly.GetName().Name ) )
				return true;

			return false;
		}

		/// <summary>
		/// Stamps the license with today's date and this machine's name. LicenseException passes
		/// through unchanged, and any other exception is wrapped with the component type and kept
		/// as the inner exception.
		/// </summary>
		internal LicenseInfo GetDesignTimeLicense( Type componentType )
		{
			try
			{
				ProductLicense<TProduct> designTimeLicense = LicenseLoader<TProduct>.DesignTimeLicense;
				return CreateLicense( LicenseUsageMode.Designtime , designTimeLicense , DateTime.Today , LicensingTools.GetMachineName() );
			}
			catch( LicenseException )
			{
				throw;
			}
			catch( Exception ex )
			{
				throw new LicenseException( componentType , null , ex.Message , ex );
			}
		}

		/// <summary>
		/// Null here means the loader has no run-time license, and GetLicense may then fall back to
		/// design time. The recorded base date and machine name feed the trial check in
		/// ShouldShowDialog.
		/// </summary>
		internal virtual LicenseInfo GetRunTimeLicense( Type componentType )
		{
			ProductLicense<TProduct> runTimeLicense = LicenseLoader<TProduct>.RunTimeLicense;
			if( runTimeLicense == null )
				return null;

			return CreateLicense( LicenseUsageMode.Runtime , runTimeLicense , runTimeLicense.BaseDate , runTimeLicense.MachineName );
		}

		protected static bool IsLicenseCompiler
		{
			get
			{
				Assembly entryAssembly = Assembly.GetEntryAssembly();
				if( entryAssembly == null )
					return false;

				// A null assembly name counts as empty, and the comparison with "lc" ignores case.
				return ( entryAssembly.GetName().Name ?? string.Empty ).ToLowerInvariant() == "lc";
			}
		}

		/// <summary>
		/// Static, so it is shared by every provider instance of the same TProduct; nothing here
		/// resets it.
		/// </summary>
		private static LicenseDialogLauncher _showDialogDummy;

		private class LicenseDialogLauncher
		{
			/// <summary>
			/// Calls back into the provider's design-time or run-time hook, chosen by the usage
			/// mode passed in.
			/// </summary>
			public LicenseDialogLauncher( LicenseUsageMode usageMode , LicenseProviderBase2<TProduct> provider , Type componentType , LicenseInfo info , Assembly licenseLocation , object instance )
			{
				if( usageMode == LicenseUsageMode.Designtime )
				{
					provider.ShowDesignTimeLicenseDialog( componentType , info , instance );
					return;
				}
				provider.ShowRunTimeLicenseDialog( componentType , info , licenseLocation , instance );
			}
		}
	}
}
