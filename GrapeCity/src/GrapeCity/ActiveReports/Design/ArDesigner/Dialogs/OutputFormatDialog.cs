/*
 * Lets a user build an output format string for a report control by choosing a category and its
 * settings, and shows a live sample of the result. Every control event goes to
 * FormatChangedFromUI, which builds a working format from the current category, marks it dirty and
 * refreshes the sample. The reverse path is FormatString's setter, which parses a given format
 * back into a category and control selections through UpdateUIForFormatString. The shared
 * isUpdatingUI flag mutes the event path while code moves controls itself. OK and Apply copy the
 * working format into FormatString only when it is dirty. Currency choices come from the specific
 * cultures CultureInfo reports, and the format lists and number defaults come from an XML settings
 * resource.
 */
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.JpCalendar;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Viewer.Win;
using Microsoft.VisualBasic;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	using VbaFormat = GrapeCity.Enterprise.Data.VisualBasicReplacement.Strings;

    /// <summary>
    /// A fixed dialog form whose controls are the single source for the category and the number
    /// options. The format is held as two strings: the committed FormatString and the working
    /// curFormat.
    /// </summary>
    internal class OutputFormatDialog : System.Windows.Forms.Form
    {
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Committed value exposed by FormatString; it changes only through that property's setter.
        /// </summary>
        private string formatString = null;
        /// <summary>
        /// Position of the matched entry in formatsDate, set when a format is recognised as a date
        /// format.
        /// </summary>
        private int dateIndex = 0;
        /// <summary>
        /// Specific cultures in the same order as the items of cboSymbol, so a combo index is also
        /// an index into this array.
        /// </summary>
        private CultureInfo[] cultures = null;
        /// <summary>
        /// Filled in step with cultures, one currency symbol per culture index.
        /// </summary>
        private string[] currencySymbols = null;
        /// <summary>
        /// Position of the matched entry in formatsTime, set when a format is recognised as a time
        /// format.
        /// </summary>
        private int timeIndex = 0;
        /// <summary>
        /// Set by every format rebuild driven by the UI and cleared by the FormatString setter;
        /// OnApply commits curFormat only while it is true.
        /// </summary>
        private bool isDirty = false;
        /// <summary>
        /// While true, FormatChangedFromUI returns at once, so control changes made by code do not
        /// overwrite curFormat or set isDirty. It starts true so the events raised during
        /// construction are ignored.
        /// </summary>
        private bool isUpdatingUI = true;
        private Label lblCategory;
        private GroupBox grpSample;
        private Label lblSample;
        private Label lblDecimalPlaces;
        private CheckBox chkUseThousandsSep;
        private Label lblNegativeNumbers;
        private Label lblSymbol;
        private Panel pnlNegativeNumbers;
        private Panel pnlSymbol;
        private Panel pnlDecimalPlaces;
        private ListBox lstFormatsNegative;
        private ComboBox cboSymbol;
        private ListBox lstCategory;
        private Label lblGeneral;
        private Panel pnlFormatSpecial;
        private ListBox lstSpecial;
        private TextBox txtCustomFormat;
        private Panel pnlFormatNumber;
        private Button btnOk;
        private Button btnCancel;
        private Button btnApply;
        private DomainUpDown udDecimalPlaces;
        private Label lblDebugSample;
        private Label lblDebugFormat;
        /// <summary>
        /// Date format strings read from the DateFormats/item nodes of the settings resource and
        /// shown in lstSpecial for the Date category.
        /// </summary>
        private string[] formatsDate;
        /// <summary>
        /// Time format strings read from the TimeFormats/item nodes, shown for the Time category.
        /// </summary>
        private string[] formatsTime;
        /// <summary>
        /// Custom format strings read from the CustomFormats/item nodes; an entry that starts with
        /// '!' has that character removed before it is displayed.
        /// </summary>
        private string[] formatsCustom;
        /// <summary>
        /// Name of the culture whose currency symbol is chosen. It is set from the combo selection
        /// and cleared on OK or Apply when the category is not Currency.
        /// </summary>
        private string currencySymCultureString;

        /// <summary>
        /// If a custom format contains any of these characters, UpdateSample previews it with a
        /// DateTime value.
        /// </summary>
        private readonly char[] compabilityFormatSpecifiers = new char[] { 'h', 'm', 'y', 'M', 's', 'd' };

        /// <summary>
        /// Date specifier characters; a custom format that has one of these and none of the numeric
        /// ones below is previewed as a date.
        /// </summary>
        private readonly char[] dateFormatSpecifiers = new char[] { 'd',
                                                                    'D',
                                                                    'f',
                                                                    'F',
                                                                    'g',
                                                                    'G',
                                                                    'm',
                                                                    'M',
                                                                    'o',
                                                                    'O',
                                                                    'r',
                                                                    'R',
                                                                    's',
                                                                    't',
                                                                    'T',
                                                                    'u',
                                                                    'U',
                                                                    'y',
                                                                    'Y',
                                                                    'h',
                                                                    'H',
                                                                    'K',
                                                                    'z' };

        /// <summary>
        /// Numeric specifier characters; when one is present, a format with only date specifiers is
        /// previewed as a number.
        /// </summary>
        private readonly char[] numericFormatSpecifiers = new char[] { 'c',
                                                                    'C',
                                                                    'd',
                                                                    'D',
                                                                    'e',
                                                                    'E',
                                                                    'f',
                                                                    'F',
                                                                    'g',
                                                                    'G',
                                                                    'n',
                                                                    'N',
                                                                    'p',
                                                                    'P',
                                                                    'r',
                                                                    'R',
                                                                    'x',
                                                                    'X' };
        /// <summary>
        /// Committed format as it stood before the last apply. UpdateUIForFormatString skips all
        /// parsing when curFormat equals it, so the initial "" means setting FormatString to ""
        /// changes nothing.
        /// </summary>
        private string prevFormat = "";
        /// <summary>
        /// Working format built from the controls or given through FormatString; this is the text
        /// that UpdateSample renders.
        /// </summary>
        private string curFormat = string.Empty;

        private string _calendar;
        /// <summary>
        /// Text typed or chosen in the Date, Time or Custom categories that is turned into an empty
        /// format, the same as the General category.
        /// </summary>
        private readonly string formatGeneral = "General";
        /// <summary>
        /// Index in formatsCustom of the first entry marked with '!'. It is set only once, on the
        /// first Custom list fill, and stays fixed after that.
        /// </summary>
        private int m_customDateStartIndex = -1;
        /// <summary>
        /// Culture used to format the date sample. It starts as the current culture and its setter
        /// ignores null.
        /// </summary>
        private CultureInfo _culture = CultureInfo.CurrentCulture;

        /// <summary>
        /// The steps must run in this order: controls must exist before they are localized, and
        /// SetupInternationalCultures must load formatsDate, formatsTime and formatsCustom before
        /// SetCategory can fill lstSpecial.
        /// </summary>
        public OutputFormatDialog()
        {
            this.isUpdatingUI = true;
            this.InitializeComponent();
            this.Font = DefaultFontFactory.ApplicationDefaultFont;
            this.LocalizeComponent();
            this.SetupInternationalCultures();
            lblDebugSample.Visible = false;
            lblDebugFormat.Visible = false;
            // Shows the General category when the dialog opens. At this point isUpdatingUI is
            // already false because SetupInternationalCultures resets it, so the category event
            // does run FormatChangedFromUI.
            this.SetCategory(FormatCategory.General);
            this.isUpdatingUI = false;
        }

        /// <summary>
        /// Designer-style layout that comes from the form's resources. udDecimalPlaces gets 31
        /// resource-string items, indexes 0 to 30, and the Apply button shares btnOk_Click with OK.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutputFormatDialog));
            this.lblCategory = new Label();
            this.lstCategory = new ListBox();
            this.grpSample = new GroupBox();
            this.lblDebugSample = new Label();
            this.lblSample = new Label();
            this.pnlFormatNumber = new Panel();
            this.chkUseThousandsSep = new CheckBox();
            this.pnlDecimalPlaces = new Panel();
            this.udDecimalPlaces = new DomainUpDown();
            this.lblDecimalPlaces = new Label();
            this.pnlSymbol = new Panel();
            this.cboSymbol = new ComboBox();
            this.lblSymbol = new Label();
            this.pnlNegativeNumbers = new Panel();
            this.lstFormatsNegative = new ListBox();
            this.lblNegativeNumbers = new Label();
            this.pnlFormatSpecial = new Panel();
            this.lstSpecial = new ListBox();
            this.txtCustomFormat = new TextBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.btnApply = new Button();
            this.lblGeneral = new Label();
            this.lblDebugFormat = new Label();
            this.grpSample.SuspendLayout();
            this.pnlFormatNumber.SuspendLayout();
            this.pnlDecimalPlaces.SuspendLayout();
            this.pnlSymbol.SuspendLayout();
            this.pnlNegativeNumbers.SuspendLayout();
            this.pnlFormatSpecial.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblCategory
            // 
            resources.ApplyResources(this.lblCategory, "lblCategory");
            this.lblCategory.Name = "lblCategory";
            // 
            // lstCategory
            // 
            resources.ApplyResources(this.lstCategory, "lstCategory");
            this.lstCategory.Items.AddRange(new object[] {
                resources.GetString("lstCategory.Items"),
                resources.GetString("lstCategory.Items1"),
                resources.GetString("lstCategory.Items2"),
                resources.GetString("lstCategory.Items3"),
                resources.GetString("lstCategory.Items4"),
                resources.GetString("lstCategory.Items5"),
                resources.GetString("lstCategory.Items6")});
            this.lstCategory.Name = "lstCategory";
            this.lstCategory.SelectedIndexChanged += new System.EventHandler(this.lstCategory_SelectedIndexChanged);
            // 
            // grpSample
            // 
            resources.ApplyResources(this.grpSample, "grpSample");
            this.grpSample.Controls.Add(this.lblDebugSample);
            this.grpSample.Controls.Add(this.lblSample);
            this.grpSample.Name = "grpSample";
            this.grpSample.TabStop = false;
            // 
            // lblDebugSample
            // 
            resources.ApplyResources(this.lblDebugSample, "lblDebugSample");
            this.lblDebugSample.BorderStyle = BorderStyle.FixedSingle;
            this.lblDebugSample.ForeColor = Color.Red;
            this.lblDebugSample.Name = "lblDebugSample";
            // 
            // lblSample
            // 
            resources.ApplyResources(this.lblSample, "lblSample");
            this.lblSample.Name = "lblSample";
            // 
            // pnlFormatNumber
            // 
            resources.ApplyResources(this.pnlFormatNumber, "pnlFormatNumber");
            this.pnlFormatNumber.Controls.Add(this.chkUseThousandsSep);
            this.pnlFormatNumber.Controls.Add(this.pnlDecimalPlaces);
            this.pnlFormatNumber.Controls.Add(this.pnlSymbol);
            this.pnlFormatNumber.Controls.Add(this.pnlNegativeNumbers);
            this.pnlFormatNumber.Name = "pnlFormatNumber";
            // 
            // chkUseThousandsSep
            // 
            resources.ApplyResources(this.chkUseThousandsSep, "chkUseThousandsSep");
            this.chkUseThousandsSep.Checked = true;
            this.chkUseThousandsSep.CheckState = CheckState.Checked;
            this.chkUseThousandsSep.Name = "chkUseThousandsSep";
            this.chkUseThousandsSep.CheckedChanged += new System.EventHandler(this.chkUseThousandsSep_CheckedChanged);
            // 
            // pnlDecimalPlaces
            // 
            resources.ApplyResources(this.pnlDecimalPlaces, "pnlDecimalPlaces");
            this.pnlDecimalPlaces.Controls.Add(this.udDecimalPlaces);
            this.pnlDecimalPlaces.Controls.Add(this.lblDecimalPlaces);
            this.pnlDecimalPlaces.Name = "pnlDecimalPlaces";
            // 
            // udDecimalPlaces
            // 
            resources.ApplyResources(this.udDecimalPlaces, "udDecimalPlaces");
            for (int i = 0; i <= 30; i++)
            {
                this.udDecimalPlaces.Items.Add(resources.GetString(i == 0 ? "resource" : "resource" + i));
            }
            this.udDecimalPlaces.Name = "udDecimalPlaces";
            this.udDecimalPlaces.SelectedItemChanged += new System.EventHandler(this.udDecimalPlaces_SelectedItemChanged);
            // 
            // lblDecimalPlaces
            // 
            resources.ApplyResources(this.lblDecimalPlaces, "lblDecimalPlaces");
            this.lblDecimalPlaces.Name = "lblDecimalPlaces";
            // 
            // pnlSymbol
            // 
            resources.ApplyResources(this.pnlSymbol, "pnlSymbol");
            this.pnlSymbol.Controls.Add(this.cboSymbol);
            this.pnlSymbol.Controls.Add(this.lblSymbol);
            this.pnlSymbol.Name = "pnlSymbol";
            // 
            // cboSymbol
            // 
            resources.ApplyResources(this.cboSymbol, "cboSymbol");
            this.cboSymbol.DrawMode = DrawMode.OwnerDrawVariable;
            this.cboSymbol.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboSymbol.Name = "cboSymbol";
            this.cboSymbol.SelectedIndexChanged += new System.EventHandler(this.cboSymbol_SelectedIndexChanged);
            this.cboSymbol.MeasureItem += new MeasureItemEventHandler(this.cboSymbol_MeasureItem);
            this.cboSymbol.DrawItem += new DrawItemEventHandler(this.cboSymbol_DrawItem);
            // 
            // lblSymbol
            // 
            resources.ApplyResources(this.lblSymbol, "lblSymbol");
            this.lblSymbol.Name = "lblSymbol";
            // 
            // pnlNegativeNumbers
            // 
            resources.ApplyResources(this.pnlNegativeNumbers, "pnlNegativeNumbers");
            this.pnlNegativeNumbers.Controls.Add(this.lstFormatsNegative);
            this.pnlNegativeNumbers.Controls.Add(this.lblNegativeNumbers);
            this.pnlNegativeNumbers.Name = "pnlNegativeNumbers";
            // 
            // lstFormatsNegative
            // 
            resources.ApplyResources(this.lstFormatsNegative, "lstFormatsNegative");
            this.lstFormatsNegative.Items.AddRange(new object[] {
                resources.GetString("lstFormatsNegative.Items"),
                resources.GetString("lstFormatsNegative.Items1")});
            this.lstFormatsNegative.Name = "lstFormatsNegative";
            this.lstFormatsNegative.SelectedIndexChanged += new System.EventHandler(this.lstFormatsNegative_SelectedIndexChanged);
            // 
            // lblNegativeNumbers
            // 
            resources.ApplyResources(this.lblNegativeNumbers, "lblNegativeNumbers");
            this.lblNegativeNumbers.Name = "lblNegativeNumbers";
            // 
            // pnlFormatSpecial
            // 
            resources.ApplyResources(this.pnlFormatSpecial, "pnlFormatSpecial");
            this.pnlFormatSpecial.Controls.Add(this.lstSpecial);
            this.pnlFormatSpecial.Controls.Add(this.txtCustomFormat);
            this.pnlFormatSpecial.Name = "pnlFormatSpecial";
            // 
            // lstSpecial
            // 
            resources.ApplyResources(this.lstSpecial, "lstSpecial");
            this.lstSpecial.Name = "lstSpecial";
            this.lstSpecial.SelectedIndexChanged += new System.EventHandler(this.lstSpecial_SelectedIndexChanged);
            // 
            // txtCustomFormat
            // 
            resources.ApplyResources(this.txtCustomFormat, "txtCustomFormat");
            this.txtCustomFormat.Name = "txtCustomFormat";
            this.txtCustomFormat.TextChanged += new System.EventHandler(this.txtCustomFormat_TextChanged);
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnApply
            // 
            resources.ApplyResources(this.btnApply, "btnApply");
            this.btnApply.DialogResult = DialogResult.OK;
            this.btnApply.Name = "btnApply";
            this.btnApply.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lblGeneral
            // 
            resources.ApplyResources(this.lblGeneral, "lblGeneral");
            this.lblGeneral.Name = "lblGeneral";
            // 
            // lblDebugFormat
            // 
            resources.ApplyResources(this.lblDebugFormat, "lblDebugFormat");
            this.lblDebugFormat.BorderStyle = BorderStyle.FixedSingle;
            this.lblDebugFormat.ForeColor = Color.Red;
            this.lblDebugFormat.Name = "lblDebugFormat";
            // 
            // OutputFormatDialog
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pnlFormatNumber);
            this.Controls.Add(this.pnlFormatSpecial);
            this.Controls.Add(this.lblDebugFormat);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.grpSample);
            this.Controls.Add(this.lstCategory);
            this.Controls.Add(this.lblCategory);
            this.Controls.Add(this.lblGeneral);
            this.Controls.Add(this.btnApply);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OutputFormatDialog";
            this.grpSample.ResumeLayout(false);
            this.pnlFormatNumber.ResumeLayout(false);
            this.pnlDecimalPlaces.ResumeLayout(false);
            this.pnlSymbol.ResumeLayout(false);
            this.pnlNegativeNumbers.ResumeLayout(false);
            this.pnlFormatSpecial.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Replaces the designer resource texts with strings from the Resources class, so it must
        /// run after InitializeComponent.
        /// </summary>
        private void LocalizeComponent()
        {
            lblCategory.Text = Resources.OutputFormatDialog_lblCategoryText;
            grpSample.Text = Resources.OutputFormatDialog_grpSampleText;
            chkUseThousandsSep.Text = Resources.OutputFormatDialog_chkUseThousandsSepText;
            lblDecimalPlaces.Text = Resources.OutputFormatDialog_lblDecimalPlacesText;
            lblSymbol.Text = Resources.OutputFormatDialog_lblSymbolText;
            lblNegativeNumbers.Text = Resources.OutputFormatDialog_lblNegativeNumbersText;
            btnOk.Text = Resources.OutputFormatDialog_btnOkText;
            btnCancel.Text = Resources.OutputFormatDialog_btnCancelText;
            btnApply.Text = Resources.OutputFormatDialog_btnApplyText;
            lblGeneral.Text = Resources.OutputFormatDialog_lblGeneralText;
            this.Text = Resources.OutputFormatDialog_Text;
        }

        /// <summary>
        /// Builds curFormat from the visible controls, using the current category. Number and
        /// Currency go through the generator methods; Percentage is built inline, for example 2
        /// decimal places gives "0.00%" and 0 gives "0%". Date, Time and Custom take the text box
        /// as it stands.
        /// </summary>
        private void FormatChangedFromUI()
        {
            // Stops code-driven control changes from being taken as user edits.
            if (isUpdatingUI)
            {
                return;
            }

            string newFormat;
            bool accountingNeg = this.AccountingNegative;
            int dp = this.DecimalPlaces;
            bool useThousands = this.UseThousandsSeperator;
            newFormat = string.Empty;
            // get a new format
            switch (this.Category)
            {
                case FormatCategory.General:
                    newFormat = string.Empty;
                    break;

                case FormatCategory.Number:
                    newFormat = this.GenNumberFormat(dp, useThousands, accountingNeg);
                    break;

                case FormatCategory.Currency:
                    // Uses the combo index directly, so with no symbol selected (-1) the currency
                    // format has no symbol.
                    newFormat = this.GenCurrencyFormat(dp, cboSymbol.SelectedIndex, this.AccountingNegative);
                    break;

                case FormatCategory.Percentage:
                    StringBuilder sb = new StringBuilder(15);
                    sb.Append('0');
                    if (dp > 0)
                    {
                        sb.Append('.');
                        sb.Append('0', dp);
                    }
                    sb.Append('%');
                    newFormat = sb.ToString();
                    break;

                case FormatCategory.Date:
                case FormatCategory.Time:
                case FormatCategory.Custom:
                    newFormat = this.txtCustomFormat.Text;
                    // Typing General in the text box gives the same empty format as the General
                    // category.
                    if (formatGeneral == newFormat)
                    {
                        newFormat = string.Empty;
                    }
                    break;
            }
            // update the format
            curFormat = newFormat;
            this.lblDebugFormat.Text = curFormat;
            // Any rebuild done from the UI marks the format for commit, even if the result equals
            // the committed value.
            this.isDirty = true;
            // update the sample
            UpdateSample();
        }

        /// <summary>
        /// Chooses a typed sample value by category and formats it with curFormat: 100 for General
        /// and Percentage, 12345 for Number and Currency, a fixed DateTime for Date and Time, and
        /// for Custom a value guessed from the format's characters.
        /// </summary>
        private void UpdateSample()
        {
            object dataValue = (FormatCategory)this.Category switch
            {
                FormatCategory.General or FormatCategory.Percentage => 100,
                FormatCategory.Number or FormatCategory.Currency => 12345,
                FormatCategory.Date or FormatCategory.Time => new DateTime(1998, 4, 5, 14, 30, 0),
                FormatCategory.Custom => CustomDataValue(curFormat),
                _ => 123.456,
            };
            // Because && binds tighter than ||, the test is compat || (date && !numeric). For
            // example, "yyyy/MM/dd" has 'y' and is previewed as a date; "T" has only the date
            // specifier 'T' and is previewed as a date; "#,##0.00" matches none of the sets and is
            // previewed as 123.456.
            object CustomDataValue(string format) => ContainsAny(format, compabilityFormatSpecifiers) || ContainsAny(format, dateFormatSpecifiers) && !ContainsAny(format, numericFormatSpecifiers)
                        ? new DateTime(1998, 4, 5, 14, 30, 0) : (object)123.456;

            try
            {
                // A DateTime sample goes through the culture's FormatJpDate with the dialog's
                // Calendar applied; any other value goes through the VisualBasic-style Format
                // replacement.
                if (Convert.GetTypeCode(dataValue) == TypeCode.DateTime)
                {
                    if (dataValue is IConvertible vDate)
                    {
                        var culture = Culture.SetCalendar(this.Calendar);
                        this.lblSample.Text = culture.FormatJpDate(vDate.ToDateTime(culture), curFormat);
                    }
                }
                else
                {
                    lblSample.Text = VbaFormat.Format(dataValue, curFormat);
                }
            }
            catch (Exception)
            {
                // If formatting throws, the sample shows the raw format text so the dialog keeps
                // working while the format is invalid.
                lblSample.Text = curFormat;
            }
        }

        /// <summary>
        /// True when any of the given characters appears in format; format must not be null.
        /// </summary>
        private bool ContainsAny(string format, char[] chars) => format.IndexOfAny(chars) != -1;

        /// <summary>
        /// Fills cboSymbol with all specific cultures and selects the stored currency culture, then
        /// reads the number defaults and the format lists from the settings XML. It always leaves
        /// isUpdatingUI false on return, whatever its value on entry.
        /// </summary>
        private void SetupInternationalCultures()
        {
            cboSymbol.Items.Clear();
            int currencySymCultureIndex = -1;
            int usLocIndex = -1;
            cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            currencySymbols = new string[cultures.Length];
            var loadCulture = CultureInfo.CurrentCulture;
            // Walks backward, so when currencySymCultureString is empty the first culture matched
            // by LCID is the one with the highest index. An exact name match can be overwritten by
            // a lower-index match on the same name.
            for (int x = cultures.Length - 1; x >= 0; x--)
            {
                currencySymbols[x] = cultures[x].NumberFormat.CurrencySymbol;
                // Remembers the culture with LCID 1033 as the fallback selection used below.
                if (cultures[x].LCID == 1033)
                {
                    usLocIndex = x;
                }

                if (string.IsNullOrEmpty(currencySymCultureString) && currencySymCultureIndex < 0 && cultures[x].LCID == CultureInfo.CurrentCulture.LCID)
                {
                    currencySymCultureIndex = x;
                }
                else if (currencySymCultureString == cultures[x].Name)
                {
                    currencySymCultureIndex = x;
                }
            }
            // Mutes format rebuilding while the combo is filled and selected.
            // cboSymbol_SelectedIndexChanged still records currencySymCultureString during this
            // time.
            isUpdatingUI = true;
            this.cboSymbol.Items.AddRange(cultures);

            // If neither the stored name nor the current culture matched, the LCID 1033 culture is
            // selected; if that is also missing, the index stays -1 and nothing is selected.
            if (currencySymCultureIndex == -1)
            {
                currencySymCultureIndex = usLocIndex;
            }
            this.cboSymbol.SelectedIndex = currencySymCultureIndex;

            var settings = new XmlDocument();
            settings.LoadXml(GrapeCity.ActiveReports.Design.Resources.CommonResources.OutputFormatDialogSettings);
            XmlNode node = settings.DocumentElement.SelectSingleNode("NumberFormat/NumberDecimalDigits");
            int decimalDigits;
            // A missing or unparsable node falls back to the culture's NumberDecimalDigits. Values
            // outside 0 to 30 are ignored by the DecimalPlaces setter.
            if (node == null || !int.TryParse(node.InnerText, out decimalDigits))
            {
                decimalDigits = loadCulture.NumberFormat.NumberDecimalDigits;
            }
            DecimalPlaces = decimalDigits;
            node = settings.DocumentElement.SelectSingleNode("NumberFormat/NumberGroupSeparator");
            bool useThousands;
            // When the node is missing or not a valid bool, thousands separators follow the
            // culture; its NumberGroupSeparator is normally non-null, so the fallback is usually
            // true.
            if (node == null || !bool.TryParse(node.InnerText, out useThousands))
            {
                useThousands = loadCulture.NumberFormat.NumberGroupSeparator != null;
            }
            UseThousandsSeperator = useThousands;

            XmlNodeList items = settings.DocumentElement.SelectNodes("DateFormats/item");
            // Each list is replaced only when the XML has items; otherwise the array keeps its
            // earlier contents, which is null on the first call.
            if (items.Count > 0)
            {
                formatsDate = new string[items.Count];
                for (int i = 0; i < items.Count; i++)
                {
                    formatsDate[i] = items[i].InnerText;
                }
            }
            items = settings.DocumentElement.SelectNodes("TimeFormats/item");
            if (items.Count > 0)
            {
                formatsTime = new string[items.Count];
                for (int i = 0; i < items.Count; i++)
                {
                    formatsTime[i] = items[i].InnerText;
                }
            }
            items = settings.DocumentElement.SelectNodes("CustomFormats/item");
            if (items.Count > 0)
            {
                formatsCustom = new string[items.Count];
                for (int i = 0; i < items.Count; i++)
                {
                    formatsCustom[i] = items[i].InnerText;
                }
            }
            isUpdatingUI = false;

        }

        /// <summary>
        /// Releases the designer container if it exists, then lets the base form dispose its
        /// controls.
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

        /// <summary>
        /// Shared by OK and Apply. A culture name stays stored only while Currency is selected, so
        /// a later number format is not matched against a stale currency culture.
        /// </summary>
        private void btnOk_Click(object sender, System.EventArgs e)
        {
            if (Category != FormatCategory.Currency)
            {
                currencySymCultureString = string.Empty;
            }
            OnApply();
            Close();
        }

        /// <summary>
        /// Records the committed format in prevFormat, then commits curFormat only when it is
        /// dirty. Setting FormatString re-parses the format into the UI only if it differs from
        /// prevFormat, and clears isDirty.
        /// </summary>
        private void OnApply()
        {
            if (this.FormatString != null)
            {
                // String.ToString(IFormatProvider) returns the same text, so this simply copies
                // the committed format.
                prevFormat = FormatString.ToString(System.Threading.Thread.CurrentThread.CurrentCulture);
            }
            else
            {
                prevFormat = FormatString;
            }

            if (this.isDirty)
            {
                this.FormatString = curFormat.ToString(System.Threading.Thread.CurrentThread.CurrentCulture);
            }
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// :: Get or set the output format for the control being formatted
        /// </summary>
        public string FormatString
        {
            get
            {
                return formatString;
            }
            // Makes the given format both the committed and the working one, updates the controls
            // to match, renders the sample, and then clears isDirty so the control changes made
            // here are not taken as edits.
            set
            {
                formatString = value;
                curFormat = value;
                UpdateUIForFormatString();
                UpdateSample();
                isDirty = false;
            }
        }

        /// <summary>
        /// Finds the category for curFormat by testing, in this order: the stored currency culture,
        /// the date list, the time list, percentage, and number. Anything left becomes Custom. Each
        /// test rebuilds a candidate with the generators and compares it with the format, so only
        /// formats the dialog can produce land in Number, Currency or Percentage.
        /// </summary>
        private void UpdateUIForFormatString()
        {
            try
            {
                // Does nothing when the working format equals the last committed one. The finally
                // block still resets isUpdatingUI.
                if (curFormat != prevFormat)
                {
                    this.isUpdatingUI = true;
                    if (string.IsNullOrEmpty(curFormat))
                    {
                        SetCategory(FormatCategory.General);
                    }
                    else
                    {
                        // For example, "#,##0.00;(#,##0.00)" gives dp 2 from the first ".00",
                        // parens true because '(' , ')' and ';' are all present, and thousands
                        // true from ','. GenNumberFormat(2, true, true) rebuilds the same string,
                        // so the category becomes Number.
                        int dp = CalcDecPlace(curFormat);
                        bool parens = false;
                        if (curFormat.IndexOf('(') >= 0 && curFormat.LastIndexOf(')') >= 0 && curFormat.IndexOf(';') >= 0)
                        {
                            parens = true;
                        }

                        bool foundFormat = false;
                        int i;

                        // Need to use culture specific currency symbols when reading and parsing currency format
                        if (!string.IsNullOrEmpty(currencySymCultureString))
                        {
                            for (i = 0; i < cultures.Length; i++)
                            {
                                if (cultures[i].Name.Equals(currencySymCultureString)
                                    && this.GenCurrencyFormat(dp, i, parens).Trim() == curFormat.Trim())
                                {
                                    this.SetCategory(FormatCategory.Currency);
                                    this.DecimalPlaces = dp;
                                    this.lstFormatsNegative.SelectedIndex = (parens == true) ? (1) : (0);
                                    cboSymbol.SelectedIndex = i;
                                    foundFormat = true;
                                    break;
                                }
                            }
                        }
                        if (!foundFormat)
                        {
                            // The loop does not break, so when a format appears more than once the
                            // last match sets dateIndex and the selection. Time formats are
                            // matched the same way below.
                            for (i = 0; i < formatsDate.Length; i++)
                            {
                                if (formatsDate[i] == curFormat)
                                {
                                    dateIndex = i;
                                    SetCategory(FormatCategory.Date);
                                    this.lstSpecial.SelectedIndex = dateIndex;
                                    foundFormat = true;
                                }
                            }
                        }
                        if (!foundFormat)
                        {
                            for (i = 0; i < formatsTime.Length; i++)
                            {
                                if (formatsTime[i] == curFormat)
                                {
                                    timeIndex = i;
                                    this.SetCategory(FormatCategory.Time);
                                    this.lstSpecial.SelectedIndex = timeIndex;
                                    foundFormat = true;
                                }
                            }
                        }
                        // For example, "0.0%" gives dp 1 and rebuilds "0.0%", so it is Percentage.
                        // "0.0 %" does not match the rebuild and becomes Custom.
                        if (foundFormat == false && curFormat[curFormat.Length - 1] == '%')
                        {
                            StringBuilder sb = new StringBuilder(30);
                            sb.Append('0');
                            if (dp > 0)
                            {
                                sb.Append('.');
                                sb.Append('0', dp);
                            }
                            sb.Append('%');
                            if (curFormat == sb.ToString().Trim())
                            {
                                this.SetCategory(FormatCategory.Percentage);
                                this.DecimalPlaces = dp;
                                foundFormat = true;
                            }
                        }
                        if (!foundFormat)
                        {
                            bool useThousands = curFormat.IndexOf(',') >= 0;

                            if (GenNumberFormat(dp, useThousands, parens).Trim() == curFormat.Trim())
                            {
                                this.SetCategory(FormatCategory.Number);
                                this.DecimalPlaces = dp;
                                this.AccountingNegative = parens;
                                chkUseThousandsSep.Checked = useThousands;
                                foundFormat = true;
                            }
                        }
                        if (foundFormat == false)
                        {
                            // This is a special format
                            string dataSaveFormat = curFormat;
                            SetCategory(FormatCategory.Custom);
                            this.txtCustomFormat.Text = dataSaveFormat;
                            int findIndex = this.lstSpecial.Items.IndexOf(dataSaveFormat);
                            if (findIndex == -1)
                            {
                                if (curFormat == null)
                                {
                                    lstSpecial.SelectedIndex = 0;
                                }
                                else
                                {
                                    this.lstSpecial.Items.Add(dataSaveFormat);
                                    lstSpecial.SelectedIndex = this.lstSpecial.Items.Count - 1;
                                }
                                // Returning inside try still runs the finally block, so
                                // isUpdatingUI is reset.
                                return;
                            }
                            lstSpecial.SelectedIndex = findIndex;
                        }

                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.isUpdatingUI = false;
            }
        }

        /// <summary>
        /// Reads the number shown by the up-down control, and gives 0 when the text does not parse.
        /// Values outside 0 to 30 are ignored on set. The setter relies on the items being ordered
        /// so that index 30 - value shows value; for example, 2 selects index 28.
        /// </summary>
        internal int DecimalPlaces
        {
            get
            {
                try
                {
                    return int.Parse(udDecimalPlaces.Text);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            set
            {
                if (value > 30 || value < 0)
                {
                    return;
                }
                udDecimalPlaces.SelectedIndex = 30 - value;
            }
        }

        /// <summary>
        /// Maps the negative-number list: index 1 means negatives in parentheses and index 0 means
        /// the plain form.
        /// </summary>
        internal bool AccountingNegative
        {
            get
            {
                return this.lstFormatsNegative.SelectedIndex == 1;
            }
            set
            {
                if (value)
                {
                    this.lstFormatsNegative.SelectedIndex = 1;
                }
                else
                {
                    this.lstFormatsNegative.SelectedIndex = 0;
                }
            }
        }

        internal bool UseThousandsSeperator
        {
            get
            {
                return this.chkUseThousandsSep.Checked;
            }
            set
            {
                chkUseThousandsSep.Checked = value;
            }
        }

        /// <summary>
        /// Casts the category list index straight to FormatCategory, so the list items must be in
        /// the enum's value order; -1 casts to a value that matches no case.
        /// </summary>
        internal FormatCategory Category
        {
            get
            {
                try
                {
                    return (FormatCategory)(this.lstCategory.SelectedIndex);
                }
                catch (Exception)
                {
                    lstCategory.SelectedIndex = (int)FormatCategory.Custom;
                    return FormatCategory.Custom;
                }
            }
            set
            {
                this.lstCategory.SelectedIndex = (int)value;
            }
        }

        /// <summary>
        /// Builds a number format. For example, (2, true, false) gives "#,##0.00" and (0, false,
        /// true) gives "0;(0)". The negative section repeats the positive one inside parentheses
        /// after ';'.
        /// </summary>
        private string GenNumberFormat(int decimalPlaces, bool useThousands, bool accountingNeg)
        {
            StringBuilder newFormat;
            if (useThousands)
            {
                newFormat = new StringBuilder("#,##0", 20);
            }
            else
            {
                newFormat = new StringBuilder("0", 20);
            }

            if (decimalPlaces > 0)
            {
                newFormat.Append('.');
                newFormat.Append('0', decimalPlaces);
            }
            if (accountingNeg)
            {
                string posFormat = newFormat.ToString();
                newFormat.Append(";(");
                newFormat.Append(posFormat);
                newFormat.Append(')');
            }
            return newFormat.ToString();
        }

        /// <summary>
        /// Builds a currency format that always uses thousands separators, then places the symbol
        /// of cultures[symbolIndex] according to its CurrencyPositivePattern. For example, pattern
        /// 0 with "$" and 2 decimals gives "$#,##0.00", and with accountingNeg it gives
        /// "$#,##0.00;($#,##0.00)".
        /// </summary>
        private string GenCurrencyFormat(int decimalPlaces, int symbolIndex, bool accountingNeg)
        {
            StringBuilder newFormat = new StringBuilder("#,##0", 20);

            if (decimalPlaces > 0)
            {
                newFormat.Append('.');
                newFormat.Append('0', decimalPlaces);
            }
            // An index out of range, including -1, leaves the format with no symbol; a pattern
            // outside 0 to 3 also adds no symbol.
            if (symbolIndex >= 0 && symbolIndex < cultures.Length)
            {
                int currencyPositivePattern = cultures[symbolIndex].NumberFormat.CurrencyPositivePattern;
                string currencySymbol = cultures[symbolIndex].NumberFormat.CurrencySymbol;

                switch (currencyPositivePattern)
                {
                    case 0:
                        // Currency symbol precedes the value without separation.
                        newFormat.Insert(0, currencySymbol);
                        break;

                    case 1:
                        // Currency symbol follows the value without separation.
                        newFormat.Append(currencySymbol);
                        break;

                    case 2:
                        // Currency symbol precedes the value with separation.
                        newFormat.Insert(0, currencySymbol + " ");
                        break;

                    case 3:
                        // Currency symbol follows the value with separation.
                        newFormat.Append(" " + currencySymbol);
                        break;
                }
            }
            if (accountingNeg)
            {
                string posFormat = newFormat.ToString();
                newFormat.Append(";(");
                newFormat.Append(posFormat);
                newFormat.Append(')');
            }

            return newFormat.ToString();
        }

        /// <summary>
        /// Counts the zeros in the first run of the form ".0+". For example, "#,##0.000" gives 3,
        /// while "0.#" and "General" give 0.
        /// </summary>
        private int CalcDecPlace(string format)
        {
            if (format == null)
            {
                return 0;
            }
            var match = Regex.Match(format, @"\.(0+)");
            return match.Success ? match.Groups[1].Length : 0;
        }

        /// <summary>
        /// Syncs the category list and shows the panel set for that category. The list index is
        /// written only when it differs, to avoid raising its event again. For Date, Time and
        /// Custom it refills lstSpecial and selects item 0, which also writes that item into
        /// txtCustomFormat through lstSpecial_SelectedIndexChanged.
        /// </summary>
        private void SetCategory(FormatCategory category)
        {
            if (this.lstCategory.SelectedIndex != (int)category)
            {
                this.lstCategory.SelectedIndex = (int)category;
            }
            switch (category)
            {
                case FormatCategory.General:
                    this.lblGeneral.Visible = true;
                    this.pnlFormatNumber.Visible = false;
                    this.pnlFormatSpecial.Visible = false;
                    break;

                case FormatCategory.Number:
                    this.lblGeneral.Visible = false;
                    this.pnlFormatNumber.Visible = true;
                    this.pnlFormatSpecial.Visible = false;
                    this.pnlDecimalPlaces.Visible = true;
                    this.chkUseThousandsSep.Visible = true;
                    this.pnlSymbol.Visible = false;
                    this.pnlNegativeNumbers.Visible = true;
                    break;

                case FormatCategory.Currency:
                    this.lblGeneral.Visible = false;
                    this.pnlFormatNumber.Visible = true;
                    this.pnlFormatSpecial.Visible = false;
                    this.pnlDecimalPlaces.Visible = true;
                    this.chkUseThousandsSep.Visible = false;
                    this.pnlSymbol.Visible = true;
                    this.pnlNegativeNumbers.Visible = true;
                    break;

                case FormatCategory.Percentage:
                    this.lblGeneral.Visible = false;
                    this.pnlFormatNumber.Visible = true;
                    this.pnlFormatSpecial.Visible = false;
                    this.pnlDecimalPlaces.Visible = true;
                    this.chkUseThousandsSep.Visible = false;
                    this.pnlSymbol.Visible = false;
                    this.pnlNegativeNumbers.Visible = false;
                    break;

                case FormatCategory.Date:
                    this.lblGeneral.Visible = false;
                    this.pnlFormatNumber.Visible = false;
                    this.pnlFormatSpecial.Visible = true;
                    this.lstSpecial.Items.Clear();
                    this.lstSpecial.Items.AddRange(this.formatsDate);
                    this.lstSpecial.SelectedIndex = 0;
                    break;

                case FormatCategory.Time:
                    this.lblGeneral.Visible = false;
                    this.pnlFormatNumber.Visible = false;
                    this.pnlFormatSpecial.Visible = true;
                    this.lstSpecial.Items.Clear();
                    this.lstSpecial.Items.AddRange(this.formatsTime);
                    this.lstSpecial.SelectedIndex = 0;
                    break;

                case FormatCategory.Custom:
                    this.lblGeneral.Visible = false;
                    this.pnlFormatNumber.Visible = false;
                    this.pnlFormatSpecial.Visible = true;
                    this.lstSpecial.Items.Clear();
                    // Removes the leading '!' marker before display, so the list text differs from
                    // the stored entry. Each entry must be non-empty because s[0] is read.
                    for (int i = this.formatsCustom.Length, j = 0; j < i; j++)
                    {
                        string s = formatsCustom[j];
                        if (s[0] == '!')
                        {
                            if (m_customDateStartIndex == -1)
                            {
                                m_customDateStartIndex = j;
                            }
                            s = s.Substring(1);
                        }

                        lstSpecial.Items.Add(s);
                    }
                    this.lstSpecial.SelectedIndex = 0;
                    break;
            }
        }
        /// <summary>
        /// Owner-draws a symbol item: the currency symbol in bold, then the culture's display name
        /// just after the measured width of the symbol text. Any drawing error is wrapped in an
        /// ApplicationException with a resource message.
        /// </summary>
        private void cboSymbol_DrawItem(object sender, DrawItemEventArgs e)
        {
            CultureInfo culture = cboSymbol.Items[e.Index] as CultureInfo;

            if (culture == null)
            {
                return;
            }

            var cultureBoldFont = new Font(e.Font, FontStyle.Bold);
            var cultureBrush = new SolidBrush(e.ForeColor);
            try
            {
                var g = e.Graphics;
                string symbol, caption;
                var r = e.Bounds;
                var sysFont = e.Font;

                // paint default
                e.DrawBackground();

                // draw the focus rect
                if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
                {
                    e.DrawFocusRectangle();
                }

                // draw the item text
                GetCurrencySymbolCaption(culture, out symbol, out caption);
                g.DrawString(string.Concat(symbol, " "), cultureBoldFont, cultureBrush, r);
                SizeF sizeFz = g.MeasureString(string.Concat(symbol, " "), cultureBoldFont);
                r.X += (int)Math.Ceiling(sizeFz.Width);
                g.DrawString(caption, sysFont, cultureBrush, r);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(GrapeCity.ActiveReports.Design.Resources.CommonResources.cboSymbol_DrawItemError, ex);
            }
            finally
            {
                if (cultureBoldFont != null)
                {
                    cultureBoldFont.Dispose();
                }

                if (cultureBrush != null)
                {
                    cultureBrush.Dispose();
                }
            }
        }

        /// <summary>
        /// Sets each item's size from the symbol and caption measured in the combo's regular font.
        /// This sizing is needed because the combo uses OwnerDrawVariable.
        /// </summary>
        private void cboSymbol_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            Graphics g = e.Graphics;
            CultureInfo culture = cboSymbol.Items[e.Index] as CultureInfo;

            if (culture == null)
            {
                return;
            }

            // caption and symbol
            GetCurrencySymbolCaption(culture, out string symbol, out string caption);

            // measure string
            SizeF sizeF = g.MeasureString(string.Concat(symbol, " ", caption), cboSymbol.Font);

            // return height and width
            e.ItemHeight = (int)Math.Ceiling(sizeF.Height);
            e.ItemWidth = (int)Math.Ceiling(sizeF.Width);
        }

        /// <summary>
        /// Supplies the symbol and caption text used by both owner-draw handlers; a null culture
        /// throws ArgumentNullException.
        /// </summary>
        private void GetCurrencySymbolCaption(CultureInfo culture, out string symbol, out string caption)
        {
            if (culture == null)
            {
                throw new ArgumentNullException(GrapeCity.ActiveReports.Design.Resources.CommonResources.OutputFormatDialogGetCurrencySymbolCaptionError);
            }

            caption = culture.DisplayName;
            symbol = culture.NumberFormat.CurrencySymbol;
        }

        /// <summary>
        /// Ignores a cleared selection (-1). Otherwise it switches panels and then rebuilds the
        /// format, and this rebuild is muted while isUpdatingUI is set.
        /// </summary>
        private void lstCategory_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lstCategory.SelectedIndex < 0)
            {
                return;
            }

            FormatCategory category = (FormatCategory)this.lstCategory.SelectedIndex;
            SetCategory(category);
            FormatChangedFromUI();
        }

        private void btnUnitTests_Click(object sender, System.EventArgs e)
        {
        }

        private void udDecimalPlaces_SelectedItemChanged(object sender, EventArgs e)
        {
            FormatChangedFromUI();
        }

        /// <summary>
        /// The format is rebuilt from the combo index before the name is recorded, and the name is
        /// recorded even while rebuilding is muted.
        /// </summary>
        private void cboSymbol_SelectedIndexChanged(object sender, EventArgs e)
        {
            FormatChangedFromUI();
            if (cboSymbol.SelectedIndex == -1)
            {
                return;
            }

            currencySymCultureString = cultures[cboSymbol.SelectedIndex].Name;
        }

        private void lstFormatsNegative_SelectedIndexChanged(object sender, EventArgs e)
        {
            FormatChangedFromUI();
        }

        private void chkUseThousandsSep_CheckedChanged(object sender, EventArgs e)
        {
            FormatChangedFromUI();
        }

        /// <summary>
        /// Sets the text box with rebuilding muted so that its TextChanged does not rebuild a
        /// second time, then rebuilds once. It leaves isUpdatingUI false when it finishes, whatever
        /// it was before.
        /// </summary>
        private void lstSpecial_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstSpecial.SelectedIndex < 0)
                return;
            isUpdatingUI = true;
            this.txtCustomFormat.Text = lstSpecial.Items[lstSpecial.SelectedIndex].ToString();
            isUpdatingUI = false;
            FormatChangedFromUI();
        }

        /// <summary>
        /// Every edit of the text rebuilds curFormat; this does nothing unless the category reads
        /// the text box.
        /// </summary>
        private void txtCustomFormat_TextChanged(object sender, EventArgs e)
        {
            FormatChangedFromUI();
        }

        public string CurrencySymbolCultureString
        {
            get
            {
                return currencySymCultureString;
            }
            // Ignores null and unchanged values. A non-empty name that CultureInfo.GetCultureInfo
            // rejects is stored as empty. Either way the culture combo is rebuilt so its selection
            // follows the new name.
            set
            {
                if ((currencySymCultureString == value) || value == null)
                {
                    return;
                }

                if (value != string.Empty)
                {
                    try
                    {
                        var currency = CultureInfo.GetCultureInfo(value).NumberFormat.CurrencySymbol;
                    }
                    catch (Exception)
                    {
                        value = string.Empty;
                    }
                }
                currencySymCultureString = value;
                SetupInternationalCultures();
            }
        }

        public string Calendar
        {
            get
            {
                return _calendar;
            }

            // Stores the calendar name that UpdateSample applies to the culture for date samples,
            // then refreshes the controls and the sample.
            set
            {
                _calendar = value;
                UpdateUIForFormatString();
                UpdateSample();
            }
        }

        public CultureInfo Culture
        {
            get
            {
                return _culture;
            }

            // Only a non-null, different culture is taken, and then the controls and the date
            // sample are refreshed with it.
            set
            {
                if (value != _culture && value != null)
                {
                    _culture = value;
                    UpdateUIForFormatString();
                    UpdateSample();
                }
            }
        }
        /// <summary>
        /// Gives other code the culture combo itself, which is ordered the same as the cultures
        /// array.
        /// </summary>
        internal ComboBox CurrencyBox
        {
            get { return cboSymbol; }
        }
    }
}
