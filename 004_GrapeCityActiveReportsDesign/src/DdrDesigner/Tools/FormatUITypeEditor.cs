using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// FormatUITypeEditor class allows the user to format strings, digits and dates.
	/// <para>The FormatUITypeEditor is a base editor which can do additional extensions.
	/// </para>
	/// </summary>
	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	public partial class FormatUITypeEditor : UITypeEditor, IDisposable
	{
		/// <summary>
		/// UITypeEditorEditStyle Style
		/// </summary>
		/// <param name="context">ITypeDescriptoerContext</param>
		/// <returns>Drop down control style.</returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// Edits a given item in a ListBox.
		/// </summary>
		/// <param name="context">ITypeDescriptoerContext</param>
		/// <param name="provider">IServiceProvider</param>
		/// <param name="value">Control value.</param>
		/// <returns>Returns object title as string.</returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null || provider == null)
				return base.EditValue(context, provider, value);

			_winFormsEditorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (_winFormsEditorService == null)
				return base.EditValue(context, provider, value);

			// A new drop-down is built on every edit; the date-only flag limits its format list to
			// date formats.
			FormatDropDown formatDropDown = new FormatDropDown(context, provider, _winFormsEditorService, _dateOnly);

			var expressionInfo = value as ExpressionInfo;
			// The explicit cast compares against a null ExpressionInfo, so a non-null value of
			// another type falls through and the drop-down keeps its own starting value.
			if (value != null && expressionInfo != (ExpressionInfo)null)
			{
				var converter = context.PropertyDescriptor.Converter;
				// Without a type converter, the raw expression text is shown instead of the
				// converted string.
				var str = converter == null ? expressionInfo.Expression : converter.ConvertToString(context, value);
				formatDropDown.Value = str;
			}
			else if (value == null)
				formatDropDown.Value = string.Empty;
			
			_winFormsEditorService.DropDownControl(formatDropDown);

			// When a null value was left unchanged, the current property value is read back, so
			// closing the drop-down leaves the property as it was.
			if (value == null && !formatDropDown.InitialValueChanged)
			{
				return context.PropertyDescriptor.GetValue(context.Instance);
			}

			// convert to ExpressionInfo. This way the returned value type is identical to the value type, which was passed to this method.
			// non constant expressions are then computed like usual expressions
			string result = formatDropDown.Value;
			formatDropDown.Dispose();
			// The result is always wrapped as an ExpressionInfo, matching the type that came in;
			// an empty string becomes an expression over an empty string.
			return ExpressionInfo.FromString(result);
		}

		/// <summary>
		/// Disposes object.
		/// </summary>
		public void Dispose()
		{
			if (_expressionForm != null)
				_expressionForm.Dispose();
		}

		#region Public Enumerable classes
		/// <summary>
		/// FormatDropDown class is the drop-down panel used to pick a format.
		/// </summary>
		private sealed partial class FormatDropDown : Panel
		{
			#region Format styles

			/// <summary>
			/// Labels are added for a moment so their sizes can be read, then every control is
			/// removed again; the layout method adds back only the controls it needs.
			/// </summary>
			private void SetControlSizes()
			{
				Controls.Add(_formatLabel);
				Controls.Add(_decimalLabel);
				Controls.Add(_previewLabel);
				Controls.Add(_customLabel);
				int height = _formatCombo.PreferredHeight;
				_decimalPlaces.Height = height;
				_preview.Height = height;
				_expressions.Height = height;
				_customFormat.Height = height;
				_formatCombo.Width = DefaultControlWithoutButtonWidth;
				_decimalPlaces.Width = DefaultNumericUpDownWidth;
				_preview.Width = DefaultControlWithoutButtonWidth;
				// In date-only mode the expression button gets zero width, so the custom box
				// reaches the right edge.
				_expressions.Width = _dateOnly ? 0 : DefaultButtonWidth;
				_customFormat.Width = DefaultControlWithButtonWidth;

				// The panel width is the widest label-plus-control row, with 3 pixels of margin on
				// each side and between items (12 on the row with the button).
				int width = _formatLabel.Width + _formatCombo.Width + 9;
				width = Math.Max(width, _decimalLabel.Width + _decimalPlaces.Width + 9);
				width = Math.Max(width, _previewLabel.Width + _preview.Width + 9);
				width = Math.Max(width, _customLabel.Width + _customFormat.Width + _expressions.Width + 12);
				Width = width;

				_formatLabel.Left = 3;
				// Controls are right-aligned to the panel edge; this needs Width to be set first.
				_formatCombo.Left = this.Right - 3 - _formatCombo.Width;
				_decimalLabel.Left = 3;
				_decimalPlaces.Left = this.Right - 3 - _decimalPlaces.Width;
				_previewLabel.Left = 3;
				_preview.Left = this.Right - 3 - _preview.Width;
				_customLabel.Left = 3;
				_expressions.Left = this.Right - 3 - _expressions.Width;
				// The custom box sits 3 pixels left of the expression button.
				_customFormat.Left = _expressions.Left - 3 - _customFormat.Width;

				Controls.Clear();
			}

			/// <summary>
			/// Sets up the interface so it only contains controls it needs for the current FormatUITypeEditor (sort of dynamic creation of controls)
			/// </summary>
			/// <param name="showPreview">Indicates whether preview should be shown.</param>
			/// <param name="showDecimals">Indicates whether decimal places  should be shown.</param>
			/// <param name="showCustom">Indicates whether custom format should be shown.</param>
			private void InitializeComponent(bool showPreview, bool showDecimals, bool showCustom)
			{
				var oldSkipSelection = _skipSelection;
				_skipSelection = true;

				try
				{
					Controls.Clear();
					SuspendLayout();

					Controls.Add(_formatLabel);
					Controls.Add(_formatCombo);
					_formatCombo.Top = 3;
					_formatLabel.Top = _formatCombo.Top + (_formatCombo.Height - _formatLabel.Height) / 2;

					int ypos = Math.Max(_formatLabel.Bottom, _formatCombo.Bottom) + 3;
					int height = ypos + 3;

					if (showDecimals)
					{
						_decimalLabel.Text = CommonSmartPanel.FormatNumberOfDecimalPlaces;
						var format = (Format)_formatCombo.SelectedItem;
						if (format.FormatString == "d" || format.FormatString == "x")
						{
							_decimalLabel.Text = CommonSmartPanel.FormatMinimumNumberOfDigit;
						}
						else if (format.FormatString == "g")
						{
							_decimalLabel.Text = CommonSmartPanel.FormatTotalNumberOfDigits;
						}
						_decimalLabel.MinimumSize = TextRenderer.MeasureText(_decimalLabel.Text, _decimalLabel.Font);
						_decimalPlaces.Top = ypos;
						_decimalLabel.Top = _decimalPlaces.Top + (_decimalPlaces.Height - _decimalLabel.Height) / 2;
						ypos = Math.Max(_decimalLabel.Bottom, _decimalPlaces.Bottom) + 3;
						height = ypos + 3;

						Controls.Add(_decimalLabel);
						Controls.Add(_decimalPlaces);
					}
					if (showCustom)
					{
						_customFormat.Top = ypos;
						_customLabel.Top = _customFormat.Top + (_customFormat.Height - _customLabel.Height) / 2 - 2;
						_expressions.Top = ypos;
						ypos = Math.Max(Math.Max(_customLabel.Bottom, _customFormat.Bottom), _expressions.Bottom) + 3;
						height = ypos + 3;

						Controls.Add(_customLabel);
						Controls.Add(_customFormat);
						Controls.Add(_expressions);
					}
					if (showPreview)
					{
						_preview.Top = ypos;
						_previewLabel.Top = _preview.Top + (_preview.Height - _previewLabel.Height) / 2 - 2;
						ypos = Math.Max(_previewLabel.Bottom, _preview.Bottom) + 3;
						height = ypos + 3;

						Controls.Add(_previewLabel);
						Controls.Add(_preview);
					}

					ResumeLayout();
					Height = height;

					if (Parent != null)
					{
						Parent.Height = Height;
					}
				}
				finally
				{
					_skipSelection = oldSkipSelection;
				}
			}

			#endregion

			#region Initial value setup

			/// <summary>
			/// Indicates whether the UI control was initialized with a value.
			/// </summary>
			public bool InitialValueChanged
			{
				// Set by any user change to the format, precision or custom text, or by an
				// expression set in the dialog, but not by other changes made in code while
				// selection is suppressed.
				get { return _valueChanged; }
			}

			#endregion

			#region Events

			/// <summary>
			/// Occurs when format is changed by using ComboBox
			/// </summary>
			private void OnSelectedIndexChanged(object sender, System.EventArgs e)
			{
				// Changes that come from setting Value in code run with the flag on and do not
				// count as user edits.
				if (!_skipSelection)
					_valueChanged = true;

				var format = (Format)_formatCombo.SelectedItem;
				ChangePartialVisibility(format);
				SetUpPreview(format);

				if (format is FormatCustom)
					_customFormat.Text = format.FormatString;

				if (format is FormatDigits)
					_decimalPlaces.Value = ((FormatDigits)format).Precision;

				// Assigning Value changes the combo selection again; the flag stops that from
				// re-entering this handler.
				if (_skipSelection) return;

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
			/// Occurs when text  changed. 
			/// </summary>
			private void OnTextChanged(object sender, System.EventArgs e)
			{
				// This handler assumes the selected item is a FormatDigits; the precision box is
				// only shown for those formats.
				FormatDigits format = (FormatDigits)_formatCombo.SelectedItem;
				if (format == null)
					return;

				_valueChanged = true;

				// Setting the precision rebuilds the format string, e.g. "n" becomes "n4" for 4
				// places, or goes back to "n" when it equals the default.
				format.Precision = (int)_decimalPlaces.Value;
				SetUpPreview(format);

				if (_skipSelection) return;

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
			/// Occurs when custom selected and text  changed.
			/// </summary>
			private void OnCustomTextChanged(object sender, System.EventArgs e)
			{
				FormatCustom format = (FormatCustom)_formatCombo.SelectedItem;
				if (format == null || _skipSelection) return;

				_valueChanged = true;
				try
				{
					// Text that fails the check is ignored, so the last valid format stays in
					// Value.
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
			/// Verifies if format string is valid.
			/// </summary>
			/// <param name="format">Format string.</param>
			/// <param name="formatString">Performs format verification.</param>
			/// <returns>Returns true if format string matches.</returns>
			private static bool FormatStringIsValid(Format format, string formatString)
			{
				// Custom text is always accepted; only fixed formats are tried by formatting their
				// sample.
				if (format is FormatCustom)
					return true;

				try
				{
					// The format is tried on the sample value; a FormatException marks the string
					// as invalid.
					string.Format(CultureInfo.CurrentUICulture, "{0:" + formatString + "}", format.InitSample);
					return true;
				}
				catch (System.FormatException)
				{
					return false;
				}
			}

			/// <summary>
			///  Sets up the Preview.
			/// </summary>
			/// <param name="format">Defines format or class object.</param>
			private void SetUpPreview(Format format)
			{
				// The custom and default formats leave the preview text unchanged.
				if (format is FormatCustom)
					return;

				if (format is FormatDefault)
					return;

				_preview.Text = format.Sample;
			}

			/// <summary>
			/// Sets the value for Format.
			/// </summary>
			public string Value
			{
				get { return _value; }
				set
				{
					_value = value;
					if (_value == null || _skipSelection)
						return;

					try
					{
						_skipSelection = true;

						// Find always returns an item here, because the custom format matches any
						// string and is last in the list.
						_formatCombo.SelectedItem = _formats.Find(_value);
						if (!FormatStringIsValid((Format)_formatCombo.SelectedItem, _value))
						{
							// An invalid format string falls back to the empty string, which
							// selects Default (or Custom in date-only mode, which has no Default).
							_value = string.Empty;
							_formatCombo.SelectedItem = _formats.Find(_value);
						}

						if (_formatCombo.SelectedItem is FormatCustom)
						{
							((Format)_formatCombo.SelectedItem).FormatString = _value;
							_customFormat.Text = _value;
						}

						// A digits format followed by a number, e.g. "f3", takes its precision
						// from the characters after the specifier.
						if (!(_formatCombo.SelectedItem is FormatDigits) || _value.Length < 2)
							return;

						var f = (FormatDigits)_formatCombo.SelectedItem;

						if (int.TryParse(_value.Substring(f.Specifier.Length), out int decimals))
						{
							f.Precision = decimals;
							_decimalPlaces.Value = f.Precision;
						}
					}
					finally
					{
						_skipSelection = false;
					}
				}
			}

			/// <summary>
			/// Occurs when custom button expression selected.
			/// </summary>
			private void OnClick(object sender, System.EventArgs e)
			{
				if (_expressionForm == null)
					_expressionForm = new ExpressionForm(_context, _serviceProvider);

				// The current value is shown in the expression dialog; an empty string is used
				// when there is none.
				_expressionForm.Expression = Value == null ? string.Empty : _context.PropertyDescriptor.Converter.ConvertToString(_context, Value);

				var srv = DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(IUIService), _context) as IUIService;

				// The drop-down is closed before the modal expression dialog opens.
				_editorService.CloseDropDown();
				if (srv.ShowDialog(_expressionForm) == DialogResult.Cancel)
				{
					return;
				}

				// The result is discarded; a string that cannot be converted throws here, before
				// Value is set.
				_context.PropertyDescriptor.Converter.ConvertFromString(_context, _expressionForm.Expression);
				try
				{
					_skipSelection = true;
					_valueChanged = true;
					Value = _expressionForm.Expression;
				}
				finally
				{
					_skipSelection = false;
				}
			}
			#endregion

			#region Visibility

			/// <summary>
			/// Each kind of format shows its own set of controls: digits show preview and
			/// precision, custom shows the custom box, default shows only the list, and dates show
			/// the preview.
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
			#endregion
		}

		/// <summary>
		/// A series of structures that represent various format types and styles.
		/// </summary>
		private sealed partial class Formats : IEnumerable
		{
			/// <summary>
			/// Constructor: adds list of Format styles.
			/// </summary>
			public Formats(bool dateOnly = false)
			{
				_items = new List<FormatUITypeEditor.Format>();

				NumberFormatInfo info = CultureInfo.CurrentCulture.NumberFormat;

				if (!dateOnly)
				{
					// Order matters: Find returns the first match, and Custom, which matches
					// everything, must stay last.
					_items.Add(new FormatDefault("Default", string.Empty, 1234.56f));
					_items.Add(new FormatDigits("Currency", "c", 1234.56f, info.CurrencyDecimalDigits));
					// Decimal and hexadecimal take whole-number samples, because "d" and "x" throw
					// on floating-point values.
					_items.Add(new FormatDigits("Decimal", "d", 1234, 0));
					_items.Add(new FormatDigits("Scientific", "e", 1234.56f, 6));
					_items.Add(new FormatDigits("Fixed-point", "f", 1234.56f, info.NumberDecimalDigits));
					_items.Add(new FormatDigits("General", "g", 1234.56f, 15));
					_items.Add(new FormatDigits("Number", "n", 1234.56f, info.NumberDecimalDigits));
					_items.Add(new FormatDigits("Percent", "p", 0.1234f, info.PercentDecimalDigits));
					_items.Add(new FormatDigits("Hexadecimal", "x", 1234, 0));
				}
				// Number formats come first, so in the full list a plain "d" or "g" matches the
				// number format before the date one.
				_items.Add(new FormatDateTime("Short date", "d"));
				_items.Add(new FormatDateTime("Long date", "D"));
				_items.Add(new FormatDateTime("Full date/short time", "f"));
				_items.Add(new FormatDateTime("General date/short time", "g"));
				_items.Add(new FormatDateTime("General date/long time", "G"));
				_items.Add(new FormatDateTime("Short time", "t"));
				_items.Add(new FormatDateTime("Long time", "T"));
				_items.Add(new FormatDateTime("Month day", "m"));
				_items.Add(new FormatDateTime("Year month", "y"));
				if (!dateOnly)
					_items.Add(new FormatCustom("Custom", "(###) ###-####", 1234567890));
				else
					_items.Add(new FormatCustom("Custom", "", string.Empty));
			}

			/// <summary>
			/// Interface method: gets an enumerator for the items.
			/// </summary>
			/// <returns>Returns the IEnumerator object</returns>
			public IEnumerator GetEnumerator()
			{
				return _items.GetEnumerator();
			}

			/// <summary>
			/// Finds a particular Format style that matches the format string of a display format.
			/// </summary>
			/// <param name="format">Defines the format.</param>
			/// <returns>Returns a FormatUITypeEditor format</returns>
			public FormatUITypeEditor.Format Find(string format)
			{
				foreach (FormatUITypeEditor.Format f in _items)
				{
					if (f.Match(format))
						return f;
				}
				return null;
			}
		}

		private partial class Format
		{
			/// <summary>
			/// Constructor: initializes the Format structure.
			/// </summary>
			/// <param name="name">Format Name</param>
			/// <param name="specifier">Specifier</param>
			protected Format(string name, string specifier, object sample)
			{
				_name = name;
				_specifier = specifier;
				FormatString = _specifier;
				_sample = sample;
			}

			/// <summary>
			/// Method: returns a printable result of the class
			/// </summary>
			/// <returns>The result of the internal method.</returns>
			public override string ToString()
			{
				return Name;
			}

			private string Name
			{
				get => _name;
			}

			/// <summary>
			/// Gets the format string
			/// </summary>
			public string Specifier
			{
				get => _specifier;
			}

			/// <summary>
			/// Gets or sets the format string.
			/// </summary>
			public string FormatString
			{
				get => _formatString;
				set
				{
					if (string.IsNullOrEmpty(value))
						_formatString = string.Empty;
					else
						_formatString = value;
				}
			}

			/// <summary>
			/// Indicates whether the current object is equal to another object of the same type.
			/// </summary>
			/// <param name="format">Defines an format as a string.</param>
			/// <returns>Returns true if success else false.</returns>
			public virtual bool Match(string format)
			{
				// An empty string or a pair of quotes matches the empty-specifier format; an exact
				// specifier also matches.
				if ((format == string.Empty || format == "\"\"") && Specifier == string.Empty ||
					 format == Specifier)
					return true;

				if (Specifier == string.Empty)
					return false;

				// Otherwise the string must be the specifier plus digits only, e.g. "n2" matches
				// "n", but "n2x" does not.
				if (!format.StartsWith(Specifier))
					return false;

				string strFormat = format.Substring(Specifier.Length);

				for (int i = 0; i < strFormat.Length; i++)
				{
					if (!char.IsDigit(strFormat[i]))
						return false;
				}
				return true;
			}

			/// <summary>
			/// Gets the sample object (initialization).
			/// </summary>
			public object InitSample
			{
				get => _sample;
			}

			/// <summary>
			/// Gets a Format string.
			/// </summary>
			public virtual string Sample
			{
				get
				{
					if (FormatString == null || FormatString.Length == 0)
						return string.Empty;
					else
						return string.Format(CultureInfo.CurrentUICulture, "{0:" + FormatString + "}", _sample);
				}
			}
		}

		/// <summary>
		/// Formats default representation of values.
		/// </summary>
		private sealed class FormatDefault : Format
		{
			/// <summary>
			/// Initializes FormatUITypeEditor.FormatDefault class constructor.
			/// </summary>
			/// <param name="name">Format Name</param>
			/// <param name="specifier">Specifier</param>
			public FormatDefault(string name, string specifier, object sample) : base(name, specifier, sample) { }

			/// <summary>
			/// Gets a default sample string.
			/// </summary>
			public override string Sample
			{
				get => _sample.ToString();
			}
		}

		/// <summary>
		/// Formats digits values.
		/// </summary>
		private sealed partial class FormatDigits : Format
		{
			/// <summary>
			/// Initializes FormatUITypeEditor.FormatDigit class constructor.
			/// </summary>
			/// <param name="name">Format Name</param>
			/// <param name="specifier">Format Specifier.</param>
			/// <param name="digits">Sets digits to sample</param>
			public FormatDigits(string name, string specifier, object sample, int digits) : base(name, specifier, sample)
			{
				_defaultDigits = digits;
				_precision = digits;
				// The constructor starts at the default precision, so the format string is just
				// the specifier.
				this.FormatString = specifier;
			}

			/// <summary>
			/// Gets or sets the Precision
			/// </summary>
			/// <value>Digit precision</value>
			public int Precision
			{
				get => _precision;
				set
				{
					_precision = value;
					if (_precision == _defaultDigits)
						FormatString = Specifier;
					else
						FormatString = Specifier + _precision.ToString();
				}
			}
		}

		/// <summary>
		/// Formats date-time values.
		/// </summary>
		private sealed class FormatDateTime : Format
		{
			/// <summary>
			/// Initializes FormatUITypeEditor.FormatDateTime class
			/// </summary>
			/// <param name="name">Format name</param>
			/// <param name="specifier">Format specifier.</param>
			public FormatDateTime(string name, string specifier) : base(name, specifier, null) { }

			/// <summary>
			/// Indicates whether the current object is equal to another object of the same type.
			/// </summary>
			/// <param name="format">Format string input.</param>
			/// <returns>Match return true</returns>
			public override bool Match(string format)
			{
				// Date formats match their exact string only; "d2" never selects a date format.
				return format.Equals(FormatString);
			}

			/// <summary>
			/// Gets a Format string.
			/// </summary>
			/// <returns><see cref="DateTime.ToString(string, IFormatProvider)"/></returns>
			public override string Sample
			{
				// Dates have no fixed sample, so the preview uses the current time.
				get => DateTime.Now.ToString(FormatString, CultureInfo.CurrentUICulture);
			}
		}

		/// <summary>
		/// Formats custom values.
		/// </summary>
		private sealed class FormatCustom : Format
		{
			/// <summary>
			/// Initializes FormatUITypeEditor FormatCustom class
			/// </summary>
			/// <param name="name">Format name</param>
			/// <param name="specifier">Format specifier.</param>
			/// <param name="sample">To the sample.</param>
			public FormatCustom(string name, string specifier, object sample) : base(name, specifier, sample) { }

			/// <summary>
			/// Always matches
			/// </summary>
			/// <param name="format">Format String</param>
			/// <returns>True</returns>
			public override bool Match(string format)
			{
				return true;
			}
		}
		#endregion
	}
}
