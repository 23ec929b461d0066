/*
 * Edits a theme font's family, style, weight and size through three lists and a size text box, and
 * writes each choice back into the font object assigned through EditedFont. Assigning that font
 * fills in any missing values with defaults and selects the matching list entries. The change
 * handlers then write the family, style and weight, or size back, raise the dirty flag when the
 * value really differs, and rebuild the preview font. The family list is owner-drawn: each row
 * shows an "ab" sample in that family beside the family's name. Callers read IsDirty and call
 * ResetIsDirtyState to start a new change-tracking period.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
	internal sealed partial class FontEditor : UserControl
	{
		public string FontTitle
		{
			get
			{
				return this._fontTitle;
			}
			set
			{
				// The label gets a trailing colon and the preview box shows the title itself, so
				// "Heading" shows as "Heading:" above the sample text "Heading".
				this._fontTitle = value;
				this.lblFontTitle.Text = string.Format("{0}:", this._fontTitle);
				this.txtFontPreview.Text = this._fontTitle;
			}
		}

		[Browsable(false)]
		internal GrapeCity.ActiveReports.Rdl.Themes.Font EditedFont
		{
			get
			{
				return this._font;
			}
			set
			{
				this._font = value;
				// Empty or undefined parts are replaced with defaults before the lists are synced,
				// so the Update methods and ResolveFontStyle work on filled values.
				if (string.IsNullOrEmpty(this._font.Family))
				{
					this._font.Family = DefaultFontFamily;
				}
				if (string.IsNullOrEmpty(this._font.Style))
				{
					this._font.Style = DefaultFontStyle;
				}
				if (this._font.Size.IsUndefined)
				{
					this._font.Size = (GrapeCity.ActiveReports.PageReportModel.Length)DefaultFontSize;
				}
				if (string.IsNullOrEmpty(this._font.Weight))
				{
					this._font.Weight = DefaultFontWeight;
				}
				// This only selects entries that match the font's current values; it does not
				// write back to EditedFont.
				this.UpdateLists();
			}
		}

		/// <summary>
		/// Becomes true when a list change differs from the stored value, or whenever a typed size
		/// is accepted; only ResetIsDirtyState clears it.
		/// </summary>
		public bool IsDirty
		{
			get
			{
				return this._isDirty;
			}
		}

		public void ResetIsDirtyState()
		{
			this._isDirty = false;
		}

		static FontEditor()
		{
			// These are the sizes offered in the list; InitializeLists turns each into a Length
			// such as "12pt".
			FontEditor.DefaultSizes = new int[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };
		}

		public FontEditor()
		{
			this._font = new GrapeCity.ActiveReports.Rdl.Themes.Font();
			// The width of the "ab" sample column is scaled to the current horizontal DPI, so the
			// two drawn columns line up on high-DPI screens.
			this._abTextWidth = DpiScaler.ScaleToCurrentDpiX(this.ABTextWidth);
			this.InitializeComponent();
			this.InitializeLists();
		}

		private void InitializeLists()
		{
			// Each installed family gets one wrapper, and the wrapper's ToString supplies the name
			// used for display, matching and drawing.
			foreach (System.Drawing.FontFamily fontFamily in System.Drawing.FontFamily.Families)
			{
				this.listFontFamilies.Items.Add(new FontEditor.FontFamilyWrapper(fontFamily));
			}
			int[] defaultSizes = FontEditor.DefaultSizes;
			for (int i = 0; i < (int)defaultSizes.Length; i++)
			{
				this.listFontSizes.Items.Add(new GrapeCity.ActiveReports.PageReportModel.Length(string.Concat(defaultSizes[i].ToString(), "pt")));
			}
			// These four entries are exactly the combinations that ResolveFontStyle can return and
			// that OnFontStyleChanged handles.
			this.listFontStyles.Items.Add(System.Drawing.FontStyle.Regular);
			this.listFontStyles.Items.Add(System.Drawing.FontStyle.Bold);
			this.listFontStyles.Items.Add(System.Drawing.FontStyle.Italic);
			this.listFontStyles.Items.Add(System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
		}

		private void UpdateLists()
		{
			this.UpdateFamiliesList();
			this.UpdateSizesList();
			this.UpdateStylesList();
		}

		private void UpdateStylesList()
		{
			System.Drawing.FontStyle fontStyle = FontEditor.ResolveFontStyle(this.EditedFont);
			System.Drawing.FontStyle regular = System.Drawing.FontStyle.Regular;
			// The loop keeps the matching entry; if nothing matches, Regular is selected. Because
			// ResolveFontStyle returns only these four combinations, a match is always found.
			foreach (System.Drawing.FontStyle item in this.listFontStyles.Items)
			{
				if (item != fontStyle)
				{
					continue;
				}
				regular = item;
			}
			this.listFontStyles.SelectedItem = regular;
		}

		private void UpdateSizesList()
		{
			// The selection starts as a null Length. If the size is invalid or not in the list,
			// for example 13pt, the list ends up with no selection, and OnFontSizeChanged ignores
			// that.
			GrapeCity.ActiveReports.PageReportModel.Length empty = (GrapeCity.ActiveReports.PageReportModel.Length)(string)null;
			GrapeCity.ActiveReports.PageReportModel.Length size = this.EditedFont.Size;
			if (size.IsValid)
			{
				foreach (GrapeCity.ActiveReports.PageReportModel.Length item in this.listFontSizes.Items)
				{
					// Sizes are compared in points, so a stored value written in another unit
					// still selects the list entry with the same point value.
					if (item.ToPoints() != size.ToPoints())
					{
						continue;
					}
					empty = item;
				}
			}
			this.listFontSizes.SelectedItem = empty;
		}

		private void UpdateFamiliesList()
		{
			FontEditor.FontFamilyWrapper fontFamilyWrapper = null;
			foreach (FontEditor.FontFamilyWrapper item in this.listFontFamilies.Items)
			{
				// Names are matched case-insensitively. If no installed family matches, the list
				// keeps whatever it had selected before.
				if (!string.Equals(item.ToString(), this.EditedFont.Family, StringComparison.InvariantCultureIgnoreCase))
				{
					continue;
				}
				fontFamilyWrapper = item;
			}
			if (fontFamilyWrapper != null)
			{
				this.listFontFamilies.SelectedItem = fontFamilyWrapper;
			}
		}

		private void OnDrawFontFamily(object sender, DrawItemEventArgs e)
		{
			Brush textBrush;
			Color highlightText;
			Brush solidBrush;
			Brush brush;
			ListBox listBox = sender as ListBox;
			// Selected rows are painted in the highlight color by hand, and the text brush below
			// is chosen to match that background.
			bool state = (e.State & DrawItemState.Selected) != DrawItemState.None;
			if (state)
			{
				using (solidBrush = new SolidBrush(System.Drawing.SystemColors.Highlight))
				{
					e.Graphics.FillRectangle(solidBrush, e.Bounds);
				}
			}
			else
			{
				e.DrawBackground();
			}
			if (e.Index >= 0 && e.Index < listBox.Items.Count)
			{
				FontEditor.FontFamilyWrapper item = listBox.Items[e.Index] as FontEditor.FontFamilyWrapper;
				if (item != null)
				{
					string str = item.ToString();
					highlightText = (state ? System.Drawing.SystemColors.HighlightText : System.Drawing.SystemColors.ControlText);
					using (brush = new SolidBrush(highlightText))
					{
						e.Graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
						// The left column draws "ab" in the row's own family at 10 points.
						// DrawText takes the family first and the text third, so here str is the
						// family.
						RectangleF rectangleF = new RectangleF((float)e.Bounds.X, (float)e.Bounds.Y, this._abTextWidth, (float)e.Bounds.Height);
						this.DrawText(str, e, "ab", brush, rectangleF, 10f);
					}
					using (textBrush = new SolidBrush(highlightText))
					{
						// The right column draws the family name in the list's own font, so every
						// name stays readable even when the family is a symbol font.
						RectangleF width = new RectangleF(this._abTextWidth, (float)e.Bounds.Y, (float)e.Bounds.Width - this._abTextWidth, (float)e.Bounds.Height);
						this.DrawText(this.listFontFamilies.Font.Name, e, str, textBrush, width, this.listFontFamilies.Font.Size);
					}
				}
			}
			e.DrawFocusRectangle();
		}

		private void OnMeasureFontFamily(object sender, MeasureItemEventArgs e)
		{
			// Row height is scaled to the current vertical DPI, to match the scaled "ab" column.
			e.ItemHeight = DpiScaler.ScaleToCurrentDpiY(e.ItemHeight);
		}

		private void DrawText(string family, DrawItemEventArgs e, string text, Brush brush, RectangleF bounds, float size = 10f)
		{
			System.Drawing.Font font;
			StringFormat stringFormat = new StringFormat();
			try
			{
				stringFormat.LineAlignment = StringAlignment.Center;
				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;
				if (base.RightToLeft == System.Windows.Forms.RightToLeft.Yes)
				{
					stringFormat.FormatFlags = stringFormat.FormatFlags | StringFormatFlags.DirectionRightToLeft;
				}
				// Creating a Font with a style the family lacks throws ArgumentException, so
				// Regular is first swapped for a style the family supports.
				System.Drawing.FontStyle fontStyle = FontEditor.ValidateStyle(family, System.Drawing.FontStyle.Regular);
				using (font = new System.Drawing.Font(family, size, fontStyle))
				{
					e.Graphics.DrawString(text, font, brush, bounds, stringFormat);
				}
			}
			finally
			{
				if (stringFormat != null)
				{
					((IDisposable)stringFormat).Dispose();
				}
			}
		}

		private static System.Drawing.FontStyle ValidateStyle(string family, System.Drawing.FontStyle style)
		{
			System.Drawing.FontFamily fontFamily;
			try
			{
				// A family name that is not installed throws ArgumentException. In that case the
				// requested style is returned unchanged.
				fontFamily = new System.Drawing.FontFamily(family);
			}
			catch (ArgumentException)
			{
				return style;
			}
			// The fallback order is Regular, Bold, Italic, then Bold Italic, and strikeout and
			// underline are carried over. For example, Italic|Underline on a family that has only
			// Bold becomes Bold|Underline.
			if (!fontFamily.IsStyleAvailable(style))
			{
				bool flag = (style & System.Drawing.FontStyle.Strikeout) == System.Drawing.FontStyle.Strikeout;
				bool flag1 = (style & System.Drawing.FontStyle.Underline) == System.Drawing.FontStyle.Underline;
				if (fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Regular))
				{
					style = System.Drawing.FontStyle.Regular;
				}
				else if (fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Bold))
				{
					style = System.Drawing.FontStyle.Bold;
				}
				else if (fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Italic))
				{
					style = System.Drawing.FontStyle.Italic;
				}
				else if (fontFamily.IsStyleAvailable(System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))
				{
					style = System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic;
				}
				if (flag)
				{
					style = style | System.Drawing.FontStyle.Strikeout;
				}
				if (flag1)
				{
					style = style | System.Drawing.FontStyle.Underline;
				}
			}
			return style;
		}

		internal void UpdatePreview()
		{
			string family = this.EditedFont.Family;
			// The size is converted to points because the System.Drawing.Font constructor used
			// below takes a point size.
			float points = this.EditedFont.Size.ToPoints();
			System.Drawing.FontStyle fontStyle = FontEditor.ResolveFontStyle(this.EditedFont);
			fontStyle = FontEditor.ValidateStyle(family, fontStyle);
			this.txtFontPreview.Font = new System.Drawing.Font(family, points, fontStyle);
		}

		private void OnFontFamilyChanged(object sender, EventArgs e)
		{
			string str = this.listFontFamilies.SelectedItem.ToString();
			// The comparison ignores case, so a change only in casing does not set the dirty flag.
			// Family still takes the list's spelling.
			if (string.Compare(this.EditedFont.Family, str, true) != 0)
			{
				this._isDirty = true;
			}
			this.EditedFont.Family = str;
			this.txtFontName.Text = this.EditedFont.Family;
			this.UpdatePreview();
		}

		private static System.Drawing.FontStyle ResolveFontStyle(GrapeCity.ActiveReports.Rdl.Themes.Font font)
		{
			System.Drawing.FontStyle regular = System.Drawing.FontStyle.Regular;
			// Only a Style equal to "Italic", in any case, maps to Italic; any other style
			// string stays Regular.
			if (string.Equals(font.Style, "Italic", StringComparison.InvariantCultureIgnoreCase))
			{
				regular = System.Drawing.FontStyle.Italic;
			}
			FontEditor.FontWeight normal = FontEditor.FontWeight.Normal;
			string weight = font.Weight;
			if (!string.IsNullOrEmpty(weight))
			{
				try
				{
					// The weight is parsed case-insensitively. Enum.Parse also accepts a numeric
					// string such as "7", and any text that cannot be parsed falls back to Normal.
					normal = (FontEditor.FontWeight)Enum.Parse(typeof(FontEditor.FontWeight), weight, true);
				}
				catch (ArgumentException)
				{
					normal = FontEditor.FontWeight.Normal;
				}
			}
			// Only numeric values 6 through 10 add Bold. For example, a weight string of "7"
			// parses to 7 and the style becomes Bold; "5" stays Regular.
			if ((int)normal >= 6 && (int)normal <= 10)
			{
				regular = regular | System.Drawing.FontStyle.Bold;
			}
			return regular;
		}

		private void OnFontSizeChanged(object sender, EventArgs e)
		{
			// Deselecting the list leaves the current size as it is.
			if (this.listFontSizes.SelectedItem == null)
			{
				return;
			}
			GrapeCity.ActiveReports.PageReportModel.Length item = this.listFontSizes.SelectedItem != null ? (GrapeCity.ActiveReports.PageReportModel.Length)this.listFontSizes.SelectedItem : GrapeCity.ActiveReports.PageReportModel.Length.Empty;
			// The dirty flag is set only when the chosen size differs from the stored one, but the
			// size and its text box are rewritten either way.
			if (item != this.EditedFont.Size)
			{
				this._isDirty = true;
			}
			this.EditedFont.Size = item;
			this.txtFontSize.Text = this.EditedFont.Size.ToString();
			this.UpdatePreview();
		}

		private void OnFontSizeValidating(object sender, CancelEventArgs e)
		{
			// Input is trimmed, and "pt" is appended when the text does not already end with it,
			// so a typed "12" becomes "12pt".
			string str = this.txtFontSize.Text.Trim();
			if (!str.EndsWith("pt"))
			{
				str = string.Concat(str, "pt");
			}
			GrapeCity.ActiveReports.PageReportModel.Length empty = GrapeCity.ActiveReports.PageReportModel.Length.Empty;
			try
			{
				empty = new GrapeCity.ActiveReports.PageReportModel.Length(str);
			}
			catch (ArgumentException)
			{
				e.Cancel = true;
				this.errorProvider.SetError(this.txtFontSize, ThemeEditorResources.InvalidFontSize);
				return;
			}
			catch (OverflowException)
			{
				e.Cancel = true;
				this.errorProvider.SetError(this.txtFontSize, ThemeEditorResources.InvalidFontSize);
				return;
			}
			catch (FormatException)
			{
				e.Cancel = true;
				this.errorProvider.SetError(this.txtFontSize, ThemeEditorResources.InvalidFontSize);
				return;
			}
			// Accepted sizes run from 1 to 200 points inclusive. For example, "250" sets the error
			// icon, and Cancel keeps focus in the box until the text is corrected.
			if (!empty.IsValid || empty.ToPoints() < 1f || empty.ToPoints() > 200f)
			{
				e.Cancel = true;
				this.errorProvider.SetError(this.txtFontSize, ThemeEditorResources.InvalidFontSize);
				return;
			}
			e.Cancel = false;
			this.errorProvider.SetError(this.txtFontSize, string.Empty);
			this.txtFontSize.Text = str;
			// The size is stored from the parsed value's string form. UpdateSizesList then selects
			// the equal list entry, or clears the selection when the size is not a preset.
			this.EditedFont.Size = (GrapeCity.ActiveReports.PageReportModel.Length)empty.ToString();
			this.UpdateSizesList();
			this.UpdatePreview();
			// Any accepted entry marks the editor dirty, even one equal to the previous size.
			this._isDirty = true;
		}

		private void OnFontStyleChanged(object sender, EventArgs e)
		{
			System.Drawing.FontStyle selectedItem = (System.Drawing.FontStyle)this.listFontStyles.SelectedItem;
			string empty = string.Empty;
			string str = string.Empty;
			// Italic maps only to the Style string, and Bold maps only to the Weight string, so
			// Bold Italic becomes Style "Italic" with Weight "Bold".
			switch (selectedItem)
			{
				case System.Drawing.FontStyle.Regular:
				{
					empty = "Normal";
					str = "Normal";
					break;
				}
				case System.Drawing.FontStyle.Italic:
				{
					empty = "Italic";
					str = "Normal";
					break;
				}
				case System.Drawing.FontStyle.Bold:
				{
					empty = "Normal";
					str = "Bold";
					break;
				}
				case System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic:
				{
					empty = "Italic";
					str = "Bold";
					break;
				}
			}
			// The font is marked dirty when either string differs, ignoring case.
			if (string.Compare(this.EditedFont.Style, empty, true) != 0 || string.Compare(this.EditedFont.Weight, str, true) != 0)
			{
				this._isDirty = true;
			}
			this.EditedFont.Style = empty;
			this.EditedFont.Weight = str;
			this.txtFontStyle.Text = selectedItem.ToString();
			this.UpdatePreview();
		}

		private void FontEditor_Load(object sender, EventArgs e)
		{
			this.ResetLayout();
		}

		internal void ResetLayout()
		{
			// The label is placed at newLeft, then every control in the group is shifted by the
			// same amount and narrowed by it, keeping right edges fixed. For example, if the
			// label's right edge is 60 and the first control starts at 50, each control moves 10
			// right and loses 10 pixels of width.
			Action<Label, Control[], int> action = (Label lbl, Control[] controls, int newLeft) =>
			{
				lbl.Left = newLeft;
				int num = lbl.Right - controls[0].Left;
				if (num != 0)
				{
					Array.ForEach<Control>(controls, (Control ctrl) =>
					{
						ctrl.Left = ctrl.Left + num;
						ctrl.Width = ctrl.Width - num;
					});
				}
			};
			action(this.lblFontName, new Control[] { this.txtFontName, this.txtFontPreview, this.listFontFamilies }, 0);
			// Each column starts 10 pixels past the right edge of the previous column's text box,
			// so the order of these calls matters.
			action(this.lblFontStyle, new Control[] { this.txtFontStyle, this.listFontStyles }, this.txtFontName.Right + 10);
			action(this.lblFontSize, new Control[] { this.txtFontSize, this.listFontSizes }, this.txtFontStyle.Right + 10);
			// The title label is aligned with the name label, which was moved to 0 in the first
			// call.
			this.lblFontTitle.Left = this.lblFontName.Left;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private sealed partial class FontFamilyWrapper
		{
			public System.Drawing.FontFamily WrappedObject
			{
				get
				{
					return this._fontFamily;
				}
			}

			public FontFamilyWrapper(System.Drawing.FontFamily fontFamily)
			{
				this._fontFamily = fontFamily;
			}

			/// <summary>
			/// The family name returned here is what the list displays, what UpdateFamiliesList
			/// matches against, and what OnFontFamilyChanged stores.
			/// </summary>
			public override string ToString()
			{
				return this._fontFamily.Name;
			}
		}
	}
}
