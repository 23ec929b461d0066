/*
 * Supplies property-grid drop-down editors for format strings: a general editor for numeric,
 * date/time and custom formats, and a date-only variant that also converts between plain values
 * and expressions. EditValue builds a FormatDropDown panel, seeds its Value from the current
 * expression, shows it through the editor service, then parses the resulting text back into an
 * ExpressionInfo. Inside the panel, a Formats list drives a combo box, and choosing an entry
 * rebuilds the visible rows. The Value setter, the combo and the text and number controls update
 * one another through a shared _skipSelection flag that keeps their change handlers from
 * re-entering.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Passes true to the base, so only date/time entries and an empty custom entry are offered.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class DateFormatUITypeEditor : FormatUITypeEditor
    {
        public DateFormatUITypeEditor()
            : base(true)
        {
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Null becomes an empty constant string expression, and any value that is not an
            // expression becomes a constant of its ToString text, so the base editor always
            // receives an ExpressionInfo.
            var val = (object)(value == null
                ? new ConstantExpressionInfo(string.Empty, string.Empty, ExpressionResultType.String, false)
                : value as ExpressionInfo ??
                  new ConstantExpressionInfo(value.ToString(), value.ToString(), ExpressionResultType.String, false));
            val = base.EditValue(context, provider, val);
            if (val != null && !(val is string))
            {
                var locExp = val as ExpressionInfo;
                // A constant result is reduced to its plain value through EvalConst, and any other
                // non-string result is reduced to its text.
                if (locExp?.IsConstant == true)
                    return locExp.EvalConst(false);
                return val.ToString();
            }

            // A string result passes through unchanged, and null becomes an empty string.
            return val ?? string.Empty;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class FormatUITypeEditor : UITypeEditor, IDisposable
    {
        /// <summary>
        /// Set only by the internal constructor; the public constructor leaves it false, which
        /// gives the full numeric, date and custom list.
        /// </summary>
        private readonly bool _dateOnly;

        public FormatUITypeEditor()
        {
        }
        internal FormatUITypeEditor(bool dateOnly)
        {
            _dateOnly = dateOnly;
        }

        /// <summary>
        /// Kept from the last EditValue call and handed to the drop-down, which uses it to close
        /// itself before opening the expression dialog.
        /// </summary>
        private IWindowsFormsEditorService _winFormsEditorService;
        private ExpressionForm _expressionForm;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context == null || provider == null)
            {
                return base.EditValue(context, provider, value);
            }

            _winFormsEditorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

            if (_winFormsEditorService == null)
            {
                return base.EditValue(context, provider, value);
            }

			// A new panel is built on every edit, so precision or custom text chosen in one edit
			// does not carry into the next.
			var formatDropDown = new FormatDropDown(context, provider, _winFormsEditorService, _dateOnly);

			ExpressionInfo expressionInfo = value as ExpressionInfo;
			if (value != null && expressionInfo != null)
			{
				TypeConverter converter = context.PropertyDescriptor.Converter;
				// The text shown is the property converter's text when a converter exists,
				// otherwise the raw expression; setting Value then selects the matching entry.
				string expression = converter == null ? expressionInfo.Expression : converter.ConvertToString(context, value);
				formatDropDown.Value = expression;
			}
			else if (value == null)
			{
				// Empty text selects Default in the full list, or Custom in the date-only list,
				// where no date entry matches empty text.
				formatDropDown.Value = string.Empty;
			}
			// Blocks until the drop-down is closed.
			_winFormsEditorService.DropDownControl(formatDropDown);

			// With nothing to edit and nothing chosen, the property's current value is read back
			// from the instance instead of being turned into an empty expression.
			if (value == null && !formatDropDown.InitialValueChanged)
			{
				return context.PropertyDescriptor.GetValue(context.Instance);
			}

			string nv = formatDropDown.Value;
			formatDropDown.Dispose();
			// Whatever text the panel ends with, even if unchanged, is parsed as a string-typed
			// expression.
			return ExpressionInfo.Parse(nv, ExpressionResultType.String);
		}

		public void Dispose()
		{
			if (_expressionForm != null)
			{
				_expressionForm.Dispose();
			}
		}

		/// <summary>
		/// Base list entry holding a display name, a specifier and a sample value; FormatString is
		/// the text actually emitted, and it can differ from the specifier once a precision or
		/// custom text is applied.
		/// </summary>
		private class Format
		{
			private string _formatString;
			private readonly string _name;
			private readonly string _specifier;
			protected readonly object _sample;

			protected Format(string name, string specifier, object sample)
			{
				_name = name;
				_specifier = specifier;
				FormatString = _specifier;
				_sample = sample;
			}

			public override string ToString()
			{
				return Name;
			}

			private string Name
			{
				get { return _name; }
			}

			public string Specifier
			{
				get { return _specifier; }
			}

			public string FormatString
			{
				get { return _formatString; }
				set
				{
					// Null is stored as empty, so Sample and the subclasses only need to test for
					// empty.
					if (string.IsNullOrEmpty(value))
					{
						_formatString = string.Empty;
						return;
					}

					_formatString = value;
				}
			}

			/// <summary>
			/// Accepts empty text or a pair of quotes for the empty specifier, the exact specifier,
			/// or the specifier followed only by digits; for "c", the texts "c", "c2" and "c10"
			/// match but "c2x" and "C2" do not.
			/// </summary>
			public virtual bool Match(string text)
			{
				if (((text == string.Empty) || (text == "\"\"")) && Specifier == string.Empty || text == Specifier)
				{
					return true;
				}

				// Without this check, an empty specifier would let every text pass the prefix test
				// below.
				if (Specifier == string.Empty)
				{
					return false;
				}

				if (!text.StartsWith(Specifier))
				{
					return false;
				}

				// Any digit suffix counts here, however long it is.
				string digits = text.Substring(Specifier.Length);
				for (int i = 0; i < digits.Length; i++)
				{
					if (!char.IsDigit(digits[i]))
					{
						return false;
					}
				}

				return true;
			}

			public object InitSample
			{
				get { return _sample; }
			}

			public virtual string Sample
			{
				get
				{
					if (string.IsNullOrEmpty(FormatString))
					{
						return string.Empty;
					}
					// For example, FormatString "n2" with the sample 1234.56 gives 1,234.56 under
					// an en-US UI culture.
					return
						string.Format(CultureInfo.CurrentUICulture, "{0:" + FormatString + "}", _sample);
				}
			}
		}

		/// <summary>
		/// Shows the sample through its plain ToString and ignores FormatString, which stays empty
		/// for the Default entry.
		/// </summary>
		private class FormatDefault : Format
		{
			public FormatDefault(string name, string specifier, object sample)
				: base(name, specifier, sample)
			{
			}

			public override string Sample
			{
				get
				{
					return _sample.ToString();
				}
			}
		}

		/// <summary>
		/// Numeric entry whose FormatString is the specifier plus a precision, with the precision
		/// left off while it equals the default.
		/// </summary>
		private class FormatDigits : Format
		{
			private readonly int _defaultDigits;
			private int _precision;

			public FormatDigits(string name, string specifier, object sample, int digits)
				: base(name, specifier, sample)
			{
				_defaultDigits = digits;
				_precision = digits;
				FormatString = specifier;
			}

			public int Precision
			{
				get { return _precision; }
				set
				{
					_precision = value;
					// For Currency with a default of 2, precision 2 gives "c" and precision 4
					// gives "c4".
					if (_precision == _defaultDigits)
					{
						FormatString = Specifier;
						return;
					}
					FormatString = Specifier + _precision;
				}
			}
		}

		/// <summary>
		/// Date/time entry with no sample; its preview formats the current time.
		/// </summary>
		private class FormatDateTime : Format
		{
			public FormatDateTime(string name, string specifier) : base(name, specifier, null)
			{

			}

			public override bool Match(string text)
			{
				// Only an exact, case-sensitive match counts, so "D" selects Long date and "d4"
				// matches no date entry.
				return text.Equals(FormatString);
			}

			public override string Sample
			{
				get { return DateTime.Now.ToString(FormatString, CultureInfo.CurrentUICulture); }
			}
		}

		private class FormatCustom : Format
		{
			public FormatCustom(string name, string specifier, object sample)
				: base(name, specifier, sample)
			{

			}

			/// <summary>
			/// Accepts any text, so as the last entry in the list it catches every string that no
			/// earlier entry claims.
			/// </summary>
			public override bool Match(string text)
			{
				return true;
			}
		}

		private sealed class Formats : IEnumerable<Format>
		{

			public Formats(bool dateOnly = false)
			{
				// Digit defaults come from CurrentCulture, while samples are later formatted with
				// CurrentUICulture.
				var numberFormat = CultureInfo.CurrentCulture.NumberFormat;

				if (!dateOnly)
				{
					_items.Add(new FormatDefault("Default", string.Empty, 1234.56F));
					_items.Add(new FormatDigits("Currency", "c", 1234.56F, numberFormat.CurrencyDecimalDigits));
					_items.Add(new FormatDigits("Decimal", "d", (int)1234, 0));
					_items.Add(new FormatDigits("Scientific", "e", 1234.56F, 6));
					_items.Add(new FormatDigits("Fixed-point", "f", 1234.56F, numberFormat.NumberDecimalDigits));
					_items.Add(new FormatDigits("General", "g", 1234.56F, 15));
					_items.Add(new FormatDigits("Number", "n", 1234.56F, numberFormat.NumberDecimalDigits));
					_items.Add(new FormatDigits("Percent", "p", 0.1234F, numberFormat.PercentDecimalDigits));
					_items.Add(new FormatDigits("Hexadecimal", "x", 1234, 0));
				}

				_items.Add(new FormatDateTime("Short date", "d"));
				_items.Add(new FormatDateTime("Long date", "D"));
				_items.Add(new FormatDateTime("Full date/short time", "f"));
				_items.Add(new FormatDateTime("General date/short time", "g"));
				_items.Add(new FormatDateTime("General date/long time", "G"));
				_items.Add(new FormatDateTime("Short time", "t"));
				_items.Add(new FormatDateTime("Long time", "T"));
				_items.Add(new FormatDateTime("Month day", "m"));
				_items.Add(new FormatDateTime("Year month", "y"));

				// The custom entry is appended last in both lists, which Find relies on as its
				// catch-all.
				if (!dateOnly)
				{
					_items.Add(new FormatCustom("Custom", "(###) ###-####", 1234567890));
				}
				else
				{
					_items.Add(new FormatCustom("Custom", "", string.Empty));
				}
			}

			#region IEnumerable<Format> Members

			public IEnumerator<Format> GetEnumerator()
			{
				return _items.GetEnumerator();
			}

			#endregion

			#region IEnumerable Members

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return _items.GetEnumerator();
			}

			#endregion

			/// <summary>
			/// Returns the first entry in list order that accepts the text. In the full list, "d"
			/// resolves to Decimal rather than Short date and "f" to Fixed-point, because the
			/// numeric entries come first. Because the custom entry accepts anything, null is never
			/// returned.
			/// </summary>
			public Format Find(string fs)
			{
				foreach (Format format in _items)
				{
					if (format.Match(fs))
					{
						return format;
					}
				}
				return null;
			}

			private readonly List<Format> _items = new List<Format>();
		}

		// the control itself
		private sealed class FormatDropDown : Panel
		{
			private readonly IServiceProvider _serviceProvider;
			private readonly ITypeDescriptorContext _context;
			private readonly IWindowsFormsEditorService _editorService;
			private readonly Formats _formats;
			private readonly bool _dateOnly;
			private readonly ComboBoxEx _formatCombo;
			private readonly NumericUpDownEx _decimalPlaces;
			private readonly TextBoxEx _customFormat;
			private readonly ButtonEx _expressions;
			private readonly TextBoxEx _preview;
			private readonly LabelEx _decimalLabel;
			private readonly LabelEx _formatLabel;
			private readonly LabelEx _customLabel;
			private readonly LabelEx _previewLabel;

			private ExpressionForm _expressionForm;

			/// <summary>
			/// Current format text, written through Value and read by EditValue after the drop-down
			/// closes.
			/// </summary>
			private string _value;
			/// <summary>
			/// Set while a handler or the Value setter is updating controls, so the change events
			/// this raises neither write Value again nor count as user changes.
			/// </summary>
			private bool _skipSelection;
			private const int space = 3;
            private bool _valueChanged = false;
            private Control _parent;

            /// <summary>
            /// Widths are in pixels; the custom text box is narrower to leave room for the
            /// expression button on the same row.
            /// </summary>
            private const int DefaultControlWithoutButtonWidth = 158;
            private const int DefaultControlWithButtonWidth = 130;
            private const int DefaultButtonWidth = 25;
            private const int DefaultNumericUpDownWidth = 40;

            public FormatDropDown(ITypeDescriptorContext context, IServiceProvider serviceProvider, IWindowsFormsEditorService editorService, bool dateOnly = false)
			{
				// A theme manager is fetched only when the drop-down runs inside the system
				// property grid; otherwise the controls receive null.
				var themeManager = DesignerServiceHelper.IsSystemPropertyGridView(editorService) ? (serviceProvider.GetService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.IPackageService)) as GrapeCity.ActiveReports.Design.ArDesigner.IPackageService)?.ThemeManager : null;
				_formats = new Formats(dateOnly);
				_dateOnly = dateOnly;
				_context = context;
				_serviceProvider = serviceProvider;
				_editorService = editorService;
				_formatLabel = new LabelEx(_serviceProvider, themeManager);
				_formatLabel.AutoSize = true;
				_formatLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				_formatLabel.Text = CommonSmartPanel.FormatLabel;
				_formatCombo = new ComboBoxEx(_serviceProvider, themeManager);
				_formatCombo.SelectedIndexChanged += OnSelectedIndexChanged;
				_formatCombo.DropDownStyle = ComboBoxStyle.DropDownList;
				_formatCombo.AutoDropDownWidth = false;

				_decimalPlaces = new NumericUpDownEx(_serviceProvider, null);
				_decimalPlaces.TextChanged += OnTextChanged;
				_decimalPlaces.Minimum = 0;
				// These bounds limit the precision that can be appended to a specifier, up to
				// "n99" for example.
				_decimalPlaces.Maximum = 99;

				_customFormat = new TextBoxEx(_serviceProvider, themeManager);
				_customFormat.TextChanged += OnCustomTextChanged;
				_expressions = new ButtonEx(_serviceProvider, themeManager);
				_expressions.Image = ImageHelper2.MakeTransparentCopy(GrapeCity.ActiveReports.Design.Resources.CommonResources.expressionEditor);
				_expressions.Click += OnClick;

				_preview = new TextBoxEx(_serviceProvider, themeManager);
				_preview.ReadOnly = true;

				_decimalLabel = new LabelEx(_serviceProvider, themeManager);
				_decimalLabel.AutoSize = true;
				_decimalLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				_decimalLabel.Text = CommonSmartPanel.FormatNumberOfDecimalPlaces;
				_customLabel = new LabelEx(_serviceProvider, themeManager);
				_customLabel.AutoSize = true;
				_customLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				_customLabel.Text = CommonSmartPanel.FormatCustomLabel;
				_previewLabel = new LabelEx(_serviceProvider, themeManager);
				_previewLabel.AutoSize = true;
				_previewLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				_previewLabel.Text = CommonSmartPanel.FormatPreviewLabel;

				// Adding items selects nothing, so the rows are first laid out when Value or the
				// user picks an entry.
				foreach (Format format in _formats)
				{
					_formatCombo.Items.Add(format);
				}
				SetControlSizes();
			}

			/// <summary>
			/// Labels are added briefly so that AutoSize gives them widths. The panel width is set
			/// to the widest row (label, controls and gaps), and each row's controls are
			/// right-aligned against it. All controls are removed again at the end, and
			/// InitializeComponent adds back only the rows that are needed.
			/// </summary>
			private void SetControlSizes() // set widths based on container max width and keep right side shift
			{
				this.Controls.Add(_formatLabel);
				this.Controls.Add(_decimalLabel);
				this.Controls.Add(_previewLabel);
				this.Controls.Add(_customLabel);

				int controlHeight = _formatCombo.PreferredHeight;

                _decimalPlaces.Height = controlHeight;
                _preview.Height = controlHeight;
                _expressions.Height = controlHeight;
                _customFormat.Height = controlHeight;

				_formatCombo.Width = DefaultControlWithoutButtonWidth;
				_decimalPlaces.Width = DefaultNumericUpDownWidth;
				_preview.Width = DefaultControlWithoutButtonWidth;
				// Date-only mode hides the expression button by giving it zero width.
				_expressions.Width = _dateOnly ? 0 : DefaultButtonWidth;
				_customFormat.Width = DefaultControlWithButtonWidth;


                int maxControlWidth = _formatLabel.Width + _formatCombo.Width + space * 3;
                maxControlWidth = Math.Max(maxControlWidth, _decimalLabel.Width + _decimalPlaces.Width + space * 3);
                maxControlWidth = Math.Max(maxControlWidth, _previewLabel.Width + _preview.Width + space * 3);
                maxControlWidth = Math.Max(maxControlWidth, _customLabel.Width + _customFormat.Width + _expressions.Width + space * 4);

				this.Width = maxControlWidth;

				_formatLabel.Left = space;
				_formatCombo.Left = this.Right - space - _formatCombo.Width;

				_decimalLabel.Left = space;
				_decimalPlaces.Left = this.Right - space - _decimalPlaces.Width;

				_previewLabel.Left = space;
				_preview.Left = this.Right - space - _preview.Width;

				_customLabel.Left = space;
				_expressions.Left = this.Right - space - _expressions.Width;
				_customFormat.Left = _expressions.Left - space - _customFormat.Width;
				this.Controls.Clear();
			}

			/// <summary>
			/// Rebuilds the panel from top to bottom: the format row always, then the decimal,
			/// custom and preview rows as requested. Each row sits below the previous row's bottom
			/// plus a 3-pixel gap, with its label centred vertically on the control. The decimal
			/// label's text depends on the selected specifier. The panel, and any parent host, is
			/// resized to the total height, and _skipSelection is held on during the rebuild and
			/// restored afterwards.
			/// </summary>
			private void InitializeComponent(bool showPreview, bool showDecimal, bool showExpressions)
			{
				bool initialSkipSelection = _skipSelection;
				_skipSelection = true;
				try
				{
					this.Controls.Clear();

					this.SuspendLayout();
					this.Controls.Add(_formatLabel);
					this.Controls.Add(_formatCombo);

					_formatCombo.Top = space;
					_formatLabel.Top = _formatCombo.Top + (_formatCombo.Height - _formatLabel.Height) / 2;

					int maxBottom = Math.Max(_formatLabel.Bottom, _formatCombo.Bottom) + space;
					int formatHeight = maxBottom + space;

					if (showDecimal)
					{
						_decimalLabel.Text = CommonSmartPanel.FormatNumberOfDecimalPlaces;
						var cb = ((Format)_formatCombo.SelectedItem);
						if (cb.FormatString == "d" || cb.FormatString == "x")
						{
							_decimalLabel.Text = CommonSmartPanel.FormatMinimumNumberOfDigit;
						}
						else if (cb.FormatString == "g")
						{
							_decimalLabel.Text = CommonSmartPanel.FormatTotalNumberOfDigits;
						}
						_decimalLabel.MinimumSize = System.Windows.Forms.TextRenderer.MeasureText(_decimalLabel.Text, _decimalLabel.Font);
						_decimalPlaces.Top = maxBottom;
						_decimalLabel.Top = _decimalPlaces.Top + (_decimalPlaces.Height - _decimalLabel.Height) / 2;

						maxBottom = Math.Max(_decimalLabel.Bottom, _decimalPlaces.Bottom) + space;
						formatHeight = maxBottom + space;
						this.Controls.Add(_decimalLabel);
						this.Controls.Add(_decimalPlaces);
					}

					if (showExpressions)
					{
						_customFormat.Top = maxBottom;
						_customLabel.Top = _customFormat.Top + (_customFormat.Height - _customLabel.Height) / 2 - 2;
						_expressions.Top = maxBottom;
						maxBottom = Math.Max(Math.Max(_customLabel.Bottom, _customFormat.Bottom), _expressions.Bottom) + space;
						formatHeight = maxBottom + space;
						this.Controls.Add(_customLabel);
						this.Controls.Add(_customFormat);
						this.Controls.Add(_expressions);
					}

					if (showPreview)
					{
						_preview.Top = maxBottom;
						_previewLabel.Top = _preview.Top + (_preview.Height - _previewLabel.Height) / 2 - 2;
						maxBottom = Math.Max(_previewLabel.Bottom, _preview.Bottom) + space;
						formatHeight = maxBottom + space;
						this.Controls.Add(_previewLabel);
						this.Controls.Add(_preview);
					}

					this.ResumeLayout();
					this.Height = formatHeight;
					if (this.Parent != null)
					{
						this.Parent.Height = this.Height;
					}
				}
				finally
				{
					_skipSelection = initialSkipSelection;
				}
			}

			/// <summary>
			/// True once the user changes the combo, the precision or the custom text, or sets an
			/// expression in the dialog. Other changes made while the value is being set
			/// programmatically do not count.
			/// </summary>
			public bool InitialValueChanged => _valueChanged;

            /// <summary>
            /// The selected entry reshapes the panel, refreshes the preview and pushes its stored
            /// custom text or precision into the other controls. Only a user selection then writes
            /// its FormatString to Value, and it does so under the guard so the setter does not
            /// reselect.
            /// </summary>
            private void OnSelectedIndexChanged(object o, EventArgs e)
            {
                if (!_skipSelection)
                    _valueChanged = true;
				Format format = (Format)_formatCombo.SelectedItem;
				ChangePartialVisibility(format);
				SetUpPreview(format);
				if (format is FormatCustom)
				{
					_customFormat.Text = format.FormatString;
				}
				if (format is FormatDigits)
				{
					_decimalPlaces.Value = ((FormatDigits)format).Precision;
				}
				if (_skipSelection)
				{
					return;
				}
				try
				{
					_skipSelection = true;
					Value = format.FormatString;
				}
				finally
				{
					_skipSelection = false;
				}
			}

			/// <summary>
			/// Precision edits are stored on the selected digits entry, so switching away and back
			/// keeps them for as long as this panel exists.
			/// </summary>
			private void OnTextChanged(object o, EventArgs e)
			{
				FormatDigits format = (FormatDigits)_formatCombo.SelectedItem;
				if (format == null) return;
				_valueChanged = true;
				// With Number at its default of 2 and the box set to 3, Value becomes "n3".
				format.Precision = (int)_decimalPlaces.Value;
				SetUpPreview(format);
				if (_skipSelection)
				{
					return;
				}
				try
				{
					_skipSelection = true;
					Value = format.FormatString;
				}
				finally
				{
					_skipSelection = false;
				}
			}

			/// <summary>
			/// Text set under the guard, for example when the setter copies a value into the box,
			/// is ignored. Otherwise the custom entry takes the text as its FormatString, and Value
			/// follows it.
			/// </summary>
			private void OnCustomTextChanged(object o, EventArgs e)
			{
				FormatCustom format = (FormatCustom)_formatCombo.SelectedItem;
				if (format == null || _skipSelection) return;
				_valueChanged = true;
				try
				{
					if (FormatStringIsValid(format, _customFormat.Text))
					{
						_skipSelection = true;
						format.FormatString = _customFormat.Text;
						Value = format.FormatString;
						SetUpPreview(format);
					}
				}
				finally
				{
					_skipSelection = false;
				}
			}

			/// <summary>
			/// Custom entries accept any text; any other entry is tested by formatting its sample
			/// with the text, and only a FormatException rejects it.
			/// </summary>
			private static bool FormatStringIsValid(Format format, string formatstring)
			{
				if (format is FormatCustom)
				{
					return true;
				}
				try
				{
					string.Format(CultureInfo.CurrentUICulture, @"{0:" + formatstring + "}", format.InitSample);
					return true;
				}
				catch (FormatException)
				{
					return false;
				}
			}

			/// <summary>
			/// The Custom and Default layouts have no preview row, so their preview text is left
			/// untouched.
			/// </summary>
			private void SetUpPreview(Format format)
			{
				if (format is FormatCustom || format is FormatDefault)
				{
					return;
				}
				_preview.Text = format.Sample;
			}

			public string Value
			{
				get
				{
					return _value;
				}
				set
				{
					// The raw text is always stored, even while guarded; only an unguarded set
					// updates the controls.
					_value = value;
					if (_value == null || _skipSelection)
					{
						return;
					}
					try
					{
						_skipSelection = true;
						// Selecting here raises OnSelectedIndexChanged under the guard, which lays
						// out the rows without marking a user change.
						_formatCombo.SelectedItem = _formats.Find(_value);
						// If the matched entry cannot format the text, the value is reset to
						// empty, which selects Default, or Custom in date-only mode.
						if (!FormatStringIsValid((Format)_formatCombo.SelectedItem, _value))
						{
							_value = string.Empty;
							_formatCombo.SelectedItem = _formats.Find(_value);
						}
						if (_formatCombo.SelectedItem is FormatCustom)
						{
							((Format)_formatCombo.SelectedItem).FormatString = _value;
							_customFormat.Text = _value;
						}
						// Only digits entries with a suffix carry a precision; a bare one-letter
						// specifier keeps the entry's current precision.
						if (!(_formatCombo.SelectedItem is FormatDigits) || _value.Length < 2)
						{
							return;
						}

						FormatDigits format = (FormatDigits)_formatCombo.SelectedItem;
						int p;
						// For "n3", 3 is stored on Number and shown in the box; "n0003" also
						// parses to 3, so the entry's FormatString becomes "n3".
						if (Int32.TryParse(_value.Substring(format.Specifier.Length), out p))
						{
							format.Precision = p;
							_decimalPlaces.Value = format.Precision;
						}
					}
					finally
					{
						_skipSelection = false;
					}
				}
			}

            /// <summary>
            /// The expression dialog is created once per panel, reused, and seeded each time with
            /// the converter's text for the current value.
            /// </summary>
            private void OnClick(object o, EventArgs e)
            {
                if (_expressionForm == null)
                {
                    _expressionForm = new ExpressionForm(_context, _serviceProvider);
                }

                _expressionForm.Expression = Value == null
                                                 ? string.Empty
                                                 : _context.PropertyDescriptor.Converter.ConvertToString(_context, Value);

                IUIService uiService = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IUIService), _context) as IUIService;
                // The drop-down is closed before the modal dialog opens, and Cancel leaves Value
                // unchanged.
                _editorService.CloseDropDown();
                if (uiService.ShowDialog(_expressionForm) == DialogResult.Cancel) return;

                // The converted result is discarded, so if the converter throws on the text, the
                // handler stops before Value changes.
                _context.PropertyDescriptor.Converter.ConvertFromString(_context, _expressionForm.Expression);
                try
                {
                    _skipSelection = true;
                    _valueChanged = true;
                    // Set under the guard, so only the text is stored for EditValue to read and
                    // the rows are not reselected.
                    Value = _expressionForm.Expression;
                }
                finally
                {
                    _skipSelection = false;
                }
            }

            /// <summary>
            /// Digits entries show the decimal and preview rows, Custom shows the custom and
            /// expression row, Default shows only the combo, and the remaining date/time entries
            /// show the preview.
            /// </summary>
            private void ChangePartialVisibility(Format format)
			{
				if (format is FormatDigits)
				{
					InitializeComponent(true, true, false);
				}
				else if (format is FormatCustom)
				{
					InitializeComponent(false, false, true);
				}
				else if (format is FormatDefault)
				{
					InitializeComponent(false, false, false);
				}
				else
				{
					InitializeComponent(true, false, false);
				}
			}
		}
	}
}
