/*
 * Holds the client preferences in an observable object and stores them as XML, with a named mutex
 * serialising file access between processes. The static helper fixes two paths when the type
 * initialises: a per-user one and a machine-wide one, which coincide off Windows. Loading prefers
 * the machine-wide file, while saving only ever writes that one. A failed load replaces Current
 * with a new default instance, and a first run with no file writes the defaults out.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Xml.Linq;

namespace SyneNor
{
    /// <summary>
    /// Each setter raises PropertyChanged only when the value actually differs, so reloading
    /// identical values notifies no one.
    /// </summary>
    public class ClientSettings : INotifyPropertyChanged
    {
        bool _autoUpdate = true;
        /// <summary>
        /// A new instance starts at "0.0.0", but LoadSettings substitutes "0.1.0" when a file lacks
        /// this element.
        /// </summary>
        string _installedVersion = "0.0.0";
        string _connectionMode = "online";
        bool _legacyMode = false;
        bool _devMode = false;

        public bool AutoUpdate
        {
            get
            {
                return _autoUpdate;
            }
            set
            {
                // For the string properties, != is an ordinal, case-sensitive comparison, so
                // "Online" and "online" count as a change.
                if (_autoUpdate != value)
                {
                    _autoUpdate = value;
                    OnPropertyChanged(nameof(AutoUpdate));
                }
            }
        }

        public string InstalledVersion
        {
            get
            {
                return _installedVersion;
            }
            set
            {
                if (_installedVersion != value)
                {
                    _installedVersion = value;
                    OnPropertyChanged(nameof(InstalledVersion));
                }
            }
        }

        public string UIConnectionMode
        {
            get
            {
                return _connectionMode;
            }
            set
            {
                if (_connectionMode != value)
                {
                    _connectionMode = value;
                    OnPropertyChanged(nameof(UIConnectionMode));
                }
            }
        }

        public bool UILegacyMode
        {
            get
            {
                return _legacyMode;
            }
            set
            {
                if (_legacyMode != value)
                {
                    _legacyMode = value;
                    OnPropertyChanged(nameof(UILegacyMode));
                }
            }
        }

        public bool DevMode
        {
            get
            {
                return _devMode;
            }
            set
            {
                if (_devMode != value)
                {
                    _devMode = value;
                    OnPropertyChanged(nameof(DevMode));
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call lets changes happen safely while no one is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler? PropertyChanged;
    }

    public static class ClientSettingsHelper
    {
        static readonly string _productName = "GARRITO";
        static readonly string _fileName = "synenor.settings.xml";
        static readonly string _localizedSettingsFilePath;
        static readonly string _commonSettingsFilePath;
        static readonly Mutex _mutex;
        static ClientSettings? _current;
        public static ClientSettings Current
        {
            // The null-forgiving operator holds because the static constructor and the load
            // failure path both assign a fresh instance.
            get => _current!;
            private set => _current = value;
        }

        static ClientSettingsHelper()
        {
            var localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var commonAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // Off Windows both paths point at the per-user folder, so the per-user file and the
            // common file are one and the same.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                commonAppDataPath = localAppDataPath;
            _localizedSettingsFilePath = Path.Combine(localAppDataPath, _productName, _fileName);
            _commonSettingsFilePath = Path.Combine(commonAppDataPath, _productName, _fileName);
            // The mutex is named after the settings file name, so every process that opens that
            // name contends for the same lock.
            _mutex = new Mutex(false, _fileName);
            // Code that reads Current before LoadSettings sees the defaults.
            Current = new ClientSettings();
        }

        public static void LoadSettings()
        {
            try
            {
                // This check runs before the mutex is taken: on a first run, SaveSettings acquires
                // the mutex itself and writes the defaults to the common path.
                if (!File.Exists(_localizedSettingsFilePath) && !File.Exists(_commonSettingsFilePath))
                {
                    SaveSettings();
                    return;
                }

                // After 5 seconds without the lock the load is skipped and the settings stay as
                // they are.
                if (!_mutex.WaitOne(5000))
                    return;
                try
                {
                    string filePath = string.Empty;
                    // The common file always wins, and the per-user file is read only when the
                    // common one is absent.
                    if (File.Exists(_commonSettingsFilePath))
                    {
                        filePath = _commonSettingsFilePath;
                    }
                    else if (File.Exists(_localizedSettingsFilePath))
                    {
                        filePath = _localizedSettingsFilePath;
                    }

                    // Reached when both files disappear between the first existence check and this
                    // point.
                    if (string.IsNullOrEmpty(filePath))
                        return;

                    using (var stream = File.OpenRead(filePath))
                    {
                        var root = XDocument.Load(stream).Root;
                        if (root == null)
                            return;

                        // A missing element falls back to its default text. A present but
                        // unparsable value such as "yes" makes bool.Parse throw: the finally block
                        // releases the mutex and the outer catch discards every value already
                        // applied.
                        Current.AutoUpdate = bool.Parse(root.Element("AutoUpdate")?.Value ?? "true");
                        Current.InstalledVersion = root.Element("InstalledVersion")?.Value ?? "0.1.0";
                        Current.UILegacyMode = bool.Parse(root.Element("UILegacyMode")?.Value ?? "false");
                        Current.UIConnectionMode = root.Element("UIConnectionMode")?.Value ?? "online";
                        Current.DevMode = bool.Parse(root.Element("DevMode")?.Value ?? "false");
                    }
                }
                finally
                {
                    _mutex.ReleaseMutex();
                }
            }
            catch
            {
                // Assigning a new object detaches anyone subscribed to the old instance's
                // PropertyChanged event.
                Current = new ClientSettings();
            }
        }
        /// <summary>
        /// Writes a snapshot of Current, replacing the whole common file. The return sits before
        /// the try block, so the finally block releases the mutex only after it was actually
        /// acquired.
        /// </summary>
        public static void SaveSettings()
        {
            // After 5 seconds without the lock nothing is saved.
            if (!_mutex.WaitOne(5000))
                return;
            try
            {
                // The directory is created, and AppPaths is applied to it, only on the first save.
                var directoryPath = Path.GetDirectoryName(_commonSettingsFilePath);
                if (directoryPath != null && !Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                    AppPaths.SecureDirectoryAccess(directoryPath);
                }
                // These element names must stay identical to the ones LoadSettings reads, or saved
                // values fall back to defaults on the next load.
                var document = new XDocument(new XDeclaration("1.0", "UTF-8", null),
                    new XElement("ClientSettings",
                        new XElement("AutoUpdate", Current.AutoUpdate),
                        new XElement("InstalledVersion", Current.InstalledVersion),
                        new XElement("UILegacyMode", Current.UILegacyMode),
                        new XElement("UIConnectionMode", Current.UIConnectionMode),
                        new XElement("DevMode", Current.DevMode)
                ));
                document.Save(_commonSettingsFilePath);
                AppPaths.SecureFileAccess(_commonSettingsFilePath);
            }
            catch { }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }
    }
}
