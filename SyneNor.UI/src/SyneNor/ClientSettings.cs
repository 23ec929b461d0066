/*
 * Keeps one process-wide ClientSettings instance and moves it to and from a small XML file under
 * an app-data folder. The static constructor fixes two candidate paths, per-user and machine-wide,
 * and creates a named mutex that LoadSettings and SaveSettings each take, waiting up to five
 * seconds, before touching the file. Loading prefers the machine-wide file and falls back to the
 * per-user one, while saving writes only the machine-wide path. ClientSettings raises
 * PropertyChanged only for properties whose value actually changes, so subscribers see loads that
 * update Current in place.
 */
namespace SyneNor
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Threading;
    using System.Xml.Linq;

    public static class ClientSettingsHelper
    {
        private static readonly string GARRITO_APPROOT_FOLDER_NAME = "GARRITO";
        private static readonly string SETTINGS_FILENAME = "synenor.settings.xml";
        private static readonly string SETTINGS_FILE_USER;
        private static readonly string SETTINGS_FILE_LOCAL;
        /// <summary>
        /// Serializes file access between LoadSettings and SaveSettings, and with any other code
        /// that opens a mutex of the same name.
        /// </summary>
        private static readonly Mutex SETTINGS_MUTEX;

        static ClientSettingsHelper()
        {
            string sa3DirApplicationDataUser = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string sa3DirApplicationDataLocal = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // Off Windows the common folder is replaced by the user folder, so both paths below
            // name the same file.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                sa3DirApplicationDataLocal = sa3DirApplicationDataUser;
            }

            SETTINGS_FILE_USER = Path.Combine(sa3DirApplicationDataUser, GARRITO_APPROOT_FOLDER_NAME, SETTINGS_FILENAME);
            SETTINGS_FILE_LOCAL = Path.Combine(sa3DirApplicationDataLocal, GARRITO_APPROOT_FOLDER_NAME, SETTINGS_FILENAME);
            // Created unowned and named after the settings file name rather than its full path, so
            // every process using this name contends for one lock.
            SETTINGS_MUTEX = new Mutex(false, SETTINGS_FILENAME);
            // Current holds field defaults from the start, so callers can read it before any load.
            Current = new ClientSettings();
        }

        public static ClientSettings Current { get; private set; }

        public static void LoadSettings()
        {
            try
            {
                // First run: defaults are written to the machine-wide path and nothing is read.
                // SaveSettings is called here before this method takes the mutex.
                if ((File.Exists(SETTINGS_FILE_USER) == false) &&
                    (File.Exists(SETTINGS_FILE_LOCAL) == false))
                {
                    ClientSettingsHelper.SaveSettings();
                    return;
                }

                // A timeout returns silently and leaves Current as it was.
                if (ClientSettingsHelper.SETTINGS_MUTEX.WaitOne(5000) == false)
                {
                    return;
                }

                try
                {
                    string settingsFile = string.Empty;

                    // local first !!
                    if (File.Exists(SETTINGS_FILE_LOCAL))
                    {
                        settingsFile = SETTINGS_FILE_LOCAL;
                    }
                    else if (File.Exists(SETTINGS_FILE_USER))
                    {
                        settingsFile = SETTINGS_FILE_USER;
                    }

                    // Needed because a file seen by the first check may be gone by the time the
                    // mutex is held.
                    if (string.IsNullOrEmpty(settingsFile))
                    {
                        return;
                    }

                    using (FileStream fileStream = File.OpenRead(settingsFile))
                    {
                        var settingsXml = XDocument.Load(fileStream).Root;
                        if (settingsXml == null) return;
                        // A missing element falls back to the text default. A present but
                        // unparseable value such as "yes" makes bool.Parse throw, which ends in
                        // the outer catch. bool.Parse ignores case, so "True" also reads as true.
                        ClientSettingsHelper.Current.AutoUpdate = bool.Parse(settingsXml.Element("AutoUpdate")?.Value ?? "true");
                        // A missing element reads as "0.1.0", while a fresh ClientSettings starts
                        // at "0.0.0".
                        ClientSettingsHelper.Current.InstalledVersion = settingsXml.Element("InstalledVersion")?.Value ?? "0.1.0";
                        ClientSettingsHelper.Current.UILegacyMode = bool.Parse(settingsXml.Element("UILegacyMode")?.Value ?? "false");
                        ClientSettingsHelper.Current.UIConnectionMode = settingsXml.Element("UIConnectionMode")?.Value ?? "online";
                        ClientSettingsHelper.Current.DevMode = bool.Parse(settingsXml.Element("DevMode")?.Value ?? "false");
                    }
                }
                finally
                {
                    ClientSettingsHelper.SETTINGS_MUTEX.ReleaseMutex();
                }
            }
            catch
            {
                // Any failure replaces the whole instance rather than resetting its fields.
                // Handlers attached to the old Current get no notification, and values assigned
                // before the failure are dropped. The inner finally has already released the mutex
                // by this point.
                ClientSettingsHelper.Current = new ClientSettings();
            }
        }

        public static void SaveSettings()
        {
            // WaitOne sits outside the try, so ReleaseMutex runs only when the mutex is actually
            // owned. On a timeout nothing is saved.
            if (ClientSettingsHelper.SETTINGS_MUTEX.WaitOne(5000) == false)
            {
                return;
            }

            try
            {
                // Only the machine-wide folder is created, because this method never writes the
                // per-user path.
                string sa3Dir = Path.GetDirectoryName(SETTINGS_FILE_LOCAL);
                if ((sa3Dir != null) && (Directory.Exists(sa3Dir) == false))
                {
                    Directory.CreateDirectory(sa3Dir);
                    LicenseStorage.GrantDirectoryAccess(sa3Dir);
                }

                // XElement writes bool values as "true" or "false", which bool.Parse in
                // LoadSettings reads back.
                var settingsXml = new XDocument(
                                new XDeclaration("1.0", "UTF-8", null),
                                new XElement("ClientSettings",
                                    new XElement("AutoUpdate", ClientSettingsHelper.Current.AutoUpdate),
                                    new XElement("InstalledVersion", ClientSettingsHelper.Current.InstalledVersion),
                                    new XElement("UILegacyMode", ClientSettingsHelper.Current.UILegacyMode),
                                    new XElement("UIConnectionMode", ClientSettingsHelper.Current.UIConnectionMode),
                                    new XElement("DevMode", ClientSettingsHelper.Current.DevMode)
                                ));

                // This overwrites any existing file. Every exception in this block is swallowed,
                // so a failed save leaves no sign apart from the file being absent or stale.
                settingsXml.Save(SETTINGS_FILE_LOCAL);

                LicenseStorage.GrantFileAccess(SETTINGS_FILE_LOCAL);
            }
            catch { }
            finally
            {
                ClientSettingsHelper.SETTINGS_MUTEX.ReleaseMutex();
            }
        }
    }


    /// <summary>
    /// Plain change-notifying holder. Its field initializers are the defaults used whenever Current
    /// is created anew.
    /// </summary>
    public class ClientSettings : INotifyPropertyChanged
    {
        private bool autoUpdate = true;
        private string installedVersion = "0.0.0";
        private string uiConnectionMode = "online";
        private bool uiLegacyMode = false;
        private bool devMode = false;

        public bool AutoUpdate
        {
            get
            {
                return this.autoUpdate;
            }

            set
            {
                // The event fires only when the value differs. Strings are compared by value, so
                // assigning an equal string raises nothing.
                if (this.autoUpdate != value)
                {
                    this.autoUpdate = value;

                    this.OnPropertyChanged("AutoUpdate");
                }
            }
        }

        public string InstalledVersion
        {
            get
            {
                return this.installedVersion;
            }

            set
            {
                if (this.installedVersion != value)
                {
                    this.installedVersion = value;

                    this.OnPropertyChanged("InstalledVersion");
                }
            }
        }

        public string UIConnectionMode
        {
            get
            {
                return this.uiConnectionMode;
            }

            set
            {
                if (this.uiConnectionMode != value)
                {
                    this.uiConnectionMode = value;

                    this.OnPropertyChanged("UIConnectionMode");
                }
            }
        }

        public bool UILegacyMode
        {
            get
            {
                return this.uiLegacyMode;
            }

            set
            {
                if (this.uiLegacyMode != value)
                {
                    this.uiLegacyMode = value;

                    this.OnPropertyChanged("UILegacyMode");
                }
            }
        }

        public bool DevMode
        {
            get
            {
                return this.devMode;
            }

            set
            {
                if (this.devMode != value)
                {
                    this.devMode = value;

                    this.OnPropertyChanged("DevMode");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handlers run synchronously on the thread that called the setter, including during
        /// LoadSettings.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
