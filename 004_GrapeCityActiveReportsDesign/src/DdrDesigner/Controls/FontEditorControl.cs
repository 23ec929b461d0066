using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win;
using Font = System.Drawing.Font;

using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Controls
{
	/// <summary>
	/// Provides a UI control to display and edit a font.
	/// </summary>
	internal sealed class FontEditorControl : UserControl
	{
		#region Members
		/// <summary>
		/// Specifies the font weight.
		/// </summary>
		private enum FontWeight
		{
			/// <summary>Font is Lighter.</summary>
			Lighter,

			/// <summary>Font is Thin.</summary>
			Thin,

			/// <summary>Font is Extra-Light.</summary>
			ExtraLight,

			/// <summary>Font is Light.</summary>
			Light,

			/// <summary>Font is Normal.</summary>
			Normal,

			/// <summary>Font is Medium.</summary>
			Medium,

			/// <summary>Font is Semi-Bold.</summary>
			SemiBold,

			/// <summary>Font is Bold.</summary>
			Bold,

			/// <summary>Font is Extra-Bold.</summary>
			ExtraBold,

			/// <summary>Font is Heavy.</summary>
			Heavy,

			/// <summary>Font is Bolder.</summary>
			Bolder,
		}

		/// <summary>
		/// Represents the title of the font box.
		/// </summary>
		private string _fontTitle;

		/// <summary>
		/// This is the width of the "ab" sample column in unscaled pixels. It is DPI-scaled into
		/// _abTextWidth.
		/// </summary>
		private const int ABTextWidth = 30;

		/// <summary>
		/// These are the preset sizes, in points.
		/// </summary>
		static private readonly int[] DefaultSizes = new int[]
			{
				8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72
			};

		/// <summary>
		/// Font in PageReportModel with which we are working.
		/// </summary>
		private GrapeCity.ActiveReports.Rdl.Themes.Font _font = new GrapeCity.ActiveReports.Rdl.Themes.Font();

		/// <summary>
		/// Length of sample text in listbox
		/// </summary>
		private int _abTextWidth = ABTextWidth;

		/// <summary>
		/// Font has changed since the control setup.
		/// </summary>
		private bool _isDirty;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListBox listFontSizes;
		private System.Windows.Forms.TextBox txtFontSize;
		private System.Windows.Forms.Label lblFontSize;
		private System.Windows.Forms.ListBox listFontStyles;
		private System.Windows.Forms.TextBox txtFontStyle;
		private System.Windows.Forms.Label lblFontStyle;
		private System.Windows.Forms.ListBox listFontFamilies;
		private System.Windows.Forms.TextBox txtFontName;
		private System.Windows.Forms.Label lblFontName;
		private System.Windows.Forms.Label lblFontTitle;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.Label txtFontPreview;
		#endregion

		#region dpi-aware
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (!this.DesignMode)
			{
				// Scaling waits for the handle so the monitor DPI is known. In design mode the
				// width stays at 30.
				_abTextWidth = DpiScaling.Scale(this, ABTextWidth);
			}
		}
		#endregion
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="FontEditorControl"/> class.
		/// </summary>
		public FontEditorControl()
		{
			InitializeComponent();
			// The application default font is set before the lists are filled, so the list boxes
			// use it.
			Font = DefaultFontFactory.ApplicationDefaultFont;
			InitializeLists();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Initializes the list boxes of sizes, styles and families.
		/// </summary>
		private void InitializeLists()
		{
			// Every installed family is listed, in the order FontFamily.Families returns them.
			foreach (FontFamily fontFamily in FontFamily.Families)
				listFontFamilies.Items.Add(new FontFamilyWrapper(fontFamily));
			foreach (int size in DefaultSizes)
				listFontSizes.Items.Add(new GrapeCity.ActiveReports.PageReportModel.Length(size + "pt"));
			listFontStyles.Items.Add(System.Drawing.FontStyle.Regular);
			listFontStyles.Items.Add(System.Drawing.FontStyle.Bold);
			listFontStyles.Items.Add(System.Drawing.FontStyle.Italic);
			// These four entries are the only styles OnFontStyleChanged handles.
			listFontStyles.Items.Add(System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
		}

		/// <summary>
		/// Initializes the list boxes with the currently editing font.
		/// </summary>
		/// <remarks>Must be called after <see cref="EditedFont"/> is set.</remarks>
		private void UpdateLists()
		{
			UpdateFamiliesList();
			UpdateSizesList();
			UpdateStylesList();
		}

		/// <summary>
		/// Updates the styles for the list.
		/// </summary>
		private void UpdateStylesList()
		{
			FontStyle fontStyle = ResolveFontStyle(EditedFont);
			FontStyle found = System.Drawing.FontStyle.Regular;
			foreach (FontStyle item in listFontStyles.Items)
			{
				if (item == fontStyle)
					found = item;
			}
			// This falls back to Regular when nothing matches. The list holds all four
			// Regular/Bold/Italic combinations, so ResolveFontStyle always finds an entry.
			listFontStyles.SelectedItem = found;
		}

		/// <summary>
		/// Updates the sizes for the list.
		/// </summary>
		private void UpdateSizesList()
		{
			GrapeCity.ActiveReports.PageReportModel.Length found = null;
			GrapeCity.ActiveReports.PageReportModel.Length length = EditedFont.Size;
			if (length.IsValid)
			{
				foreach (GrapeCity.ActiveReports.PageReportModel.Length item in listFontSizes.Items)
				{
					if (item.ToPoints() == length.ToPoints())
						found = item;
				}
			}
			// A null result clears the selection when the size is not one of the preset points,
			// e.g. 13pt.
			listFontSizes.SelectedItem = found;
		}

		/// <summary>
		/// Updates the families for the list.
		/// </summary>
		private void UpdateFamiliesList()
		{
			FontFamilyWrapper found = null;
			foreach (FontFamilyWrapper item in listFontFamilies.Items)
			{
				if (String.Equals(
					item.ToString(),
					EditedFont.Family,
					StringComparison.InvariantCultureIgnoreCase))
				{
					found = item;
					break;
				}
			}
			// A family that is not installed leaves the previous selection unchanged.
			if (found != null)
			{
				listFontFamilies.SelectedItem = found;
			}
		}

		#region Static helpers
		/// <summary>
		/// Resolves style for given PageReportModel font.
		/// </summary>
		/// <param name="font">A PageReportModel font.</param>
		/// <returns>A resolved System.Drawing font style.</returns>
		static private FontStyle ResolveFontStyle(GrapeCity.ActiveReports.Rdl.Themes.Font font)
		{
			FontStyle fontStyle = System.Drawing.FontStyle.Regular;
			// The style counts as italic only when it equals DefaultFontStyle ("Italic"), ignoring
			// case. Any other value, "Normal" included, leaves the font upright.
			if (String.Equals(font.Style, DefaultFontStyle, StringComparison.InvariantCultureIgnoreCase))
				fontStyle |= System.Drawing.FontStyle.Italic;

			FontWeight fontWeight = FontWeight.Normal;
			string strWeight = font.Weight;
			if (!String.IsNullOrEmpty(strWeight))
			{
				try
				{
					// The parse ignores case and accepts the enum names. An unknown name throws
					// ArgumentException and falls back to Normal. A numeric string also parses:
					// "7" becomes Bold, but "700" becomes an undefined value above Bolder and so
					// is not bold.
					fontWeight = (FontWeight)Enum.Parse(typeof(FontWeight), strWeight, true);
				}
				catch (ArgumentException)
				{
					fontWeight = FontWeight.Normal;
				}
			}

			// Only SemiBold through Bolder map to Bold. For example, "Medium" and "Thin" both
			// resolve to regular.
			if (fontWeight >= FontWeight.SemiBold
				&& fontWeight <= FontWeight.Bolder)
				fontStyle |= System.Drawing.FontStyle.Bold;

			return fontStyle;
		}
		#endregion

		#region Font families drawing
		/// <summary>
		/// Draws the list item with Microsoft Sans Serif.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The parameter is not used.</param>
		private void OnDrawFontFamily(object sender, DrawItemEventArgs e)
		{
			ListBox list = sender as ListBox;
			bool isSelected = (e.State & DrawItemState.Selected) != 0;

			if (isSelected)
			{
				Rectangle rect = e.Bounds;
				using (Brush brush = new SolidBrush(SystemColors.Highlight))
				{
					e.Graphics.FillRectangle(brush, rect);
				}
			}
			else
			{
				e.DrawBackground();
			}

			if (e.Index >= 0 && e.Index < list.Items.Count)
			{
				FontFamilyWrapper wrapper = list.Items[e.Index] as FontFamilyWrapper;
				if (wrapper != null)
				{
					string fontName = wrapper.ToString();

					Color color = isSelected ? SystemColors.HighlightText : SystemColors.ControlText;
					using (Brush brush = new SolidBrush(color))
					{
						e.Graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
						RectangleF bounds = new RectangleF(e.Bounds.X, e.Bounds.Y, _abTextWidth, e.Bounds.Height);
						// The "ab" sample is drawn in the listed family itself, inside the left
						// column that is _abTextWidth pixels wide.
						DrawText(fontName, e, "ab", brush, bounds, 10F); // just a sample text
					}

					using (Brush brush = new SolidBrush(color))
					{
						RectangleF bounds = new RectangleF(_abTextWidth, e.Bounds.Y, e.Bounds.Width - _abTextWidth, e.Bounds.Height);
						// The family name is drawn in the list box's own font to the right of the
						// sample, so it stays readable for symbol fonts.
						DrawText(listFontFamilies.Font.Name, e, fontName, brush, bounds, listFontFamilies.Font.Size);
					}
				}
			}
			e.DrawFocusRectangle();
		}
		private void OnMeasureFontFamily(object sender, MeasureItemEventArgs e)
		{
			// The owner-drawn item height is scaled for DPI, matching the scaled sample width.
			e.ItemHeight = DpiScaling.Scale(this, e.ItemHeight);
		}

		/// <summary>
		/// Draws the text using specified parameters.
		/// </summary>
		/// <param name="fontName">The font name.</param>
		/// <param name="e">The DrawItemEventArgs.</param>
		/// <param name="text">The text to draw.</param>
		/// <param name="brush">The text brush.</param>
		/// <param name="bounds">The text bounds.</param>
		/// <param name="fontSize">The font size.</param>
		private void DrawText(string fontName, DrawItemEventArgs e, string text, Brush brush, RectangleF bounds, float fontSize = 10)
		{
			using (StringFormat format = new StringFormat())
			{
				format.LineAlignment = StringAlignment.Center;
				format.Alignment = StringAlignment.Center;
				format.FormatFlags = StringFormatFlags.NoWrap;

				if (RightToLeft == RightToLeft.Yes)
				{
					format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				}

				// Some families lack a Regular face. Constructing a System.Drawing.Font with an
				// unavailable style throws, so an available style is chosen first.
				FontStyle fontStyle = ValidateStyle(fontName, FontStyle.Regular);
				using (Font drawingFont = new Font(fontName, fontSize, fontStyle))
				{
					e.Graphics.DrawString(text, drawingFont, brush, bounds, format);
				}
			}
		}
		#endregion

		#region Styles methods
		/// <summary>
		/// Validates the style for specified font name.
		/// </summary>
		/// <param name="fontName">The font name.</param>
		/// <param name="fontStyle">The font style.</param>
		/// <returns>The new font style.</returns>
		private static FontStyle ValidateStyle(string fontName, FontStyle fontStyle)
		{
			FontFamily fontFamily;
			try
			{
				// An unknown family name throws ArgumentException, and the requested style is then
				// returned unchanged.
				fontFamily = new FontFamily(fontName);
			}
			catch (ArgumentException)
			{
				return fontStyle;
			}
			// If the requested style is missing, the fallback order is Regular, Bold, Italic, then
			// Bold|Italic. Strikeout and Underline bits from the request are kept on whichever
			// style is picked.
			if (!fontFamily.IsStyleAvailable(fontStyle))
			{
				bool isStrike = (fontStyle & FontStyle.Strikeout) != 0;
				bool isUnderline = (fontStyle & FontStyle.Underline) != 0;
				if (fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Regular))
				{
					fontStyle = System.Drawing.FontStyle.Regular;
				}
				else if (fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Bold))
				{
					fontStyle = System.Drawing.FontStyle.Bold;
				}
				else if (fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Italic))
				{
					fontStyle = System.Drawing.FontStyle.Italic;
				}
				else if (fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))
				{
					fontStyle = System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic;
				}

				if (isStrike)
				{
					fontStyle |= System.Drawing.FontStyle.Strikeout;
				}

				if (isUnderline)
				{
					fontStyle |= System.Drawing.FontStyle.Underline;
				}
			}

			return fontStyle;
		}
		#endregion

		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Drawing.Font.#ctor(System.Drawing.FontFamily,System.Single,System.Drawing.FontStyle,System.Drawing.GraphicsUnit)",Justification = "Installed font may not match RPL font "),
		SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Installed font may not match RPL font"), 
		SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		internal void UpdatePreview()
		{
			string name = EditedFont.Family;
			float size = EditedFont.Size.ToPoints();
			FontStyle fontStyle = ResolveFontStyle(EditedFont);
			// The preview validates the style just as the list drawing does, so a family without
			// the requested face still previews.
			fontStyle = ValidateStyle(name, fontStyle);
			// Size comes from EditedFont.Size in points, e.g. "10pt" gives 10.
			txtFontPreview.Font = new System.Drawing.Font(name, size, fontStyle);
		}
		#endregion

		#region Events handlers
		/// <summary>
		/// Handles the SelectedIndexChanged event of the listFontFamilies control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		[
		SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly",
			Justification = "False positive on ArgumentException not handled here and throwed higher because it is not just validation."),
		SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
			Justification = "Disable screening for example for test E2E.ReportDesigner.FormatStylePreview.FontFamily_WingDings")]
		private void OnFontFamilyChanged(object sender, EventArgs e)
		{
			// The wrapper's ToString yields the family name. The case-insensitive compare means a
			// change in case alone does not mark the font dirty.
			string family = listFontFamilies.SelectedItem.ToString();
			if (String.Compare(EditedFont.Family, family, true) != 0)
				_isDirty = true;
			EditedFont.Family = family;
			txtFontName.Text = EditedFont.Family;
			UpdatePreview();
		}

		/// <summary>
		/// Handles the SelectedValueChanged event of the listFontStyles control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnFontStyleChanged(object sender, EventArgs e)
		{
			FontStyle fontStyle = (FontStyle)listFontStyles.SelectedItem;
			string style = String.Empty;
			string weight = String.Empty;
			// The styles list holds only these four combinations, so one case always matches.
			switch (fontStyle)
			{
				case System.Drawing.FontStyle.Regular:
					style = "Normal";
					weight = "Normal";
					break;
				case System.Drawing.FontStyle.Italic:
					// Italic is stored as DefaultFontStyle, the same string ResolveFontStyle
					// checks for.
					style = DefaultFontStyle;
					weight = "Normal";
					break;
				case System.Drawing.FontStyle.Bold:
					style = "Normal";
					weight = "Bold";
					break;
				case System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic:
					style = DefaultFontStyle;
					weight = "Bold";
					break;
			}

			if (String.Compare(EditedFont.Style, style, true) != 0 ||
				String.Compare(EditedFont.Weight, weight, true) != 0)
				_isDirty = true;
			EditedFont.Style = style;
			EditedFont.Weight = weight;
			// The read-only box shows the enum name, e.g. "Bold, Italic".
			txtFontStyle.Text = fontStyle.ToString();
			UpdatePreview();
		}

		/// <summary>
		/// Handles the SelectedValueChanged event of the listFontSizes control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnFontSizeChanged(object sender, EventArgs e)
		{
			GrapeCity.ActiveReports.PageReportModel.Length length;
			// SelectedItem is null when the selection is cleared, and the size then stays as
			// it is.
			if (listFontSizes.SelectedItem != null)
				length = (GrapeCity.ActiveReports.PageReportModel.Length)listFontSizes.SelectedItem;
			else
				return;

			// A re-selection of the same size is not counted as a change.
			if (length != EditedFont.Size)
				_isDirty = true;

			EditedFont.Size = length;
			// An empty size shows as the Length's text form.
			txtFontSize.Text = EditedFont.Size.ToString();
			UpdatePreview();
		}

		/// <summary>
		/// Handles the Validating event of the txtFontSize control.
		/// </summary>
		/// <remarks>
		/// Suppressed violation of the "CA2208" rule, because exceptions are created at runtime (pass-through).
		/// </remarks>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="CancelEventArgs"/> that contains the event data.</param>
		[SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
		private void OnFontSizeValidating(object sender, CancelEventArgs e)
		{
			string input = txtFontSize.Text.Trim();
			// A bare number is taken as points: "12" becomes "12pt", while "12pt" is left as
			// typed.
			if (!input.EndsWith("pt"))
				input = input + "pt";

			GrapeCity.ActiveReports.PageReportModel.Length lenght;
			try
			{
				lenght = new GrapeCity.ActiveReports.PageReportModel.Length(input);
			}
			catch (ArgumentException)
			{
				e.Cancel = true;
				errorProvider.SetError(txtFontSize, ThemeEditorResources.InvalidFontSize);
				return;
			}
			catch (OverflowException)
			{
				e.Cancel = true;
				errorProvider.SetError(txtFontSize, ThemeEditorResources.InvalidFontSize);
				return;
			}
			catch (FormatException)
			{
				e.Cancel = true;
				errorProvider.SetError(txtFontSize, ThemeEditorResources.InvalidFontSize);
				return;
			}

			// Accepted sizes are 1 to 200 points inclusive. Anything else cancels validation,
			// which keeps focus in the box and shows the error.
			if (lenght.IsValid && lenght.ToPoints() >= 1 && lenght.ToPoints() <= 200)
			{
				e.Cancel = false;
				errorProvider.SetError(txtFontSize, String.Empty);
				txtFontSize.Text = input;
				// The size is stored as text and the list selection re-synced. The font is marked
				// dirty even when the typed size equals the current one.
				EditedFont.Size = lenght.ToString();
				UpdateSizesList();
				UpdatePreview();
				_isDirty = true;
			}
			else
			{
				e.Cancel = true;
				errorProvider.SetError(txtFontSize, ThemeEditorResources.InvalidFontSize);
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the font title.
		/// </summary>
		/// <value>The title of the font.</value>
		public string FontTitle
		{
			get { return _fontTitle; }
			set
			{
				_fontTitle = value;
				// The label shows the title followed by a colon, and the preview draws the title
				// text itself as its sample.
				lblFontTitle.Text = _fontTitle + ":";
				txtFontPreview.Text = _fontTitle;
			}
		}

		/// <summary>
		/// Gets or sets the edited font.
		/// </summary>
		/// <value>The edited font.</value>
		[Browsable(false)]
		internal GrapeCity.ActiveReports.Rdl.Themes.Font EditedFont
		{
			get { return _font; }
			set
			{
				_font = value;
				// Missing values get defaults before the lists are refreshed. The default weight
				// "Thin" resolves to a non-bold style.
				if (String.IsNullOrEmpty(_font.Family))
					_font.Family = DefaultFontFamily;
				if (String.IsNullOrEmpty(_font.Style))
					_font.Style = DefaultFontStyle;
				if (_font.Size.IsUndefined)
					_font.Size = DefaultFontSize;
				// Thin is set only if not explilicitely set to Normal
				if (String.IsNullOrEmpty(_font.Weight))
					_font.Weight = DefaultFontWeight;

				// This must run after the defaults above, because the list updates read Family,
				// Size, Style and Weight. Changing a list selection here fires the selection
				// handlers. They write the values back, so they can rewrite Style and Weight (e.g.
				// "Thin" becomes "Normal") and set _isDirty.
				UpdateLists();
			}
		}

#region Constants

		private const string DefaultFontFamily = "Arial";
		private const string DefaultFontStyle = "Italic";
		private const string DefaultFontSize = "10pt";
		private const string DefaultFontWeight = "Thin";

#endregion

		/// <summary>
		/// Gets a value indicating whether font changed since the control setup.
		/// </summary>
		public bool IsDirty
		{
			get { return _isDirty; }
		}

		/// <summary>
		/// Resets internal indicator to false.
		/// </summary>
		public void ResetIsDirtyState()
		{
			_isDirty = false;
		}

		#endregion

		/// <summary>
		/// Corrects the alignment between labels and controls after resizing.
		/// </summary>
		internal void ResetLayout()
		{
			// Shrink puts the label at the given left position, then shifts each control by the
			// gap between the label's right edge and the first control's left edge. Each control's
			// width shrinks by the same amount, so its right edge stays put. Example: label right
			// 60 and control left 50 gives shrink 10, so the control moves right by 10 and becomes
			// 10 narrower.
			Action<Label, Control[], int> Shrink = (label, reLayoutControls, labelLeftPosition) =>
			{
				label.Left = labelLeftPosition;
				int shrink = label.Right - reLayoutControls[0].Left;
				if (shrink != 0)
				{
					Array.ForEach(reLayoutControls, control =>
					{
						control.Left += shrink;
						control.Width -= shrink;
					});
				}
			};
			Shrink(lblFontName, new Control[] { txtFontName, txtFontPreview, listFontFamilies }, 0);
			// Each later column starts 10 pixels past the text box of the previous column, so the
			// order of these calls matters.
			Shrink(lblFontStyle, new Control[] { txtFontStyle, listFontStyles }, this.txtFontName.Right + 10);
			Shrink(lblFontSize, new Control[] { txtFontSize, listFontSizes }, this.txtFontStyle.Right + 10);

			// The title label is aligned with the first column.
			lblFontTitle.Left = lblFontName.Left;
		}

		/// <summary>
		/// Handles the font load event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		private void FontEditor_Load(object sender, EventArgs e)
		{
			ResetLayout();
		}

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					// The container owns the error provider created with it.
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FontEditorControl));
			this.listFontSizes = new System.Windows.Forms.ListBox();
			this.txtFontSize = new System.Windows.Forms.TextBox();
			this.lblFontSize = new System.Windows.Forms.Label();
			this.listFontStyles = new System.Windows.Forms.ListBox();
			this.txtFontStyle = new System.Windows.Forms.TextBox();
			this.lblFontStyle = new System.Windows.Forms.Label();
			this.listFontFamilies = new System.Windows.Forms.ListBox();
			this.txtFontName = new System.Windows.Forms.TextBox();
			this.lblFontName = new System.Windows.Forms.Label();
			this.lblFontTitle = new System.Windows.Forms.Label();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.txtFontPreview = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// listFontSizes
			// 
			this.listFontSizes.FormattingEnabled = true;
			resources.ApplyResources(this.listFontSizes, "listFontSizes");
			this.listFontSizes.Name = "listFontSizes";
			this.listFontSizes.SelectedValueChanged += new System.EventHandler(this.OnFontSizeChanged);
			// 
			// txtFontSize
			// 
			resources.ApplyResources(this.txtFontSize, "txtFontSize");
			this.txtFontSize.Name = "txtFontSize";
			this.txtFontSize.TabStop = false;
			this.txtFontSize.Validating += new System.ComponentModel.CancelEventHandler(this.OnFontSizeValidating);
			// 
			// lblFontSize
			// 
			resources.ApplyResources(this.lblFontSize, "lblFontSize");
			this.lblFontSize.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblFontSize.Name = "lblFontSize";
			// 
			// listFontStyles
			// 
			this.listFontStyles.FormattingEnabled = true;
			resources.ApplyResources(this.listFontStyles, "listFontStyles");
			this.listFontStyles.Name = "listFontStyles";
			this.listFontStyles.SelectedValueChanged += new System.EventHandler(this.OnFontStyleChanged);
			// 
			// txtFontStyle
			// 
			resources.ApplyResources(this.txtFontStyle, "txtFontStyle");
			this.txtFontStyle.Name = "txtFontStyle";
			this.txtFontStyle.ReadOnly = true;
			this.txtFontStyle.TabStop = false;
			// 
			// lblFontStyle
			// 
			resources.ApplyResources(this.lblFontStyle, "lblFontStyle");
			this.lblFontStyle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblFontStyle.Name = "lblFontStyle";
			// 
			// listFontFamilies
			// 
			this.listFontFamilies.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.listFontFamilies.FormattingEnabled = true;
			resources.ApplyResources(this.listFontFamilies, "listFontFamilies");
			this.listFontFamilies.Name = "listFontFamilies";
			this.listFontFamilies.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OnDrawFontFamily);
			this.listFontFamilies.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.OnMeasureFontFamily);
			this.listFontFamilies.SelectedIndexChanged += new System.EventHandler(this.OnFontFamilyChanged);
			// 
			// txtFontName
			// 
			resources.ApplyResources(this.txtFontName, "txtFontName");
			this.txtFontName.Name = "txtFontName";
			this.txtFontName.ReadOnly = true;
			this.txtFontName.TabStop = false;
			// 
			// lblFontName
			// 
			resources.ApplyResources(this.lblFontName, "lblFontName");
			this.lblFontName.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblFontName.Name = "lblFontName";
			// 
			// lblFontTitle
			// 
			resources.ApplyResources(this.lblFontTitle, "lblFontTitle");
			this.lblFontTitle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblFontTitle.Name = "lblFontTitle";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// txtFontPreview
			// 
			this.txtFontPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtFontPreview.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			resources.ApplyResources(this.txtFontPreview, "txtFontPreview");
			this.txtFontPreview.Name = "txtFontPreview";
			// 
			// FontEditorControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.txtFontPreview);
			this.Controls.Add(this.listFontSizes);
			this.Controls.Add(this.txtFontSize);
			this.Controls.Add(this.lblFontSize);
			this.Controls.Add(this.listFontStyles);
			this.Controls.Add(this.txtFontStyle);
			this.Controls.Add(this.lblFontStyle);
			this.Controls.Add(this.listFontFamilies);
			this.Controls.Add(this.txtFontName);
			this.Controls.Add(this.lblFontName);
			this.Controls.Add(this.lblFontTitle);
			this.Name = "FontEditor";
			this.Load += new System.EventHandler(this.FontEditor_Load);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Inner classes
		/// <summary>
		/// Wraps the FontFamily.
		/// </summary>
		private sealed class FontFamilyWrapper
		{
			/// <summary>
			/// Stores references to a wrapped font family object.
			/// </summary>
			private readonly FontFamily _fontFamily;

			/// <summary>
			/// Creates the wrapper with the specified font familty.
			/// </summary>
			/// <param name="fontFamily">The font as wrapped objectf.</param>
			public FontFamilyWrapper(FontFamily fontFamily)
			{
				_fontFamily = fontFamily;
			}

			/// <summary>
			/// Gets the wrapped object.
			/// </summary>
			/// <value>The original FontFamily object.</value>
			public FontFamily WrappedObject
			{
				get { return _fontFamily; }
			}

			/// <summary>
			/// Returns a property string representation of the font family.
			/// </summary>
			/// <returns>The system font family name.</returns>
			public override string ToString()
			{
				return _fontFamily.Name;
			}
		}
		#endregion
	}
}
