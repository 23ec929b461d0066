using System;
using System.Windows;

namespace GrapeCity.ActiveReports.SetupWizard
{
    internal static class Resources
    {
        private static readonly ResourceDictionary _resourceDictionary;

        /// <summary>
        /// Culture is fixed, so only the en string dictionary is ever loaded.
        /// </summary>
        static Resources()
        {
            string culture = "en";
            var uri = new Uri($"pack://application:,,,/GrapeCity.ActiveReports.SetupWizard;component/Styles/{culture}/Resources.xaml");
            _resourceDictionary = new ResourceDictionary { Source = uri };
        }
        #region String Resources
        /// <summary>
        /// Ui progress Text
        /// </summary>
        public static string CancelingProcessStatus
        {
            // Each getter casts a XAML resource; a missing key gives null and a key of another
            // type throws InvalidCastException.
            get { return (string)_resourceDictionary["CancelingProcessStatus"]; }
        }
        /// <summary>
        /// Ui progress text
        /// </summary>
        public static string InstallProcessStatus
        {
            get { return (string)_resourceDictionary["InstallProcessStatus"]; }
        }
        /// <summary>
        /// Ui progress text
        /// </summary>
        public static string UninstallProcessStatus
        {
            get { return (string)_resourceDictionary["UninstallProcessStatus"]; }
        }
        /// <summary>
        /// Ui progress text
        /// </summary>
        public static string RepairProcessStatus
        {
            get { return (string)_resourceDictionary["RepairProcessStatus"]; }
        }
        /// <summary>
        /// Folder browse dialogue text
        /// </summary>
        public static string TextFolderBrowseDialogDescription
        {
            get { return (string)_resourceDictionary["TextFolderBrowseDialogDescription"]; }
        }
        /// <summary>
        /// Installation process cancelled status text
        /// </summary>
        public static string InstallationProcessCancelled
        {
            get { return (string)_resourceDictionary["InstallationProcessCancelled"]; }
        }
        /// <summary>
        /// Installation process failed status text
        /// </summary>
        public static string InstallationProcessFailed
        {
            get { return (string)_resourceDictionary["InstallationProcessFailed"]; }
        }
        /// <summary>
        /// Installation process completion status text
        /// </summary>
        public static string InstallationProcessCompleted
        {
            get
            {
                return (string)_resourceDictionary["InstallationProcessCompleted"];
            }
        }
        /// <summary>
        /// Uninstall process cancelled status text
        /// </summary>
        public static string UninstallationProcessCancelled
        {
            get { return (string)_resourceDictionary["UninstallationProcessCancelled"]; }
        }
        /// <summary>
        /// Uninstall process failed status text
        /// </summary>
        public static string UninstallationProcessFailed
        {
            get { return (string)_resourceDictionary["UninstallationProcessFailed"]; }
        }
        /// <summary>
        /// Uninstall process completion status text
        /// </summary>
        public static string UninstallationProcessCompleted
        {
            get
            {
                return (string)_resourceDictionary["UninstallationProcessCompleted"];
            }
        }
        /// <summary>
        /// Repair process cancel status text
        /// </summary>
        public static string RepairProcessCancelled
        {
            get { return (string)_resourceDictionary["RepairProcessCancelled"]; }
        }
        /// <summary>
        /// Repair process errors status text
        /// </summary>
        public static string RepairProcessFailed
        {
            get { return (string)_resourceDictionary["RepairProcessFailed"]; }
        }
        /// <summary>
        /// Repair process completion status text
        /// </summary>
        public static string RepairProcessCompleted
        {
            get
            {
                return (string)_resourceDictionary["RepairProcessCompleted"];
            }
        }
        /// <summary>
        /// url of thank you page of Activereports product
        /// to show users how to get started after installation
        /// </summary>
        public static string PostInstallURL
        {
            get { return (string)_resourceDictionary["PostInstallURL"]; }
        }
        /// <summary>
        /// url of uninstallation feedback page of Activereports product
        /// to show users feedback form after complete uninstallation
        /// </summary>
        public static string PostUninstallURL
        {
            get { return (string)_resourceDictionary["PostUninstallURL"]; }
        }

        /// <summary>
        /// The resource string must hold placeholders {0} (version) and {1} (process name).
        /// </summary>
        public static string CloseObstructiveProcessMessage(int version, string processName)
        {
            return string.Format((string)_resourceDictionary["CloseObstructiveProcessMessage"], version, processName);
        }
        #endregion
        #region Copyright url
        /// <summary>
        /// Copyright Info
        /// </summary>
        public static string Copyright
        {
            get { return (string)_resourceDictionary["Copyright"]; }
        }
        #endregion

        #region Visual Studio Text
        /// <summary>
        /// Text shown in initialize page when installed visual studio
        /// is being updated
        /// </summary>
        public static string UpdatingVSMessage
        {
            get { return (string)_resourceDictionary["UpdatingVSMessage"]; }
        }
        /// <summary>
        /// Text shown in initialize page while installation is
        /// register components
        /// </summary>
        public static string LoadingVSMessage
        {
            get { return (string)_resourceDictionary["LoadingVSMessage"]; }
        }
        /// <summary>
        /// Text shown in initialize page when installation
        /// of new version VS package failed due to some error
        /// </summary>
        public static string LoadingVSFailedMessage
        {
            get { return (string)_resourceDictionary["LoadingVSFailedMessage"]; }
        }
        #endregion
        #region Prerequisite Check
        /// <summary>
        /// Package Manager will not be installed for this option 
        /// for older version of visual studio
        /// </summary>
        public static string UnableToInstallComponent
        {
            get { return (string)_resourceDictionary["UnableToInstallComponent"]; }
        }
        /// <summary>
        /// Package Manager will not be uninstalled for this option 
        /// for older version of visual studio
        /// </summary>
        public static string UnableToUninstallComponent
        {
            get { return (string)_resourceDictionary["UnableToUninstallComponent"]; }
        }

        /// <summary>
        /// Check Dotnet Sdk version part 1
        /// </summary>
        public static string NetSdkNotFoundMessagePart1(int version)
        {
            // The resource string uses {0} for the SDK major version.
            return string.Format((string)_resourceDictionary["NetSdkNotFoundPart1"], version);
        }
        /// <summary>
        /// Check Dotnet Sdk version part 2
        /// </summary>
        public static string NetSdkNotFoundMessagePart2
        {
            get { return (string)_resourceDictionary["NetSdkNotFoundPart2"]; }
        }
        /// <summary>
        /// .Net sdk download page
        /// </summary>
        public static string NetSdkLink
        {
            get { return (string)_resourceDictionary["NetSdkLink"]; }
        }
        /// <summary>
        /// .Net sdk link text on click from error message
        /// </summary>
        public static string NetSdkLinkText
        {
            get { return (string)_resourceDictionary["NetSdkLinkText"]; }
        }
        #endregion  Prerequisite Check     
    }
}
