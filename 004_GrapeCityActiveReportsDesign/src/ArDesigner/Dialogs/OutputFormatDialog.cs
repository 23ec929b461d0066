/*
 * Lets the user build a display format string by category (General, Number, Currency, Percentage,
 * Date, Time, Custom) and previews it on a sample value. Two paths meet in curFormat: control
 * events call FormatChangedFromUI, which builds curFormat from the controls, marks the dialog
 * dirty and refreshes the sample; assigning FormatString goes the other way through
 * UpdateUIForFormatString, which guesses the category by regenerating candidate formats and
 * comparing them. The isUpdatingUI flag stops the first path while code is moving controls itself.
 * OnApply copies curFormat into FormatString only when isDirty is set, and
 * SetupInternationalCultures fills the currency list and loads defaults from an XML resource.
 */
using System;
using System.ComponentModel;
using System.CodeDom;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.JpCalendar;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	internal partial class OutputFormatDialog : Form
	{
		public OutputFormatDialog()
		{
			// Raised before InitializeComponent so that control events fired while the form is
			// built and localized do not rebuild curFormat.
			isUpdatingUI = true;
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			LocalizeComponent();

			SetupInternationalCultures();
			lblDebugSample.Visible = false;
			lblDebugFormat.Visible = false;

			SetCategory(FormatCategory.General);
			isUpdatingUI = false;
		}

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
			Text = Resources.OutputFormatDialog_Text;
		}

		/// <summary>
		/// Rebuilds curFormat from the current control values for the selected category, then marks
		/// the dialog dirty so OnApply will publish it.
		/// </summary>
		private void FormatChangedFromUI()
		{
			// Set while code, not the user, is changing controls; without it, filling controls
			// from FormatString would overwrite the incoming format.
			if (isUpdatingUI)
				return;

			bool accountingNeg = this.AccountingNegative;
			int decPlaces = this.DecimalPlaces;
			bool useThousandsSep = this.UseThousandsSeperator;
			string temp;

			temp = string.Empty;
			switch (Category)
			{
				case FormatCategory.General:
					temp = string.Empty;
					break;
				case FormatCategory.Number:

					temp = GenNumberFormat(decPlaces, useThousandsSep, accountingNeg);
					break;
				case FormatCategory.Currency:
					temp = GenCurrencyFormat(decPlaces, cboSymbol.SelectedIndex, accountingNeg);
					break;
				// For example, 2 decimal places gives "0.00%" and 0 gives "0%".
				case FormatCategory.Percentage:
					StringBuilder sbPerc = new StringBuilder(15);
					sbPerc.Append('0');
					if (decPlaces > 0)
					{
						sbPerc.Append('.');
						sbPerc.Append('0', decPlaces);
					}
					sbPerc.Append('%');
					temp = sbPerc.ToString();
					break;
				case FormatCategory.Date:
				case FormatCategory.Time:
				case FormatCategory.Custom:
					// Date, Time and Custom all take the text box, which
					// lstSpecial_SelectedIndexChanged fills from the chosen list item; the literal
					// "General" is stored as the empty format.
					temp = txtCustomFormat.Text;
					if (formatGeneral == temp)
						temp = String.Empty;
					break;
			}
			curFormat = temp;
			lblDebugFormat.Text = curFormat;
			isDirty = true;
			UpdateSample();
		}

		/// <summary>
		/// Picks a sample value that fits the category and shows curFormat applied to it; if
		/// formatting throws, the raw format string is shown instead.
		/// </summary>
		private void UpdateSample()
		{
			FormatCategory cat = this.Category;

			object sampleVal = (double)123.456;
			switch (cat)
			{
				case FormatCategory.General:
				case FormatCategory.Percentage:
					sampleVal = 100;
					break;
				case FormatCategory.Number:
				case FormatCategory.Currency:
					sampleVal = 12345;
					break;
				case FormatCategory.Date:
				case FormatCategory.Time:
					sampleVal = new DateTime(1998, 4, 5, 14, 30, 0);
					break;
				case FormatCategory.Custom:
					// A custom format is previewed on a date if it has any of h, m, y, M, s, d, or
					// has date specifiers but no numeric ones; otherwise on 123.456. For example
					// "yyyy/MM/dd" contains 'y' and gets the date, while "0.00" matches none and
					// gets the number.
					string start = curFormat;
					if (ContainsAny(start, compabilityFormatSpecifiers) ||
						(ContainsAny(start, dateFormatSpecifiers) && !ContainsAny(start, numericFormatSpecifiers)))// Check if only Date specifier are present then it will give error so give value as DateTime .
						sampleVal = new DateTime(1998, 4, 5, 14, 30, 0);
					else
						sampleVal = (double)123.456;
					break;
				default:
					break;
			}

			try
			{
				if (System.Convert.GetTypeCode(sampleVal) == TypeCode.DateTime)
				{
					// Dates are formatted with the culture returned by Culture.SetCalendar for the
					// current Calendar value, so the preview follows both the Culture and Calendar
					// properties.
					var cultureInfo = Culture.SetCalendar(Calendar);
					if (sampleVal is IConvertible dateConvertible)// Null check not req.
						lblSample.Text = cultureInfo.FormatJpDate(dateConvertible.ToDateTime(cultureInfo), curFormat);
				}
				else
				{
					// Numbers, and the integer samples for General, Percentage, Number and
					// Currency, go through VbaFormat.Format.
					lblSample.Text = VbaFormat.Format(sampleVal, curFormat);
				}
			}
			catch (Exception)
			{
				lblSample.Text = curFormat;
			}
		}

		// General method to check if a string contains any of the listed characters.
		private bool ContainsAny(string inputString, char[] array)
		{
			return !(inputString.IndexOfAny(array) == -1);
		}
		/// <summary>
		/// Fills the currency drop-down with every specific culture, selects one, and loads the
		/// default decimal places, separator setting and Date, Time and Custom format lists from
		/// the settings XML.
		/// </summary>
		private void SetupInternationalCultures()
		{
			cboSymbol.Items.Clear();
			int myculture = -1;
			int enUSCulture = -1;

			cultures =
				CultureInfo.GetCultures(CultureTypes.SpecificCultures);
			currencySymbols = new string[cultures.Length];

			// First, get the current culture
			CultureInfo ciCurr = CultureInfo.CurrentCulture;

			// Walks the cultures backwards: a named currency culture wins if
			// currencySymCultureString is set, otherwise the last culture in the walk whose LCID
			// equals the current culture's.
			for (int i = cultures.Length - 1; i >= 0; i--)
			{
				currencySymbols[i] = cultures[i].NumberFormat.CurrencySymbol;

				if (cultures[i].LCID == 0x0409) //Search for US culture
					enUSCulture = i;

				if (((string.IsNullOrEmpty(currencySymCultureString)) &&
					(myculture < 0) &&
					(cultures[i].LCID == CultureInfo.CurrentCulture.LCID)))
					myculture = i;
				else if (currencySymCultureString == cultures[i].Name)
					myculture = i;
			}

			// Guards the selection below; the symbol change handler still stores the selected
			// culture's name in currencySymCultureString when the index changes.
			isUpdatingUI = true;
			this.cboSymbol.Items.AddRange(cultures);
			// Falls back to en-US (LCID 0x0409) when neither the named culture nor the current
			// culture was found.
			if (myculture == -1) //Set to US culture by default, if no symbol is present
				myculture = enUSCulture;

			cboSymbol.SelectedIndex = myculture;

			// Now, initial values
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(CommonResources.OutputFormatDialogSettings);

			XmlNode temp;
			int iValue;
			bool bValue;

			temp = doc.DocumentElement.SelectSingleNode("NumberFormat/NumberDecimalDigits");

			// A missing node or unparsable value falls back to the current culture's setting.
			if ((temp == null) || (!Int32.TryParse(temp.InnerText, out iValue)))
			{
				iValue = ciCurr.NumberFormat.NumberDecimalDigits;
			}

			this.DecimalPlaces = iValue;

			temp = doc.DocumentElement.SelectSingleNode("NumberFormat/NumberGroupSeparator");

			if ((temp == null) || (!Boolean.TryParse(temp.InnerText, out bValue)))
			{
				// Without a valid XML value the separator is turned on whenever the current
				// culture defines a group separator.
				bValue = ciCurr.NumberFormat.NumberGroupSeparator != null;
			}

			this.UseThousandsSeperator = bValue;

			XmlNodeList dateFormats = doc.DocumentElement.SelectNodes("DateFormats/item");

			// Each list is replaced only when the XML has at least one item, so an empty section
			// keeps the existing formats.
			if (dateFormats.Count > 0)
			{
				formatsDate = new string[dateFormats.Count];
				for (int i = 0; i < dateFormats.Count; i++)
				{
					formatsDate[i] = dateFormats[i].InnerText;
				}
			}

			XmlNodeList timeFormats = doc.DocumentElement.SelectNodes("TimeFormats/item");

			if (timeFormats.Count > 0)
			{
				formatsTime = new string[timeFormats.Count];
				for (int i = 0; i < timeFormats.Count; i++)
				{
					formatsTime[i] = timeFormats[i].InnerText;
				}
			}

			XmlNodeList customFormats = doc.DocumentElement.SelectNodes("CustomFormats/item");

			if (customFormats.Count > 0)
			{
				formatsCustom = new string[customFormats.Count];
				for (int i = 0; i < customFormats.Count; i++)
				{
					formatsCustom[i] = customFormats[i].InnerText;
				}
			}

			isUpdatingUI = false;
		}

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

		private void btnOk_Click(object sender, EventArgs e)
		{
			// Forgets the chosen currency culture unless the result is a currency format, so a
			// later FormatString is not matched against a stale currency first.
			if (Category != FormatCategory.Currency)
				currencySymCultureString = string.Empty;
			OnApply();

			this.Close();
		}

		/// <summary>
		/// Saves the old FormatString in prevFormat, then publishes curFormat only if the user
		/// changed something; the FormatString setter clears isDirty again.
		/// </summary>
		private void OnApply()
		{
			if (FormatString != null)
			{
				this.prevFormat = FormatString.ToString(System.Threading.Thread.CurrentThread.CurrentCulture);
			}
			else
			{
				this.prevFormat = FormatString;
			}

			if (isDirty)
				FormatString = curFormat.ToString(System.Threading.Thread.CurrentThread.CurrentCulture);
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Used only in UpdateSample to decide whether a custom format is previewed on a date.
		/// </summary>
		private readonly char[] compabilityFormatSpecifiers = new[] { 'h', 'm', 'y', 'M', 's', 'd' };

		private readonly char[] dateFormatSpecifiers = new[]{'d', 'D', 'f', 'F', 'g', 'G', 'm', 'M', 'o', 'O', 'r', 'R', 's', 't', 'T', 'u', 'U',
														   'y', 'Y', 'h', 'H', 'K', 'z'};

		private readonly char[] numericFormatSpecifiers = new[] { 'c', 'C', 'd', 'D', 'e', 'E', 'f', 'F', 'g', 'G', 'n', 'N', 'p', 'P', 'r', 'R', 'x', 'X' };

		string prevFormat = "";
		string curFormat = string.Empty;

		/// <summary>
		/// Text box value treated as the empty (General) format.
		/// </summary>
		string formatGeneral = "General";

		/// <summary>
		/// Index in formatsCustom of the first entry marked with a leading '!'; set once by
		/// SetCategory and kept afterwards.
		/// </summary>
		int m_customDateStartIndex = -1;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string FormatString
		{
			get
			{
				return formatString;
			}

			// Assigning a format loads it into the controls and the preview and clears isDirty, so
			// an unchanged dialog applies nothing.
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
		/// Chooses the category and control values that reproduce curFormat, trying in order:
		/// currency for the named culture, the Date list, the Time list, percentage, number, and
		/// finally Custom. Returns at once when curFormat equals prevFormat.
		/// </summary>
		void UpdateUIForFormatString()
		{
			try
			{
				bool fmtFound = false;

				if (curFormat == prevFormat)
					return;

				// SetCategory changes lstCategory, whose change handler calls FormatChangedFromUI;
				// the flag makes that call return so curFormat is not overwritten while being
				// matched.
				isUpdatingUI = true;
				int i;

				if (string.IsNullOrEmpty(curFormat))
				{
					SetCategory(FormatCategory.General);
				}
				else
				{
					// Derive the format

					int newDecimalPlaces = CalcDecPlace(curFormat);

					// Check for accounting negatives

					bool accNeg = false;

					// Treated as an accounting negative when the format contains '(', ')' and ';',
					// as in "#,##0.00;(#,##0.00)".
					if (curFormat.IndexOf('(') >= 0 &&
						curFormat.LastIndexOf(')') >= 0 &&
						curFormat.IndexOf(';') >= 0)
					{
						accNeg = true;
					}

					if (!string.IsNullOrEmpty(currencySymCultureString))
					{
						// If the currency culture is set (from the properties
						// collection) check it firsthand
						int j;
						// Only the culture named by currencySymCultureString is tried, and it
						// matches only when its regenerated currency format equals curFormat after
						// trimming.
						for (j = 0; j < cultures.Length; j++)
						{
							if ((cultures[j].Name.Equals(currencySymCultureString)) &&
								(GenCurrencyFormat(newDecimalPlaces, j, accNeg).Trim() == curFormat.Trim()))
							{
								SetCategory(FormatCategory.Currency);
								this.DecimalPlaces = newDecimalPlaces;
								this.lstFormatsNegative.SelectedIndex = ((accNeg) ? 1 : 0);
								this.cboSymbol.SelectedIndex = j;
								fmtFound = true;
								break;
							}
						}
					}

					if (!fmtFound)
					{
						// Check in Date Formats
						for (i = 0; i < formatsDate.Length; i++)
						{
							if (formatsDate[i] == curFormat)
							{
								dateIndex = i;
								SetCategory(FormatCategory.Date);
								lstSpecial.SelectedIndex = dateIndex;
								fmtFound = true;
							}
						}
					}

					if (!fmtFound)
					{
						// Check in Time Formats
						for (i = 0; i < formatsTime.Length; i++)
						{
							if (formatsTime[i] == curFormat)
							{
								timeIndex = i;
								SetCategory(FormatCategory.Time);
								lstSpecial.SelectedIndex = timeIndex;
								fmtFound = true;
							}
						}
					}

					// For example "0.000%" gives 3 decimal places, regenerates as "0.000%" and
					// matches; "0.0#%" regenerates as "0.0%" and falls through.
					if (!fmtFound && curFormat[curFormat.Length - 1] == '%')
					{
						// Check in Percentage
						StringBuilder sbPerc = new StringBuilder(30);
						sbPerc.Append('0');

						if (newDecimalPlaces > 0)
						{
							sbPerc.Append('.');
							sbPerc.Append('0', newDecimalPlaces);
						}

						sbPerc.Append('%');

						if (curFormat == sbPerc.ToString().Trim())
						{
							SetCategory(FormatCategory.Percentage);
							this.DecimalPlaces = newDecimalPlaces;
							fmtFound = true;
						}
					}

					if (!fmtFound)
					{
						// Check in Number
						bool useThouSep = curFormat.IndexOf(',') >= 0;// true if format contains thousand seperator
						if (GenNumberFormat(newDecimalPlaces, useThouSep, accNeg).Trim() == curFormat.Trim())
						{
							SetCategory(FormatCategory.Number);
							this.DecimalPlaces = newDecimalPlaces;
							this.AccountingNegative = accNeg;
							this.chkUseThousandsSep.Checked = useThouSep;
							fmtFound = true;
						}
					}

					if (!fmtFound)
					{
						// Custom

						string customFormat = curFormat;
						// SetCategory refills lstSpecial with the custom list, so an unlisted
						// format is appended and selected so that it appears in the list.
						SetCategory(FormatCategory.Custom);
						txtCustomFormat.Text = customFormat;

						int index = lstSpecial.Items.IndexOf(customFormat);
						if (index == -1)
						{
							if (curFormat == null)
							{
								index = 0;
							}
							else
							{
								lstSpecial.Items.Add(customFormat);
								index = lstSpecial.Items.Count - 1;
							}
						}

						lstSpecial.SelectedIndex = index;
					}
				}
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				// Always clears the flag, even when matching throws, so later user edits are
				// handled again.
				isUpdatingUI = false;
			}
		}

		/// <summary>
		/// Reads the up-down text, returning 0 if it does not parse; writes clamp to 0..30.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal int DecimalPlaces
		{
			get
			{
				try
				{
					return Int32.Parse(udDecimalPlaces.Text);
				}
				catch (Exception)
				{
					return 0;
				}
			}

			set
			{
				if (value > 30)
				{
					value = 30;
				}
				else
				{
					if (value < 0)
						value = 0;
				}

				// Index 0 stands for 30 places, so 2 places selects index 28.
				udDecimalPlaces.SelectedIndex = 30 - value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal bool AccountingNegative
		{
			get
			{
				// Index 1 of the negative-numbers list is the parenthesized accounting style; any
				// other index counts as plain.
				return lstFormatsNegative.SelectedIndex == 1;
			}

			set
			{
				if (value)
				{
					lstFormatsNegative.SelectedIndex = 1;
				}
				else
				{
					lstFormatsNegative.SelectedIndex = 0;
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal bool UseThousandsSeperator
		{
			get
			{
				return chkUseThousandsSep.Checked;
			}

			set
			{
				chkUseThousandsSep.Checked = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal FormatCategory Category
		{
			get
			{
				try
				{
					// Category values map directly to lstCategory indexes, Custom being index 6.
					return (FormatCategory)lstCategory.SelectedIndex;
				}
				catch (Exception)
				{
					lstCategory.SelectedIndex = 6;
					return FormatCategory.Custom;
				}
			}

			set
			{
				lstCategory.SelectedIndex = (int)value;
			}
		}

		#region Culture Info

		// This array stores all the culture symbols.

		private string[] currencySymbols;

		/// <summary>
		/// Builds a number format; for example 2 places with separator and accounting negatives
		/// gives "#,##0.00;(#,##0.00)", and 0 places without separator gives "0".
		/// </summary>
		string GenNumberFormat(int decPlaces, bool useThousands, bool accNeg)
		{
			StringBuilder sbFormat;

			if (useThousands)
				sbFormat = new StringBuilder("#,##0", 20);
			else
				sbFormat = new StringBuilder("0", 20);

			if (decPlaces > 0)
			{
				sbFormat.Append('.');
				sbFormat.Append('0', decPlaces);
			}

			if (accNeg)
			{
				string tempString = sbFormat.ToString();
				sbFormat.Append(";(");
				sbFormat.Append(tempString);
				sbFormat.Append(')');
			}

			return sbFormat.ToString();
		}

		/// <summary>
		/// Builds a currency format, always with the thousands separator, placing the symbol by the
		/// culture's CurrencyPositivePattern: 0 before, 1 after, 2 before with a space, 3 after
		/// with a space. With "$", pattern 0, 2 places and accounting negatives this gives
		/// "$#,##0.00;($#,##0.00)".
		/// </summary>
		string GenCurrencyFormat(int decPlaces, int currencyIndex, bool accNeg)
		{
			StringBuilder sbFormat = new StringBuilder("#,##0", 20);

			if (decPlaces > 0)
			{
				sbFormat.Append('.');
				sbFormat.Append('0', decPlaces);
			}

			// An index out of range, or a pattern other than 0 to 3, leaves the format without any
			// symbol.
			if (currencyIndex >= 0 && currencyIndex < cultures.Length)
			{
				int currencypos = cultures[currencyIndex].NumberFormat.CurrencyPositivePattern;
				string symbol = cultures[currencyIndex].NumberFormat.CurrencySymbol;

				switch (currencypos)
				{
					case 0:
						sbFormat.Insert(0, symbol);
						break;
					case 1:
						sbFormat.Append(symbol);
						break;
					case 2:
						sbFormat.Insert(0, symbol + " ");
						break;
					case 3:
						sbFormat.Append(" " + symbol);
						break;
				}
			}

			if (accNeg)
			{
				string tempString = sbFormat.ToString();
				sbFormat.Append(";(");
				sbFormat.Append(tempString);
				sbFormat.Append(')');
			}

			return sbFormat.ToString();
		}

		#endregion Culture Info

		#region Utility functions

		/// <summary>
		/// Counts the zeros in the first run of '.' followed by zeros; "#,##0.000" gives 3, while
		/// "0%" and null give 0.
		/// </summary>
		int CalcDecPlace(string formatStr)
		{
			if (formatStr == null)
				return 0;

			Regex regEx = new Regex(@"\.(0+)");

			Match mFmt = regEx.Match(formatStr);

			if (!mFmt.Success)
				return 0;

			return mFmt.Groups[1].Length;
		}

		#endregion Utility functions

		#region Event Handlers

		#region Common UI

		ComboBox cboSymbol;
		internal ComboBox CurrencyBox
		{
			get
			{
				return this.cboSymbol;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string CurrencySymbolCultureString
		{
			get
			{
				return this.currencySymCultureString;
			}

			// Ignores null and unchanged values; a name that CultureInfo.GetCultureInfo rejects is
			// stored as empty. Every accepted change rebuilds the currency list so the selection
			// follows the new name.
			set
			{
				if ((currencySymCultureString == value) || (value == null))
					return;

				if (value != string.Empty)
				{
					try
					{
						string sym = CultureInfo.GetCultureInfo(value).NumberFormat.CurrencySymbol;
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
		string _calendar;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Calendar
		{
			get => _calendar;
			// Re-runs matching and preview so dates are shown in the new calendar.
			set
			{
				_calendar = value;

				UpdateUIForFormatString();
				UpdateSample();
			}
		}

		CultureInfo _culture = CultureInfo.CurrentCulture;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CultureInfo Culture
		{
			get => _culture;
			set
			{
				// Null and the same instance are ignored; any other culture refreshes the controls
				// and the sample.
				if (!ReferenceEquals(value, _culture) && value != null)
				{
					_culture = value;
					UpdateUIForFormatString();
					UpdateSample();
				}
			}
		}
		#endregion

		/// <summary>
		/// Shows the panels for a category and, for Date, Time and Custom, refills lstSpecial and
		/// selects its first item, which through lstSpecial_SelectedIndexChanged also loads the
		/// text box.
		/// </summary>
		void SetCategory(FormatCategory cat)
		{
			// Changing the index fires lstCategory_SelectedIndexChanged, which calls back into
			// this method and then FormatChangedFromUI.
			if ((int)cat != lstCategory.SelectedIndex)
			{
				lstCategory.SelectedIndex = (int)cat;
			}

			switch (cat)
			{
				case FormatCategory.General:
					lblGeneral.Visible = true;
					pnlFormatNumber.Visible = false;
					pnlFormatSpecial.Visible = false;
					break;

				case FormatCategory.Number:
					lblGeneral.Visible = false;
					pnlFormatNumber.Visible = true;
					pnlFormatSpecial.Visible = false;

					pnlDecimalPlaces.Visible = true;
					chkUseThousandsSep.Visible = true;
					pnlSymbol.Visible = false;
					pnlNegativeNumbers.Visible = true;
					break;

				case FormatCategory.Currency:
					lblGeneral.Visible = false;
					pnlFormatNumber.Visible = true;
					pnlFormatSpecial.Visible = false;

					pnlDecimalPlaces.Visible = true;
					chkUseThousandsSep.Visible = false;
					pnlSymbol.Visible = true;
					pnlNegativeNumbers.Visible = true;
					break;

				case FormatCategory.Percentage:
					lblGeneral.Visible = false;
					pnlFormatNumber.Visible = true;
					pnlFormatSpecial.Visible = false;
					pnlDecimalPlaces.Visible = true;
					chkUseThousandsSep.Visible = false;
					pnlSymbol.Visible = false;
					pnlNegativeNumbers.Visible = false;
					break;

				case FormatCategory.Date:
					lblGeneral.Visible = false;
					pnlFormatNumber.Visible = false;
					pnlFormatSpecial.Visible = true;

					lstSpecial.Items.Clear();
					lstSpecial.Items.AddRange(formatsDate);
					lstSpecial.SelectedIndex = 0;
					break;

				case FormatCategory.Time:
					lblGeneral.Visible = false;
					pnlFormatNumber.Visible = false;
					pnlFormatSpecial.Visible = true;

					lstSpecial.Items.Clear();
					lstSpecial.Items.AddRange(formatsTime);
					lstSpecial.SelectedIndex = 0;
					break;

				case FormatCategory.Custom:
					lblGeneral.Visible = false;
					pnlFormatNumber.Visible = false;
					pnlFormatSpecial.Visible = true;
					lstSpecial.Items.Clear();
					int customCount = formatsCustom.Length;
					for (int i = 0; i < customCount; i++)
					{
						string test = formatsCustom[i];
						// A leading '!' marks an entry; the mark is stripped before display and
						// the first marked index is remembered.
						if (test[0] == '!')
						{
							if (m_customDateStartIndex == -1)
							{
								m_customDateStartIndex = i;
							}
							test = test.Substring(1);
						}
						lstSpecial.Items.Add(test);
					}
					lstSpecial.SelectedIndex = 0;
					break;

				default:
					break;
			}
		}

		#region Currency Symbol Drop-Down

		/// <summary>
		/// Owner-draws a currency item as the symbol in bold followed by the culture's display
		/// name, offset by the measured symbol width.
		/// </summary>
		private void cboSymbol_DrawItem(object sender, DrawItemEventArgs e)
		{
			CultureInfo ci = cboSymbol.Items[e.Index] as CultureInfo;

			if (ci == null)
				return;

			Font boldFont = new Font(e.Font, FontStyle.Bold);
			SolidBrush brush = new SolidBrush(e.ForeColor);

			try
			{
				Graphics g = e.Graphics;
				Rectangle rect = e.Bounds;
				Font font = e.Font;

				e.DrawBackground();
				if (e.State == DrawItemState.Focus)
				{
					e.DrawFocusRectangle();
				}
				GetCurrencySymbolCaption(ci, out string symbol, out string caption);
				g.DrawString(symbol + " ", boldFont, brush, rect);
				SizeF szf = g.MeasureString(symbol + " ", boldFont);
				rect.X += (int)Math.Ceiling(szf.Width);
				g.DrawString(caption, font, brush, rect);
			}
			catch (Exception except)
			{
				// Drawing errors are rethrown wrapped with a resource message; the finally block
				// still disposes the bold font and brush.
				throw new ApplicationException(CommonResources.cboSymbol_DrawItemError, except);
			}
			finally
			{
				boldFont.Dispose();
				brush.Dispose();
			}
		}

		private void cboSymbol_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			Graphics g = e.Graphics;
			CultureInfo ci = cboSymbol.Items[e.Index] as CultureInfo;

			if (ci == null)
				return;

			GetCurrencySymbolCaption(ci, out string symbol, out string caption);
			// Sizes each item from symbol, space and caption in the combo box's own font.
			SizeF fontSize = g.MeasureString(symbol + " " + caption, cboSymbol.Font);
			e.ItemHeight = (int)Math.Ceiling(fontSize.Height);
			e.ItemWidth = (int)Math.Ceiling(fontSize.Width);
		}

		private void GetCurrencySymbolCaption(CultureInfo currencyCulture, out string symbol, out string caption)
		{
			if (currencyCulture == null)
			{
				throw new ArgumentNullException(CommonResources.OutputFormatDialogGetCurrencySymbolCaptionError);
			}

			caption = currencyCulture.DisplayName;
			symbol = currencyCulture.NumberFormat.CurrencySymbol;
		}

		#endregion

		/// <summary>
		/// An index of -1, as while the list is being cleared, is ignored.
		/// </summary>
		private void lstCategory_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lstCategory.SelectedIndex < 0)
				return;

			var c = (FormatCategory)lstCategory.SelectedIndex;
			SetCategory(c);

			FormatChangedFromUI();
		}

		private void btnUnitTests_Click(object sender, EventArgs e)
		{
		}

		private void udDecimalPlaces_SelectedItemChanged(object sender, EventArgs e)
		{
			FormatChangedFromUI();
		}

		private void cboSymbol_SelectedIndexChanged(object sender, EventArgs e)
		{
			FormatChangedFromUI();
			if (cboSymbol.SelectedIndex != -1)
			{
				// The format is regenerated before the chosen culture's name is stored, so btnOk
				// and later FormatString matching use this culture.
				this.currencySymCultureString = cultures[cboSymbol.SelectedIndex].Name;
			}
		}

		private void lstFormatsNegative_SelectedIndexChanged(object sender, EventArgs e)
		{
			FormatChangedFromUI();
		}

		private void chkUseThousandsSep_CheckedChanged(object sender, EventArgs e)
		{
			FormatChangedFromUI();
		}

		private void lstSpecial_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lstSpecial.SelectedIndex < 0)
				return;

			// The flag keeps txtCustomFormat_TextChanged from rebuilding the format mid-update, so
			// FormatChangedFromUI runs once, after the text is set.
			isUpdatingUI = true;
			txtCustomFormat.Text = lstSpecial.Items[lstSpecial.SelectedIndex].ToString();
			isUpdatingUI = false;
			FormatChangedFromUI();
		}

		private void txtCustomFormat_TextChanged(object sender, EventArgs e)
		{
			FormatChangedFromUI();
		}

		#endregion
	}
}
