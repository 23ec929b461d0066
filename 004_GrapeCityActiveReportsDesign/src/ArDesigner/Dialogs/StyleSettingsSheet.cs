/*
 * Edits a private copy of a section report's style sheet and writes it back to the report only
 * when Apply is called. The constructor builds the copy with FillStyleSheet, fills the font and
 * size lists and selects the first style, which loads that style's own values, or its parent's,
 * into the controls while bSkipOverrideProcessing is set. After that, each edit in a value control
 * writes to the selected style in the copy and, for styles that have a parent, checks the matching
 * override box; unchecking an override box clears the value so the parent's shows again. Export
 * and import move the copy to and from a style file, and FontEnum lists the character sets a font
 * supports through GDI font enumeration.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	internal partial class StyleSettingsSheet : UserControl
	{
		/// <summary>
		/// Preset sizes for the size combo; its text is still free, since cbFontSize_TextChanged
		/// parses whatever is typed.
		/// </summary>
		private int[] _fontSizes = new int[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 30, 36, 48 };
		/// <summary>
		/// Starts true so that the constructor's ShowOverrideBoxes(false) is not skipped by that
		/// method's early return; afterwards it holds the boxes' current visibility, and every edit
		/// handler reads it to decide whether to tick an override box.
		/// </summary>
		private bool _overrideVisible = true;

		public StyleSettingsSheet(SectionReport report)
		{
			_report = report;
			InitializeComponent();
			LocalizeComponent();

			// Both color buttons share the color editor from the designer host, but only when the
			// host and its ColorEditorService can be found.
			IDesignerHost host = _report.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host != null)
			{
				ColorEditorService service = host.GetService(typeof(ColorEditorService)) as ColorEditorService;
				if (service != null)
				{
					backColorDropDownButton.Editor = foreColorDropDownButton.Editor = service.Editor;
				}
			}

			// Override boxes start hidden, so the first style selected in FillStyleSheet shows
			// them only if it has a parent.
			ShowOverrideBoxes(false);
			FillStyleSheet(report);

			// Subscribed only after the sheet is filled, so colors loaded for the first style do
			// not reach these handlers.
			this.foreColorDropDownButton.ColorChanged += new EventHandler(this.OnItemForeColorChanged);
			this.backColorDropDownButton.ColorChanged += new EventHandler(this.OnItemBackColorChanged);
			// The script list depends on cbFontName.Text, so it is built only after FillStyleSheet
			// has shown the first style's font.
			UpdateComboScripts();
			UpdateScriptSelection();
		}

		private void LocalizeComponent()
		{
			btnNewStyle.Text = Resources.StyleSettingsSheet_btnNewStyleText;
			btnDeleteStyle.Text = Resources.StyleSettingsSheet_btnDeleteStyleText;
			label1.Text = Resources.StyleSettingsSheet_label1Text;
			label2.Text = Resources.StyleSettingsSheet_label2Text;
			label3.Text = Resources.StyleSettingsSheet_label3Text;
			label4.Text = Resources.StyleSettingsSheet_label4Text;
			label5.Text = Resources.StyleSettingsSheet_label5Text;
			label6.Text = Resources.StyleSettingsSheet_label6Text;
			label7.Text = Resources.StyleSettingsSheet_label7Text;
			label8.Text = Resources.StyleSettingsSheet_label8Text;
			label9.Text = Resources.StyleSettingsSheet_label9Text;
			label10.Text = Resources.StyleSettingsSheet_label10Text;
			labelScript.Text = Resources.StyleSettingsSheet_labelScriptText;
			bExport.Text = Resources.StyleSettingsSheet_bExportText;
			bImport.Text = Resources.StyleSettingsSheet_bImportText;
		}
		
		/// <summary>
		/// A new report's StyleSheet holds the default styles, so the working copy is a separate
		/// StyleSheet that edits never touch until Apply.
		/// </summary>
		private static StyleSheet CreateDefaultStyleSheet()
		{
			SectionReport report = new SectionReport();
			return report.StyleSheet;	// default styles only
		}		

		public StyleSheet GetStyleSheet()
		{
			return _styleSheet;
		}
		
		private void FillStyleSheet(SectionReport report)
		{
			_styleSheet = CreateDefaultStyleSheet();
			// When the source report has no styles, the first default style is kept so the list is
			// never empty; otherwise every default is removed. Example: four defaults and an empty
			// report remove indices 3, 2 and 1 and keep 0.
			bool defaultStyleOnly = (report.StyleSheet.Count == 0);
			// Counting down means each Remove leaves the lower indices that are still to be
			// visited in place.
			int index = _styleSheet.Count;  while (index-- > 0)
			{
				if(defaultStyleOnly && 0 == index)
					continue;
				_styleSheet.Remove(index);
			}

			// Styles are copied in order, so index i in the copy matches index i in the report;
			// the kept default only exists when this loop does not run.
			for (int i = 0; i < report.StyleSheet.Count; i++)
			{
				Style style = report.StyleSheet[i];
				if (style.Parent == null)
					_styleSheet.Add(style.Name);
				else
					_styleSheet.Add(style.Name, style.Parent.Name);
				
				// The name and parent are set by Add; Value carries the rest of the style's
				// settings across.
				_styleSheet[i].Value = style.Value;
			}
			
			foreach (FontFamily fontFamily in FontFamily.Families)
			{
				cbFontName.Items.Add(fontFamily.Name);
			}
			
			foreach (int fontSize in _fontSizes)
			{
				cbFontSize.Items.Add(fontSize);
			}


			// The list box mirrors _styleSheet index for index; every handler uses
			// styleListBox.SelectedIndex to index _styleSheet, so the two must stay in step.
			styleListBox.Items.Clear();
			for (int i = 0; i < _styleSheet.Count; i++)
			{
				styleListBox.Items.Add(_styleSheet[i].Name);
			}
			
			if (_styleSheet.Count != 0)
			{
				// Selecting the first entry loads that style into the editing controls.
				styleListBox.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Rebuilds the script combo for the font name now shown. listCharacterSets receives the
		/// character-set keys in the same order as the combo items, so combo index n maps to the
		/// byte at listCharacterSets[n].
		/// </summary>
		private void UpdateComboScripts()
		{
			comboBoxScript.Items.Clear();
			FontEnum enumObj = new FontEnum();
			enumObj.Perform(cbFontName.Text, out _characterSets);

			listCharacterSets = new ArrayList();

			foreach (byte bKey in _characterSets.Keys)
			{
				comboBoxScript.Items.Add(_characterSets[bKey]);
				listCharacterSets.Add(bKey);
			}

		}
		
		/// <summary>
		/// Selects the combo item for the selected style's character set, falling back to 1 when no
		/// style is selected or the style sets none. Walking the same unchanged Hashtable gives the
		/// same key order used to fill the combo; example: keys met in the order 0, 204, 238 with a
		/// stored set of 204 give item 1. A set not found leaves item 0.
		/// </summary>
		private void UpdateScriptSelection()
		{
			byte charSet = (byte)1;
			Style style;
			if(-1 != styleListBox.SelectedIndex)
			{
				style = _styleSheet[styleListBox.SelectedIndex];
				 if((style != null) && style.CharacterSet != null)
					 charSet = (byte)style.CharacterSet;
			}

			int iItem = 0;
			int iList = 0;

			foreach (byte bKey in _characterSets.Keys)
			{
				if( charSet == bKey) iList = iItem;
				iItem++;
			}

			if (comboBoxScript.Items.Count > 0)
				comboBoxScript.SelectedIndex = iList;

		}
		protected override void Dispose(bool disposing) 
		{
			if (disposing) 
			{
				if (_components != null) 
				{
					_components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns early when visibility already matches; the suspended layout lets all ten boxes
		/// change in one layout pass.
		/// </summary>
		private void ShowOverrideBoxes(bool show)
		{
			if (show == _overrideVisible)
				return;
			SuspendLayout();
			ovHAlign.Visible = ovVAlign.Visible = ovForeColor.Visible = ovFontItalic.Visible = 
				ovBackColor.Visible = ovFontStrikeThrough.Visible = ovFontUnderline.Visible = 
				ovFontBold.Visible = ovFontSize.Visible = ovFontName.Visible = show;
			ResumeLayout(true);
			_overrideVisible = show;
		}

		#region Event handlers of style


		/// <summary>
		/// Loads the selected style into the controls; for each property the style's own value
		/// wins, then the parent's, then a fixed default.
		/// </summary>
		private void styleListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (styleListBox.SelectedIndex == -1)
				return;

			// temporary turn off checkbox changed handling
			bSkipOverrideProcessing = true;

			Style style = _styleSheet[styleListBox.SelectedIndex];
			// Override boxes only make sense for a style that can inherit, so they are shown only
			// when it has a parent.
			ShowOverrideBoxes(style.Parent != null);

			string fname = style.FontName as string;
			string parentName = style.Parent?.FontName as string;
			if (fname == null)
				fname = parentName;
			string name = fname;
			if (name != null)
			{
				// Stored names are wrapped in quotes by cbFontName_TextChanged; example:
				// "\"Arial\"" is shown as Arial.
				if (name.StartsWith("\""))
					name = name.Substring(1, name.Length - 1);
				if (name.EndsWith("\""))
					name = name.Substring(0, name.Length - 1);
			}

			cbFontName.Text = name;
			// Compared with the parent's name as stored; for a style without a parent, parentName
			// is null, so any shown name checks the box.
			ovFontName.Checked = (cbFontName.Text != parentName);

			// Each override box is checked only when the style sets the value itself, not when it
			// inherits it.
			ovFontSize.Checked = (style.FontSize != null);
			if (style.FontSize != null)
			{
				float size = (float)style.FontSize;
				cbFontSize.Text = size.ToString();
			}
			else if (style.Parent != null && style.Parent.FontSize != null)
			{
				cbFontSize.Text = ((float)style.Parent.FontSize).ToString();
			}
			else
			{
				// With neither the style nor a parent giving a size, 10 is shown; the same
				// fallback is used when a size override is cleared.
				cbFontSize.Text = "10";
			}

			ovFontBold.Checked = (style.FontBold != null);
			bool boldIndex = false;
			if (style.FontBold != null)
			{
				boldIndex = (bool)style.FontBold;
			}
			else if (style.Parent != null)
			{
				if (style.Parent.FontBold == null)
					boldIndex = false;
				else
					boldIndex = (bool)style.Parent.FontBold;
			}
			// In the bold, underline, strike-through and italic combos, index 0 means true and 1
			// false, matching their change handlers.
			cbBold.SelectedIndex = boldIndex ? 0 : 1;

			ovFontUnderline.Checked = (style.FontUnderline != null);
			bool underLineIndex = false;
			if (style.FontUnderline != null)
			{
				underLineIndex = (bool)style.FontUnderline;
			}
			else if (style.Parent != null)
			{
				underLineIndex = (style.Parent.FontUnderline != null && (bool)style.Parent.FontUnderline);
			}
			cbUnderline.SelectedIndex = underLineIndex ? 0 : 1;

			ovFontStrikeThrough.Checked = (style.FontStrikeThrough != null);
			bool strikeThroughIndex = false;
			if (style.FontStrikeThrough != null)
			{
				strikeThroughIndex = (bool)style.FontStrikeThrough;
			}
			else if (style.Parent != null)
			{
				strikeThroughIndex = (style.Parent.FontStrikeThrough != null && (bool)style.Parent.FontStrikeThrough);
			}
			cbStrikeThrough.SelectedIndex = strikeThroughIndex ? 0 : 1;

			ovFontItalic.Checked = (style.FontItalic != null);
			bool italicIndex = false;
			if (style.FontItalic != null)
			{
				italicIndex = (bool)style.FontItalic;
			}
			else if (style.Parent != null)
			{
				italicIndex = (style.Parent.FontItalic != null && (bool)style.Parent.FontItalic);
			}
			cbItalic.SelectedIndex = italicIndex ? 0 : 1;

			ovBackColor.Checked = (style.BackColor != null);
			if (style.BackColor != null)
			{
				backColorDropDownButton.Color = (Color)style.BackColor;
			}
			else if (style.Parent != null)
			{
				if (style.Parent.BackColor == null)
					backColorDropDownButton.Color = Color.Empty;
				else
					backColorDropDownButton.Color = (Color)style.Parent.BackColor;
			}
			else
			{
				backColorDropDownButton.Color = Color.Empty;
			}

			ovForeColor.Checked = (style.ForeColor != null);
			if (style.ForeColor != null)
			{
				foreColorDropDownButton.Color = (Color)style.ForeColor;
			}
			else if (style.Parent != null)
			{
				if (style.Parent.ForeColor == null)
					foreColorDropDownButton.Color = Color.Empty;
				else
					foreColorDropDownButton.Color = (Color)style.Parent.ForeColor;
			}
			else
			{
				foreColorDropDownButton.Color = Color.Empty;
			}

			ovHAlign.Checked = (style.Alignment != null);
			if (style.Alignment != null)
			{
				// The alignment value doubles as the combo index: 0 Left, 1 Center, 2 Right, 3
				// Justify, the same order cbHAlign_SelectedIndexChanged maps back.
				cbHAlign.SelectedIndex = (int)(byte)style.Alignment;
			}
			else if (style.Parent != null)
			{
				if (style.Parent.Alignment != null)
					cbHAlign.SelectedIndex = (int)(byte)style.Parent.Alignment;
			}
			else
			{
				cbHAlign.SelectedIndex = 0;
			}

			ovVAlign.Checked = (style.VerticalAlignment != null);
			if (style.VerticalAlignment != null)
			{
				cbVAlign.SelectedIndex = (int)(byte)style.VerticalAlignment;
			}
			else if (style.Parent != null)
			{
				if (style.Parent.VerticalAlignment != null)
					cbVAlign.SelectedIndex = (int)(byte)style.Parent.VerticalAlignment;
			}
			else
			{
				cbVAlign.SelectedIndex = 0;
			}

			// The first style cannot be deleted, so the list never becomes empty through the
			// delete button.
			btnDeleteStyle.Enabled = (styleListBox.SelectedIndex != 0);

			// Runs while the flag is still set. The script list is rebuilt for the font now shown,
			// and the style's stored character set is then selected.
			UpdateComboScripts();
			UpdateScriptSelection();

			// Cleared only after all controls are loaded, so none of the loads above wrote back
			// into the style.
			bSkipOverrideProcessing = false;
		}		
		

		/// <summary>
		/// Common handler of process style overrides
		/// </summary>
		private void OverrideCheckedChanged(object o, EventArgs e)
		{
			CheckBox checkBox = (CheckBox) o;
			// A box is enabled only while checked, so the user can clear an override but not set
			// one; it gets set when a value control is edited.
			checkBox.Enabled = checkBox.Checked;

			// an override check box has lost control:
			if (!checkBox.Checked)
			{
				// clean up and drop the corresponding style items
				if (!bSkipOverrideProcessing && styleListBox.SelectedIndex != -1)
				{
					Style style = _styleSheet[styleListBox.SelectedIndex];
					if (checkBox.Equals(ovFontName))
					{
						// Unlike the other properties, which are set to null to inherit, the font
						// name copies the parent's value into the style.
						style.FontName = style.Parent.FontName;
						// temporary turn off checkbox changed handling
						bSkipOverrideProcessing = true;
						// The flag stops cbFontName_TextChanged from writing the name back and
						// ticking the box again.
						cbFontName.Text = (string) style.Parent.FontName;
						bSkipOverrideProcessing = false;
					}
					if (checkBox.Equals(ovFontSize))
					{
						style.FontSize = null;
						// temporary turn off checkbox changed handling
						bSkipOverrideProcessing = true;
						cbFontSize.Text = (style.Parent.FontSize != null) ? ((float)style.Parent.FontSize).ToString() : "10";
						bSkipOverrideProcessing = false;
					}
					if (checkBox.Equals(ovFontBold))
					{
						style.FontBold = null;
						// temporary turn off checkbox changed handling
						bSkipOverrideProcessing = true;
						cbBold.SelectedIndex = (style.Parent.FontBold != null && (bool) style.Parent.FontBold) ? 0 : 1;
						bSkipOverrideProcessing = false;
					}
					if (checkBox.Equals(ovFontItalic))
					{
						style.FontItalic = null;
						// temporary turn off checkbox changed handling
						bSkipOverrideProcessing = true;
						cbItalic.SelectedIndex = (style.Parent.FontItalic != null && (bool) style.Parent.FontItalic) ? 0 : 1;
						bSkipOverrideProcessing = false;
					}
					if (checkBox.Equals(ovFontUnderline))
					{
						style.FontUnderline = null;
						// temporary turn off checkbox changed handling
						bSkipOverrideProcessing = true;
						cbUnderline.SelectedIndex = (style.Parent.FontUnderline != null && (bool) style.Parent.FontUnderline) ? 0 : 1;
						bSkipOverrideProcessing = false;
					}
					if (checkBox.Equals(ovFontStrikeThrough))
					{
						style.FontStrikeThrough = null;
						// temporary turn off checkbox changed handling
						bSkipOverrideProcessing = true;
						cbStrikeThrough.SelectedIndex = (style.Parent.FontStrikeThrough != null && (bool) style.Parent.FontStrikeThrough) ? 0 : 1;
						bSkipOverrideProcessing = false;
					}
					if (checkBox.Equals(ovForeColor))
					{
						style.ForeColor = null;
						// temporary turn off checkbox changed handling
						bSkipOverrideProcessing = true;
						if(style.Parent.ForeColor == null)
						{
							foreColorDropDownButton.Color = Color.Empty;
						}
						else
						{
							foreColorDropDownButton.Color = (Color) style.Parent.ForeColor;
						}
						bSkipOverrideProcessing = false;
					}
					if (checkBox.Equals(ovBackColor))
					{
						style.BackColor = null;
						// temporary turn off checkbox changed handling
						bSkipOverrideProcessing = true;
						if(style.Parent.BackColor == null)
						{
							backColorDropDownButton.Color = Color.Empty;
						}
						else
						{
							backColorDropDownButton.Color = (Color) style.Parent.BackColor;
						}
						bSkipOverrideProcessing = false;
					}
					if (checkBox.Equals(ovHAlign))
					{
						style.Alignment = null;
						// temporary turn off checkbox changed handling
						bSkipOverrideProcessing = true;
						// A parent without an alignment is shown as Left, index 0.
						switch((style.Parent.Alignment == null) ? TextAlignment.Left : (TextAlignment)style.Parent.Alignment)
						{
							case TextAlignment.Left :
								cbHAlign.SelectedIndex = 0;
								break;
							case TextAlignment.Center :
								cbHAlign.SelectedIndex = 1;
								break;
							case TextAlignment.Right :
								cbHAlign.SelectedIndex = 2;
								break;
							case TextAlignment.Justify :
								cbHAlign.SelectedIndex = 3;
								break;
						}
						bSkipOverrideProcessing = false;
					}
					if (checkBox.Equals(ovVAlign))
					{
						style.VerticalAlignment = null;
						// temporary turn off checkbox changed handling
						bSkipOverrideProcessing = true;
						// A parent without a vertical alignment is shown as Top, index 0.
						switch((style.Parent.VerticalAlignment == null) ? VerticalTextAlignment.Top : (VerticalTextAlignment)style.Parent.VerticalAlignment)
						{
							case VerticalTextAlignment.Top :
								cbVAlign.SelectedIndex = 0;
								break;
							case VerticalTextAlignment.Middle :
								cbVAlign.SelectedIndex = 1;
								break;
							case VerticalTextAlignment.Bottom :
								cbVAlign.SelectedIndex = 2;
								break;
						}
						bSkipOverrideProcessing = false;
					}
				}
			}
		}

		/// <summary>
		/// Stores the typed name in quotes; example: Arial becomes "Arial", and an already quoted
		/// name is left as it is.
		/// </summary>
		private void cbFontName_TextChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				Style style = _styleSheet[styleListBox.SelectedIndex];
				
				// make fontname usable when writting expressions
				string fname = cbFontName.Text; 
				if ( ! fname.StartsWith("\""))
					fname = "\"" + fname;
				if ( ! fname.EndsWith("\""))
					fname = fname + "\"";

				style.FontName = fname;
				if (_overrideVisible)
					ovFontName.Checked = true;
			}

			// Runs even while a style is loading, so the script list always matches the font
			// shown; styleListBox_SelectedIndexChanged then selects the stored set.
			UpdateComboScripts();

			if(comboBoxScript.Items.Count > 0)
				comboBoxScript.SelectedIndex = 0;
		}

		private void cbFontSize_TextChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				Style style = _styleSheet[styleListBox.SelectedIndex];
				object oldFontSize = style.FontSize;
				try
				{
					// Parsed with the current culture; text that does not parse, such as an empty
					// box, restores the previous size, but the override is still checked.
					style.FontSize = float.Parse(cbFontSize.Text);
				}
				catch
				{
					style.FontSize = oldFontSize;
				}
				if (_overrideVisible)
					ovFontSize.Checked = true;
			}
		}

		private void cbBold_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				// Combo index 0 stores true; any other index stores false.
				_styleSheet[styleListBox.SelectedIndex].FontBold = (cbBold.SelectedIndex == 0);
				if (_overrideVisible)
					ovFontBold.Checked = true;
			}
		}

		private void cbItalic_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				_styleSheet[styleListBox.SelectedIndex].FontItalic = (cbItalic.SelectedIndex == 0);
				if (_overrideVisible)
					ovFontItalic.Checked = true;
			}
		}

		private void fontUnderline_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				_styleSheet[styleListBox.SelectedIndex].FontUnderline = (cbUnderline.SelectedIndex == 0);
				if (_overrideVisible)
					ovFontUnderline.Checked = true;
			}
		}

		private void fontStrikeThrough_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				_styleSheet[styleListBox.SelectedIndex].FontStrikeThrough = (cbStrikeThrough.SelectedIndex == 0);
				if (_overrideVisible)
					ovFontStrikeThrough.Checked = true;
			}
		}


		private void OnItemForeColorChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				_styleSheet[styleListBox.SelectedIndex].ForeColor = foreColorDropDownButton.Color;
				if (_overrideVisible)
					ovForeColor.Checked = true;
			}
		}

		private void OnItemBackColorChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				_styleSheet[styleListBox.SelectedIndex].BackColor = backColorDropDownButton.Color;
				if (_overrideVisible)
					ovBackColor.Checked = true;
			}
		}

		private void cbHAlign_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				Style style = _styleSheet[styleListBox.SelectedIndex];
				// Index order 0 Left, 1 Center, 2 Right, 3 Justify; any other index leaves the
				// alignment unchanged but still ticks the override.
				switch (cbHAlign.SelectedIndex)
				{
					case 0:
						style.Alignment = TextAlignment.Left;
						break;
					case 1:
						style.Alignment = TextAlignment.Center;
						break;
					case 2:
						style.Alignment = TextAlignment.Right;
						break;
					case 3:
						style.Alignment = TextAlignment.Justify;
						break;
				}
				if (_overrideVisible)
					ovHAlign.Checked = true;
			}
		}

		private void cbVAlign_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				Style style = _styleSheet[styleListBox.SelectedIndex];
				// Index order 0 Top, 1 Middle, 2 Bottom; any other index leaves the value
				// unchanged.
				switch (cbVAlign.SelectedIndex)
				{
					case 0:
						style.VerticalAlignment = VerticalTextAlignment.Top;
						break;
					case 1:
						style.VerticalAlignment = VerticalTextAlignment.Middle;
						break;
					case 2:
						style.VerticalAlignment = VerticalTextAlignment.Bottom;
						break;
				}
				if (_overrideVisible)
					ovVAlign.Checked = true;
			}
		}

		private void btnDeleteStyle_Click(object sender, EventArgs e)
		{
			int index = styleListBox.SelectedIndex;
			// Removed from both collections at the same index to keep them in step. Selection
			// moves to the item that slid into the gap, or to the new last item; example: with
			// three items, deleting index 2 selects index 1.
			_styleSheet.Remove(index);
			styleListBox.Items.RemoveAt(index);
			if (index >= styleListBox.Items.Count)
			{
				styleListBox.SelectedIndex = styleListBox.Items.Count - 1;
			}
			else
			{
				styleListBox.SelectedIndex = index;
			}
		}

		private void btnNewStyle_Click(object sender, EventArgs e)
		{
			// A null StyleName leaves the sheet unchanged. The list box is updated only after Add
			// succeeds, and a failed Add is ignored, so the two lists stay aligned.
			NewStyleDialog dialog = new NewStyleDialog(_styleSheet);
			dialog.ShowDialog(this);
			if (dialog.StyleName != null)
			{
				try
				{
					if (dialog.ParentStyleName != null)
						_styleSheet.Add(dialog.StyleName, dialog.ParentStyleName);
					else
						_styleSheet.Add(dialog.StyleName);
					int index = styleListBox.Items.Add(dialog.StyleName);
					styleListBox.SelectedIndex = index;
				}
				catch
				{
				}
			}
		}
		#endregion

		/// <summary>
		/// Replaces the report's styles with the working copy, between OnComponentChanging and
		/// OnComponentChanged for the StyleSheet property so the designer is told of the change.
		/// The finally block sends OnComponentChanged even if copying throws. Styles are re-added
		/// in order, so index i of the report matches index i of the copy when Value is set.
		/// Returns true on every path that does not throw.
		/// </summary>
		public bool Apply(IComponentChangeService service)
		{
			PropertyDescriptor property = TypeDescriptor.GetProperties(_report)["StyleSheet"];

			if (service != null)
			{
				service.OnComponentChanging(_report, property);
			}
			try
			{
				int styleSheetCount;

				// Removal runs from the end so each Remove leaves the lower indices in place.
				for (int i = _report.StyleSheet.Count; --i >= 0; )
				{
					_report.StyleSheet.Remove(i);
				}

				styleSheetCount = _styleSheet.Count;

				for( int i = 0; i < styleSheetCount; i++)
				{
					if (_styleSheet[i].Parent == null)
						_report.StyleSheet.Add(_styleSheet[i].Name);
					else
						_report.StyleSheet.Add(_styleSheet[i].Name, _styleSheet[i].Parent.Name);

					_report.StyleSheet[i].Value = _styleSheet[i].Value;
				}
			}
			finally
			{
				if (service != null)
				{
					service.OnComponentChanged(_report, property, null, null);
				}
			}
			
			// Called after the change notification so the report rebuilds styles from the new
			// sheet.
			_report.InvalidateStyles();

			return true;
		}

		/// <summary>
		/// Ignored while a style is loading or when no item is selected; the combo index is mapped
		/// to a character-set byte through listCharacterSets.
		/// </summary>
		private void comboBoxScript_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!bSkipOverrideProcessing)
			{
				if (comboBoxScript.SelectedIndex < 0)
					return;

				if(styleListBox.SelectedIndex < 0)
					return;

				_styleSheet[styleListBox.SelectedIndex].CharacterSet = (byte)listCharacterSets[comboBoxScript.SelectedIndex];
			}
		}

		private void bExport_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlgSaveStyleSheet = new SaveFileDialog();
			dlgSaveStyleSheet.Filter = CommonResources.InsertStyleDialogFilter;
			dlgSaveStyleSheet.FilterIndex = 1;				
			dlgSaveStyleSheet.OverwritePrompt = true;							
			if (DialogResult.OK == dlgSaveStyleSheet.ShowDialog())
				{ 
				// A temporary report is used only to write the file; its default styles are
				// removed first so the file holds just the edited styles.
				SectionReport report = new SectionReport(); 
				while (report.StyleSheet.Count > 0)
				{
					report.StyleSheet.Remove(0);
				}
	
				for (int i = 0; i < _styleSheet.Count; i++)
				{
					if (_styleSheet[i].Parent == null)
						report.StyleSheet.Add(_styleSheet[i].Name);
					else
						report.StyleSheet.Add(_styleSheet[i].Name, _styleSheet[i].Parent.Name);
				
					report.StyleSheet[i].Value = _styleSheet[i].Value;
				} 
				report.SaveStyles(dlgSaveStyleSheet.FileName);
			}
		}

		/// <summary>
		/// Replaces the working copy with styles loaded from a file, after the user confirms. The
		/// report itself only changes on a later Apply.
		/// </summary>
		private void bImport_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show (this, 
				CommonResources.InsertStyleText,
				CommonResources.WarningCaption,
				MessageBoxButtons.YesNo, MessageBoxIcon.Warning )
				!= DialogResult.Yes) 
				return;
			
			OpenFileDialog dlgInsertStyleSheet = new OpenFileDialog();
			try
			{
				dlgInsertStyleSheet.Filter = CommonResources.InsertStyleDialogFilter;
				dlgInsertStyleSheet.FilterIndex = 1;				
				dlgInsertStyleSheet.CheckFileExists = true;
				if (DialogResult.OK == dlgInsertStyleSheet.ShowDialog(this))
				{
					SectionReport report = new SectionReport();
					try
					{
						report.LoadStyles(dlgInsertStyleSheet.FileName);
						// Runs only after LoadStyles succeeds, so a failed load leaves the working
						// copy as it was and shows the error instead.
						FillStyleSheet(report);
					}
					catch (Exception ex)
					{
						MessageBox.Show(this, ex.Message, CommonResources.WarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
			finally
			{
				if(dlgInsertStyleSheet != null)
					dlgInsertStyleSheet.Dispose();
			}
		}


		private partial class FontEnum
		{
			[StructLayout(LayoutKind.Sequential)]
			private partial class LogFont
			{
				public LogFont() { lfFaceName = ""; }
			}
			[StructLayout(LayoutKind.Sequential)]
			private partial class ENUMLOGFONTEX
			{ public ENUMLOGFONTEX() { elfFullName = ""; } }

			/// <summary>
			/// GDI enumeration needs a device context, taken here from a Graphics over a small
			/// bitmap and released before the Graphics is disposed. EnumFontFamiliesEx calls
			/// CallbackFunc once per matching font, and each call fills the Hashtable created on
			/// this call, which is handed back through set.
			/// </summary>
			public void Perform(string fname, out Hashtable set)
			{
				using (var bmp = new Bitmap(10, 10))
				{
					using (Graphics gr = Graphics.FromImage(bmp))
					{
						IntPtr hdc = gr.GetHdc();
						_characterSets = new Hashtable();
						LogFont lf = new LogFont();
						lf.lfCharSet = 1;
						lf.lfFaceName = fname;
						EnumFontFamiliesEx(hdc, lf, new FONTENUMPROC(CallbackFunc), 0, 0);
						gr.ReleaseHdc(hdc);
					}
				}
				set = _characterSets;
			}
			private int CallbackFunc(ENUMLOGFONTEX enumLogFont, int fontEType, int fontType, int lParam)
			{
				// The script name bytes are decoded with the system's default ANSI code page.
				string str = new string(Encoding.Default.GetChars(enumLogFont.elfScript));
				// Keyed by character set, so fonts sharing a set leave one entry and the last
				// script name wins; returning 1 keeps the enumeration going.
				_characterSets[enumLogFont.elfLogFont.lfCharSet] = str;
				return 1;
			}
		}
	}
}
