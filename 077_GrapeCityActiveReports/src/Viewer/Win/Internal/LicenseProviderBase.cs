/*
 * Implements LicenseProvider.GetLicense for one license definition type T. It reads the
 * design-time or run-time license from LicenseStore<T>, maps its activation state to a
 * LicenseInfo2, optionally shows a license dialog, and then returns a LicenseHandle, returns null
 * or throws a LicenseException. At run time, when no run-time license exists and the process looks
 * like a designer host, the design-time license is used and the rest of the call treats the mode
 * as design time. Dialogs pass through AllowShowDialog, ShouldShowDialog and
 * CreateShowDialogDummy. Derived classes override the virtual hooks to supply the dialogs, the
 * required feature and error behavior.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using GrapeCity.ActiveReports.Licensing;
using GrapeCity.ActiveReports.Licensing.Resources;
using GrapeCity.Common;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	internal abstract class LicenseProviderBase<T> : LicenseProvider where T : LicenseDefinition, new()
	{
		/// <summary>
		/// A static field in a generic class is separate for each closed type T. It is set once a
		/// dialog has been launched and is never cleared here. AllowShowDialog uses it to show at
		/// most one dialog per T, except when the application is about to end.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		private static LicenseDialogLauncher _showDialogDummy;

		/// <summary>
		/// Runs once per closed type T, so the Strings2 injection happens before any GetLicense
		/// call for that T.
		/// </summary>
		static LicenseProviderBase()
		{
			LicenseInjector.InjectTo( typeof( Strings2 ) );
		}

		public sealed override System.ComponentModel.License GetLicense(
			LicenseContext context,
			Type type, 
			object instance, 
			bool allowExceptions )
		{
			LicenseInfo2 license = null;
			// This is a local copy because the fallback below may switch it to Designtime while
			// context.UsageMode keeps the caller's mode. The context-write check uses the caller's
			// mode; the dialog and end-application steps use this copy.
			var usageMode = context.UsageMode;
            var assembly = Assembly.GetEntryAssembly();

			// The lambda captures usageMode as a variable, so when it runs it sees any fallback
			// switch. With allowExceptions false it never shows a dialog.
			Action<LicenseInfo2> showDialogDummy = lic =>
				{
					if ( allowExceptions )
					{
						if ( this.AllowShowDialog( usageMode, lic, instance ) )
						{
							if ( this.ShouldShowDialog( usageMode, lic, instance ) )
							{
								this.CreateShowDialogDummy( usageMode, type, lic, assembly, instance );
							}
						}
					}
				};

			try
			{
				if ( context.UsageMode == LicenseUsageMode.Designtime )
				{
					license = this.GetDesignTimeLicense( type );
				}
				else
				{
					license = this.GetRunTimeLicense( type );

					//
					// When no run-time license is found, fall back to the design-time license inside a designer process
					//
					if ( license == null || !license.Exist )
					{
						try
						{
							// If this demand throws, the empty catch skips the fallback and the
							// missing run-time license stays as it is.
							new PermissionSet( PermissionState.Unrestricted ).Demand();

							// AssemblyLoadContext exists only on .NET Core and later. A null
							// result selects the .NET Framework host check; otherwise the .NET
							// Core check runs.
							if ( Type.GetType( "System.Runtime.Loader.AssemblyLoadContext" ) == null )
							{
								if ( this.VerifyDesignTimeEnvironment() )
								{
									license = this.GetDesignTimeLicense( type );
									usageMode = LicenseUsageMode.Designtime;
								}
							}
							else if ( this.VerifyNetCoreDesignTimeEnvironment() )
							{
								license = this.GetDesignTimeLicense( type );
								usageMode = LicenseUsageMode.Designtime;
							}
						}
						catch
						{
						}
					}
				}
			}
			catch ( Exception e )
			{
				// When exceptions are not allowed, a failure leaves license null, and the code
				// below returns null without calling OnError.
				if ( allowExceptions )
				{
					throw e;
				}
			}

			// A null license, from absent run-time data without a fallback or from a swallowed
			// failure, still goes through the dialog path with a LicenseInfo2 built from the mode
			// alone. OnError then throws if exceptions are allowed.
			if ( license == null )
			{
				license = new LicenseInfo2( usageMode );
				showDialogDummy( license );

				if ( allowExceptions )
				{
					this.OnError( usageMode, type );
				}
				return null;
			}

			//////////////////////////////////////////////////////////////////
			//
			var designTimeLicenseState = LicenseStore<T>.DesignTimeLicense.State;

			// When LicenseUsageMode.Designtime and license is trial or activated
			if ( ( ( context.UsageMode == LicenseUsageMode.Designtime ) && allowExceptions )
				&& ( ( designTimeLicenseState == ActivationState2.TrialActivated ) || ( designTimeLicenseState == ActivationState2.ProductActivated ) ) )
			{
				// The context is written only when the caller's own mode is design time, not after
				// a fallback, and the design-time license is an activated trial or product.
				LicenseStore<T>.WriteLicenseContext( context );
			}

			// The dialog is considered before EndApplication throws, so it can appear even for a
			// license that ends the application.
			showDialogDummy( license );

			if ( allowExceptions && this.ShouldEndApplication( license, usageMode ) )
			{
				this.EndApplication( usageMode, type, license );
			}

			//////////////////////////////////////////////////////////////////
			//
			return new LicenseHandle( license );
		}

		/// <summary>
		/// One activation state sets several flags. For example, TrialExpired gives exist, valid,
		/// isTrial and expired all true. ProductActivated gives exist and valid true with trial and
		/// expired false. InvalidLicense gives valid false.
		/// </summary>
		private LicenseInfo2 CreateLicense( LicenseUsageMode usageMode, LicenseData<T> wrapper, DateTime compiledDate, string computerName )
		{
			return new LicenseInfo2( usageMode,
				// Exist with ActivationState2.NoProduct is regarded as an error
				exist: wrapper.State != ActivationState2.NoProduct,
				valid: wrapper.State != ActivationState2.InvalidLicense,
				isTrial: wrapper.State == ActivationState2.TrialExpired || wrapper.State == ActivationState2.TrialActivated,
				expired: wrapper.State == ActivationState2.ProductExpired || wrapper.State == ActivationState2.TrialExpired,
				daysLeft: wrapper.GetLeftDays(),
				compiledDate: compiledDate,
				computerName: computerName,
				features: ParseFeatures( wrapper.Features ),
				licenseText: wrapper.LicenseText );
		}

		/// <summary>
		/// The legacy value "all" maps to Professional alone, and null or empty maps to Standard.
		/// Otherwise each recognized comma-separated key adds its flag to Standard. Keys are
		/// trimmed and matched case-sensitively, and unknown keys are ignored. For example, "
		/// designer, export-pro" yields Standard|WinDesigner|ExportPro.
		/// </summary>
		private Features2 ParseFeatures( string features )
		{
			const string coreLegacyFeatures = "all";

			// Full version
			if ( features == coreLegacyFeatures )
			{
				return Features2.Professional;
			}

			// Expect flags => Standard
			var result = Features2.Standard;

			// Nothing => means standard
			if ( string.IsNullOrEmpty( features ) )
			{
				return Features2.Standard;
			}

			// Parse the comma separated feature keys
			var featureArray = features.Split( ',' ).Select( c => c.Trim() ).ToArray();
			if ( featureArray.Contains( "web-viewer" ) )
			{
				result = result | Features2.WebViewer;
			}

			if ( featureArray.Contains( "web-designer" ) )
			{
				result = result | Features2.WebDesigner;
			}

			if ( featureArray.Contains( "designer" ) )
			{
				result = result | Features2.WinDesigner;
			}

			if ( featureArray.Contains( "control-pro" ) )
			{
				result = result | Features2.EnginePro;
			}

			if ( featureArray.Contains( "export-pro" ) )
			{
				result = result | Features2.ExportPro;
			}

			if ( featureArray.Contains( "web-forms-viewer" ) )
			{
				result = result | Features2.WebFormsViewer;
			}

			return result;
		}
		/// <summary>
		/// None means no feature is required. ShouldShowDialog then skips the dialog for valid
		/// non-trial licenses and for valid design-time trials.
		/// </summary>
		internal virtual Features2 FeatureRequired
		{
			get { return Features2.None; }
		}

		/// <summary>
		/// The license-compiler check overrides everything. Next, at run time an ending application
		/// always allows a dialog. Otherwise only the first dialog per T is allowed.
		/// </summary>
		internal virtual bool AllowShowDialog( LicenseUsageMode mode, LicenseInfo2 license, object instance )
		{
			// In case of building license with lc.exe, never show dialog!
			if ( LicenseProviderBase<T>.IsLicenseCompiler )
			{
				return false;
			}

			// At run time, always allow the dialog when the application is about to end
			if ( mode == LicenseUsageMode.Runtime )
			{
				if ( this.ShouldEndApplication( license ) )
				{
					return true;
				}
			}
			return !this.IsShowDialogDummyCreated();
		}

		/// <summary>
		/// In AppTools mode, a valid, existing non-trial license shows a dialog only when expired;
		/// every other license shows one. Otherwise a valid non-trial license returns early: no
		/// dialog for PRO or when no feature is required, and a dialog only if a required flag is
		/// missing. Valid design-time trials with no required feature also return early.
		/// </summary>
		internal virtual bool ShouldShowDialog( LicenseUsageMode mode, LicenseInfo2 license, object instance )
		{
			// AppTools?  Error/Warning only
			if ( LicensingUtilities.IsAppToolsLicensingMode )
			{
				if ( !license.IsTrial && license.Exist && license.Valid )
				{
					if ( license.Expired )
					{
						return true;
					}
					else
					{
						return false;
					}
				}

				return true;
			}

			// Show dialog?
			if ( license.Exist && license.Valid )
			{
				if ( license.IsTrial )
				{
					if ( mode == LicenseUsageMode.Designtime )
					{
						if ( this.FeatureRequired == Features2.None )
						{
							return false;
						}
					}
				}
				else
				{
					if ( license.IsPRO || this.FeatureRequired == Features2.None )
					{
						return false;
					}

					// HasFlag needs every bit of FeatureRequired, so a combined requirement such
					// as WebViewer|WebDesigner shows the dialog when either flag is missing.
					return !license.Features.HasFlag( this.FeatureRequired );
				}
			}

			// A trial license compiled today on another machine shows no dialog
			if ( license.Exist && license.Valid && license.IsTrial && !license.Expired && mode == LicenseUsageMode.Runtime && ( license.CompiledDate == DateTime.Today ) )
			{
				string computerName = LicensingUtilities.GetMachineName();

				if ( !string.IsNullOrEmpty( computerName ) )
				{
					if ( !computerName.Equals( license.ComputerName, StringComparison.OrdinalIgnoreCase ) )
					{
						return false;
					}
				}
			}

			return true;
		}

		internal virtual object CreateShowDialogDummy( LicenseUsageMode mode, Type type, LicenseInfo2 licInformation, Assembly licenseLocation, object instance )
		{
			// The launcher's constructor calls the show hook, and the field is assigned only after
			// that call returns. If the hook throws, the field stays null.
			_showDialogDummy = new LicenseDialogLauncher( mode, this, type, licInformation, licenseLocation, instance );
			return _showDialogDummy;
		}

		internal bool IsShowDialogDummyCreated()
		{
			return _showDialogDummy != null;
		}
		internal virtual void ShowDesignTimeLicenseDialog( Type type, LicenseInfo2 license, object instance )
		{
		}

		internal virtual void ShowRunTimeLicenseDialog( Type type, LicenseInfo2 license, Assembly licenseLocation, object instance )
		{
		}

		/// <summary>
		/// A license that exists and is valid ends the application only when expired; a missing or
		/// invalid one always does. For example, an expired trial gives true and an active trial
		/// gives false.
		/// </summary>
		internal virtual bool ShouldEndApplication( LicenseInfo2 license )
		{
			if ( license.Exist && license.Valid )
			{
				return license.Expired;
			}
			return true;
		}

		/// <summary>
		/// By default this ignores mode. GetLicense calls this form and AllowShowDialog calls the
		/// one-argument form, so overrides should keep them consistent.
		/// </summary>
		internal virtual bool ShouldEndApplication( LicenseInfo2 license, LicenseUsageMode mode )
		{
			return this.ShouldEndApplication( license );
		}

		internal virtual void EndApplication( LicenseUsageMode mode, Type type, LicenseInfo2 license )
		{
			// This method always throws. A non-empty message is used; otherwise the default
			// LicenseException text for type is used.
			string errorMessage = this.GetEndApplicationMessage( license, type );
			if ( !string.IsNullOrEmpty( errorMessage ) )
			{
				throw new LicenseException( type, null, errorMessage );
			}
			throw new LicenseException( type );
		}

		internal virtual string GetEndApplicationMessage( LicenseInfo2 lic, Type type )
		{
			// Stays null for an existing, valid, unexpired license, so EndApplication then throws
			// the plain LicenseException.
			string message = null;
			string componentName = type.Name;

			if ( lic.IsEmpty )
			{
				message = String.Format( Strings2.Exception_NoLicense, componentName );
			}
			else if ( !lic.Exist )
			{
				message = String.Format( Strings2.Exception_LicenseNotExist, componentName );
			}
			else if ( !lic.Valid )
			{
				message = String.Format( Strings2.Exception_LicenseInvalid, componentName );
			}
			else if ( lic.Expired )
			{
				message = Strings2.Exception_LicenseExpired;
			}

			return message;
		}

		internal virtual void OnError( LicenseUsageMode mode, Type type )
		{
			var message = Strings2.ErrorCodeMessage;
			throw new LicenseException( type, null, message );
		}

		internal virtual void ShowAboutBox( Type componentType )
		{
		}

		internal virtual bool VerifyDesignTimeEnvironment()
		{
			// Designer hosts are recognized in turn by the AppDomain manager's type name, by the
			// entry assembly's name when there is no manager (Blend also needs the listed public
			// key token), by the base directory, and by the process name. The first match returns
			// true.
			AppDomainManager manager = AppDomain.CurrentDomain.DomainManager;
			if ( manager != null )
			{
				if ( ( string.CompareOrdinal( manager.GetType().Name, "VsAppDomainManager" ) == 0 ) ||
					( string.CompareOrdinal( manager.GetType().Name, "ProcessAppDomainManager" ) == 0 ) )
				{
					return true;
				}
			}

			if ( manager == null )
			{
				StringComparer ssic = StringComparer.InvariantCultureIgnoreCase;
				Assembly assembly = Assembly.GetEntryAssembly();
				if ( assembly != null )
				{
					string token = AssemblyTokenHelper.GetPublicKeyToken( assembly );
					if ( ssic.Equals( "Blend", assembly.GetName().Name ) && ssic.Equals( "31bf3856ad364e35", token ) ||
						( new[] { "WpfSurface", "XDesProc" } ).Contains( assembly.GetName().Name ) )
					{
						return true;
					}
				}
			}

			// Running from the Visual Studio folder of the local application data
			string appDomainPath = AppDomain.CurrentDomain.BaseDirectory;
			// The path is built with backslashes and matched as a case-insensitive substring
			// anywhere in the base directory.
			string vsPath = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) + @"\microsoft\visualstudio\";
			if ( appDomainPath.IndexOf( vsPath, StringComparison.OrdinalIgnoreCase ) >= 0 )
			{
				return true;
			}

			// Running inside the Visual Studio process
			if ( System.Diagnostics.Process.GetCurrentProcess().ProcessName == "devenv" )
			{
				return true;
			}

			return false;
		}

		internal virtual bool VerifyNetCoreDesignTimeEnvironment()
		{
			// Only the entry assembly's simple name is compared, ignoring case. A null entry
			// assembly gives false.
			StringComparer ssic = StringComparer.InvariantCultureIgnoreCase;
			Assembly assembly = Assembly.GetEntryAssembly();

			if ( assembly == null )
			{
				return false;
			}

			if ( ssic.Equals( "WpfSurface", assembly.GetName().Name ) )
			{
				return true;
			}

			if ( ssic.Equals( "DesignToolsServer", assembly.GetName().Name ) )
			{
				return true;
			}

			return false;
		}

		internal LicenseInfo2 GetDesignTimeLicense( Type type )
		{
			try
			{
				var wrapper = LicenseStore<T>.DesignTimeLicense;
				// At design time: today's date and the name of this machine
				return this.CreateLicense( LicenseUsageMode.Designtime, wrapper, DateTime.Today, LicensingUtilities.GetMachineName() );
			}
			catch ( LicenseException )
			{
				throw;
			}
			catch ( Exception exception )
			{
				throw new LicenseException( type, null, exception.Message, exception );
			}
		}

		internal virtual LicenseInfo2 GetRunTimeLicense( Type type )
		{
			// A missing store entry returns null. GetLicense treats null as missing and may
			// replace it with the design-time license.
			LicenseData<T> wrapper = LicenseStore<T>.RunTimeLicense;
			if ( wrapper == null )
			{
				return null;
			}
			return this.CreateLicense( LicenseUsageMode.Runtime, wrapper, wrapper.BaseDate, wrapper.MachineName );
		}

		/// <summary>
		/// Returns True if this provider run inside on lc.exe, means building activation file programmatically.
		/// </summary>
		protected static bool IsLicenseCompiler
		{
			get
			{
				// True only when the entry assembly's simple name is "lc" in any letter case. A
				// null entry assembly or a null name gives false.
				var entryAssembly = Assembly.GetEntryAssembly();
				if ( entryAssembly == null )
				{
					return false;
				}

				var entryName = entryAssembly.GetName().Name ?? string.Empty;
				return entryName.ToLowerInvariant() == "lc";
			}
		}

		/// <summary>
		/// Shows the design-time or run-time license dialog
		/// </summary>
		private class LicenseDialogLauncher
		{
			public LicenseDialogLauncher(LicenseUsageMode mode, LicenseProviderBase<T> instance, Type type, LicenseInfo2 licInformation, Assembly licenseLocation, object licInstance)
			{
				// The mode passed in is GetLicense's possibly switched usageMode, so a run-time
				// call that fell back shows the design-time dialog.
				if (mode == LicenseUsageMode.Designtime)
				{
					instance.ShowDesignTimeLicenseDialog(type, licInformation, licInstance);
				}
				else
				{
					instance.ShowRunTimeLicenseDialog(type, licInformation, licenseLocation, licInstance);
				}
			}
		}
	}
}
