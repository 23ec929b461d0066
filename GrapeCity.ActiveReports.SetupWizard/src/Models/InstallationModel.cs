/*
 * Drives the bootstrapper engine's detect, plan and apply cycle and exposes its progress as
 * bindable state. Construction reads the bundle version, hooks engine events, sets a default
 * install folder and probes the two VS feature packages. The Execute methods record the plan and
 * call Engine.Plan. OnPlanBegin can fail the plan because of a running blocking process or a
 * missing SDK, and OnPlanPackageBegin sets each package's request from the FeatureInfo objects.
 * OnPlanComplete then starts Apply, and OnApplyComplete maps cancel, error and status to the final
 * InstallationState.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GrapeCity.ActiveReports.SetupWizard.Models
{
    internal class InstallationModel : BindableBase
    {
        #region Fields

        /// <summary>
        /// Stored in ErrorMessage instead of a text message when no suitable SDK is found, so
        /// readers of ErrorMessage can tell that case apart.
        /// </summary>
        public readonly string NoSdkToken = "NOSDK";
        private readonly Version _versionInfo;
        public readonly BootstrapperApplication Bootstrapper;
        /// <summary>
        /// Each name is matched against running processes before planning; the first one found
        /// running blocks the plan.
        /// </summary>
        private readonly List<string> _obstructiveProcesses = new List<string>
        {
            "devenv", "msbuild", "node", "WebViewHost"
        };
        private DetectionState _detectionState;
        private InstallationState _installationState;
        private InstallationPlan _installationPlan;
        private bool _installEnabled;
        private bool _uninstallEnabled;
        private string _errorMessage;
        /// <summary>
        /// Set when a related bundle is a downgrade; OnDetectPackageComplete checks it for package
        /// states other than Absent and Present.
        /// </summary>
        private bool _downgrade;

        /// <summary>
        /// Set when a related bundle at version 20.0 is detected; it makes an Absent package
        /// detection report Never instead of enabling install.
        /// </summary>
        internal bool ManualUninstallRequired;
        
        #endregion

        #region Constructors

        public InstallationModel(BootstrapperApplication bootstrapper)
        {
            Bootstrapper = bootstrapper;
            _versionInfo = Bootstrapper.Engine.VersionVariables["WixBundleVersion"];
            _versionInfo = new Version(_versionInfo.Major, _versionInfo.Minor, _versionInfo.Build); // do not take into account revision number
            Bootstrapper.DetectPackageComplete += OnDetectPackageComplete;
            Bootstrapper.DetectRelatedBundle += OnDetectRelatedBundle;
            Bootstrapper.PlanBegin += OnPlanBegin;
            Bootstrapper.PlanComplete += OnPlanComplete;
            Bootstrapper.PlanPackageBegin += OnPlanPackageBegin;
            Bootstrapper.ApplyComplete += OnApplyComplete;
            Bootstrapper.Error += OnError;
            Bootstrapper.ExecutePackageComplete += OnExecutePackageComplete;
            // The default folder is Program Files plus a vendor folder and the major version; the
            // InstallDirectory setter writes it to the APPLICATIONFOLDER engine variable, and it
            // is replaced by the registry location when the package is detected as present.
            InstallDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "SOLDENIX", "ActiveReports " + Version?.Major);
            // Runs after the version is set, because feature detection and the log file names use
            // Version.
            DetectFeatures();
        }

        /// <summary>
        /// A non-zero status from either VS package records an install or uninstall message naming
        /// the package (Repair uses the install wording); OnApplyComplete later sees the non-empty
        /// ErrorMessage and reports Failed.
        /// </summary>
        private void OnExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            if (e.Status != 0)
            {
                if (e.PackageId == "VS2019" || e.PackageId == "VS2022")
                {
                    ErrorMessage = InstallationPlan == InstallationPlan.Install || InstallationPlan == InstallationPlan.Repair
                        ? Resources.UnableToInstallComponent + " " + e.PackageId
                        : Resources.UnableToUninstallComponent + " " + e.PackageId;
                }       
            }
        }

        /// <summary>
        /// Setting e.Result to Error stops planning, while ErrorMessage and the Failed state tell
        /// the UI why; the SDK check applies only to an Install plan.
        /// </summary>
        private void OnPlanBegin(object sender, PlanBeginEventArgs e)
        {
            var process = SearchObstructiveProcess();
            if (!string.IsNullOrEmpty(process))
            {
                e.Result = Result.Error;
                ErrorMessage = Resources.CloseObstructiveProcessMessage(Version.Major, process);
                InstallationState = InstallationState.Failed;
            }
            if (InstallationPlan == InstallationPlan.Install)
            {
                if (!IsValidSdkVersionInstalled())
                {
                    e.Result = Result.Error;
                    ErrorMessage = NoSdkToken;
                    InstallationState = InstallationState.Failed;
                }
            }
        }

        private string SearchObstructiveProcess()
        {
            // Returns the first name, in list order, that has a running process, or null when none
            // do.
            return _obstructiveProcesses.FirstOrDefault(ProcessIsRunning);
        }

        /// <summary>
        /// An SDK counts as valid when any folder under dotnet\sdk starts with a major version of 6
        /// or more. For example, folders 5.0.400 and 8.0.100 give majors 5 and 8, and 8 makes the
        /// result true; a first segment that does not parse counts as no match, and a missing
        /// folder returns false.
        /// </summary>
        private bool IsValidSdkVersionInstalled()
        {
            var sdkVersionPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "dotnet", "sdk");
            if (Environment.Is64BitOperatingSystem)
            {
                // Need to use absolute 'C:' path because of WOW64 (x86 app returns x86 Program Files path on x64 machine)
                sdkVersionPath = string.Format(@"{0}:\Program Files\dotnet\sdk", sdkVersionPath[0]);
            }
            if (Directory.Exists(sdkVersionPath))
            {
                return
                    Directory.GetDirectories(sdkVersionPath)
                        .Select(x => Path.GetFileName(x).Split('.').FirstOrDefault())
                        .ToArray()
                        .Select(x => 
                            { 
                                int v;
                                return int.TryParse(x, out v) && v >= 6;
                            }
                        ).Any(x => x);
            }
            return false;
        }

        private static bool ProcessIsRunning(string processName)
        {
            // The extension is stripped first, so a name given with or without .exe matches the
            // same processes.
            return System.Diagnostics.Process.GetProcessesByName(Path.GetFileNameWithoutExtension(processName)).Any();
        }

        /// <summary>
        /// Sets the request state of each package as the engine plans it; packages not matched here
        /// keep the engine's default request.
        /// </summary>
        private void OnPlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            // For Install, an available but not yet installed feature is requested Present or
            // Absent by its selection, a feature whose VS version is missing is requested Absent,
            // and installed features keep the default. For Uninstall, an installed feature is
            // removed only if its version equals the bundle's, otherwise None. For Repair, None is
            // requested.
            void UpdateFeatureState(FeatureInfo feature)
            {
                if (InstallationPlan == InstallationPlan.Install)
                {
                    if (feature.Available)
                    {
                        if (!feature.Installed)
                        {
                            e.State = feature.Selected ? RequestState.Present  : RequestState.Absent;
                        }
                    }
                    else
                    {
                        e.State = RequestState.Absent;
                    }
                }

                if (InstallationPlan == InstallationPlan.Uninstall && feature.Installed)
                {
                    // Uses Version value equality; for example, an extension installed at 17.1.0
                    // under a 17.2.0 bundle gets None and stays installed.
                    if (feature.Version == Version)
                    {
                        e.State = RequestState.Absent;
                    }
                    else
                    {
                        e.State = RequestState.None;
                    }
                }

                if (InstallationPlan == InstallationPlan.Repair)
                {
                    e.State = RequestState.None;
                }
            }

            if (e.PackageId == Vs2019.Name)
            {
                UpdateFeatureState(Vs2019);
            }
            if (e.PackageId == Vs2022.Name)
            {
                UpdateFeatureState(Vs2022);
            }
            if (e.PackageId == "VS2019Loader")
            {
                e.State = GetVsixLoaderRequestState(Vs2019);
            }
            if (e.PackageId == "VS2022Loader")
            {
                e.State = GetVsixLoaderRequestState(Vs2022);
            }
            // This package is requested Present under every plan, including Uninstall.
            if (e.PackageId == "synenor")
            {
                e.State = RequestState.Present;
            }
        }

        /// <summary>
        /// A loader is requested only for an Install of an available, not yet installed and
        /// selected feature; every other case, and every other plan, yields None.
        /// </summary>
        private RequestState GetVsixLoaderRequestState(FeatureInfo feature)
        {
            if (InstallationPlan == InstallationPlan.Install)
            {
                return feature.Available && !feature.Installed && feature.Selected 
                    ? RequestState.Present
                    : RequestState.None;
            }

            return RequestState.None;
        }

        private void DetectFeatures()
        {
            // Each call also writes the EXISTS and LOG engine variables for that VS version when
            // the version is present.
            Vs2019 = GetFeatureInfo("VS2019", "VS2019.24BD2A7E-2F2D-428A-B515-57488CC2AB23", VSTools.VsVersion.VS2019, "VS2019EXISTS", "VS2019LOG");
            var vs2022 = GetFeatureInfo("VS2022", "VS2022.24BD2A7E-2F2D-428A-B515-57488CC2AB23", VSTools.VsVersion.VS2026, "VS2022EXISTS", "VS2022LOG");
            // The VS2022 feature is probed with VsVersion.VS2026 first and falls back to
            // VsVersion.VS2022 only when that probe is not available; both probes use the same
            // package name, extension id and variables.
            Vs2022 = vs2022.Available
                ? vs2022
                : GetFeatureInfo("VS2022", "VS2022.24BD2A7E-2F2D-428A-B515-57488CC2AB23", VSTools.VsVersion.VS2022, "VS2022EXISTS", "VS2022LOG");
        }

        /// <summary>
        /// When the VS version is missing, returns Available false with no installed version.
        /// Otherwise it returns Available true, with Installed and the installed version taken from
        /// the extension check. The EXISTS variable is set to True only when the extension is
        /// found, while the log variable is set whenever the VS version exists.
        /// </summary>
        private FeatureInfo GetFeatureInfo(string name, string vsixId, VSTools.VsVersion vsVersion, string variable, string logVariable)
        {
            if (VSTools.VsVersionExists(vsVersion)) // is Visual Studio installed?
            {
                //is extension installed and can be used with current version of ActiveReports?
                
                var extensionDetected = VSTools.VsExtensionExists(vsVersion, vsixId, Version, out var versionInstalled);
                if (extensionDetected)
                {
                    Bootstrapper.Engine.StringVariables[variable] = "True";
                }
                CreateLogVariable(logVariable);
                return new FeatureInfo(name, true, extensionDetected, versionInstalled);
            }
            return new FeatureInfo(name, false, false, null); //VS is not installed
        }

        private void CreateLogVariable(string logVariable)
        {
            var timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            var guid = Guid.NewGuid().ToString("N").Substring(0, 4);
            // The name joins the major version, a local timestamp to the second and the first four
            // hex characters of a new GUID, so calls in the same second still differ unless those
            // four characters coincide.
            var logPath = Path.Combine(Path.GetTempPath(), $"ActiveReports_{Version.Major}_VSIXInstaller_{timestamp}_{guid}.log");
            Bootstrapper.Engine.StringVariables[logVariable] = logPath;
        }

        public FeatureInfo Vs2019 { get; set; }
        public FeatureInfo Vs2022 { get; set; }

        public DetectionState DetectionState
        {
            get { return _detectionState; }
            set
            {
                _detectionState = value;
                OnPropertyChanged("DetectionState");
            }
        }

        public InstallationState InstallationState
        {
            get { return _installationState; }
            set
            {
                _installationState = value;
                OnPropertyChanged("InstallationState");
            }
        }

        public InstallationPlan InstallationPlan
        {
            get { return _installationPlan; }
            set
            {
                _installationPlan = value;
                OnPropertyChanged("InstallationPlan");
            }
        }

        public bool InstallEnabled
        {
            get { return _installEnabled; }
            set
            {
                _installEnabled = value;
                OnPropertyChanged("InstallEnabled");
            }
        }

        public bool UninstallEnabled
        {
            get { return _uninstallEnabled; }
            set
            {
                _uninstallEnabled = value;
                OnPropertyChanged("UninstallEnabled");
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        public string InstallDirectory
        {
            // Reads the APPLICATIONFOLDER engine variable directly and returns null when it is
            // unset; the setter writes straight to the same variable.
            get { return  Bootstrapper.Engine.StringVariables.Contains("APPLICATIONFOLDER") 
                ? Bootstrapper.Engine.StringVariables["APPLICATIONFOLDER"] 
                : null;
            }
            set 
            {
                Bootstrapper.Engine.StringVariables["APPLICATIONFOLDER"] = value;
                OnPropertyChanged("InstallDirectory");
            }
        }

        public Version Version
        {
            get
            {
                return _versionInfo;
            }
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Each Execute method sets the plan before calling Engine.Plan, because the planning
        /// callbacks read InstallationPlan to choose package states.
        /// </summary>
        public void InstallExecute()
        {
            InstallationPlan = InstallationPlan.Install;
            InstallationState = InstallationState.InProgress;
            Bootstrapper.Engine.Plan(LaunchAction.Install);
        }

        public void UninstallExecute()
        {
            InstallationPlan = InstallationPlan.Uninstall;
            InstallationState = InstallationState.InProgress;
            Bootstrapper.Engine.Plan(LaunchAction.Uninstall);
        }

        public void RepairExecute()
        {
            InstallationPlan = InstallationPlan.Repair;
            InstallationState = InstallationState.InProgress;
            Bootstrapper.Engine.Plan(LaunchAction.Repair);
        }

        /// <summary>
        /// Only changes state: OnApplyComplete turns Canceling into Canceled, and the files-in-use
        /// dialog disables its cancel command while this state holds.
        /// </summary>
        public void Cancel()
        {
            InstallationState = InstallationState.Canceling;
        }

        #endregion

        #region Process Events

        /// <summary>
        /// Checks run in priority order: a pending cancel wins; then any error message or negative
        /// status gives Failed, with status -1 replacing the message with the VS loading failure
        /// text; then only an InProgress run becomes Finished. Both enable flags are cleared in
        /// every case, so neither action is offered afterwards.
        /// </summary>
        private void OnApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            if (InstallationState == InstallationState.Canceling)
            {
                InstallationState = InstallationState.Canceled;
            }
            else if (!string.IsNullOrEmpty(ErrorMessage) || e.Status < 0)
            {
                if (e.Status == -1)
                {
                    ErrorMessage = Resources.LoadingVSFailedMessage;
                }

                InstallationState = InstallationState.Failed;
            }
            else if (InstallationState == InstallationState.InProgress)
            {
                InstallationState = InstallationState.Finished;
            }
            InstallEnabled = UninstallEnabled = false;
        }

        private void OnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            // Only the main package's detection is used: Absent enables install unless a manual
            // uninstall is required, and Present enables uninstall and takes the install folder
            // from the registry.
            if (e.PackageId == "ActiveReportsPackageId")
            {
                if (e.State == PackageState.Absent)
                {
                    if (ManualUninstallRequired)
                    {
                        DetectionState = DetectionState.Never;
                    }
                    else
                    {
                        InstallEnabled = true;
                        DetectionState = DetectionState.Absent;
                    }
                }
                else if (e.State == PackageState.Present)
                {
                    UninstallEnabled = true;
                    DetectionState = DetectionState.Present;
                    // When the registry has no entry, GetInstallLocation's empty string is written
                    // to APPLICATIONFOLDER as is.
                    InstallDirectory = GetInstallLocation();
                }
                //if a later version of the Setup was already installed and older version Setup version was run (InstallationModel detection happened)
                //it means downgrade is being performed and InstallationModel version is not present on the system 
                else if(e.State == PackageState.Obsolete || _downgrade)
                {
                    //user should be able to uninstall the installed version of bootstrapper
                    UninstallEnabled = true;
                    DetectionState = DetectionState.Never;
                }
            }
        }

        /// <summary>
        /// Reads InstallDir from the per-major-version key under HKLM; for example, major 17 opens
        /// a key ending in v17. A missing key or a non-string value yields an empty string.
        /// </summary>
        private string GetInstallLocation()
        {
            //need to be sure product is installed on the system
            using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                           $@"SOFTWARE\SOLDENIX\ActiveReports\v{Version?.Major}"))
            {
                if (key != null)
                {
                    if (key.GetValue("InstallDir") is string installDir)
                    {
                        return installDir;
                    }
                }
            }
            return string.Empty;
        }

        private void OnPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            // A negative planning status means Apply is not called for that plan.
            if (e.Status >= 0)
            {
                Bootstrapper.Engine.Apply(IntPtr.Zero);
            }
        }

        private void OnError(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs e)
        {
            // Keeps the latest engine error text; OnApplyComplete treats any non-empty message as
            // a failure.
            ErrorMessage = e.ErrorMessage;
        }

        private void OnDetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            if (e.Operation == RelatedOperation.Downgrade)
            {
                _downgrade = true;
            }
            //we need to check bootstrapper minor version for 20.1 and 20.0 versions because they have BundleUpgradeCode, 
            //while other previous and following bootstrappers do not have it so we are unable to detect their related bundle and should remove them manually
            if (e.Version.Minor == 0 && e.Version.Major == 20) 
            {
                ManualUninstallRequired = true;
            }
        }

        #endregion
    }
}
