// The program's settings class (the designer class of Properties/Settings.settings, which the
// first commit lacks), written from its callers. AldeLor.exe.config may override any default.
namespace AldeLor.Properties {


    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AldeLor 1.0")]
        public string VERSION_DEF {
            get {
                return ((string)(this["VERSION_DEF"]));
            }
        }

        /// <summary>One sentence per TeltavikDriver.LOG member, in that order.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string />\r\n  <string>--- Addition: {0} ({1}) ---</string>\r\n  <string>--- Deletion: {0} ({1}) ---</string>\r\n  <string>--- Download: {0} ---</string>\r\n  <string>Driver finished. {0}</string>\r\n  <string>Driver finished with errors.</string>\r\n  <string>Bad data type: {0} {1}</string>\r\n  <string>Data file not found: {0}</string>\r\n  <string>Cannot read the setup file scalesetup.txt.</string>\r\n  <string>FTP error on {3} ({0}:{1}): {2}</string>\r\n  <string>FTP {0}: {1}</string>\r\n  <string>Operation not supported: give one of -u, -d or -v, a -f data type and a data file.</string>\r\n  <string>System error. {0}</string>\r\n  <string>Summary: {0} scale(s), {1}: {2} succeeded, {3} failed.</string>\r\n  <string>Summary: {0} scale(s), {1}: {2} succeeded.</string>\r\n  <string>Could not close the FTP connection.</string>\r\n  <string>No scale entry in the setup.</string>\r\n  <string>{0}: OK</string>\r\n  <string>Scale {0} busy (FTP 421), retrying.</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection LOG_SENTENCE {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["LOG_SENTENCE"]));
            }
        }

        /// <summary>The -f option values, one per TeltavikDriver.DATATYPE member, in that order.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string />\r\n  <string>ITEM</string>\r\n  <string>MENUFACT</string>\r\n  <string>BLEND</string>\r\n  <string>TARE</string>\r\n  <string>OP</string>\r\n  <string>FREE1</string>\r\n  <string>FREE2</string>\r\n  <string>FREE3</string>\r\n  <string>FREE4</string>\r\n  <string>FREE5</string>\r\n  <string>INST</string>\r\n  <string>FORMAT</string>\r\n  <string>LOGO</string>\r\n  <string>DATETIME</string>\r\n  <string>TRAN</string>\r\n  <string>ITEMDEF</string>\r\n  <string>MENUFACTDEF</string>\r\n  <string>BLENDDEF</string>\r\n  <string>TAREDEF</string>\r\n  <string>OPDEF</string>\r\n  <string>FREE1DEF</string>\r\n  <string>FREE2DEF</string>\r\n  <string>FREE3DEF</string>\r\n  <string>FREE4DEF</string>\r\n  <string>FREE5DEF</string>\r\n  <string>INSTDEF</string>\r\n  <string>TRANDEF</string>\r\n  <string>DATETIMEDEF</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection DATATYPE {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["DATATYPE"]));
            }
            set {
                this["DATATYPE"] = value;
            }
        }

        /// <summary>File name prefixes on the scale, one per FileNameMapping.FILENAME member, in that order.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>ITEM</string>\r\n  <string>ITEMECO</string>\r\n  <string>ITEMANS</string>\r\n  <string>ITEMECOANS</string>\r\n  <string>MENUFACT</string>\r\n  <string>MENUFACTECO</string>\r\n  <string>MENUFACTANS</string>\r\n  <string>MENUFACTECOANS</string>\r\n  <string>BLEND</string>\r\n  <string>FORMULAANS</string>\r\n  <string>OP</string>\r\n  <string>OPANS</string>\r\n  <string>TARE</string>\r\n  <string>TAREANS</string>\r\n  <string>FREE1</string>\r\n  <string>FREE1ANS</string>\r\n  <string>FREE2</string>\r\n  <string>FREE2ANS</string>\r\n  <string>FREE3</string>\r\n  <string>FREE3ANS</string>\r\n  <string>FREE4</string>\r\n  <string>FREE4ANS</string>\r\n  <string>FREE5</string>\r\n  <string>FREE5ANS</string>\r\n  <string>INST</string>\r\n  <string>INSTANS</string>\r\n  <string>FORMAT</string>\r\n  <string>FORMATANS</string>\r\n  <string>LOGO</string>\r\n  <string>LOGOANS</string>\r\n  <string>TRAN</string>\r\n  <string>TRANANS</string>\r\n  <string>TRANECO</string>\r\n  <string>TRANECOANS</string>\r\n  <string>DATETIME</string>\r\n  <string>DATETIMEANS</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection FILENAME {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["FILENAME"]));
            }
        }

        /// <summary>Keys of a scalesetup.txt line, in the order TeltavikDriver.StoreSetupData reads them.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>LOGFILE</string>\r\n  <string>SCALENAME</string>\r\n  <string>SCALENO</string>\r\n  <string>SCALETYPE</string>\r\n  <string>IP</string>\r\n  <string>PORT</string>\r\n  <string>USER</string>\r\n  <string>PASSWORD</string>\r\n  <string>CONNECTION_TIMEOUT</string>\r\n  <string>ANSWERCHECK_TIMEOUT</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection SETUP_DEF {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["SETUP_DEF"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("21")]
        public int PORT {
            get {
                return ((int)(this["PORT"]));
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AldeLor.log")]
        public string LOGFILENAME {
            get {
                return ((string)(this["LOGFILENAME"]));
            }
            set {
                this["LOGFILENAME"] = value;
            }
        }

        /// <summary>Milliseconds.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30000")]
        public int CONNECTION_TIMEOUT {
            get {
                return ((int)(this["CONNECTION_TIMEOUT"]));
            }
            set {
                this["CONNECTION_TIMEOUT"] = value;
            }
        }

        /// <summary>Milliseconds.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10000")]
        public int ANSWERCHECK_TIMEOUT {
            get {
                return ((int)(this["ANSWERCHECK_TIMEOUT"]));
            }
            set {
                this["ANSWERCHECK_TIMEOUT"] = value;
            }
        }

        /// <summary>Milliseconds between FTP steps.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("500")]
        public int INTERVAL {
            get {
                return ((int)(this["INTERVAL"]));
            }
        }

        /// <summary>Attempts per FTP step.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int EXCEPTION_COUNT {
            get {
                return ((int)(this["EXCEPTION_COUNT"]));
            }
        }

        /// <summary>{0} is the scale's IP address, {1} its port.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ftp://{0}:{1}/")]
        public string FTP_FOLDER {
            get {
                return ((string)(this["FTP_FOLDER"]));
            }
        }
    }
}
