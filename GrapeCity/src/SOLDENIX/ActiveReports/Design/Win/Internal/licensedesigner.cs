/*
 * Decides, for each licensed-component request from the .NET LicenseManager, whether a usable
 * license exists, whether to show a license dialog, and whether to stop with a LicenseException.
 * GetLicense reads the runtime license first. When none exists and the process looks like a
 * designer host, it falls back to the design-time license. CreateLicense converts the chosen
 * license into a LicenseInfo, which is wrapped for the caller. A static field per closed generic
 * type records that a dialog has been launched, so later calls suppress further dialogs except
 * when a runtime failure ends the application. LicenseEnvironment inspects the host process, and
 * LicenseDialogBuilder turns a LicenseInfo into dialog kind, title, header, body and link text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using GrapeCity.ActiveReports.Licensing;
using GrapeCity.ActiveReports.Licensing.Resources;
using GrapeCity.Common;
using GrapeCity.Licenses;
using LicenseManager = System.ComponentModel.LicenseManager;
using Strings = GrapeCity.ActiveReports.Licensing.Resources.LicenseResource;
using AppResource = GrapeCity.ActiveReports.Licensing.Strings;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary> 许可证管理器基类 </summary>
  /// <typeparam name="T"> 指代具体的许可证对象类型 </typeparam>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal abstract class LicenseProviderBase<T> : LicenseProvider where T : ProductInfo, new()
  {
    /// <summary>
    /// Set only by CreateShowDialogDummy, and one copy exists per closed generic type. Non-null
    /// means a dialog has already been launched, which AllowShowDialog uses to limit dialogs to
    /// one, except for runtime licenses that will end the application.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private static LicenseDialogLauncher _showDialogDummy;

    /// <summary><see cref="LicenseProviderBase{T}"/>静态构造函数，用于处理程序集集成许可密钥。</summary>
    static LicenseProviderBase()
    {
      // Runs once per closed generic type, before any member of this class is used, so the
      // resource type is handed to LicenseInjector before any license is read.
      LicenseInjector.InjectTo(typeof(AppResource));
    }

    /// <summary> Returns an instance of the License class  </summary>
    public sealed override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      // A local copy, so it can switch to Designtime when the runtime lookup falls back to the
      // design-time license; context.UsageMode keeps the caller's original mode for the check
      // before WriteLicenseContext.
      LicenseUsageMode usageMode = context.UsageMode;
      // Passed only to the runtime dialog; GetEntryAssembly returns null when the process was
      // started from unmanaged code.
      Assembly licenseLocation = Assembly.GetEntryAssembly();
      LicenseInfo license = null;
      // Captures the variable usageMode, so after a fallback the dialog is chosen for Designtime.
      // With allowExceptions false no dialog is ever shown.
      void ShowDialog(LicenseInfo l)
      {
        if (!allowExceptions)
          return;

        // AllowShowDialog is checked first, so once a dialog has been launched ShouldShowDialog is
        // not consulted unless the runtime license will end the application.
        if (AllowShowDialog(usageMode, l, instance) && ShouldShowDialog(usageMode, l, instance))
          CreateShowDialogDummy(usageMode, type, l, licenseLocation, instance);
      }
      try
      {
        if (usageMode == LicenseUsageMode.Designtime)
        {
          license = GetDesignTimeLicense(type);
        }
        else
        {
          // A null or non-existing runtime license triggers the attempt to treat the process as a
          // designer host.
          license = GetRunTimeLicense(type);
          if (license == null || !license.Exist)
          {
            try
            {
              // If this full-trust demand throws, the empty catch below swallows it and the
              // runtime result (null or non-existing) stands.
              new PermissionSet(PermissionState.Unrestricted).Demand();
              // The loader type resolves only on .NET Core-based runtimes, so null selects the
              // .NET Framework host checks and non-null selects the .NET Core ones.
              if (System.Type.GetType("System.Runtime.Loader.AssemblyLoadContext") == null)
              {
                if (VerifyDesignTimeEnvironment())
                {
                  license = GetDesignTimeLicense(type);
                  usageMode = LicenseUsageMode.Designtime;
                }
              }
              else
              {
                if (VerifyNetCoreDesignTimeEnvironment())
                {
                  license = GetDesignTimeLicense(type);
                  usageMode = LicenseUsageMode.Designtime;
                }
              }
            }
            catch
            {
            }
          }
        }
      }
      catch (Exception ex)
      {
        // With allowExceptions false the exception is dropped, and license keeps whatever was
        // assigned before the throw, often null.
        if (allowExceptions)
          throw ex;
      }
      // No license at all: a placeholder LicenseInfo carrying only the usage mode drives the
      // dialog, OnError throws when exceptions are allowed, and otherwise null tells the caller
      // there is no license.
      if (license == null)
      {
        license = new LicenseInfo(usageMode);
        ShowDialog(license);
        if (allowExceptions)
          OnError(usageMode, type);
        return null;
      }

      // Reads the design-time state even on the runtime path. The context is written only when the
      // caller's own mode is Designtime, exceptions are allowed and the design-time license is an
      // activated trial or product.
      ActivationState licenseState = LicenseProvider2<T>.DesignTimeLicense.State;
      if (context.UsageMode == LicenseUsageMode.Designtime && allowExceptions && (licenseState == ActivationState.TrialActivated || licenseState == ActivationState.ProductActivated))
      {
        LicenseProvider2<T>.WriteLicenseContext(context);
      }
      ShowDialog(license);
      // A missing, invalid or expired license throws through EndApplication. With allowExceptions
      // false, even an expired license is returned wrapped.
      if (allowExceptions && ShouldEndApplication(license, usageMode))
        EndApplication(usageMode, type, license);

      return new ProductLicenseWrapper(license);
    }

    /// <summary> Creates an instance of the <see cref="LicenseInfo"/> class </summary>

    private LicenseInfo CreateLicense(LicenseUsageMode usageMode, ProductLicense<T> license, DateTime compiledDate, string machineName)
    {
      // Maps the activation state onto four flags in this order: exist, valid, trial, expired. For
      // example, TrialExpired gives true, true, true, true; ProductActivated gives true, true,
      // false, false; None gives false, true, false, false; InvalidLicense gives true, false,
      // false, false.
      return new LicenseInfo(
          usageMode,
          license.State != ActivationState.None,
          license.State != ActivationState.InvalidLicense,
          license.State == ActivationState.TrialExpired || license.State == ActivationState.TrialActivated,
          license.State == ActivationState.ProductExpired || license.State == ActivationState.TrialExpired,
          license.GetLeftDays(),
          compiledDate,
          machineName,
          ParseFeatures(license.Features),
          license.LicenseText);
    }

    /// <summary>
    /// Turns a comma-separated feature list into flags. For example, "designer, export-pro" gives
    /// Standard | WinDesigner | ExportPro. Only the exact, case-sensitive string "all" yields
    /// Professional, and unknown or repeated tokens are ignored.
    /// </summary>
    private Features ParseFeatures(string data)
    {
      if (data == "all")
        return Features.Professional;
      Features feature = Features.Standard;
      if (string.IsNullOrEmpty(data))
        return feature;

      // Trimming lets spaces follow commas, but token matching stays case-sensitive, so "Designer"
      // adds nothing.
      string[] items = data.Split(',').Select(s => s.Trim()).ToArray();
      if (items.Contains("web-viewer"))
        feature |= Features.WebViewer;
      if (items.Contains("web-designer"))
        feature |= Features.WebDesigner;
      if (items.Contains("designer"))
        feature |= Features.WinDesigner;
      if (items.Contains("control-pro"))
        feature |= Features.EnginePro;
      if (items.Contains("export-pro"))
        feature |= Features.ExportPro;
      if (items.Contains("web-forms-viewer"))
        feature |= Features.WebFormsViewer;
      return feature;
    }

    /// <summary> 某些产品数据/特性需要的授权对象不一样，通过属性进行扩展。 </summary>
    internal virtual Features FeatureRequired => Features.None;

    /// <summary> 判断是否显示提示窗口 </summary>

    internal virtual bool AllowShowDialog(LicenseUsageMode usageMode, LicenseInfo license, object instance)
    {
      // In a license-compiler process (entry assembly named "lc", any case) no dialog is ever
      // shown.
      if (IsLicenseCompiler)
        return false;

      // A runtime license that will end the application bypasses the one-dialog limit, so the user
      // sees why the application stops.
      if (usageMode == LicenseUsageMode.Runtime && ShouldEndApplication(license))
        return true;
      return !IsShowDialogDummyCreated();
    }

    /// <summary> 判断是否显示提示窗口 </summary>

    internal virtual bool ShouldShowDialog(LicenseUsageMode usageMode, LicenseInfo license, object instance)
    {
      // 由AppTools启动的程序，只考虑过期和文件异常
      if (LicenseEnvironment.IsAppToolsLicensingMode)
      {
        // 非试用版，并且存在有效
        if (!license.IsTrial && license.Exist && license.Valid)
          return license.Expired;

        // When started by the listed tools, a valid non-trial license shows a dialog only if
        // expired; trials and missing or invalid licenses always do.
        return true;
      }
      // For an existing, valid license, a design-time trial with no required feature shows
      // nothing. Non-trial licenses are decided here: PRO or no requirement gives false, otherwise
      // the dialog shows when the required flag is missing. For example, FeatureRequired
      // WebDesigner with Standard | WinDesigner gives true.
      if (license.Exist && license.Valid)
      {
        if (license.IsTrial)
        {
          if (usageMode == LicenseUsageMode.Designtime && FeatureRequired == Features.None)
            return false;
        }
        else
        {
          if (license.IsPRO || FeatureRequired == Features.None)
            return false;

          return !license.Features.HasFlag(FeatureRequired);
        }
      }

      // Reached for missing or invalid licenses and for trials not settled above. An unexpired
      // runtime trial whose compiled date is today skips the dialog when the current machine name
      // is known and differs from the one recorded in the license.
      if (license.Exist && license.Valid && license.IsTrial && !license.Expired && usageMode == LicenseUsageMode.Runtime && license.CompiledDate == DateTime.Today)
      {
        string machineName = LicenseEnvironment.GetMachineName();
        if (!string.IsNullOrEmpty(machineName) && !machineName.Equals(license.ComputerName, StringComparison.OrdinalIgnoreCase))
          return false;
      }
      return true;
    }

    /// <summary> Creates a show dialog dummy instance </summary>
    internal virtual object CreateShowDialogDummy(LicenseUsageMode usageMode, Type componentType, LicenseInfo license, Assembly licenseLocation, object instance)
    {
      // The launcher shows the dialog inside its constructor, so the dialog appears during this
      // call, and storing the launcher marks that a dialog has been shown.
      _showDialogDummy = new LicenseDialogLauncher(usageMode, this, componentType, license, licenseLocation, instance);
      return _showDialogDummy;
    }

    /// <summary> Returns true when the license dialog has been shown </summary>
    internal bool IsShowDialogDummyCreated()
    {
      return _showDialogDummy != null;
    }

    /// <summary> Displays the design-time license dialog </summary>
    internal virtual void ShowDesignTimeLicenseDialog(Type componentType, LicenseInfo license, object instance)
    {
    }

    /// <summary> Displays the run-time license dialog </summary>
    internal virtual void ShowRunTimeLicenseDialog(Type componentType, LicenseInfo license, Assembly licenseLocation, object instance)
    {
    }

    /// <summary> Returns true when an exception should be thrown </summary>
    internal virtual bool ShouldEndApplication(LicenseInfo license)
    {
      // True for a missing, invalid or expired license. AllowShowDialog uses this to lift the
      // one-dialog limit at runtime.
      return !license.Exist || !license.Valid || license.Expired;
    }

    /// <summary> Returns true when an exception should be thrown </summary>
    internal virtual bool ShouldEndApplication(LicenseInfo license, LicenseUsageMode usageMode)
    {
      // Ignores the mode; subclasses can override this overload to treat design time and runtime
      // differently.
      return ShouldEndApplication(license);
    }

    /// <summary> Ends the application by throwing a license exception </summary>
    internal virtual void EndApplication(LicenseUsageMode usageMode, Type componentType, LicenseInfo license)
    {
      // GetEndApplicationMessage returns null when none of its conditions hold, and then the
      // exception carries no custom message.
      string message = GetEndApplicationMessage(license, componentType);
      if (string.IsNullOrEmpty(message))
        throw new LicenseException(componentType);
      throw new LicenseException(componentType, null, message);
    }

    /// <summary> Returns a message that  explains why the program will be halted </summary>
    internal virtual string GetEndApplicationMessage(LicenseInfo license, Type componentType)
    {
      string message = null;
      string ComponentName = componentType.Name;
      // IsEmpty is checked before Exist, so the placeholder license built in GetLicense gets the
      // no-license message rather than the not-exist one.
      if (license.IsEmpty)
        message = string.Format(AppResource.Exception_NoLicense, ComponentName);
      else if (!license.Exist)
        message = string.Format(AppResource.Exception_LicenseNotExist, ComponentName);
      else if (!license.Valid)
        message = string.Format(AppResource.Exception_LicenseInvalid, ComponentName);
      else if (license.Expired)
        message = AppResource.Exception_LicenseExpired;
      return message;
    }

    /// <summary>Throws the exception when <b>allowExceptions</b> is true </summary>
    internal virtual void OnError(LicenseUsageMode usageMode, Type componentType)
    {
      // Always throws; GetLicense calls it only when allowExceptions is true.
      string errorCodeString = AppResource.ErrorCodeMessage;
      throw new LicenseException(componentType, null, errorCodeString);
    }

    /// <summary>Displays the about box </summary>
    internal virtual void ShowAboutBox(Type componentType)
    {
    }

    /// <summary> Returns true when the design-time environment can be verified </summary>
    internal virtual bool VerifyDesignTimeEnvironment()
    {
      // Checks, in order: known designer AppDomainManager type names; with no domain manager,
      // particular designer entry assemblies; a base directory under the per-user IDE data folder;
      // and a process named "devenv". The first match returns true.
      AppDomainManager domainManager = AppDomain.CurrentDomain.DomainManager;
      if (domainManager != null)
      {
        if (string.CompareOrdinal(domainManager.GetType().Name, "VsAppDomainManager") == 0 ||
          string.CompareOrdinal(domainManager.GetType().Name, "ProcessAppDomainManager") == 0)
        {
          return true;
        }
      }
      if (domainManager == null)
      {
        var comparer = StringComparer.InvariantCultureIgnoreCase;
        var entryAssembly = Assembly.GetEntryAssembly();
        if (entryAssembly != null)
        {
          string ptk = AssemblyInfoHelper.GetPublicKeyToken(entryAssembly);
          // The name and the public key token must both match, compared case-insensitively.
          if (comparer.Equals("Blend", entryAssembly.GetName().Name) && comparer.Equals("31bf3856ad364e35", ptk))
            return true;
          // Unlike the check above, this membership test is case-sensitive.
          if ((new[] { "WpfSurface", "XDesProc" }).Contains(entryAssembly.GetName().Name))
            return true;
        }
      }

      string ApplicationDPath = AppDomain.CurrentDomain.BaseDirectory;
      // Matches the IDE folder anywhere in the base directory, ignoring case.
      string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\microsoft\\visualstudio\\";
      if (ApplicationDPath.IndexOf(path, StringComparison.OrdinalIgnoreCase) >= 0)
        return true;

      if (System.Diagnostics.Process.GetCurrentProcess().ProcessName == "devenv")
        return true;

      return false;
    }

    internal virtual bool VerifyNetCoreDesignTimeEnvironment()
    {
      // Only the entry assembly name is checked, ignoring case; a null entry assembly means no
      // designer.
      var comparer = StringComparer.InvariantCultureIgnoreCase;
      var entryAssembly = Assembly.GetEntryAssembly();
      if (entryAssembly == null)
        return false;

      if (comparer.Equals("WpfSurface", entryAssembly.GetName().Name))
        return true;
      if (comparer.Equals("DesignToolsServer", entryAssembly.GetName().Name))
        return true;

      return false;
    }

    /// <summary> Returns an instance of <see cref="LicenseInfo"/> </summary>
    internal LicenseInfo GetDesignTimeLicense(Type componentType)
    {
      // The design-time license is stamped with today's date and the current machine name, not
      // with values stored in the license.
      try
      {
        ProductLicense<T> license;

        license = LicenseProvider2<T>.DesignTimeLicense;
        return CreateLicense(LicenseUsageMode.Designtime, license, DateTime.Today, LicenseEnvironment.GetMachineName());
      }
      catch (LicenseException)
      {
        throw;
      }
      catch (Exception ex)
      {
        // Any non-license exception is wrapped as a LicenseException with the original as inner
        // exception; LicenseExceptions pass through unchanged.
        throw new LicenseException(componentType, null, ex.Message, ex);
      }
    }

    /// <summary> Returns an instance of <see cref="LicenseInfo"/> </summary>
    internal virtual LicenseInfo GetRunTimeLicense(Type componentType)
    {
      // The runtime license supplies its own stored date and machine name, which ShouldShowDialog
      // compares with today and the current machine.
      var license = LicenseProvider2<T>.RunTimeLicense;
      if (license == null)
        return null;
      return CreateLicense(LicenseUsageMode.Runtime, license, license.BaseDate, license.MachineName);
    }

    /// <summary>
    /// Recomputed on every access. A null entry assembly becomes an empty name, which gives false.
    /// </summary>
    protected static bool IsLicenseCompiler => (Assembly.GetEntryAssembly()?.GetName().Name ?? string.Empty).ToLowerInvariant() == "lc";

    /// <summary>
    /// Exists only for its constructor, which calls the design-time or the runtime dialog method
    /// chosen by usageMode. The instance then serves as the flag in _showDialogDummy.
    /// </summary>
    private class LicenseDialogLauncher
    {
      public LicenseDialogLauncher(LicenseUsageMode usageMode, LicenseProviderBase<T> manager, Type componentType, LicenseInfo license, Assembly licenseLocation, object instance)
      {
        if (usageMode == LicenseUsageMode.Designtime)
          manager.ShowDesignTimeLicenseDialog(componentType, license, instance);
        else
          manager.ShowRunTimeLicenseDialog(componentType, license, licenseLocation, instance);
      }
    }
  }
  internal class LicenseEnvironment
  {
    /// <summary>
    /// True only when the entry assembly has the given public key token, the same major version as
    /// this assembly and one of four names; all string comparisons ignore case.
    /// </summary>
    public static bool IsAppToolsLicensingMode
    {
      get
      {
        var entryAssembly = Assembly.GetEntryAssembly();
        if (entryAssembly != null)
        {
          string ptk = AssemblyInfoHelper.GetPublicKeyToken(entryAssembly);
          var name = entryAssembly.GetName();
          var itemName = name.Name;
          var comparer = StringComparer.InvariantCultureIgnoreCase;
          return comparer.Equals("cc4967777c49a3ff", ptk) &&
            name.Version.Major == ProductInfo2.MajorVersion &&
            (comparer.Equals(itemName, "ActiveReports.Viewer") ||
              comparer.Equals(itemName, "ActiveReports.DesignerClassic") ||
              comparer.Equals(itemName, "ActiveReports.WpfViewer") ||
              comparer.Equals(itemName, "ActiveReports.Designer"));
        }
        return false;
      }
    }

    /// <summary>
    /// Starts the tool under the common application data folder; returns false without starting
    /// anything when the file is absent.
    /// </summary>
    public static bool RunActivateTool()
    {
      string file = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "GrapeCity", "gclm", "gclm.exe");
      if (!System.IO.File.Exists(file))
        return false;
      System.Diagnostics.Process.Start(file);
      return true;
    }

    /// <summary>
    /// Environment.MachineName throws when the name cannot be read, and then an empty string is
    /// returned; callers treat empty as unknown.
    /// </summary>
    internal static string GetMachineName()
    {
      string machineName = "";
      try
      {
        machineName = System.Environment.MachineName;
      }
      catch
      {
      }
      return machineName;
    }
  }
  /// <summary>
  /// Fields are initialised from the executing assembly the first time the type is used.
  /// </summary>
  internal static class ProductInfo2
  {
    public const string ProductName = "ActiveReports";
    public const string SalesEmail = "sales@vendor.example";
    public const string SupportEmail = "support@vendor.example";
    public const string SoftwareKeyPrefix = @"SOFTWARE\";
    public const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";

    private static string GetCopyright()
    {
      var fileLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
      if (string.IsNullOrEmpty(fileLocation))
        return null;
      return System.Diagnostics.FileVersionInfo.GetVersionInfo(fileLocation)?.LegalCopyright;
    }

    public static int MajorVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;
    /// <summary>
    /// The text before the first dot of the assembly's full name; for "Foo.Bar, Version=…" this
    /// gives "Foo".
    /// </summary>
    public static string CompanyName = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split('.')[0];
    public static string Copyright = GetCopyright();
    /// <summary>
    /// Static initialisers run in textual order, so this line must stay below CompanyName and
    /// MajorVersion; otherwise it would read null and 0. With "Foo" and 17 the result is
    /// "Foo\&lt;ProductName&gt;\v17".
    /// </summary>
    public static string ActiveReportsKey = $@"{CompanyName}\{ProductName}\v{MajorVersion}";

  }

  /// <summary>
  /// Holds the same values as ProductInfo2; LicenseDialogBuilder reads its major version from here.
  /// </summary>
  internal static class ProductMetadata
  {
    public const string ProductName = "ActiveReports";
    public const string SalesEmail = "sales@vendor.example";
    public const string SupportEmail = "support@vendor.example";
    public const string SoftwareKeyPrefix = @"SOFTWARE\";
    public const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";

    private static string GetCopyright()
    {
      var fileLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
      if (string.IsNullOrEmpty(fileLocation))
        return null;
      return System.Diagnostics.FileVersionInfo.GetVersionInfo(fileLocation)?.LegalCopyright;
    }

    public static int MajorVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;
    public static string CompanyName = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split('.')[0];
    public static string Copyright = GetCopyright();
    public static string ActiveReportsKey = $@"{CompanyName}\{ProductName}\v{MajorVersion}";

  }

  internal static class LicenseAssets
  {
    public const string ActiveReportsSalesEmail = @"sales@vendor.example";
    public const string ActiveReportsSupportEmail = @"support@vendor.example";
    public const string About_WebURL = @"https://www.vendor.example/reports";
    public const string ActiveReportsActivationUrl = @"https://www.vendor.example/reports";
    public const string ActiveReportsFAQUrl = @"https://www.vendor.example/reports";
    public const string ActiveReportsOrderUrl = @"https://www.vendor.example/reports/pricing";
    public const string ActiveReportsShopUrl = @"https://www.vendor.example/pricing#reports";
    public const string ActiveReportsAboutBackGroundImagePath = "ActiveReportsAboutBackGround.png";
    public const string ActiveReportsIconPath = "ActiveReports.ico";
    public const string LicenseIconPath = "SOLDENIX.ico";

    /// <summary>
    /// Picks the first manifest resource name that contains key as a substring. When none matches,
    /// resourceKey is null and GetManifestResourceStream throws ArgumentNullException. The caller
    /// owns the returned stream.
    /// </summary>
    public static Stream GetResourceStream(string key)
    {
      List<string> lstResources = new List<string>(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames());
      string resourceKey = lstResources.Find(s => s.Contains(key));
      Stream imgStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceKey);
      return imgStream;
    }
  }

  internal static class LicenseDialogBuilder
  {
    /// <summary>
    /// Missing, invalid or empty licenses are errors, and an expired trial is a warning. Everything
    /// else, including an expired non-trial license, is informational.
    /// </summary>
    public static LicenseDialogKind GetDialogKind(LicenseInfo license)
    {
      if (license.IsEmpty || !license.Exist || !license.Valid)
        return LicenseDialogKind.Error;
      if (license.IsTrial && license.Expired)
        return LicenseDialogKind.Warning;
      return LicenseDialogKind.Info;
    }

    public static string GetDialogTitle(LicenseInfo license)
    {
      return license.IsTrial ? LicenseResource.TrialVersion : LicenseResource.DialogText;
    }
    public static string GetDialogHeaderText(Type componentType, LicenseInfo license)
    {
      return GetDialogHeaderText(componentType, license, System.Environment.NewLine);
    }
    /// <summary>
    /// Throws InvalidOperationException for a valid non-trial PRO license, which has no header
    /// text, so callers must not request one then.
    /// </summary>
    public static string GetDialogHeaderText(Type componentType, LicenseInfo license, string lineEnd)
    {
      string ComponentName = componentType.Name;
      if (license.UsageMode == LicenseUsageMode.Designtime)
      {
        if (!license.Exist)
          return string.Format(LicenseResource.DesignNotExistHeader, ProductName, lineEnd);
        if (!license.Valid)
          return string.Format(LicenseResource.DesignInvalidHeader, ComponentName, lineEnd);
        if (!license.IsTrial)
        {
          if (!license.IsPRO)
            return string.Format(LicenseResource.DesignTrialNeverExpiredHeader, ProductName, ComponentName, lineEnd);
        }
        else
        {
          if (!license.Expired)
            return string.Format(LicenseResource.DesignTrialNotExpiredHeader, ProductName, lineEnd, license.DaysLeft);
          return string.Format(LicenseResource.DesignTrialExpiredHeader, ProductName, lineEnd);
        }
      }
      else
      {
        if (license.IsEmpty)
          return string.Format(LicenseResource.RunNoLicenseHeader);
        if (!license.Exist)
          return string.Format(LicenseResource.RunNotExistHeader, ProductName, ComponentName, lineEnd);
        if (!license.Valid)
          return string.Format(LicenseResource.RunInvalidHeader, ComponentName, lineEnd);
        if (!license.IsTrial)
        {
          if (!license.IsPRO)
            return string.Format(LicenseResource.RunTrialNeverExpiredHeader, lineEnd);
        }
        else
        {
          if (!license.Expired)
            return string.Format(LicenseResource.RunTrialNotExpiredHeader, lineEnd, license.DaysLeft);
          return string.Format(LicenseResource.RunTrialExpiredHeader, lineEnd);
        }
      }
      throw new System.InvalidOperationException();
    }

    public static string GetDialogBodyText(Type componentType, LicenseInfo license, out LicenseDialogWebLinkTarget target)
    {
      return GetDialogBodyText(componentType, license, System.Environment.NewLine, out target);
    }
    /// <summary>
    /// target stays None for runtime licenses and for missing or invalid design-time ones. It is
    /// GotoWebShop for design-time trials and non-PRO licenses. Like the header method, this throws
    /// for a valid non-trial PRO license.
    /// </summary>
    public static string GetDialogBodyText(Type componentType, LicenseInfo license, string lineEnd, out LicenseDialogWebLinkTarget target)
    {
      target = LicenseDialogWebLinkTarget.None;
      string ComponentName = componentType.Name;
      if (license.UsageMode == LicenseUsageMode.Designtime)
      {
        if (!license.Exist)
          return string.Format(LicenseResource.DesignNotExistBody);
        if (!license.Valid)
          return string.Format(LicenseResource.DesignInvalidBody);
        if (!license.IsTrial)
        {
          if (!license.IsPRO)
          {
            target = LicenseDialogWebLinkTarget.GotoWebShop;
            return string.Format(LicenseResource.DesignTrialNeverExpiredBody);
          }
        }
        else
        {
          if (!license.Expired)
          {
            target = LicenseDialogWebLinkTarget.GotoWebShop;
            return string.Format(LicenseResource.DesignTrialNotExpiredBodyShop, license.DaysLeft);
          }
          target = LicenseDialogWebLinkTarget.GotoWebShop;
          // lineEnd is passed three times to fill three separate line-break slots in the format
          // string.
          return string.Format(LicenseResource.DesignTrialExpiredBody, LicenseAssets.ActiveReportsSalesEmail, LicenseAssets.ActiveReportsSupportEmail, lineEnd, lineEnd, lineEnd);
        }
      }
      else
      {
        if (license.IsEmpty)
          return string.Format(LicenseResource.RunNoLicenseBody, componentType.Name);
        if (!license.Exist)
          return string.Format(LicenseResource.RunNotExistBody, ComponentName);
        if (!license.Valid)
          return string.Format(LicenseResource.RunInvalidBody, ComponentName);
        if (!license.IsTrial)
        {
          if (!license.IsPRO)
            return string.Format(LicenseResource.RunTrialNeverExpiredBody, ComponentName);
        }
        else
        {
          if (!license.Expired)
            return string.Format(LicenseResource.RunTrialNotExpiredBody, ComponentName);
          return string.Format(LicenseResource.RunTrialExpiredBody, ComponentName);
        }

      }
      throw new System.InvalidOperationException();
    }

    public static string GetDialogWebLinkText(LicenseDialogWebLinkTarget target)
    {
      // None or any unlisted value throws, so callers must check that GetDialogBodyText set a
      // target before asking for link text.
      switch (target)
      {
        case LicenseDialogWebLinkTarget.GotoWebFAQ:
          return LicenseResource.DesignLinkFAQ;
        case LicenseDialogWebLinkTarget.GotoWebActivation:
          return LicenseResource.DesignLinkActivation;
        case LicenseDialogWebLinkTarget.GotoWebShop:
          return LicenseResource.DesignLinkShop;
      }
      throw new System.InvalidOperationException();
    }

    /// <summary>
    /// Formatted once at type initialisation with the major version from ProductMetadata.
    /// </summary>
    private static readonly string ProductName
      = string.Format(LicenseResource.About_ProductName, ProductMetadata.MajorVersion);
  }

  internal abstract class AboutBoxLicenseProvider : ProductLicenseBase
  {
    internal override void ShowAboutBox(Type componentType)
    {
      // Replaces the base behaviour, which does nothing, with the About form.
      AboutForm.Show();
    }
  }
}
