/*
 * Lets the user pick a family, style and size for a theme font and shows a live preview of the
 * result. Setting EditedFont fills blank fields with defaults and selects the matching entries in
 * three list boxes. Picking a list entry writes back into that same font object, updates the
 * read-only text box beside the list and rebuilds the preview label's font. A size can also be
 * typed; it is applied when the box validates. IsDirty records that a change happened until
 * ResetIsDirtyState clears it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Font = GrapeCity.ActiveReports.Rdl.Themes.ThemeFont;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
	internal sealed class FontEditor : System.Windows.Forms.UserControl
	{
		private string
			_fontTitle;

		/// <summary>
		/// Setting the title also makes it the preview text, so the preview shows the caption in
		/// the edited font; e.g. "Heading" gives the label "Heading:".
		/// </summary>
		public string FontTitle
		{
			get => _fontTitle;
			set
			{
				_fontTitle = value;
				this.lblFontTitle.Text = string.Format("{0}:", _fontTitle);
				this.txtFontPreview.Text = _fontTitle;
			}
		}

		public FontEditor()
		{
			this.InitializeComponent();
			InitializeLists();
		}

		#region Lists

		/// <summary>
		/// Point values offered in the size list; InitializeLists appends the "pt" suffix, so 8
		/// becomes the Length "8pt".
		/// </summary>
		private static readonly int[] DefaultSizes = { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };

		/// <summary>
		/// Family entries are wrapped so the list shows and compares plain names. The style list
		/// holds four FontStyle values, the same four that OnFontStyleChanged maps back to theme
		/// strings.
		/// </summary>
		private void InitializeLists()
		{
			foreach (var it in System.Drawing.FontFamily.Families)
			{
				this.listFontFamilies.Items.Add(new FontFamilyWrapper(it));
			}

			foreach (var sizeStr in DefaultSizes)
			{
				this.listFontSizes.Items.Add(new Length(sizeStr.ToString() + FontSize));
			}

			this.listFontStyles.Items.Add(System.Drawing.FontStyle.Regular);
			this.listFontStyles.Items.Add(System.Drawing.FontStyle.Bold);
			this.listFontStyles.Items.Add(System.Drawing.FontStyle.Italic);
			this.listFontStyles.Items.Add(System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
		}

		/// <summary>
		/// Setting SelectedItem in these methods can raise a list's change handler when the
		/// selection changes, and that handler writes the selection back into EditedFont.
		/// </summary>
		private void UpdateLists()
		{
			UpdateFamiliesList();
			UpdateSizesList();
			UpdateStylesList();
		}

		/// <summary>
		/// ResolveFontStyle only yields values that are in the list, so the Regular fallback covers
		/// a cleared or altered list.
		/// </summary>
		private void UpdateStylesList()
		{
			var style = ResolveFontStyle(EditedFont);
			var listItem = System.Drawing.FontStyle.Regular;
			foreach (System.Drawing.FontStyle it in this.listFontStyles.Items)
			{
				if (it != style) continue;

				listItem = it;
			}
			this.listFontStyles.SelectedItem = listItem;
		}

		/// <summary>
		/// Sizes are compared in points, not as text. An invalid or unlisted size leaves the
		/// selection null, which OnFontSizeChanged ignores.
		/// </summary>
		private void UpdateSizesList()
		{
			Length listItem = null;
			Length value = EditedFont.Size;
			if (value.IsValid)
			{
				foreach (var it in this.listFontSizes.Items.Cast<Length>())
				{
					if (it.ToPoints() != value.ToPoints()) continue;
					listItem = it;
				}
			}
			this.listFontSizes.SelectedItem = listItem;
		}

		/// <summary>
		/// Names match without regard to case. If the family is not installed, the previous
		/// selection stays instead of being cleared.
		/// </summary>
		private void UpdateFamiliesList()
		{
			FontFamilyWrapper listItem = null;
			foreach (FontFamilyWrapper it in this.listFontFamilies.Items)
			{
				if (!string.Equals(it.ToString(), EditedFont.Family, StringComparison.InvariantCultureIgnoreCase))
					continue;

				listItem = it;
			}

			if (listItem != null)
				this.listFontFamilies.SelectedItem = listItem;
		}

		/// <summary>
		/// "Italic" in any case sets Italic. The weight is parsed case-insensitively, and SemiBold,
		/// Bold, ExtraBold, Heavy and Bolder add Bold. E.g. Style "italic" with Weight "semibold"
		/// gives Bold | Italic, while "Medium" or "Thin" leave it non-bold.
		/// </summary>
		private static System.Drawing.FontStyle ResolveFontStyle(Font font)
		{
			var style = System.Drawing.FontStyle.Regular;

			if (string.Equals(font.Style, "Italic", StringComparison.InvariantCultureIgnoreCase))
			{
				style = System.Drawing.FontStyle.Italic;
			}

			var fontWeight = FontWeights.Normal;
			var weight = font.Weight;
			if (!string.IsNullOrEmpty(weight))
			{
				try
				{
					// Text that names no member, such as "Fat", throws ArgumentException and is
					// treated as Normal.
					fontWeight = (FontWeights)Enum.Parse(typeof(FontWeights), weight, true);
				}
				catch (ArgumentException)
				{
					// leave default value
					fontWeight = FontWeights.Normal;
				}
			}

			if (fontWeight == FontWeights.Bold || fontWeight == FontWeights.Bolder || fontWeight == FontWeights.ExtraBold ||
				fontWeight == FontWeights.Heavy || fontWeight == FontWeights.SemiBold)
			{
				style |= System.Drawing.FontStyle.Bold;
			}

			return style;
		}


		/// <summary>
		/// Each row shows "ab" drawn in that row's own family at the left, then the family name in
		/// the list's own font.
		/// </summary>
		private void OnDrawFontFamily(object sender, DrawItemEventArgs e)
		{
			var lb = sender as ListBox;

			var selected = (e.State & DrawItemState.Selected) != 0;
			if (selected)
			{
				var bounds = e.Bounds;
				using (var sb = new SolidBrush(SystemColors.Highlight))
				{
					e.Graphics.FillRectangle(sb, bounds);
				}
			}
			else
			{
				e.DrawBackground();
			}

			// DrawItem can be raised with an index of -1, for example on an empty list, so the
			// item lookup is guarded.
			if (e.Index >= 0 && e.Index < lb.Items.Count)
			{
				var ff = lb.Items[e.Index] as FontFamilyWrapper;
				if (ff != null)
				{
					var text = ff.ToString();
					var textColor = selected ? SystemColors.HighlightText : SystemColors.ControlText;

					// ab
					using (var b = new SolidBrush(textColor))
					{
						e.Graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
						// The sample text "ab" fills the left _abTextWidth pixels. The family name
						// is passed as the font and drawn at the default 10pt.
						var textBounds = new RectangleF(e.Bounds.X, e.Bounds.Y, _abTextWidth, e.Bounds.Height);
						DrawText(text, e, "ab", b, textBounds);
					}

					// font name
					using (var b = new SolidBrush(textColor))
					{
						// The name fills the rest of the row, from _abTextWidth to the right edge.
						var textBounds = new RectangleF(_abTextWidth, e.Bounds.Y, e.Bounds.Width - _abTextWidth, e.Bounds.Height);

						DrawText(this.listFontFamilies.Font.Name, e, text, b, textBounds, this.listFontFamilies.Font.Size);
					}
				}
			}

			e.DrawFocusRectangle();
		}

		private void OnMeasureFontFamily(object sender, MeasureItemEventArgs e)
		{
			// The list is OwnerDrawVariable, so this handler sets each row's height; it scales the
			// default height to the current vertical DPI.
			e.ItemHeight = DpiScaler.ScaleToCurrentDpiY(e.ItemHeight);
		}

		/// <summary>
		/// Centers the text on one line, mirrored when RightToLeft is on. It draws with a temporary
		/// font of familyName that uses a style the family offers, and disposes that font after
		/// drawing.
		/// </summary>
		private void DrawText(string familyName, DrawItemEventArgs e, string text, Brush b, RectangleF textBounds, float fontsize = 10f)
		{
			using (var sf = new StringFormat())
			{
				sf.LineAlignment = StringAlignment.Center;
				sf.Alignment = StringAlignment.Center;
				sf.FormatFlags = StringFormatFlags.NoWrap;
				if (this.RightToLeft == RightToLeft.Yes)
				{
					sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				}

				var style = ValidateStyle(familyName, System.Drawing.FontStyle.Regular);
				using (var fontSample = new System.Drawing.Font(familyName, fontsize, style))
				{
					e.Graphics.DrawString(text, fontSample, b, textBounds, sf);
				}
			}
		}

		/// <summary>
		/// Returns the requested style when the family offers it, or when no family of that name
		/// can be built. Otherwise it picks the first available of Regular, Bold, Italic and Bold |
		/// Italic, keeping any underline or strikeout. E.g. Regular asked of a family that has only
		/// Bold gives Bold.
		/// </summary>
		private static System.Drawing.FontStyle ValidateStyle(string familyName, System.Drawing.FontStyle style)
		{
			System.Drawing.FontFamily family;
			try
			{
				family = new System.Drawing.FontFamily(familyName);
			}
			catch (System.ArgumentException)
			{
				return style;
			}

			if (!family.IsStyleAvailable(style))
			{
				var underline = (style & System.Drawing.FontStyle.Underline) != 0;
				var strikeout = (style & System.Drawing.FontStyle.Strikeout) != 0;

				if (family.IsStyleAvailable(System.Drawing.FontStyle.Regular))
					style = System.Drawing.FontStyle.Regular;
				else if (family.IsStyleAvailable(System.Drawing.FontStyle.Bold))
					style = System.Drawing.FontStyle.Bold;
				else if (family.IsStyleAvailable(System.Drawing.FontStyle.Italic))
					style = System.Drawing.FontStyle.Italic;
				else if (family.IsStyleAvailable(System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))
					style = System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic;

				if (underline)
					style |= System.Drawing.FontStyle.Underline;
				if (strikeout)
					style |= System.Drawing.FontStyle.Strikeout;
			}

			return style;
		}

		#endregion

		#region IsDirty

		/// <summary>
		/// Set by the change handlers and the size validation; only ResetIsDirtyState clears it.
		/// </summary>
		private bool _isDirty;

		public bool IsDirty => _isDirty;

		public void ResetIsDirtyState()
		{
			_isDirty = false;
		}
		#endregion

		/// <summary>
		///     Returns currently edited font or changes the edited font.
		/// </summary>
		[Browsable(false)]
		internal Font EditedFont
		{
			get { return _font; }
			// The object is kept by reference, so the defaults filled in here and every later edit
			// change the caller's ThemeFont.
			set
			{
				_font = value;

				if (string.IsNullOrEmpty(_font.Family))
				{
					_font.Family = DefaultFontFamily;
				}

				if (string.IsNullOrEmpty(_font.Style))
				{
					_font.Style = DefaultFontStyle;
				}

				// Size is held as a string and read through Length; an undefined length becomes
				// 10pt.
				if (((Length)_font.Size).IsUndefined)
				{
					_font.Size = DefaultFontSize;
				}

				if (string.IsNullOrEmpty(_font.Weight))
				{
					// A "Thin" weight resolves to a non-bold style in ResolveFontStyle.
					_font.Weight = DefaultFontWeight;
				}

				UpdateLists();
			}
		}

		private Font _font = new Font();

		private void FontEditor_Load(object sender, EventArgs e)
		{
			ResetLayout();
		}

		/// <summary>
		/// Places each label at the given left edge and moves its column's controls to start at the
		/// label's right edge. Their widths shrink by the same amount, so right edges stay put.
		/// E.g. a label ending at 60 with controls at 50 moves them to 60 and makes them 10 pixels
		/// narrower. Each later column starts 10 pixels past the previous column's adjusted text
		/// box, so the calls must run in this order.
		/// </summary>
		internal void ResetLayout()
		{
			Action<Label, Control[], int> resetLinks = (link, ctrls, left) =>
			{
				link.Left = left;
				var shrink = link.Right - ctrls[0].Left;
				if (shrink != 0)
					Array.ForEach(ctrls, c =>
					{
						c.Left += shrink;
						c.Width -= shrink;
					});
			};
			resetLinks(this.lblFontName, new Control[] { this.txtFontName, this.txtFontPreview, this.listFontFamilies }, 0);
			resetLinks(this.lblFontStyle, new Control[] { this.txtFontStyle, this.listFontStyles }, this.txtFontName.Right + 10);
			resetLinks(this.lblFontSize, new Control[] { this.txtFontSize, this.listFontSizes }, this.txtFontStyle.Right + 10);
			this.lblFontTitle.Left = this.lblFontName.Left;
		}

		#region event handlers

		private void OnFontFamilyChanged(object sender, EventArgs e)
		{
			string fontName = listFontFamilies.SelectedItem.ToString();
			// A change only in case does not mark the editor dirty, but the list's spelling is
			// still stored.
			if (string.Compare(this.EditedFont.Family, fontName, true) != 0) _isDirty = true;

			this.EditedFont.Family = fontName;

			this.txtFontName.Text = this.EditedFont.Family;
			UpdatePreview();
		}

		private void OnFontStyleChanged(object sender, EventArgs e)
		{
			// Each of the four list values maps to a Style and Weight pair; any other value would
			// leave both as empty strings.
			var u = (System.Drawing.FontStyle)this.listFontStyles.SelectedItem;
			string style = string.Empty;
			string weight = string.Empty;
			switch (u)
			{
				case System.Drawing.FontStyle.Regular:
					style = "Normal";
					weight = "Normal";
					break;
				case System.Drawing.FontStyle.Italic:
					style = "Italic";
					weight = "Normal";
					break;
				case System.Drawing.FontStyle.Bold:
					style = "Normal";
					weight = "Bold";
					break;
				case System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic:
					style = "Italic";
					weight = "Bold";
					break;
			}

			if (string.Compare(this.EditedFont.Style, style, true) != 0 || string.Compare(this.EditedFont.Weight, weight, true) != 0) _isDirty = true;

			this.EditedFont.Style = style;
			this.EditedFont.Weight = weight;

			// FontStyle is a flags enum, so Bold | Italic shows as "Bold, Italic".
			this.txtFontStyle.Text = u.ToString();
			UpdatePreview();
		}

		private void OnFontSizeChanged(object sender, EventArgs e)
		{
			// A cleared selection keeps the size as it is, e.g. a typed 13pt.
			if (this.listFontSizes.SelectedItem == null) return;
			Length size = (Length)this.listFontSizes.SelectedItem;
			if (size != this.EditedFont.Size) _isDirty = true;

			this.EditedFont.Size = (string)size;
			this.txtFontSize.Text = this.EditedFont.Size.ToString();
			UpdatePreview();
		}

		/// <summary>
		/// Appends "pt" when missing, so "13" becomes "13pt". Text that fails to parse, or lies
		/// outside 1 to 200 points, cancels validation and shows the error icon. Cancelling keeps
		/// focus in the box.
		/// </summary>
		private void OnFontSizeValidating(object sender, CancelEventArgs e)
		{
			// normalize it as font size
			var len = this.txtFontSize.Text.Trim();
			if (!len.EndsWith(FontSize))
				len += FontSize;

			Length lenValue;
			try
			{
				lenValue = new Length(len);
			}
			catch (ArgumentException)
			{
				e.Cancel = true;
				errorProvider.SetError(this.txtFontSize, ThemeEditorResources.InvalidFontSize);
				return;
			}
			catch (OverflowException)
			{
				e.Cancel = true;
				errorProvider.SetError(this.txtFontSize, ThemeEditorResources.InvalidFontSize);
				return;
			}
			catch (FormatException)
			{
				e.Cancel = true;
				errorProvider.SetError(this.txtFontSize, ThemeEditorResources.InvalidFontSize);
				return;
			}

			if (!lenValue.IsValid || lenValue.ToPoints() < 1 || lenValue.ToPoints() > 200)
			{
				e.Cancel = true;
				errorProvider.SetError(this.txtFontSize, ThemeEditorResources.InvalidFontSize);
				return;
			}

			e.Cancel = false;
			errorProvider.SetError(this.txtFontSize, string.Empty);

			// On success the box shows the normalized text, and the list reselects a matching
			// entry or clears its selection for an unlisted size.
			this.txtFontSize.Text = len;
			this.EditedFont.Size = lenValue.ToString();

			// keep the inner state consistent
			UpdateSizesList();
			UpdatePreview();

			// Marks the editor dirty on every successful validation, even when the size is
			// unchanged.
			_isDirty = true;
		}

		/// <summary>
		/// Builds the preview font from the family, the size in points, and the resolved style
		/// narrowed by ValidateStyle to one the family offers.
		/// </summary>
		internal void UpdatePreview()
		{
			string family = this.EditedFont.Family;
			float size = ((Length)this.EditedFont.Size).ToPoints();

			System.Drawing.FontStyle style = ResolveFontStyle(EditedFont);

			style = ValidateStyle(family, style);

			this.txtFontPreview.Font = new System.Drawing.Font(family, size, style);
		}

		#endregion

		#region Dispose and layout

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
		/// The family list is owner-drawn with variable row heights, which routes drawing and
		/// measuring to the handlers above. The name and style boxes are read-only, and a typed
		/// size is applied only on Validating.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FontEditor));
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
			// FontEditor
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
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

		/// <summary>
		/// ToString gives the family name; the list displays it, and the family handlers compare it
		/// and store it.
		/// </summary>
		private sealed class FontFamilyWrapper
		{
			private readonly System.Drawing.FontFamily _fontFamily;

			public FontFamilyWrapper(System.Drawing.FontFamily family)
			{
				_fontFamily = family;
			}

			public System.Drawing.FontFamily WrappedObject => _fontFamily;

			public override string ToString()
			{
				return _fontFamily.Name;
			}
		}

		#region UI stuff
		System.ComponentModel.IContainer
			components;
		private System.Windows.Forms.ListBox
			listFontSizes;
		private System.Windows.Forms.TextBox
			txtFontSize;
		private System.Windows.Forms.Label
			lblFontSize;
		private System.Windows.Forms.ListBox
			listFontStyles;
		private System.Windows.Forms.TextBox
			txtFontStyle;
		private System.Windows.Forms.Label
			lblFontStyle;
		private System.Windows.Forms.ListBox
			listFontFamilies;
		private System.Windows.Forms.TextBox
			txtFontName;
		private System.Windows.Forms.Label
			lblFontName;
		private System.Windows.Forms.Label
			lblFontTitle;
		private System.Windows.Forms.ErrorProvider errorProvider;
		#endregion

		#endregion

		#region Constants

		/// <summary>
		/// Parsed from the theme's Weight string; ResolveFontStyle tests only equality, so member
		/// order does not matter.
		/// </summary>
		private enum FontWeights
		{
			Lighter,
			Thin,
			ExtraLight,
			Light,
			Normal,
			Medium,
			SemiBold,
			Bold,
			ExtraBold,
			Heavy,
			Bolder,
		}

		private const int ABTextWidth = 30;

		/// <summary>
		/// Unit suffix for every size this editor produces.
		/// </summary>
		private const string FontSize = "pt";

		// default visual properties of the font
		private const string DefaultFontFamily = "Arial";
		private const string DefaultFontStyle = "Normal";
		private const string DefaultFontSize = "10" + FontSize;
		private const string DefaultFontWeight = "Thin";
		#endregion
		/// <summary>
		/// The "ab" sample column is 30 logical pixels wide, scaled to the current horizontal DPI.
		/// </summary>
		private int _abTextWidth = DpiScaler.ScaleToCurrentDpiX(30);
		private System.Windows.Forms.Label txtFontPreview;
	}
}
