/*
 * Configures an installed copy of the application from the installer's command line. Main reads
 * arguments such as UNINSTALL, BEFOREREMOVE, UPGRADE and SETUPDIR=path, then either runs an
 * uninstall, stop, upgrade or install sequence and exits, or shows the Site Options dialog. The
 * chosen setup (.set) file and language resources, COM registration of the scripting assembly, and
 * the creation, failure policy and start of the Windows services all go through cmd, sc and RegAsm
 * via ExecCommand. Static fields shared by every method hold the variant (plain, Lite, Silk)
 * detected from marker files, the service names, the visible region and language lists, and the
 * InstallData built from a setup directory. Main must fill these before any form is constructed,
 * because the constructor and the Load handler read them. A sconfig file holding TRUE marks a
 * finished configuration, and later runs use it to skip the dialog.
 */
#region Using Directives


using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Management;
using System.ServiceProcess;
using Teltavik.Slp.UI.WinControls;
using System.Collections.Generic;

#endregion


namespace SlpConfig
{
    /// <summary>
    /// This form is both the interactive dialog and the holder of all static install routines; Main
    /// decides whether an instance is shown, used invisibly for its instance methods, or never
    /// created at all.
    /// </summary>
    public class SlpConfig : Form
    {
        /// <summary>
        /// Server/Client general configuration region
        /// </summary>
        private const string ERROR_MSG = "Install failed. Refer to \"InstallResultLog.txt\" for detail.";
        /// <summary>
        /// Every error box in this class pairs this title with ERROR_MSG, which sends the user to
        /// the log that LogEvent and LogException write.
        /// </summary>
        private const string ERROR_TITLE = "Install failed";

        /// <summary> 
        /// Refer to a string of registrant
        /// </summary>
        private const string SOFTNAME = "ScaleLink Pro 5";
        /// <summary>
        /// Replaces SOFTNAME when Main detects the Silk variant; the chosen name only ever appears
        /// in log lines.
        /// </summary>
        private const string SOFTNAME_SILK = "800 Series Data Management";

        /// <summary> 
        /// Refer to a string of registrant
        /// </summary>
        private const string SERVICE_NAME = "Slp5Service";
        /// <summary>
        /// Service names come in pairs for the two variants; Main copies one pair into
        /// m_sServiceName and m_sServiceMonitorName, and every sc command and ServiceController in
        /// the class uses those copies rather than these constants.
        /// </summary>
        private const string SERVICE_NAME_SILK = "MT800Service";
        private const string SERVICEMONITOR_NAME = "Slp5ServiceMoniter";
        private const string SERVICEMONITOR_NAME_SILK = "MT800ServiceMonitor";

        /// <summary> 
        /// Refer to a Scripting name
        /// </summary>
        private static string ScriptingName
        {
            // Base name that InstallScripting and UninstallScripting hand to RegAsm with a .dll
            // suffix. It depends on m_bIsSilk, so its value is only meaningful after Main has
            // checked the marker file.
            get
            {
                if (m_bIsSilk)
                {
                    return "SlpScriptingMT";
                }
                else
                {
                    return "SlpScripting";
                }
            }
        }

        /// <summary>
        /// Setup language enumeration
        /// </summary>
        public enum SetupLanguage
        {
            /// <summary>
            /// The numeric values matter: the language combo lists visible members in this order,
            /// GetLanguageFile switches on the int value, and its fallback of 2 relies on English
            /// being the third member. A new member without a case there ends up with the base
            /// resources name and an empty culture.
            /// </summary>
            Chinese = 0,
            Chinese_Traditional,
            English,
            French,
            Spanish,
            Russian,
            Bulgarian,
            Dutch,
            Italian,
            Suomen_kieli,
            Turkish,
            Swedish,
            Thai,
            Norwegian,
            Danish,
            Vietnamese,
            Portuguese,
            ASTRA,
        };

        /// <summary>
        /// Setup region enumeration
        /// </summary>
        public enum SetupRegion
        {
            /// <summary>
            /// Member names double as setup file names: the combo shows ToString() of each visible
            /// member and GetSetupFile looks for SetupFile\&lt;name&gt;.set, prefixed Lite_ or MT_
            /// for those variants, so renaming a member breaks the file match.
            /// </summary>
            Australia = 0,
            BalticCountries,            // 1
            China,						// 2
            HongKong,					// 3
            Hungary,					// 4
            Indonesia, 					// 5
            Malaysia,					// 6
            WesternEurope,				// 7 
            NZ,							// 8
            Philippines,				// 9	
            Singapore, 					// 10	
            SouthAfrica,				// 11
            SouthAmerica,				// 12	
            Taiwan,						// 13
            Thailand,					// 14	
            USA,						// 15	
            Canada,						// 16
            EasternEurope,              // 17
            Cyrille,                    // 18
            Greece,                     // 19
            Turkey,                     // 20
            Mexico,                     // 21
            India,                      // 22
            Argentine,                  // 23
            Finland,                    // 24
            Vietnam,                    // 25
            Arabia,                     // 26
            Cambodia,                   // 27

            /// <summary>
            /// Sentinel one past the last standard region, 28 by implicit numbering;
            /// IsAvailableRegion keeps only members below it in the plain variant, and the Silk
            /// variant lists only two regions, so USAGlobe at 101 is never offered.
            /// </summary>
            StandardRegion_End,
            
            // additional OGS'
            USAGlobe = 101,

        };

        private System.Windows.Forms.Button buttonOk;
        private Teltavik.Slp.UI.WinControls.GroupBoxEx groupGeneral;
        private Teltavik.Slp.UI.WinControls.LabelEx label3;
        /// <summary>
        /// Items in comboLanguage and comboRegion line up one to one with m_nVisibleLanguageList
        /// and m_nVisibleRegionList; the only extra item is the previous-installation entry the
        /// Load handler may append to comboRegion.
        /// </summary>
        private Teltavik.Slp.UI.WinControls.ComboBoxEx comboLanguage;
        private Teltavik.Slp.UI.WinControls.ComboBoxEx comboRegion;
        /// <summary>
        /// Region and language variables
        /// </summary>
        private static string m_sRegion = string.Empty;
        /// <summary>
        /// Region and language requested by the setup data, set in Main for Lite installs and by
        /// InitSetup after the ini loads, and read only by SilentInstall. m_sRegion may hold either
        /// a region name or a path to a .set file; SilentInstall tells them apart with File.Exists.
        /// </summary>
        private static string m_sLanguage = string.Empty;

        /// <summary>
        /// Filled once by Main before any form exists; the constructor builds the combos from these
        /// lists, and the handlers turn a combo index back into an enum value by indexing into
        /// them.
        /// </summary>
        public static List<SetupRegion> m_nVisibleRegionList = new List<SetupRegion>();
        public static List<SetupLanguage> m_nVisibleLanguageList = new List<SetupLanguage>();

        /// <summary>
        /// Install setup
        /// </summary>
        private static InstallData m_InstallData = null;

        /// <summary>
        /// When License File does not exist
        /// </summary>
        private static bool m_bIsLite = false;

        /// <summary>
        /// MT800 or not
        /// </summary>
        private static bool m_bIsSilk = false;

        /// <summary>
        /// Application name
        /// </summary>
        private static string m_sSoftName = SOFTNAME;
        private static string m_sServiceName = SERVICE_NAME;
        private static string m_sServiceMonitorName = SERVICEMONITOR_NAME;

        /// <summary>
        /// Timer to close by SilentInstall
        /// </summary>
        private System.Windows.Forms.Timer timer1 = new System.Windows.Forms.Timer();
        private System.Windows.Forms.RadioButton radioUseDefSetup;
        private System.Windows.Forms.RadioButton radioSelectSetup;
        private System.Windows.Forms.Button buttonSelSetup;
        private Teltavik.Slp.UI.WinControls.LabelEx labelEx1;
        private System.Windows.Forms.TextBox textSetupFile;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Fills both combos from the visible lists in list order, showing underscores as spaces,
        /// so Suomen_kieli appears as "Suomen kieli". GetLanguageFile later matches on this display
        /// text, so the two must stay in step, and the lists must already be populated by Main.
        /// </summary>
        public SlpConfig()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Setup Language
            comboLanguage.Items.Clear();
            foreach (SetupLanguage language in m_nVisibleLanguageList)
            {
                comboLanguage.Items.Add(language.ToString().Replace("_", " "));
            }

            // Setup Configration
            comboRegion.Items.Clear();
            foreach (SetupRegion region in m_nVisibleRegionList)
            {
                comboRegion.Items.Add(region.ToString().Replace("_", " "));
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOk = new System.Windows.Forms.Button();
            this.groupGeneral = new Teltavik.Slp.UI.WinControls.GroupBoxEx();
            this.labelEx1 = new Teltavik.Slp.UI.WinControls.LabelEx();
            this.radioUseDefSetup = new System.Windows.Forms.RadioButton();
            this.label3 = new Teltavik.Slp.UI.WinControls.LabelEx();
            this.comboLanguage = new Teltavik.Slp.UI.WinControls.ComboBoxEx();
            this.comboRegion = new Teltavik.Slp.UI.WinControls.ComboBoxEx();
            this.radioSelectSetup = new System.Windows.Forms.RadioButton();
            this.buttonSelSetup = new System.Windows.Forms.Button();
            this.textSetupFile = new System.Windows.Forms.TextBox();
            this.groupGeneral.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonOk.Location = new System.Drawing.Point(205, 196);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(64, 21);
            this.buttonOk.TabIndex = 0;
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // groupGeneral
            // 
            this.groupGeneral.Controls.Add(this.labelEx1);
            this.groupGeneral.Controls.Add(this.radioUseDefSetup);
            this.groupGeneral.Controls.Add(this.label3);
            this.groupGeneral.Controls.Add(this.comboLanguage);
            this.groupGeneral.Controls.Add(this.comboRegion);
            this.groupGeneral.Controls.Add(this.radioSelectSetup);
            this.groupGeneral.Controls.Add(this.buttonSelSetup);
            this.groupGeneral.Controls.Add(this.textSetupFile);
            this.groupGeneral.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupGeneral.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupGeneral.Location = new System.Drawing.Point(0, 0);
            this.groupGeneral.Name = "groupGeneral";
            this.groupGeneral.Size = new System.Drawing.Size(460, 190);
            this.groupGeneral.TabIndex = 13;
            this.groupGeneral.TabStop = false;
            // 
            // labelEx1
            // 
            this.labelEx1.BackColor = System.Drawing.Color.NavajoWhite;
            this.labelEx1.BaseColor = System.Drawing.Color.MidnightBlue;
            this.labelEx1.DrawPattern = Teltavik.Slp.UI.WinControls.LabelBase.DrawPatterns.Gradation;
            this.labelEx1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelEx1.ForeColor = System.Drawing.Color.White;
            this.labelEx1.HighlightColor = System.Drawing.Color.AliceBlue;
            this.labelEx1.ImageSize = new System.Drawing.Size(0, 0);
            this.labelEx1.KeynoteColor = System.Drawing.Color.MidnightBlue;
            this.labelEx1.Location = new System.Drawing.Point(20, 125);
            this.labelEx1.Name = "labelEx1";
            this.labelEx1.NormalMessage = null;
            this.labelEx1.Size = new System.Drawing.Size(413, 22);
            this.labelEx1.TabIndex = 22;
            this.labelEx1.Text = "Select Language for your site:";
            this.labelEx1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // radioUseDefSetup
            // 
            this.radioUseDefSetup.AutoSize = true;
            this.radioUseDefSetup.Checked = true;
            this.radioUseDefSetup.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioUseDefSetup.Location = new System.Drawing.Point(20, 50);
            this.radioUseDefSetup.Name = "radioUseDefSetup";
            this.radioUseDefSetup.Size = new System.Drawing.Size(136, 18);
            this.radioUseDefSetup.TabIndex = 21;
            this.radioUseDefSetup.TabStop = true;
            this.radioUseDefSetup.Text = "Use Default Setup";
            this.radioUseDefSetup.CheckedChanged += new System.EventHandler(this.radioUseDefSetup_CheckedChanged);
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.NavajoWhite;
            this.label3.BaseColor = System.Drawing.Color.MidnightBlue;
            this.label3.DrawPattern = Teltavik.Slp.UI.WinControls.LabelBase.DrawPatterns.Gradation;
            this.label3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.HighlightColor = System.Drawing.Color.AliceBlue;
            this.label3.ImageSize = new System.Drawing.Size(0, 0);
            this.label3.KeynoteColor = System.Drawing.Color.MidnightBlue;
            this.label3.Location = new System.Drawing.Point(20, 20);
            this.label3.Name = "label3";
            this.label3.NormalMessage = null;
            this.label3.Size = new System.Drawing.Size(413, 22);
            this.label3.TabIndex = 14;
            this.label3.Text = "Select the appropriate settings for your site:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // comboLanguage
            // 
            this.comboLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboLanguage.Location = new System.Drawing.Point(172, 157);
            this.comboLanguage.Name = "comboLanguage";
            this.comboLanguage.Size = new System.Drawing.Size(261, 22);
            this.comboLanguage.TabIndex = 13;
            this.comboLanguage.SelectedIndexChanged += new System.EventHandler(this.comboLanguage_SelectedIndexChanged);
            // 
            // comboRegion
            // 
            this.comboRegion.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.comboRegion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboRegion.Location = new System.Drawing.Point(172, 50);
            this.comboRegion.Name = "comboRegion";
            this.comboRegion.Size = new System.Drawing.Size(261, 23);
            this.comboRegion.TabIndex = 11;
            this.comboRegion.SelectedIndexChanged += new System.EventHandler(this.comboRegion_SelectedIndexChanged);
            // 
            // radioSelectSetup
            // 
            this.radioSelectSetup.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioSelectSetup.Location = new System.Drawing.Point(20, 82);
            this.radioSelectSetup.Name = "radioSelectSetup";
            this.radioSelectSetup.Size = new System.Drawing.Size(133, 21);
            this.radioSelectSetup.TabIndex = 21;
            this.radioSelectSetup.Text = "Select Setup File";
            this.radioSelectSetup.CheckedChanged += new System.EventHandler(this.radioSelectSetup_CheckedChanged);
            // 
            // buttonSelSetup
            // 
            this.buttonSelSetup.Location = new System.Drawing.Point(393, 82);
            this.buttonSelSetup.Name = "buttonSelSetup";
            this.buttonSelSetup.Size = new System.Drawing.Size(40, 23);
            this.buttonSelSetup.TabIndex = 17;
            this.buttonSelSetup.Text = "...";
            this.buttonSelSetup.Click += new System.EventHandler(this.buttonSelSetup_Click);
            // 
            // textSetupFile
            // 
            this.textSetupFile.Location = new System.Drawing.Point(172, 82);
            this.textSetupFile.Name = "textSetupFile";
            this.textSetupFile.Size = new System.Drawing.Size(217, 22);
            this.textSetupFile.TabIndex = 16;
            // 
            // SlpConfig
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(460, 229);
            this.ControlBox = false;
            this.Controls.Add(this.groupGeneral);
            this.Controls.Add(this.buttonOk);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SlpConfig";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Site Options";
            this.Load += new System.EventHandler(this.SlpConfig_Load);
            this.groupGeneral.ResumeLayout(false);
            this.groupGeneral.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #region Setup function

        // -------------------------------------------------------------------
        // @Method     : Entry Point to Server/Client
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : String[] args [in] Parameters
        // @Return     : None
        // -------------------------------------------------------------------
        [STAThread]
        static void Main(string[] args)
        {
            // Variant detection has to come first: the marker files beside the executable set
            // m_bIsLite and m_bIsSilk, and the service names, ScriptingName, IsAvailableLanguage
            // and IsAvailableRegion all depend on them. Any exception in this block is ignored and
            // the defaults stay.
            try
            {
                m_bIsLite = System.IO.File.Exists(Path.Combine(Application.StartupPath, "FirstTime.slp"));
                m_bIsSilk = System.IO.File.Exists(Path.Combine(Application.StartupPath, "800SeriesSoftwareHelp.chm"));
                if (m_bIsSilk)
                {
                    m_sSoftName = SOFTNAME_SILK;
                    m_sServiceName = SERVICE_NAME_SILK;
                    m_sServiceMonitorName = SERVICEMONITOR_NAME_SILK;
                }
                else
                {
                    m_sSoftName = SOFTNAME;
                    m_sServiceName = SERVICE_NAME;
                    m_sServiceMonitorName = SERVICEMONITOR_NAME;
                }
                // Lite is independent of the Silk test, so a Lite install of the Silk variant logs
                // under the Silk name with " Lite" appended.
                if (m_bIsLite) m_sSoftName += " Lite";
                // InitSetup writes Init*.slp files only for values the setup data supplies, so
                // clearing all five at every start keeps values from an earlier run from surviving
                // into this one; DeleteFile ignores files that are not there.
                DeleteFile(Path.Combine(Application.StartupPath, "InitInstallPath.slp"));
                DeleteFile(Path.Combine(Application.StartupPath, "InitLogo.slp"));
                DeleteFile(Path.Combine(Application.StartupPath, "InitLabelFormatLibrary.slp"));
                DeleteFile(Path.Combine(Application.StartupPath, "InitDbFilePath.slp"));
                DeleteFile(Path.Combine(Application.StartupPath, "InitDbRestorePath.slp"));
            }
            catch
            {
            }
            // Setup Language
            foreach (SetupLanguage language in Enum.GetValues(typeof(SetupLanguage)))
            {
                // Enum order is kept, so in the plain variant the list holds every member and a
                // combo index equals the enum value; in the Silk variant only English survives, at
                // index 0.
                if (IsAvailableLanguage(language))
                {
                    m_nVisibleLanguageList.Add(language);
                }
            }
            // Setup Configration
            foreach (SetupRegion region in Enum.GetValues(typeof(SetupRegion)))
            {
                // Plain variant: Australia through Cambodia, indexes equal to enum values 0 to 27.
                // Silk variant: WesternEurope and USA at indexes 0 and 1.
                if (IsAvailableRegion(region))
                {
                    m_nVisibleRegionList.Add(region);
                }
            }

            // Set by an UPGRADE argument; since arguments are handled in order it only changes a
            // later SETUPDIR, but it decides the path taken after the loop in both branches.
            bool bUpgrade = false;

            // The presence of the LanguageFile folder selects the server/client sequence; without
            // it only the client steps run, which register the scripting assembly and set the
            // config flag but create no services and copy no setup or language files.
            if (Directory.Exists(Application.StartupPath + "\\LanguageFile"))   // Server/Client
            {
                LogEvent("===== Start SlpConfig.exe (Server/Client Settings) =====");

                foreach (string argument in args)
                {
                    string argName = string.Empty;
                    string argValue = string.Empty;

                    // Splits NAME=value at the first '='. An argument with no '=' (IndexOf -1) or
                    // one starting with it (IndexOf 0) is taken whole as the name. Example:
                    // "SETUPDIR=D:\Setup" gives name SETUPDIR and value D:\Setup, while "=x"
                    // becomes a name that matches no case.
                    if (argument.IndexOf("=") <= 0)
                    {
                        argName = argument;
                    }
                    else
                    {
                        argName = argument.Substring(0, argument.IndexOf("="));
                        argValue = argument.Substring(argument.IndexOf("=") + 1);
                    }

                    // Names are compared trimmed and upper-cased, so "setupdir" also works; names
                    // matching no case are ignored.
                    switch (argName.ToUpper().Trim())
                    {
                        case "UNINSTALL":
                            // Each uninstall step catches and logs its own errors, so one failed
                            // step does not stop the later ones; anything still thrown is
                            // swallowed and Main just returns.
                            try
                            {
                                LogEvent("===== Start SlpConfig.exe (Server/Client Settings) =====");
                                LogEvent(string.Format("Uninstall {0}.", m_sSoftName));
                                // The current Setup.ser and the Transfer ini files are saved as
                                // "from previous installation" copies before COM registration and
                                // services are removed, so a later install can offer the old setup
                                // again.
                                BackupSetup();
                                BackupTransferIni();
                                UninstallScripting();
                                UninstallService();
                                DeleteFiles();
                                LogEvent("===== End SlpConfig.exe (Server/Client Settings) =====");
                                Application.Exit();
                                return;
                            }
                            catch
                            {
                            }
                            return;
                        // Only stops the running services (see StopServices) and exits; the
                        // services stay registered.
                        case "BEFOREREMOVE":
                            LogEvent(string.Format("Before remove {0}.", m_sSoftName));
                            StopServices();
                            LogEvent("===== End SlpConfig.exe (Server/Client Settings) =====");
                            Application.Exit();
                            return;
                        case "UPGRADE":
                            // UPGRADE defers its work to after the loop, so it combines with other
                            // arguments; placed before SETUPDIR it also keeps InstallData from
                            // being created.
                            bUpgrade = true;
                            break;
                        case "SETUPDIR":
                            // With UPGRADE seen earlier, m_InstallData stays null, so InitSetup
                            // returns at once and logs stay in the Logs folder, while
                            // CopyImagesAndFiles still runs. Example: "UPGRADE SETUPDIR=D:\S"
                            // copies the images only, whereas "SETUPDIR=D:\S UPGRADE" also loads
                            // the setup data.
                            if (!bUpgrade)
                            {
                                m_InstallData = new InstallData(argValue.Trim(), m_bIsLite, m_bIsSilk);
                                if (m_bIsLite)
                                {
                                    // For Lite installs region and language are taken from
                                    // InstallData right away, so SilentInstall has values even
                                    // when InitSetup finds no ini file.
                                    m_sRegion = m_InstallData.m_sCountry;
                                    m_sLanguage = m_InstallData.m_sLanguage;
                                }
                            }
                            InitSetup();
                            CopyImagesAndFiles(argValue.Trim());
                            break;
                    }
                }
                // An upgrade keeps the existing services and configuration: the COM registration
                // is renewed around UpgradeResources, which refreshes installed resources files
                // and starts the services, then the failure policy is reapplied and the host
                // launched. sconfig is not consulted, so the dialog does not appear on upgrade.
                if (bUpgrade)
                {
                    LogEvent(string.Format("Upgrade {0}.", m_sSoftName));
                    UninstallScripting();
                    UpgradeResources();
                    InstallScripting();
                    string strResults = string.Empty;
                    if (!m_bIsSilk)
                    {
                        LogEvent("Change TeltavikIndicatorSocketDirver startup");
                        // Plain variant only: switches the third, demand-start service that
                        // InstallService creates from the Indicator folder to manual start; sc
                        // requires the space after "start=".
                        ExecCommand("/c sc config DalleZo start= demand", ref strResults);
                    }
                    ChangeServiceFailureSetting();
                    AutoStart();
                    LogEvent("===== End SlpConfig.exe (Server/Client Settings) =====");
                    Application.Exit();
                    return;
                }
                LogEvent(string.Format("Install {0}.", m_sSoftName));
                // A readable sconfig holding TRUE means this copy was configured before, so the
                // dialog is skipped. When sconfig is missing, GetConfigFlag logs the failure,
                // shows the error box and returns false, and the dialog opens.
                if (GetConfigFlag())
                {
                    LogEvent("===== End SlpConfig.exe (Server/Client Settings) =====");
                    Application.Exit();
                    return;
                }
                // Blocks until the form closes, either after OK is pressed or, on the silent
                // route, when the timer started by SilentInstall fires.
                Application.Run(new SlpConfig());
                LogEvent("===== End SlpConfig.exe (Server/Client Settings) =====");
            }
            else // Client
            {
                LogEvent("===== Start SlpConfig.exe (Client Settings) =====");

                #region Client
                foreach (string argument in args)
                {
                    string argName = string.Empty;
                    string argValue = string.Empty;

                    if (argument.IndexOf("=") <= 0)
                    {
                        argName = argument;
                    }
                    else
                    {
                        argName = argument.Substring(0, argument.IndexOf("="));
                        argValue = argument.Substring(argument.IndexOf("=") + 1);
                    }

                    switch (argName.ToUpper().Trim())
                    {
                        case "UNINSTALL":
                            try
                            {
                                LogEvent(string.Format("Uninstall {0}.", m_sSoftName));
                                UninstallScripting();
                                DeleteFiles();
                                LogEvent("===== End SlpConfig.exe (Client Settings) =====");
                                Application.Exit();
                                return;
                            }
                            catch
                            {
                            }
                            return;
                        case "UPGRADE":
                            bUpgrade = true;
                            break;
                        case "SETUPDIR":
                            // Unlike the server/client branch, the client builds InstallData here
                            // even after UPGRADE and never calls InitSetup, so m_sRegion and
                            // m_sLanguage are not loaded from the ini.
                            m_InstallData = new InstallData(argValue.Trim(), m_bIsLite, m_bIsSilk);
                            CopyImagesAndFiles(argValue.Trim());
                            break;
                    }
                }

                LogEvent("===== Start SlpConfig.exe (Client Settings) =====");

                // Already configured: an upgrade only re-registers the scripting assembly, and a
                // plain rerun does nothing further.
                if (GetConfigFlag()) // setting by Silent mode
                {
                    if (bUpgrade)
                    {
                        LogEvent(string.Format("Upgrade {0}.", m_sSoftName));
                        UninstallScripting();
                        InstallScripting();
                    }
                    LogEvent("===== End SlpConfig.exe (Client Settings) =====");
                    Application.Exit();
                    return;
                }
                if (bUpgrade)
                {
                    LogEvent(string.Format("Upgrade {0}.", m_sSoftName));
                    UninstallScripting();
                }
                else
                {
                    LogEvent(string.Format("Install {0}.", m_sSoftName));
                }
                // Runs for fresh installs and for upgrades of an unconfigured client alike; for an
                // upgrade the old registration was removed just above.
                InstallScripting();

                try
                {
                    // The form is created only to reach its instance methods and is never shown;
                    // the using block disposes it after Close.
                    using (SlpConfig sc = new SlpConfig())
                    {
                        // Setup file settings
                        sc.ChangeFolderPopedom();
                        // Writing TRUE makes the next client run take the configured branch above.
                        sc.SetConfigFlag("TRUE");

                        sc.Close();
                    }

                    LogEvent("===== End SlpConfig.exe (Client Settings) =====");
                }
                catch (Exception ioe)
                {
                    LogEvent("OnOK-1 error: ");
                    LogException(ioe);
                    MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
                #endregion
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Log output (Path: Application.StartupPath\Logs\InstallResultLog.txt")
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : string sMsg [in] sResult message
        // @Return     : None
        // -------------------------------------------------------------------
        private static void LogEvent(string sMsg)
        {
            // Log dir path
            string sPath = Path.Combine(Application.StartupPath,"Logs");
            // Once SETUPDIR has produced InstallData with a setup directory, the log moves there,
            // so the first lines of a run land in Logs under the program folder and later ones in
            // the setup directory.
            if (m_InstallData != null && !string.IsNullOrEmpty(m_InstallData.m_sSetupDir))
            {
                sPath = m_InstallData.m_sSetupDir;
            }
            
            DateTime now = DateTime.Now;

            try
            {
                if (!Directory.Exists(sPath))
                    Directory.CreateDirectory(sPath);

                // The file is opened in Append mode for each message and shared for reading, so
                // lines already written stay on disk if the process later fails. Any error, such
                // as an unwritable folder, is swallowed, so logging does not interrupt the caller.
                using (FileStream fs = new FileStream(sPath + "\\InstallResultLog.txt",
                    FileMode.Append, FileAccess.Write, FileShare.Read))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        // "G" is the general date with long time in the current culture, so
                        // timestamps follow the machine's regional format.
                        sw.WriteLine( now.ToString("G") + " " + sMsg );
                    }
                }
            }
            catch
            {
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Log output (Path: Application.StartupPath\Logs\InstallResultLog.txt")
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : Exception e [in] Exception to log
        // @Return     : None
        // -------------------------------------------------------------------
        private static void LogException(Exception e)
        {
            // Log dir path
            string sPath = Path.Combine(Application.StartupPath, "Logs");
            // Same location rule as LogEvent, so a message and the exception that follows it end
            // up in one file.
            if (m_InstallData != null && !string.IsNullOrEmpty(m_InstallData.m_sSetupDir))
            {
                sPath = m_InstallData.m_sSetupDir;
            }

            DateTime now = DateTime.Now;
            string sMessage = string.Empty;

            try
            {
                if (!Directory.Exists(sPath))
                    Directory.CreateDirectory(sPath);

                using (FileStream fs = new FileStream(sPath + "\\InstallResultLog.txt",
                    FileMode.Append, FileAccess.Write, FileShare.Read))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        // Writes two lines under one timestamp: the exception's source and
                        // message, then its full stack trace.
                        sMessage += string.Format("Exception occured in {0} : {1}", e.Source, e.Message);
                        sw.WriteLine(now.ToString("G") + " " + sMessage);
                        sw.WriteLine(now.ToString("G") + " " + e.StackTrace);
                    }
                }
            }
            catch
            {
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Backup of Old Setup File 
        // -------------------------------------------------------------------
        // @Date       : 2005/04/25
        // @RefDocment :
        // @Param      : None
        // @Return     : None
        // -------------------------------------------------------------------
        private static void BackupSetup()
        {
            // Setup.ser in the program folder is the active setup. It is copied, overwriting an
            // older backup, to the name the Load handler looks for and offers as "Setup from
            // previous installation"; GetSetupFile deletes that copy once a setup has been
            // applied.
            string sSetupPath = Application.StartupPath + "\\Setup.ser";
            string sSetupDirPath = Application.StartupPath + "\\SetupFile";
            string sCopyDestPath = Application.StartupPath + "\\SetupFile\\Setup from previous installation.set";

            try
            {
                // Copy Setup.ser
                if (File.Exists(sSetupPath))
                {
                    if (!Directory.Exists(sSetupDirPath))
                    {
                        Directory.CreateDirectory(sSetupDirPath);
                    }
                    File.Copy(sSetupPath, sCopyDestPath, true);
                }
            }
            catch (Exception ioe)
            {
                LogEvent("BackupSetup error: ");
                LogException(ioe);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Setup File "SetupFile"
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : None
        // @Return     : None
        // -------------------------------------------------------------------
        private void SelectSetupFile()
        {
            string InitialDir = Application.StartupPath;

            // Choosing a file only fills textSetupFile; nothing is copied until OK, where
            // GetSetupFile uses it if the path still exists. Cancelling leaves the text unchanged.
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.Filter = "Setup Files (*.set)|*.set";
            ofd.FileName = "*.set";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                textSetupFile.Text = ofd.FileName;
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Refresh Buttons
        // -------------------------------------------------------------------
        // @Date       : 2005/05/26
        // @RefDocment : 
        // @Param      : None
        // @Return     : None
        // -------------------------------------------------------------------
        private void RefreshButtons()
        {
            // The radio buttons select one of two sources, a file path or a region; the language
            // combo stays enabled in both, and buttonOk_Click falls back to the region text when
            // file mode is off or its file is missing.
            if (radioUseDefSetup.Checked)
            {
                textSetupFile.Enabled = false;
                buttonSelSetup.Enabled = false;

                comboRegion.Enabled = true;
            }
            else
            {
                textSetupFile.Enabled = true;
                buttonSelSetup.Enabled = true;

                comboRegion.Enabled = false;
            }
        }

        #endregion



        #region Events

        // -------------------------------------------------------------------
        // @Method     : Load the dialog
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : Object sender [in]	This dialog
        //             : EventArgs e   [in]	Parameters
        // @Return     : None
        // -------------------------------------------------------------------
        private void SlpConfig_Load(object sender, System.EventArgs e)
        {
            // Keeps the dialog above other non-topmost windows for as long as it is open.
            TopMost = true;

            string sBackupPath = Application.StartupPath + "\\SetupFile\\Setup from previous installation.set";

            RefreshButtons();

            #region serch default path file
            // DefaultPath.txt is rewritten with the program folder on every load, before any
            // choice is made; GetSetupFile removes it again when the previous-installation setup
            // is picked.
            CreateDefaultPathFile();
            #endregion

            // The backup exists only if an uninstall ran BackupSetup and no install since has
            // consumed it. It is appended after all regions and preselected, which puts it at
            // index Count of the visible region list.
            if (File.Exists(sBackupPath))
            {
                comboRegion.Items.Add("Setup from previous installation");
                comboRegion.SelectedIndex = comboRegion.Items.Count - 1;
            }
            else
            {
                // USA is the default; IndexOf gives -1 when the variant hides it, and index 0 is
                // used instead. Setting SelectedIndex raises comboRegion_SelectedIndexChanged,
                // which may change the language.
                comboRegion.SelectedIndex = m_nVisibleRegionList.IndexOf(SetupRegion.USA);
                if (comboRegion.SelectedIndex < 0)
                {
                    comboRegion.SelectedIndex = 0;
                }
            }

            // The language is set after the region, so at load English, or the first visible
            // language, replaces whatever the region handler chose.
            comboLanguage.SelectedIndex = m_nVisibleLanguageList.IndexOf(SetupLanguage.English);
            if (comboLanguage.SelectedIndex < 0)
            {
                comboLanguage.SelectedIndex = 0;
            }

            // Centres the button horizontally: for a form width of 466 and the button's 64, Left =
            // 233 - 32 = 201.
            buttonOk.Left = Width / 2 - buttonOk.Width / 2;

            // Only non-Lite runs without setup data, or with install type 0, show the dialog; Lite
            // installs and other install types take the silent route below.
            if (!m_bIsLite)
            {
                if (m_InstallData == null || m_InstallData.m_nInstallType == 0)
                {
                    Visible = true;
                    ShowInTaskbar = true;
                    return;
                }
            }

            // Shrinking the form to zero size keeps it out of sight while SilentInstall runs from
            // inside the Load event.
            Size = new System.Drawing.Size(0, 0);

            // The timer is enabled only at the end of SilentInstall; its first tick, half a second
            // later, closes the form.
            timer1.Interval = 500;

            timer1.Tick += new System.EventHandler(timer1_Tick);

            SilentInstall();
        }


        // -------------------------------------------------------------------
        // @Method     : Close of application(after the install end)
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : Object sender [in]	This dialog
        //             : EventArgs e   [in]	Parameters
        // @Return     : None
        // -------------------------------------------------------------------
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // Closing the form ends Application.Run in Main, which then writes its own end line.
            LogEvent("===== End SlpConfig.exe =====");
            Close();
        }


        // -------------------------------------------------------------------
        // @Method     : Pushed [OK] button
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : Object sender [in]	This dialog
        //             : EventArgs e   [in]	Parameters
        // @Return     : None
        // -------------------------------------------------------------------
        private void buttonOk_Click(object sender, System.EventArgs e)
        {
            // The configuration steps share one try: a throw from ChangeFolderPopedom or WriteFile
            // skips the remaining ones, though GetSetupFile, GetLanguageFile and SetConfigFlag
            // catch their own errors. Either way the COM, service and start steps below still run.
            try
            {
                // Setup file settings
                ChangeFolderPopedom();
                // Falls back to the region text whenever the chosen file has gone, even in file
                // mode. The region text can also be the previous-installation entry, whose text
                // equals the backup file's base name, so GetSetupFile finds it in SetupFile.
                if (radioSelectSetup.Checked && File.Exists(textSetupFile.Text))
                {
                    GetSetupFile(true, textSetupFile.Text);
                }
                else
                {
                    GetSetupFile(false, comboRegion.Text);
                }
                
                // Passes display text such as "Chinese Traditional"; GetLanguageFile maps it back
                // through the visible list.
                GetLanguageFile(comboLanguage.Text);
                SetConfigFlag("TRUE");

                // The interactive route records the program folder as the install path.
                WriteFile("InitInstallPath.slp", Application.StartupPath);
            }
            catch (Exception ioe)
            {
                LogEvent("OnOK-1 error: ");
                LogException(ioe);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            // Install functions.
            Cursor = Cursors.WaitCursor;
            // Install steps run in this order: COM registration, service creation (recreating
            // existing services), restart-on-failure policy, launch of SlpServerHost.exe, then
            // start of any stopped services.
            InstallScripting();
            InstallService();
            ChangeServiceFailureSetting();
            AutoStart();
            StartServices();
            Cursor = Cursors.Default;

            // Close this
            LogEvent("===== End SlpConfig.exe =====");
            Close();
        }


        // -------------------------------------------------------------------
        // @Method     : Change Popdelom
        // -------------------------------------------------------------------
        // @Date       : 2005/02/03
        // @RefDocment :
        // @Param      : None
        // @Return     : None
        // -------------------------------------------------------------------
        private void ChangeFolderPopedom()
        {
            // The new Allow Modify rule for the local Users group is added to the folder's
            // existing ACL, not replacing it, and written back with SetAccessControl. Any failure,
            // for example lacking the right to change permissions, is ignored without a log line.
            string sPath = Application.StartupPath;

            try
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(sPath);
                System.Security.AccessControl.DirectorySecurity ds = di.GetAccessControl();
                // Users may add files here and in the subfolders (settings, work files, logs), but
                // get no right on the installed files, so the executables cannot be replaced.
                System.Security.AccessControl.FileSystemAccessRule fsar =
                    new System.Security.AccessControl.FileSystemAccessRule(
                    "Users",
                    System.Security.AccessControl.FileSystemRights.Modify,
                    System.Security.AccessControl.InheritanceFlags.ContainerInherit,
                    System.Security.AccessControl.PropagationFlags.None,
                    System.Security.AccessControl.AccessControlType.Allow);

                ds.AddAccessRule(fsar);

                di.SetAccessControl(ds);
            }
            catch { }

        }


        // -------------------------------------------------------------------
        // @Method     : Server Start
        // -------------------------------------------------------------------
        // @Date       : 2005/03/09
        // @RefDocment :
        // @Param      : None
        // @Return     : None
        // -------------------------------------------------------------------
        private static void AutoStart()
        {
            // Launches SlpServerHost.exe from the program folder without waiting for it; a failure
            // to start it is logged and reported.
            try
            {
                Process.Start(Application.StartupPath + "\\SlpServerHost.exe");
            }
            catch (Exception e)
            {
                LogEvent("AutoStart error: ");
                LogException(e);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Getting SetupFile  
        //             : bIsSetupFilePath [in] Setup File Path
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : None
        // @Return     : None
        // -------------------------------------------------------------------
        private void GetSetupFile(bool bIsSetupFilePath, string value)
        {

            // Ends by copying one file to Setup.ser: the given path, a matching .set from
            // SetupFile, or the variant default. In name mode the variant prefix is added first,
            // so Silk with "USA" looks for MT_USA.set and Lite with "USA" for Lite_USA.set,
            // comparing base names case-insensitively.
            bool bIsGetSetupFile = false;

            try
            {
                string sSetupDirPath = Application.StartupPath + "\\SetupFile";
                string sCopyDestPath = Application.StartupPath + "\\Setup.ser";

                if (bIsSetupFilePath)
                {
                    // A path that no longer exists is not an error here; it leaves bIsGetSetupFile
                    // false and the default below is copied.
                    if (File.Exists(value))
                    {
                        LogEvent("Set setup file \"" + Path.GetFileName(value) + "\".");
                        File.Copy(value, sCopyDestPath, true);
                        bIsGetSetupFile = true;
                    }
                }
                else
                {
                    if (m_bIsLite)
                    {
                        value = "Lite_" + value;
                    }
                    else if (m_bIsSilk)
                    {
                        value = "MT_" + value;
                    }
                    string sKindPath = "*.set";
                    // Throws when the SetupFile folder is missing, which jumps to the catch
                    // without any default being copied.
                    string[] FilePath = System.IO.Directory.GetFiles(sSetupDirPath, sKindPath);

                    foreach (string path in FilePath)
                    {
                        if (Path.GetFileNameWithoutExtension(path).ToUpper() == value.ToUpper())
                        {
                            if (value.ToUpper() == "Setup from previous installation".ToUpper())
                            {
                                // If you set 'Setup from previous installation', Initial DB will be copied from installing path.
                                DeleteFile(Application.StartupPath + "\\DefaultPath.txt");
                            }
                            LogEvent("Set setup file \"" + Path.GetFileName(path) + "\".");
                            File.Copy(path, sCopyDestPath, true);
                            bIsGetSetupFile = true;
                            break;
                        }
                    }
                }
                // Defaults per variant are Lite_USA.set, MT_USA.set, or SetupFile\Setup.ser for
                // the plain variant; if that default is missing as well, File.Copy throws and the
                // catch reports it.
                if (!bIsGetSetupFile)
                {
                    if (m_bIsLite)
                    {
                        LogEvent("Not found setup file. Set default setup file \"Lite_USA.set\".");
                        File.Copy(sSetupDirPath + "\\Lite_USA.set", sCopyDestPath, true);
                    }
                    else if (m_bIsSilk)
                    {
                        LogEvent("Not found setup file. Set default setup file \"MT_USA.set\".");
                        File.Copy(sSetupDirPath + "\\MT_USA.set", sCopyDestPath, true);
                    }
                    else
                    {
                        LogEvent("Not found setup file. Set default setup file \"Setup.ser\".");
                        File.Copy(sSetupDirPath + "\\Setup.ser", sCopyDestPath, true);
                    }
                }
                // Deleting the previous-installation backup after the copy means it is offered
                // once only; the next Load no longer lists it.
                string sSetupFilrPath = Application.StartupPath + "\\SetupFile\\Setup from previous installation.set";

                //install to new path
                if (File.Exists(sSetupFilrPath))
                {
                    DeleteFile(sSetupFilrPath);
                }
            }
            catch (Exception ioe)
            {
                LogEvent("GetSetupFile error: ");
                LogException(ioe);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Copu language file
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : SelectedItem [in]	Select item
        // @Return     : None
        // -------------------------------------------------------------------
        private void GetLanguageFile(string sLanguage)
        {
            // Builds a resources file name from a variant prefix (slp or mt) and a culture suffix,
            // copies that file from LanguageFile next to the program, and writes the culture code
            // to Language.slp. Example: "Suomen kieli" maps to Suomen_kieli, so slp.FI.resources
            // is copied and "fi" written.
            string sResource = "slp";
            if (m_bIsSilk)
            {
                sResource = "mt";
            }
            string sLanguageDirPath = Application.StartupPath + "\\LanguageFile";
            string sOrgname = sResource + ".resources";
            string Language = "";
            FileStream fs = null;
            StreamWriter sw = null;

            try
            {
                // Fallback used when the text matches no combo item; the value is English's
                // position in SetupLanguage.
                int iLanguageIndex = 2; // English
                int icomboitems = comboLanguage.Items.Count;
                for (int i = 0; i < icomboitems; i++)
                {
                    if (comboLanguage.Items[i].ToString().ToUpper() == sLanguage.ToUpper())
                    {
						// Combo item i was built from list entry i, so the list returns the right
						// enum value even when the Silk variant hides languages.
						iLanguageIndex = ((int)m_nVisibleLanguageList[i]);
                        break;
                    }
                }

				switch(iLanguageIndex)
                {
                    case ((int)SetupLanguage.Chinese):
                        sOrgname = sResource + ".zh-CN.resources";
                        Language = "zh-CN";
                        break;
                    case ((int)SetupLanguage.English):
                        sOrgname = sResource + ".resources";
                        // English writes an empty line to Language.slp, meaning no culture suffix.
                        Language = "";
                        break;
                    case ((int)SetupLanguage.French):
                        sOrgname = sResource + ".FR.resources";
                        Language = "fr";
                        break;
                    case ((int)SetupLanguage.Chinese_Traditional):
                        sOrgname = sResource + ".zh-TW.resources";
                        Language = "zh-TW";
                        break;
                    case ((int)SetupLanguage.Spanish):
                        sOrgname = sResource + ".ES.resources";
                        Language = "es";
                        break;
                    case ((int)SetupLanguage.Russian):
                        sOrgname = sResource + ".RU.resources";
                        Language = "ru";
                        break;
                    case ((int)SetupLanguage.Bulgarian):
                        sOrgname = sResource + ".bg.resources";
                        Language = "bg";
                        break;
                    case ((int)SetupLanguage.Dutch):
                        sOrgname = sResource + ".nl.resources";
                        Language = "nl";
                        break;
                    case ((int)SetupLanguage.Italian):
                        sOrgname = sResource + ".It.resources";
                        Language = "it";
                        break;
                    case ((int)SetupLanguage.Suomen_kieli):
                        sOrgname = sResource + ".FI.resources";
                        Language = "fi";
                        break;
                    case ((int)SetupLanguage.Turkish):
                        sOrgname = sResource + ".TR.resources";
                        Language = "tr";
                        break;
                    case ((int)SetupLanguage.Swedish):
                        sOrgname = sResource + ".sv-SE.resources";
                        Language = "sv-SE";
                        break;
                    case ((int)SetupLanguage.Thai):
                        sOrgname = sResource + ".TH.resources";
                        Language = "th";
                        break;
                    case ((int)SetupLanguage.Norwegian):
                        sOrgname = sResource + ".NO.resources";
                        Language = "no";
                        break;
                    case ((int)SetupLanguage.Danish):
                        sOrgname = sResource + ".DA.resources";
                        Language = "da";
                        break;
                    case ((int)SetupLanguage.Vietnamese):
                        sOrgname = sResource + ".VI.resources";
                        Language = "vi";
                        break;
                    case ((int)SetupLanguage.Portuguese):
                        sOrgname = sResource + ".PT.resources";
                        Language = "pt";
                        break;
                    case ((int)SetupLanguage.ASTRA):
                        sOrgname = sResource + ".en-tt.resources";
                        Language = "en-tt";
                        break;
                }

                //Copy language file.
                if (File.Exists(sLanguageDirPath + "\\" + sOrgname))
                {
                    // When the culture file is missing, the else branch copies the base resources
                    // instead, yet Language.slp still receives the selected culture code.
                    LogEvent("Selected language \"" + sLanguage + "\". Set resources file \"" + sOrgname + "\".");
                    File.Copy(sLanguageDirPath + "\\" + sOrgname, Application.StartupPath + "\\" + sOrgname, true);
                }
                else
                {
                    // Default resources are set if relative file is not found.
                    LogEvent("Not found language. Set default resources file \"" + sResource + ".resources\".");
                    File.Copy(sLanguageDirPath + "\\" + sResource + ".resources", Application.StartupPath + "\\" + sResource + ".resources", true);
                }
                // FileMode.Create replaces Language.slp; a failed copy above jumps to the catch,
                // so in that case Language.slp is not rewritten. The finally block closes writer
                // and stream either way.
                fs = new FileStream(Application.StartupPath + "\\Language.slp", FileMode.Create, FileAccess.Write, FileShare.Read);
                sw = new StreamWriter(fs, System.Text.Encoding.Default);
                sw.WriteLine(Language);
            }
            catch (Exception ioe)
            {
                LogEvent("GetLanguageFile error: ");
                LogException(ioe);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            finally
            {
                if (sw != null)
                    sw.Close();
                if (fs != null)
                    fs.Close();
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Write the configuration flag to sconfig
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : sFlag [in] TRUE
        // @Return     : None
        // -------------------------------------------------------------------
        private void SetConfigFlag(string sFlag)
        {
            // Overwrites sconfig (append is false) with the single line given; GetConfigFlag reads
            // only that first line.
            string sPath = Application.StartupPath + "\\sconfig";
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(sPath, false, System.Text.Encoding.Default);
                sw.WriteLine(sFlag);
            }
            catch (Exception ioe)
            {
                LogEvent("SetConfigFlag error: ");
                LogException(ioe);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            finally
            {
                if (sw != null)	sw.Close();
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Reads the configure flag in sconfig 
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : None
        // @result     : toSilentMode [out]	True / False(Default)
        // -------------------------------------------------------------------
        private static bool GetConfigFlag()
        {
            // Returns true only when the first line, trimmed, equals TRUE in any case. A missing
            // file throws, and an empty file makes ReadLine return null, which throws on Trim;
            // both are logged, shown in the error box, and yield false.
            string sPath = Application.StartupPath + "\\sconfig";
            StreamReader sr = null;
            Boolean toSilentMode = false; /// default false (no silent mode)

            try
            {
                sr = new StreamReader(sPath, System.Text.Encoding.Default);
                toSilentMode = (sr.ReadLine().Trim().ToUpper() == "TRUE");
            }
            catch (Exception ioe)
            {
                LogEvent("GetConfigFlag error: ");
                LogException(ioe);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            finally
            {
                if (sr != null)
                    sr.Close();
            }

            return toSilentMode;
        }


        // -------------------------------------------------------------------
        // @Method     : When selected the region, set the language
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : Object sender [in]	This dialog
        //             : EventArgs e	[in]	Parameters
        // @Return     : None
        // -------------------------------------------------------------------
        private void comboRegion_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Picks a language for the chosen region and keeps the current one when the target
            // language is hidden (IndexOf -1). The previous-installation entry sits at index
            // Count, outside the list, so nRegionIndex stays -1 and the default case selects
            // English.
            int nLanguageIndex = -1;

            int nRegionIndex = -1;
            if (comboRegion.SelectedIndex < m_nVisibleRegionList.Count)
            {
                nRegionIndex = (int)m_nVisibleRegionList[comboRegion.SelectedIndex];
            }

            switch (nRegionIndex)
            {
                case (int)SetupRegion.China:
                    nLanguageIndex = m_nVisibleLanguageList.IndexOf(SetupLanguage.Chinese);
                    break;
                case (int)SetupRegion.Taiwan:
                    nLanguageIndex = m_nVisibleLanguageList.IndexOf(SetupLanguage.Chinese_Traditional);
                    break;
                case (int)SetupRegion.EasternEurope:
                    // Eastern Europe keeps Bulgarian if it is already selected and otherwise
                    // switches to English. This pairs with comboLanguage_SelectedIndexChanged,
                    // which moves the region to Eastern Europe when Bulgarian is chosen;
                    // re-entering here then leaves the language alone, so the two handlers settle.
                    if (comboLanguage.SelectedIndex != m_nVisibleLanguageList.IndexOf(SetupLanguage.Bulgarian))
                    {
                        nLanguageIndex = m_nVisibleLanguageList.IndexOf(SetupLanguage.English);
                    }
                    break;
                case (int)SetupRegion.Mexico:
                case (int)SetupRegion.Argentine:
                    nLanguageIndex = m_nVisibleLanguageList.IndexOf(SetupLanguage.Spanish);
                    break;
                case (int)SetupRegion.Finland:
                    nLanguageIndex = m_nVisibleLanguageList.IndexOf(SetupLanguage.Suomen_kieli);
                    break;
                case (int)SetupRegion.Turkey:
                    nLanguageIndex = m_nVisibleLanguageList.IndexOf(SetupLanguage.Turkish);
                    break;
                case (int)SetupRegion.Thailand:
                    nLanguageIndex = m_nVisibleLanguageList.IndexOf(SetupLanguage.Thai);
                    break;
                case (int)SetupRegion.Vietnam:
                    nLanguageIndex = m_nVisibleLanguageList.IndexOf(SetupLanguage.Vietnamese);
                    break;
                default:
                    nLanguageIndex = m_nVisibleLanguageList.IndexOf(SetupLanguage.English);
                    break;
            }

            if (nLanguageIndex != -1)
            {
                comboLanguage.SelectedIndex = nLanguageIndex;
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Button Enabled Change depending on selection
        // -------------------------------------------------------------------
        // @Date       : 2005/05/19
        // @RefDocment : 
        // @Param      : Object sender [in] This dialog
        //             : EventArgs e	[in] Parameters
        // @Return     : None
        // -------------------------------------------------------------------
        private void radioUseDefSetup_CheckedChanged(object sender, System.EventArgs e)
        {
            // Each radio button raises its own CheckedChanged when its state flips, so both
            // handlers refresh the enabled controls.
            RefreshButtons();
        }


        // -------------------------------------------------------------------
        // @Method     : Button Enabled Change depending on selection
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment : 
        // @Param      : Object sender [in]	This dialog
        //             : EventArgs e	[in]	Parameters
        // @Return     : None
        // -------------------------------------------------------------------
        private void radioSelectSetup_CheckedChanged(object sender, System.EventArgs e)
        {
            RefreshButtons();

            // Switching to file mode with an empty path opens the file dialog at once; a path
            // already entered is kept.
            if ((radioSelectSetup.Checked) && (textSetupFile.Text == ""))
            {
                SelectSetupFile();
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Pushed [...] button which right on [Select Setup File]
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : Object sender [in]	This dialog
        //             : EventArgs e	[in]	Parameters
        // @Return     : None
        // -------------------------------------------------------------------
        private void buttonSelSetup_Click(object sender, System.EventArgs e)
        {
            SelectSetupFile();
        }


        /// <summary>
        /// Compares the raw combo index with Bulgarian's enum value (6) and selects the region by
        /// EasternEurope's enum value (17); these equal combo indexes in the plain variant, where
        /// both lists hold every member in enum order. In the Silk variant the only language index
        /// is 0, so the branch is not taken.
        /// </summary>
        private void comboLanguage_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            //Check the language set.
            if (comboLanguage.SelectedIndex == (int)SetupLanguage.Bulgarian)
            {
                comboRegion.SelectedIndex = (int)SetupRegion.EasternEurope;
            }
        }


        /// <summary>
        /// Renames every ini in Transfer to a backup name, so Port.ini becomes "Port from previous
        /// installation.ini", replacing an older backup after clearing its read-only flag. Files
        /// that already carry the suffix are skipped, so a second uninstall does not stack
        /// suffixes; a failure ends the loop and is reported once.
        /// </summary>
        static void BackupTransferIni()
        {
            string sDirPath = Path.Combine(Application.StartupPath, "Transfer");
            try
            {
                if (Directory.Exists(sDirPath))
                {
                    foreach (string file in Directory.GetFiles(sDirPath, "*.ini"))
                    {
                        if (!file.EndsWith(" from previous installation.ini"))
                        {
                            string dst = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + " from previous installation.ini");
                            if (File.Exists(dst))
                            {
                                FileInfo fi = new FileInfo(dst);
                                if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                                {
                                    fi.Attributes = FileAttributes.Normal;
                                }
                                fi.Delete();
                            }
                            File.Move(file, dst);
                        }
                    }
                }
            }
            catch (Exception ioe)
            {
                LogEvent("BackupTransferIni error: ");
                LogException(ioe);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Silent Install
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : None
        // @Return     : None
        // -------------------------------------------------------------------
        public void SilentInstall()
        {
            // Finally set minimized window
            try
            {
                // Setup file settings
                CreateDefaultPathFile();
                // Follows the same steps as buttonOk_Click but takes region and language from
                // m_sRegion and m_sLanguage instead of the combos. If both are empty, GetSetupFile
                // falls back to the variant default and GetLanguageFile to English.
                ChangeFolderPopedom();
                if (File.Exists(m_sRegion))
                {
                    GetSetupFile(true, m_sRegion);
                }
                else
                {
                    GetSetupFile(false, m_sRegion);
                }
                GetLanguageFile(m_sLanguage);
                SetConfigFlag("TRUE");
            }
            catch (Exception ioe)
            {
                LogEvent("OnOK-1 error: ");
                LogException(ioe);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            InstallScripting();
            InstallService();
            ChangeServiceFailureSetting();
            AutoStart();
            StartServices();

            // Enabling the timer last means the form closes one interval after every step has
            // finished; it stays zero-sized meanwhile.
            timer1.Enabled = true;
        }
        #endregion

        /// <summary>
        /// Deletes and recreates DefaultPath.txt holding the program folder; with the old file
        /// gone, the append-mode writer leaves exactly one line. There is no catch here, so errors
        /// reach the Load handler or SilentInstall's catch.
        /// </summary>
        private void CreateDefaultPathFile()
        {
            #region serch default path file
            string sPath = Application.StartupPath + "\\DefaultPath.txt";

            if (File.Exists(sPath))
                DeleteFile(sPath);

            using (StreamWriter sw = new StreamWriter(sPath, true))
                sw.WriteLine(Application.StartupPath);
            #endregion
        }

        // -------------------------------------------------------------------
        // @Method     : Install Scripting
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : None
        // @Return     : None
        // -------------------------------------------------------------------
        private static void InstallScripting()
        {
            string strResults = string.Empty;

            try
            {
                LogEvent(string.Format("COM Install {0}", ScriptingName));
                // Runs the .NET 4 RegAsm from a fixed path under C:\Windows with /tlb, which
                // registers the assembly for COM and exports and registers a type library.
                // ExecCommand catches its own errors, so a RegAsm failure shows up only as its
                // output in the log.
                ExecCommand("/c C:\\Windows\\Microsoft.NET\\Framework\\v4.0.30319\\RegAsm.exe \"" + Application.StartupPath + "\\" + ScriptingName + ".dll\" /tlb", ref strResults);
            }
            catch (Exception ioe)
            {
                LogEvent(string.Format("Install {0} failed: ", ScriptingName));
                LogException(ioe);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }


        // -------------------------------------------------------------------
        // @Method     : UnInstall Scripting
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : None
        // @Return     : None
        // -------------------------------------------------------------------
        private static void UninstallScripting()
        {
            string strResults = string.Empty;

            try
            {
                LogEvent(string.Format("COM Uninstall {0}", ScriptingName));
                // Unregisters with both the .NET 4 and the .NET 2 RegAsm, so a registration made
                // by either tool is removed; a tool that is not installed only yields a failed
                // command in the log.
                ExecCommand("/c C:\\Windows\\Microsoft.NET\\Framework\\v4.0.30319\\RegAsm.exe \"" + Application.StartupPath + "\\" + ScriptingName + ".dll\" /u", ref strResults);
                LogEvent(string.Format("COM Uninstall {0}", ScriptingName));
                ExecCommand("/c C:\\Windows\\Microsoft.NET\\Framework\\v2.0.50727\\RegAsm.exe \"" + Application.StartupPath + "\\" + ScriptingName + ".dll\" /u", ref strResults);
            }
            catch (Exception ioe)
            {
                LogEvent(string.Format("Uninstall {0} failed: ", ScriptingName));
                LogException(ioe);
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Install Service
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : None
        // @Return     : None
        // -------------------------------------------------------------------
        private static void InstallService()
        {
            string strCommand = string.Empty;
            string strResults = string.Empty;

            try
            {
                // Reading ServiceHandle throws when no service of that name exists, so inst_flg is
                // true only for an installed service. In that case all services are stopped and
                // deleted first, since sc create cannot create a service under an existing name.
                bool inst_flg = false;
                //check whether service is being installed or not (04/26/2005)
                using (ServiceController scCheck = new ServiceController(m_sServiceName))
                {
                    try
                    {
                        if (scCheck.ServiceHandle != null)
                        {
                            inst_flg = true;
                        }
                    }
                    catch { }
                }


                //there is a possibility of being in the service
                if (inst_flg)
                {
                    //uninstall and reinstall it (04/26/2005)
                    UninstallService();
                }

                LogEvent(string.Format("Service Install {0}", m_sServiceName));
                // Each service is created with automatic start and a quoted binPath so folder
                // names with spaces work. The executables are the same for both variants and only
                // the service names differ; the third, demand-start service exists only in the
                // plain variant.
                ExecCommand("/c sc create " + m_sServiceName + " start= auto binPath= \"" + Application.StartupPath + "\\" + "SlpService.exe\"", ref strResults);
                LogEvent(string.Format("Service Install {0}", m_sServiceMonitorName));
                ExecCommand("/c sc create " + m_sServiceMonitorName + " start= auto binPath= \"" + Application.StartupPath + "\\" + "SlpServiceMoniter.exe\"", ref strResults);
                if (!m_bIsSilk)
                {
                    LogEvent("Service Install DalleZo");
                    ExecCommand("/c sc create DalleZo start= demand binPath= \"" + Application.StartupPath + "\\" + "Indicator\\DalleZo.exe\"", ref strResults);
                }
            }
            catch (Exception ioe)
            {
                LogEvent("Service start failed: ");
                LogException(ioe);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }


        // -------------------------------------------------------------------
        // @Method     : UnInstall Service
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : None
        // @Result     : None
        // -------------------------------------------------------------------
        private static void UninstallService()
        {
            string strCommand = string.Empty;
            string strResults = string.Empty;

            try
            {
                LogEvent(string.Format("Service Uninstall {0}", m_sServiceName));
                // Each service is stopped before it is deleted; sc errors such as a service that
                // is not running or not installed appear in the log but do not stop the sequence.
                ExecCommand("/c sc stop " + m_sServiceName, ref strResults);
                ExecCommand("/c sc delete " + m_sServiceName, ref strResults);
                LogEvent(string.Format("Service Uninstall {0}", m_sServiceMonitorName));
                ExecCommand("/c sc stop " + m_sServiceMonitorName, ref strResults);
                ExecCommand("/c sc delete " + m_sServiceMonitorName, ref strResults);
                if (!m_bIsSilk)
                {
                    LogEvent("Service Uninstall DalleZo");
                    ExecCommand("/c sc stop DalleZo", ref strResults);
                    ExecCommand("/c sc delete DalleZo", ref strResults);
                }
            }
            catch (Exception ioe)
            {
                LogEvent("Service uninstall failed: ");
                LogException(ioe);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }


        // -------------------------------------------------------------------
        // @Method     : CommandExec (ComSpec)
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : string strCommand [in] Command Line
        //             : ref string strResults [out] Command Line standard out
        // @Return     : Result
        // -------------------------------------------------------------------
        private static void ExecCommand(string strCommand, ref string strResults)
        {
            // Setup the process we are going to start and execute the command
            ProcessStartInfo Psi = new ProcessStartInfo();
            // Runs the arguments through the command interpreter named by ComSpec, falling back to
            // the usual cmd.exe path, with no window. Standard output is read to the end before
            // WaitForExit, since waiting first could block once the output pipe fills. Standard
            // error is not redirected, so only stdout reaches strResults and the log.
            try
            {
                // Obtain the name of the command file processor (CMD, COMMAND, etc.)
                string cmdfileprocessor = System.Environment.GetEnvironmentVariable("ComSpec");
                if (string.IsNullOrEmpty(cmdfileprocessor))
                {
                    cmdfileprocessor = "C:\\WINDOWS\\system32\\cmd.exe";
                }
                Psi.FileName = cmdfileprocessor;

                // Setup the argument that CMD or COMMAND receives that tells it to
                // perform the desired command and exit
                Psi.RedirectStandardInput = true;
                Psi.RedirectStandardOutput = true;
                Psi.UseShellExecute = false;
                Psi.CreateNoWindow = true;
                Psi.Arguments = strCommand;

                // Start the process and wait until it exits, which should happen immediately.
                using (Process HullProcess = Process.Start(Psi))
                {
                    strResults = HullProcess.StandardOutput.ReadToEnd();
                    HullProcess.WaitForExit();
                }
                LogEvent(string.Format("[command]= {0}, [result]= {1}", strCommand, strResults));
            }
            catch (Exception ioe)
            {
                // On failure strResults keeps its earlier value, and the caller learns of it only
                // through the log and the error box.
                LogEvent("PsiFileName: " + Psi.FileName);

                LogEvent("ExecCommand: " + ioe.StackTrace);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Reads SetupIni data
        // -------------------------------------------------------------------
        // @Date       : 2005/05/23
        // @RefDocment :
        // @Param      : None
        // @Return     : None
        // -------------------------------------------------------------------
        private static void InitSetup()
        {
            // Applies the setup directory's ini: loads it, logs the values, copies region and
            // language into the statics for SilentInstall, and for Lite or custom installs writes
            // the Init*.slp files and copies extra files. Without InstallData or an existing ini
            // file it does nothing.
            if (m_InstallData == null || !File.Exists(m_InstallData.m_sIniPath))
            {
                return;
            }

            // load ini file
            LogEvent("Load " + Path.GetFileName(m_InstallData.m_sIniPath) + ".");
            try
            {
                m_InstallData.LoadIniData();
                if (!m_bIsLite)
                {
                    LogEvent("  [Install Type] = " + m_InstallData.m_nInstallType.ToString());
                }
                LogEvent("  [Country] = " + m_InstallData.m_sCountry);
                LogEvent("  [Language] = " + m_InstallData.m_sLanguage);
                LogEvent("  [Label Format Library File] = " + m_InstallData.m_sLibraryPath);
                if (!m_bIsLite)
                {
                    LogEvent("  [Logo] = " + m_InstallData.m_sLogoName);
                    LogEvent("  [Database File] = " + m_InstallData.m_sDbPath);
                    LogEvent("  [Initial Database] = " + m_InstallData.m_sInitDbPath);
                    LogEvent("  [File Copy Path] = " + m_InstallData.m_sCopyDestDir);
                }
            }
            catch (Exception e)
            {
                LogEvent("Load ini file failed: ");
                LogException(e);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                // A load failure returns here, so the later steps never work from half-read values
                // and m_sRegion and m_sLanguage keep their previous contents.
                return;
            }

            // set regional init data
            {
                m_sRegion = m_InstallData.m_sCountry;
                m_sLanguage = m_InstallData.m_sLanguage;
            }

            // is normal install select
            if (m_InstallData.m_nInstallType == 0 && !m_bIsLite)
            {
                return;
            }

            // confirm custum install funtions.
            try
            {
                // copy init file
                if (!string.IsNullOrEmpty(m_InstallData.m_sInstallPath))
                {
                    // Each Init*.slp file is written only when its value is set; since Main
                    // deleted them all at start, a missing file means the setup data gave no
                    // value.
                    WriteFile("InitInstallPath.slp", m_InstallData.m_sInstallPath);
                }
                if (!string.IsNullOrEmpty(m_InstallData.m_sLogoName))
                {
                    // The logo is copied from the setup directory when present, while InitLogo.slp
                    // is written with the program-folder path whether or not the source existed.
                    if (File.Exists(Path.Combine(m_InstallData.m_sSetupDir, m_InstallData.m_sLogoName)))
                    {
                        File.Copy(Path.Combine(m_InstallData.m_sSetupDir, m_InstallData.m_sLogoName), Path.Combine(Application.StartupPath, m_InstallData.m_sLogoName), true);
                    }
                    WriteFile("InitLogo.slp", Path.Combine(Application.StartupPath, m_InstallData.m_sLogoName));
                }
                if (!string.IsNullOrEmpty(m_InstallData.m_sLibraryPath))
                {
                    // The library value is combined with the setup directory, so a relative value
                    // is resolved there; Path.Combine returns a rooted second argument unchanged.
                    WriteFile("InitLabelFormatLibrary.slp", Path.Combine(m_InstallData.m_sSetupDir, m_InstallData.m_sLibraryPath));
                }
                if (!string.IsNullOrEmpty(m_InstallData.m_sDbPath))
                {
                    WriteFile("InitDbFilePath.slp", m_InstallData.m_sDbPath);
                }
                if (!string.IsNullOrEmpty(m_InstallData.m_sInitDbPath))
                {
                    WriteFile("InitDbRestorePath.slp", m_InstallData.m_sInitDbPath);
                }
            }
            catch (Exception e)
            {
                LogEvent("Copy init file failed: ");
                LogException(e);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            // copy other files
            try
            {
                string dirPath = Path.Combine(m_InstallData.m_sSetupDir, "CopyFiles");
                if (Directory.Exists(dirPath))
                {
                    // CopyFile returns -1 per failed file, so any failure makes the sum negative
                    // and produces a single error box after the loop; two failures out of five
                    // give -2. The destination folder is created on the first file if missing.
                    int iRes = 0;
                    foreach (string file in Directory.GetFiles(dirPath))
                    {
                        if (!Directory.Exists(m_InstallData.m_sCopyDestDir))
                        {
                            Directory.CreateDirectory(m_InstallData.m_sCopyDestDir);
                        }
						iRes += CopyFile(file, Path.Combine(m_InstallData.m_sCopyDestDir, Path.GetFileName(file)), true);
                    }
                    if (iRes < 0)
                    {
                        MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    }
                }
            }
            catch (Exception e)
            {
                LogEvent("Copy files failed: ");
                LogException(e);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Copy additional image file
        // -------------------------------------------------------------------
        // @Date       : 2005/05/23
        // @RefDocment :
        // @Param      : sSetupDirPath [in] Setup directory path
        // @Return     : None
        // -------------------------------------------------------------------
        private static void CopyImagesAndFiles(string sSetupDirPath)
        {
            // Copies optional branding from the setup directory: WebSiteUrlPath.txt becomes
            // WebSiteUrlPath.slp, and four images from UserLoginImages keep their names. With
            // bCheckExists false a missing source is skipped silently and only copy errors count;
            // DeleteFiles removes the same five targets on uninstall.
            if (string.IsNullOrEmpty(sSetupDirPath) || !Directory.Exists(sSetupDirPath))
            {
                return;
            }
            // User login image file
            int iRes = 0;
            try
            {
                string dirPath = Path.Combine(sSetupDirPath, "UserLoginImages");
                iRes += CopyFile(Path.Combine(sSetupDirPath, "WebSiteUrlPath.txt"), Path.Combine(Application.StartupPath, "WebSiteUrlPath.slp"), false);
                iRes += CopyFile(Path.Combine(dirPath, "SlpMainLogin.bmp"), Path.Combine(Application.StartupPath, "SlpMainLogin.bmp"), false);
                iRes += CopyFile(Path.Combine(dirPath, "SlpSetupUtilLogin.bmp"), Path.Combine(Application.StartupPath, "SlpSetupUtilLogin.bmp"), false);
                iRes += CopyFile(Path.Combine(dirPath, "SlpMainteUtilLogin.bmp"), Path.Combine(Application.StartupPath, "SlpMainteUtilLogin.bmp"), false);
                iRes += CopyFile(Path.Combine(dirPath, "AboutLogo.png"), Path.Combine(Application.StartupPath, "AboutLogo.png"), false);
                if (iRes < 0)
                {
                    MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }
            catch (Exception e)
            {
                LogEvent("Copy files failed: ");
                LogException(e);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }


        // -------------------------------------------------------------------
        // @Method     : write text to file
        // -------------------------------------------------------------------
        // @Date       : 2005/05/23
        // @RefDocment :
        // @Param      : sFileName [in] file name
        //             : sText [in] file data
        // @Return     : None
        // -------------------------------------------------------------------
        private static void WriteFile(string sFileName, string sText)
        {
            // Creates or truncates the file in the program folder and writes one line in the
            // system's default ANSI code page. Errors are not caught here and reach the caller's
            // handler.
            using (FileStream fs = new FileStream(Path.Combine(Application.StartupPath, sFileName), FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default))
                {
                    sw.WriteLine(sText);
                }
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Stop Service 
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : None
        // @Return     : None
        // -------------------------------------------------------------------
        private static void StopServices()
        {
            try
            {
                // Stops the main service first and waits, with no timeout, until it reports
                // Stopped. If the main service cannot be queried, for example because it is not
                // installed, the outer catch reports it and the monitor and third service are left
                // untouched; errors for those two are swallowed by the inner catch.
                using (ServiceController scSla5Service = new ServiceController(m_sServiceName))
                {
                    if (scSla5Service.Status != ServiceControllerStatus.Stopped)
                    {
                        scSla5Service.Stop();
                        scSla5Service.WaitForStatus(ServiceControllerStatus.Stopped);
                        LogEvent("Service Stop " + m_sServiceName + ": Success");
                    }
                }
                try
                {
                    using (ServiceController scSla5Moniter = new ServiceController(m_sServiceMonitorName))
                    {
                        if (scSla5Moniter.Status != ServiceControllerStatus.Stopped)
                        {
                            scSla5Moniter.Stop();
                            scSla5Moniter.WaitForStatus(ServiceControllerStatus.Stopped);
                            LogEvent("Service Stop " + m_sServiceMonitorName + ": Success");
                        }
                    }
                    if (!m_bIsSilk)
                    {
                        using (ServiceController scDalleZo = new ServiceController("DalleZo"))
                        {
                            if (scDalleZo.Status != ServiceControllerStatus.Stopped)
                            {
                                scDalleZo.Stop();
                                scDalleZo.WaitForStatus(ServiceControllerStatus.Stopped);
                                LogEvent("Service Stop DalleZo: Success");
                            }
                        }
                    }
                }
                catch { }
            }
            catch (Exception ioe)
            {
                LogEvent("Service stop failed: ");
                LogException(ioe);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Start Service
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : None
        // @Return     : None
        // -------------------------------------------------------------------
        private static void StartServices()
        {
            try
            {
                // Starts each service only when it is Stopped and waits, with no timeout, until it
                // reports Running. Errors on the main service go to the outer catch, which reports
                // them and skips the rest; errors on the monitor and third service are ignored.
                using (ServiceController scSla5Service = new ServiceController(m_sServiceName))
                {
                    if (scSla5Service != null)
                    {
                        if (scSla5Service.Status.Equals(ServiceControllerStatus.Stopped))
                        {
                            scSla5Service.Start();
                            scSla5Service.WaitForStatus(ServiceControllerStatus.Running);
                            LogEvent("Service Start " + m_sServiceName + ": Success");
                        }
                    }
                }
                try
                {
                    using (ServiceController scSla5Moniter = new ServiceController(m_sServiceMonitorName))
                    {
                        if (scSla5Moniter != null && scSla5Moniter.Status == ServiceControllerStatus.Stopped)
                        {
                            scSla5Moniter.Start();
                            scSla5Moniter.WaitForStatus(ServiceControllerStatus.Running);
                            LogEvent("Service Start " + m_sServiceMonitorName + ": Success");
                        }
                    }
                    if (!m_bIsSilk)
                    {
                        using (ServiceController scDalleZo = new ServiceController("DalleZo"))
                        {
                            if (scDalleZo != null && scDalleZo.Status == ServiceControllerStatus.Stopped)
                            {
                                scDalleZo.Start();
                                scDalleZo.WaitForStatus(ServiceControllerStatus.Running);
                                LogEvent("Service Start DalleZo: Success");
                            }
                        }
                    }
                }
                catch { }
            }
            catch (Exception ioe)
            {
                LogEvent("Service start failed: ");
                LogException(ioe);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }


        // -------------------------------------------------------------------
        // @Method     : Upgrade Resources
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : None
        // @Return     : None
        // -------------------------------------------------------------------
        private static void UpgradeResources()
        {
            string desFile = string.Empty;
            string srcPath = Path.Combine(Application.StartupPath, "LanguageFile");
            // Refreshes only resources files already beside the program, overwriting each from the
            // same-named copy in LanguageFile, so the language chosen at install carries over to
            // the upgrade. Each file has its own try, so one failure does not stop the rest; the
            // services are started at the end.
            foreach (string resFile in Directory.GetFiles(Application.StartupPath, "*.resources"))
            {
                desFile = Path.Combine(srcPath, Path.GetFileName(resFile));
                try
                {
                    if (File.Exists(desFile))
                    {
                        LogEvent("Copy Resources file. (" + desFile + ")");
                        File.Copy(desFile, resFile, true);
                    }
                }

                catch (Exception ioe)
                {
                    LogEvent("Copy Resources file failed: ");
                    LogException(ioe);
                    MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }
            StartServices();
        }


        // -------------------------------------------------------------------
        // @Method     : DeleteFile
        // -------------------------------------------------------------------
        // @Date       : 2005/01/06
        // @RefDocment :
        // @Param      : None
        // @Return     : None
        // -------------------------------------------------------------------
        private static void DeleteFiles()
        {
            try
            {
                // Removes the five files CopyImagesAndFiles may have placed; DeleteFile ignores
                // any that are missing.
                DeleteFile(Path.Combine(Application.StartupPath, "SlpMainLogin.bmp"));
                DeleteFile(Path.Combine(Application.StartupPath, "SlpSetupUtilLogin.bmp"));
                DeleteFile(Path.Combine(Application.StartupPath, "SlpMainteUtilLogin.bmp"));
                DeleteFile(Path.Combine(Application.StartupPath, "AboutLogo.png"));
                DeleteFile(Path.Combine(Application.StartupPath, "WebSiteUrlPath.slp"));
            }
            catch { }
        }

        /// <summary>
        /// Clears a read-only flag first, because FileInfo.Delete fails on read-only files, then
        /// deletes; a missing file and every error are silently ignored.
        /// </summary>
        private static void DeleteFile(string srcFilePath)
        {
            try
            {
                FileInfo fi = new FileInfo(srcFilePath);
                if (fi.Exists)
                {
                    if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        fi.Attributes = FileAttributes.Normal;
                    }
                    fi.Delete();
                }
            }
            catch { }
        }

		/// <summary>
		/// Returns 0 when the copy succeeded or the source is missing and -1 when copying threw, so
		/// callers can sum the results. bCheckExists only decides whether a missing source gets a
		/// log line; an existing target is overwritten.
		/// </summary>
		private static int CopyFile(string sSrcPath, string sDestPath, bool bCheckExists)
		{
			try
			{
				if (File.Exists(sSrcPath))
				{
                    LogEvent("File Copy: " + sSrcPath);
					File.Copy(sSrcPath, sDestPath, true);
				}
				else if (bCheckExists)
				{
					LogEvent("Copy file failed. file not found: " + sSrcPath);
				}
				return 0;
			}
			catch (Exception ioe)
			{
				LogEvent("Copy file failed: " + sSrcPath);
				LogException(ioe);
				return -1;
			}
		}

		/// <summary>
		/// The Silk variant offers English only and the plain variant every member; the result
		/// depends on m_bIsSilk, so it must be called after Main's detection.
		/// </summary>
		public static bool IsAvailableLanguage(SetupLanguage language)
		{
			bool bRet = false;
			if (m_bIsSilk)
			{
				if (language == SetupLanguage.English)
				{
					bRet = true;
				}
			}
			else
			{
				bRet = true;
			}
			return bRet;
		}

		/// <summary>
		/// The Silk variant offers WesternEurope and USA; otherwise every member below
		/// StandardRegion_End, which drops the sentinel itself and USAGlobe (101).
		/// </summary>
		public static bool IsAvailableRegion(SetupRegion region)
		{
			bool bRet = false;
			if (m_bIsSilk)
			{
				if (region == SetupRegion.WesternEurope || region == SetupRegion.USA)
				{
					bRet = true;
				}
			}
			else
			{
				if(region<SetupRegion.StandardRegion_End)
					bRet=true;
			}
			return bRet;
		}

        /// <summary>
        /// Sets the main and monitor services to restart on each of the first three failures after
        /// 180000 ms (three minutes), resetting the failure count after 900 seconds without
        /// failures; the third service keeps its own settings.
        /// </summary>
        public static void ChangeServiceFailureSetting()
        {
            try
            {
                string strCommand = string.Empty;
                string strResults = string.Empty;
                ExecCommand("/c sc failure " + m_sServiceName + " reset= 900 actions= restart/180000/restart/180000/restart/180000", ref strResults);
                ExecCommand("/c sc failure " + m_sServiceMonitorName + " reset= 900 actions= restart/180000/restart/180000/restart/180000", ref strResults);
            }
            catch (Exception ioe)
            {
                LogEvent("Service [failure] setting failed: ");
                LogException(ioe);
                MessageBox.Show(ERROR_MSG, ERROR_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
    }
}
