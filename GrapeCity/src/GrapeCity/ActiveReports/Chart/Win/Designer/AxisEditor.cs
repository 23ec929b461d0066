/*
 * Edits one chart axis at a time in a tabbed WinForms panel. The host calls OnSelectionChange,
 * which passes the selection to attach. attach fills every control from the axis while
 * _isSelectionChanging is set, so the change handlers do not write those values back. After that,
 * each control's CheckedChanged, SelectedIndexChanged, Validating or Validated handler writes its
 * value straight into _currentAxis. Numeric combo boxes go through validateDoubleValue, and errors
 * are shown by errorProvider1. The custom-axis tab is added or removed for each attached axis, and
 * the collection manager set through CollMgr is told when the title changes.
 */
using System;
using System.Text;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Chart.Win;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
	internal class AxisEditor : System.Windows.Forms.UserControl, IDesignerHost2
	{
		/// <summary>
		/// Only the upper bound is named; the lower bound -12 is written into the constructor loop,
		/// so widening the range means changing both places.
		/// </summary>
		private const int MAX_SCALE_POW = 12;
		/// <summary>
		/// txtLabels_Validated turns this sequence into a bare newline before it splits the labels
		/// box into lines.
		/// </summary>
		private const string CRLF = "\r\n";
		/// <summary>
		/// Shown in cmbParentAxis for the null standard value; choosing it makes the selected item
		/// a string, not an axis.
		/// </summary>
		private const string PARENTAXIS_NONE = "(none)";
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.TabControlEx tabControl1;
		private System.Windows.Forms.TabPage tabCommon;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox cbVisible;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle tbarAxisLine;
		private RadioButton rbNumeric;
		private RadioButton rbCategories;
		private System.Windows.Forms.TabPage tabLabels;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown nudLabelsGap;
		private FlatTextBox txtLabels;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFont tbarLabelsFont;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox txtLabelsFormat;
		private System.Windows.Forms.CheckBox cbLabelsVisible;
		private System.Windows.Forms.TabPage tabTickmarks;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFont tbatTitleFont;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox txtTitle;
		private System.Windows.Forms.TabPage tabCustomAxis;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox cmbParentAxis;
		private System.Windows.Forms.CheckBox cbCustomAxisDeriveMin;
		private System.Windows.Forms.CheckBox cbCustomAxisDeriveMax;
		private AxisTickEditor minorTickEditor;
		private System.Windows.Forms.Label label6;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox comboBoxArrowStyle;
		private System.Windows.Forms.RadioButton rbLogarithmic;
		private System.Windows.Forms.CheckBox cbSmartLabels;
		private AxisTickEditor majorTickEditor;
		private ErrorProvider errorProvider1;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label10;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox cmbScale;
		private System.Windows.Forms.CheckBox cbDisplayScaleInTitle;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.CheckBox cbDrawAxisInside;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Panel panelCustomLabelsProp;
		private System.Windows.Forms.Label label12;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox comboBoxAxisPos;
		private System.Windows.Forms.Label label13;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox comboBoxTickOffset;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox comboBoxMin;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox comboBoxMax;
		private System.Windows.Forms.CheckBox checkBoxStaggerLabels;
		private YaPanel panelAxisType;
		private YaPanel yaPanelMajorTick;
		private YaPanel yaPanel2;
		private YaPanel yaPanel1;
		private YaPanel yaPanel3;
		private YaPanel yaPanel4;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox cmbCustomAxisLength;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox cmbCustomAxisLocation;
		private System.Windows.Forms.CheckBox cbLabelsAtBottom;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set by the host through CollMgr and read only by txtTitle_Validated to refresh the
		/// item's name; cleared on dispose.
		/// </summary>
		private CollectionEditor collMgr;

		/// <summary>
		/// The axis being edited, or null when the last selection was not an AxisBase; every write
		/// handler works on it directly.
		/// </summary>
		private AxisBase _currentAxis = null;
		/// <summary>
		/// Set by attach while it loads the controls; while it is set, each handler that writes to
		/// the axis returns without touching it.
		/// </summary>
		private bool _isSelectionChanging;

		/// <summary>
		/// LocalizeComponent runs after InitializeComponent so its captions replace the designer
		/// texts; the scale and arrow lists built afterwards replace the items the designer added.
		/// </summary>
		public AxisEditor()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// need to localize the text controls
			LocalizeComponent();

			// Sorting is off so the entries stay in the order the loop adds them, from the
			// smallest power of ten to the largest.
			cmbScale.Sorted = false;
			// Drops the placeholder items that InitializeComponent loaded from resources.
			cmbScale.Items.Clear();

			// Builds one entry for each power of ten from -12 to MAX_SCALE_POW, 25 entries in all.
			// Each entry keeps its exponent, which attach and cmbScale_SelectedIndexChanged turn
			// back into a scale with Math.Pow(10, Power).
			for (int i = -12; i <= MAX_SCALE_POW; ++i)
			{				
				// The magnitude uses the absolute exponent, so i = -3 and i = 3 both format 1000
				// here; the negative case is reshaped below.
				double d = Math.Pow(10, Math.Abs(i));
				// The format string comes from the resource table, and the reshaping below depends
				// on what it produces.
				string str = d.ToString(ResourceLoader.LookupData(4371));

				// For negative powers the formatted digits are reversed and the character at index
				// 2 is dropped. This relies on the shape of the formatted string, so a shorter
				// string than three characters would throw here.
				if (i < 0)
				{
					char[] digits = str.ToCharArray();
					Array.Reverse(digits);
					StringBuilder sb = new StringBuilder(digits.Length);
					sb.Append(digits, 0, 2);
					sb.Append(digits, 3, digits.Length - 3);
					str = sb.ToString();
				}

				// The entry text is the formatted power of ten, a separator from resources, then
				// the magnitude text built above; NamedValue keeps the exponent i alongside it.
				str = Math.Pow(10, i).ToString(ResourceLoader.LookupData(4466)) + ResourceLoader.LookupData(4444) + str;
				cmbScale.Items.Add(new NamedValue(str, i));				
			}

			// fill comboboxes
			cmbParentAxis.Items.Clear();

			comboBoxArrowStyle.Items.Clear();
			// Each arrow type is wrapped in a TypedItem, the same wrapper attach uses to select an
			// item and the change handler unwraps.
			object[] ats = { ArrowType.None, ArrowType.Lines, ArrowType.Triangle };
			foreach (ArrowType ab in ats)
			{
				comboBoxArrowStyle.Items.Add(new UiHelpers.TypedItem(ab, typeof(ArrowType)));
			}
		}

		/// <summary>
		/// Assigns captions from the strings resource class to labels, check boxes, radio buttons,
		/// panels and tabs; only Text is set, and layout is left to the designer resources.
		/// </summary>
		private void LocalizeComponent()
		{
			panelAxisType.Text = strings.bmfv;
			cbLabelsAtBottom.Text = strings.bmfd;

			label1.Text = strings.bmfm;
			label2.Text = strings.bmfn;
			label3.Text = strings.bmfo;
			label4.Text = strings.bmfp;
			label5.Text = strings.bmfq;
			label6.Text = strings.bmfr;
			label7.Text = strings.bmfs;
			label8.Text = strings.bmft;
			label9.Text = strings.bmfu;
			label10.Text = strings.bmfi;
			label11.Text = strings.bmfj;
			label12.Text = strings.bmfk;
			label13.Text = strings.bmfl;
			rbCategories.Text = strings.bmfw;
			rbNumeric.Text = strings.bmfy;
			rbLogarithmic.Text = strings.bmfx;

			cbSmartLabels.Text = strings.bmff;
			cbDisplayScaleInTitle.Text = strings.bmfb;
			cbLabelsVisible.Text = strings.bmfe;

			cbVisible.Text = strings.bmfg;
			cbDrawAxisInside.Text = strings.bmfc;
			
			tabCommon.Text = strings.bmfz;
			yaPanel1.Text = strings.bmgd;
			yaPanel2.Text = strings.bmge;
			yaPanel3.Text = strings.bmgf;
			yaPanel4.Text = strings.bmgg;

			tabLabels.Text = strings.bmgb;
			checkBoxStaggerLabels.Text = strings.bmfh;

			yaPanelMajorTick.Text = strings.bmgh;
			tabTickmarks.Text = strings.bmgc;

			tabCustomAxis.Text = strings.bmga;
			cbCustomAxisDeriveMin.Text = strings.bmfa;
			cbCustomAxisDeriveMax.Text = strings.bmez;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Drops the references to the axis and the collection manager so that the disposed
			// editor no longer holds them.
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
				_currentAxis = null;
				collMgr = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// A NaN value is shown as the combo's first list item. validateDoubleValue maps any
		/// selected list item back to NaN, so the two form a round trip.
		/// </summary>
		private void displayValueToCombo(double value, ComboBox comboBox)
		{
			if (double.IsNaN(value))
			{
				comboBox.SelectedIndex = 0;
				// The text is copied from the selected item so the editable box shows the same
				// caption as the list entry.
				comboBox.Text = comboBox.SelectedItem.ToString();
			}
			else
			{
				// Uses the current culture's default format, the same form validateDoubleValue
				// writes back after parsing.
				comboBox.Text = value.ToString();
			}
		}

		/// <summary>
		/// Loads the axis into the controls. The flag set here makes every change handler return
		/// early, so filling the controls never writes back into the axis. With a null axis the
		/// panel is disabled and only the toolbars are detached.
		/// </summary>
		private void attach(AxisBase axis)
		{
			_isSelectionChanging = true;

			_currentAxis = axis;

			// Disabling the whole control greys out every tab while no axis is attached.
			this.Enabled = axis != null;

			if (axis == null)
			{
				this.tbarAxisLine.AttachObject(null);
				this.tbarLabelsFont.InitFrom((FontInfo)null);
				return;
			}

			// tabCommonPrp
			cbVisible.Checked = axis.Visible;
			(axis.AxisType == AxisType.Categories ? rbCategories : axis.AxisType == AxisType.Numerical ? rbNumeric : rbLogarithmic).
				Checked = true;
			// The arrow style is selected through a new TypedItem, so the match depends on
			// TypedItem equality rather than on reference.
			comboBoxArrowStyle.SelectedItem = new UiHelpers.TypedItem(axis.Arrow, typeof(ArrowType));
			cbDrawAxisInside.Checked = axis.LabelsInside;
			cbLabelsAtBottom.Checked = axis.LabelsAtBottom;

			cbDisplayScaleInTitle.Checked = axis.DisplayScale;
			// Setting Text raises TextChanged; the flag set above keeps txtTitle_TextChanged from
			// storing the same title again.
			txtTitle.Text = axis.Title;
			// The title font and the line are handed to the toolbars rather than mirrored in
			// controls; no handler in this class writes them.
			tbatTitleFont.InitFrom(axis.TitleFont);
			tbarAxisLine.AttachObject(axis.Line);

			// tabLabels
			tbarLabelsFont.InitFrom(axis.LabelFont);
			txtLabelsFormat.Text = axis.LabelFormat;
			cbLabelsVisible.Checked = axis.LabelsVisible;
			checkBoxStaggerLabels.Checked = axis.StaggerLabels;
			cbSmartLabels.Checked = axis.SmartLabels;
			// The decimal value must lie within nudLabelsGap's Minimum and Maximum, or setting
			// Value throws.
			nudLabelsGap.Value = (decimal)axis.LabelsGap;

			// tabTickmarks
			majorTickEditor.InitFromTickInfo(axis.MajorTick);
			minorTickEditor.InitFromTickInfo(axis.MinorTick);

			// common properties
			displayValueToCombo(axis.Min, comboBoxMin);
			displayValueToCombo(axis.Max, comboBoxMax);
			displayValueToCombo(axis.Position, comboBoxAxisPos);
			displayValueToCombo(axis.TickOffset, comboBoxTickOffset);

			// scale
			int i = -1;
			
			// Scans from the last entry down and stops at the first exponent whose power of ten
			// equals the scale exactly. A scale that matches no entry, such as 2.5, is shown as
			// plain text instead.
			int j = cmbScale.Items.Count;
			while (--j >= 0 && i < 0)
			{
				NamedValue s = cmbScale.Items[j] as NamedValue;
				// The comparison is exact, so a scale shows as a list entry only when it equals
				// the very double Math.Pow returns for that exponent.
				if (axis.Scale == Math.Pow(10, s.Power))
				{
					i = j;
				}
			}
			if (i < 0)
			{
				cmbScale.Text = axis.Scale.ToString();
			}
			else
			{
				// Selecting the index raises SelectedIndexChanged, which the flag stops from
				// writing the scale back.
				cmbScale.SelectedIndex = i;
			}

			// labels
			StringBuilder sb = new StringBuilder();
			// Each label is prefixed with the separator, then the leading separator is cut off.
			// For example, two labels A and B give "A", separator, "B". No labels give an empty
			// box.
			foreach (string item in axis.Labels)
			{
				sb.Append(ResourceLoader.LookupData(4559));
				sb.Append(item);				
			}
			if (sb.Length > 0)
				this.txtLabels.Text = sb.ToString(ResourceLoader.LookupData(4559).Length, sb.Length - ResourceLoader.LookupData(4559).Length);
			else
				this.txtLabels.Text = string.Empty;

			// custom axis
			CustomAxis ca = axis as CustomAxis;
			if (ca != null)
			{
				this.cbCustomAxisDeriveMin.Checked = ca.MinDerived;
				this.cbCustomAxisDeriveMax.Checked = ca.MaxDerived;
				displayValueToCombo(ca.PlacementLength, cmbCustomAxisLength);
				displayValueToCombo(ca.PlacementLocation, cmbCustomAxisLocation);

				// parent axis
				cmbParentAxis.Items.Clear();
				// The parent choices come from the Axis type converter's standard values. They are
				// asked for with this custom axis as the context instance so the converter can
				// tailor the list to it. A null entry is shown as PARENTAXIS_NONE.
				TypeConverter tc = TypeDescriptor.GetConverter(typeof(Axis));
				MyTypeDescriptorContext tdc = new MyTypeDescriptorContext();
				tdc.Instance = ca;
				foreach (AxisBase parentAxis in tc.GetStandardValues(tdc))
				{
					if (parentAxis != null)
					{
						cmbParentAxis.Items.Add(parentAxis);
					}
					else
					{
						cmbParentAxis.Items.Add(PARENTAXIS_NONE);
					}
				}
				// An existing parent is matched among the items added above; a null parent sets
				// SelectedItem to null, which selects nothing rather than the PARENTAXIS_NONE
				// entry.
				cmbParentAxis.SelectedItem = ca.Parent;

				// The custom-axis tab exists only while a CustomAxis is attached. The custom-axis
				// handlers cast _currentAxis to CustomAxis and depend on this.
				if (!tabControl1.TabPages.Contains(tabCustomAxis))
				{
					tabControl1.TabPages.Add(tabCustomAxis);
				}
			}
			else
			{
				// Removing a tab that is not present has no effect, so this runs for every
				// non-custom axis without a check.
				tabControl1.TabPages.Remove(tabCustomAxis);
			}
			// Resets to the first tab so a tab that was just removed is never left selected.
			tabControl1.SelectedIndex = 0;

			// Cleared last, after all the control events raised while loading have fired.
			_isSelectionChanging = false;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AxisEditor));
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.tabControl1 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.TabControlEx();
			this.tabCommon = new System.Windows.Forms.TabPage();
			this.yaPanel4 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.tbatTitleFont = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFont();
			this.txtTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
			this.yaPanel3 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.comboBoxArrowStyle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.tbarAxisLine = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle();
			this.panelAxisType = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.rbNumeric = new System.Windows.Forms.RadioButton();
			this.rbCategories = new System.Windows.Forms.RadioButton();
			this.rbLogarithmic = new System.Windows.Forms.RadioButton();
			this.comboBoxAxisPos = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.cbLabelsAtBottom = new System.Windows.Forms.CheckBox();
			this.cbDrawAxisInside = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cbVisible = new System.Windows.Forms.CheckBox();
			this.label12 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.comboBoxTickOffset = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.comboBoxMin = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.comboBoxMax = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.tabLabels = new System.Windows.Forms.TabPage();
			this.label5 = new System.Windows.Forms.Label();
			this.panelCustomLabelsProp = new System.Windows.Forms.Panel();
			this.txtLabels = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.cmbScale = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.cbDisplayScaleInTitle = new System.Windows.Forms.CheckBox();
			this.txtLabelsFormat = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.cbLabelsVisible = new System.Windows.Forms.CheckBox();
			this.nudLabelsGap = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatNumericUpDown();
			this.cbSmartLabels = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.tbarLabelsFont = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFont();
			this.checkBoxStaggerLabels = new System.Windows.Forms.CheckBox();
			this.tabTickmarks = new System.Windows.Forms.TabPage();
			this.yaPanel1 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.majorTickEditor = new AxisTickEditor();
			this.yaPanelMajorTick = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.minorTickEditor = new AxisTickEditor();
			this.tabCustomAxis = new System.Windows.Forms.TabPage();
			this.panel2 = new System.Windows.Forms.Panel();
			this.cbCustomAxisDeriveMin = new System.Windows.Forms.CheckBox();
			this.cmbParentAxis = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cbCustomAxisDeriveMax = new System.Windows.Forms.CheckBox();
			this.yaPanel2 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.cmbCustomAxisLocation = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.cmbCustomAxisLength = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.tabControl1.SuspendLayout();
			this.tabCommon.SuspendLayout();
			this.yaPanel4.SuspendLayout();
			this.yaPanel3.SuspendLayout();
			this.panelAxisType.SuspendLayout();
			this.tabLabels.SuspendLayout();
			this.panelCustomLabelsProp.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudLabelsGap)).BeginInit();
			this.tabTickmarks.SuspendLayout();
			this.yaPanel1.SuspendLayout();
			this.yaPanelMajorTick.SuspendLayout();
			this.tabCustomAxis.SuspendLayout();
			this.panel2.SuspendLayout();
			this.yaPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			resources.ApplyResources(this.errorProvider1, ResourceLoader.LookupData(27766));
			// 
			// tabControl1
			// 
			this.tabControl1.ActiveFrameColor = System.Drawing.Color.AliceBlue;
			this.tabControl1.Controls.Add(this.tabCommon);
			this.tabControl1.Controls.Add(this.tabLabels);
			this.tabControl1.Controls.Add(this.tabTickmarks);
			this.tabControl1.Controls.Add(this.tabCustomAxis);
			resources.ApplyResources(this.tabControl1, ResourceLoader.LookupData(27743));
			this.tabControl1.InactiveColor = System.Drawing.Color.FromArgb(125, 165, 224);
			this.tabControl1.InactiveFrameColor = System.Drawing.Color.FromArgb(202, 225, 252);
			this.tabControl1.Name = ResourceLoader.LookupData(27743);
			this.tabControl1.OutlineColor = System.Drawing.Color.FromArgb(0, 45, 150);
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.TabFont = new System.Drawing.Font(ResourceLoader.LookupData(27812), 8F);
			this.tabControl1.TextColor = System.Drawing.Color.Black;
			// 
			// tabCommon
			// 
			this.tabCommon.BackColor = System.Drawing.Color.AliceBlue;
			this.tabCommon.Controls.Add(this.yaPanel4);
			this.tabCommon.Controls.Add(this.yaPanel3);
			this.tabCommon.Controls.Add(this.panelAxisType);
			this.tabCommon.Controls.Add(this.comboBoxAxisPos);
			this.tabCommon.Controls.Add(this.cbLabelsAtBottom);
			this.tabCommon.Controls.Add(this.cbDrawAxisInside);
			this.tabCommon.Controls.Add(this.label3);
			this.tabCommon.Controls.Add(this.label2);
			this.tabCommon.Controls.Add(this.cbVisible);
			this.tabCommon.Controls.Add(this.label12);
			this.tabCommon.Controls.Add(this.label13);
			this.tabCommon.Controls.Add(this.comboBoxTickOffset);
			this.tabCommon.Controls.Add(this.comboBoxMin);
			this.tabCommon.Controls.Add(this.comboBoxMax);
			resources.ApplyResources(this.tabCommon, ResourceLoader.LookupData(27782));
			this.tabCommon.Name = ResourceLoader.LookupData(27782);
			// 
			// yaPanel4
			// 
			resources.ApplyResources(this.yaPanel4, ResourceLoader.LookupData(27874));
			this.yaPanel4.BorderColor = System.Drawing.Color.FromArgb(0, 45, 150);
			this.yaPanel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanel4.BorderWidth = 1;
			this.yaPanel4.Controls.Add(this.tbatTitleFont);
			this.yaPanel4.Controls.Add(this.txtTitle);
			this.yaPanel4.EndColor = System.Drawing.Color.FromArgb(3, 56, 147);
			this.yaPanel4.Expandable = false;
			this.yaPanel4.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.yaPanel4.Name = ResourceLoader.LookupData(27874);
			this.yaPanel4.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanel4.StartColor = System.Drawing.Color.FromArgb(89, 135, 214);
			this.yaPanel4.TabStop = false;
			this.yaPanel4.TitleColor = System.Drawing.Color.White;
			this.yaPanel4.TitleFont = new System.Drawing.Font(ResourceLoader.LookupData(27924), 8F);
			// 
			// tbatTitleFont
			// 
			resources.ApplyResources(this.tbatTitleFont, ResourceLoader.LookupData(28026));
			this.tbatTitleFont.IsStyleAvailable = true;
			this.tbatTitleFont.Name = ResourceLoader.LookupData(28026);
			// 
			// txtTitle
			// 
			resources.ApplyResources(this.txtTitle, ResourceLoader.LookupData(28088));
			this.txtTitle.Name = ResourceLoader.LookupData(28088);
			this.txtTitle.TextChanged += new System.EventHandler(this.txtTitle_TextChanged);
			this.txtTitle.Validated += new System.EventHandler(this.txtTitle_Validated);
			// 
			// yaPanel3
			// 
			resources.ApplyResources(this.yaPanel3, ResourceLoader.LookupData(28158));
			this.yaPanel3.BorderColor = System.Drawing.Color.FromArgb(0, 45, 150);
			this.yaPanel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanel3.BorderWidth = 1;
			this.yaPanel3.Controls.Add(this.comboBoxArrowStyle);
			this.yaPanel3.Controls.Add(this.label6);
			this.yaPanel3.Controls.Add(this.tbarAxisLine);
			this.yaPanel3.EndColor = System.Drawing.Color.FromArgb(3, 56, 147);
			this.yaPanel3.Expandable = false;
			this.yaPanel3.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.yaPanel3.Name = ResourceLoader.LookupData(28158);
			this.yaPanel3.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanel3.StartColor = System.Drawing.Color.FromArgb(89, 135, 214);
			this.yaPanel3.TabStop = false;
			this.yaPanel3.TitleColor = System.Drawing.Color.White;
			this.yaPanel3.TitleFont = new System.Drawing.Font(ResourceLoader.LookupData(27924), 8F);
			// 
			// comboBoxArrowStyle
			// 
			resources.ApplyResources(this.comboBoxArrowStyle, ResourceLoader.LookupData(28105));
			this.comboBoxArrowStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxArrowStyle.Name = ResourceLoader.LookupData(28105);
			this.comboBoxArrowStyle.SelectedIndexChanged += new System.EventHandler(this.comboBoxArrowStyle_SelectedIndexChanged);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, ResourceLoader.LookupData(27148));
			this.label6.Name = ResourceLoader.LookupData(27148);
			// 
			// tbarAxisLine
			// 
			resources.ApplyResources(this.tbarAxisLine, ResourceLoader.LookupData(27226));
			this.tbarAxisLine.IsStyleAvailable = true;
			this.tbarAxisLine.Name = ResourceLoader.LookupData(27226);
			// 
			// panelAxisType
			// 
			this.panelAxisType.BorderColor = System.Drawing.Color.FromArgb(0, 45, 150);
			this.panelAxisType.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelAxisType.BorderWidth = 1;
			this.panelAxisType.Controls.Add(this.rbNumeric);
			this.panelAxisType.Controls.Add(this.rbCategories);
			this.panelAxisType.Controls.Add(this.rbLogarithmic);
			this.panelAxisType.EndColor = System.Drawing.Color.FromArgb(3, 56, 147);
			this.panelAxisType.Expandable = false;
			resources.ApplyResources(this.panelAxisType, ResourceLoader.LookupData(27280));
			this.panelAxisType.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelAxisType.Name = ResourceLoader.LookupData(27280);
			this.panelAxisType.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.panelAxisType.StartColor = System.Drawing.Color.FromArgb(89, 135, 214);
			this.panelAxisType.TabStop = false;
			this.panelAxisType.TitleColor = System.Drawing.Color.White;
			this.panelAxisType.TitleFont = new System.Drawing.Font(ResourceLoader.LookupData(27924), 8F);
			// 
			// rbNumeric
			// 
			resources.ApplyResources(this.rbNumeric, ResourceLoader.LookupData(27346));
			this.rbNumeric.Name = ResourceLoader.LookupData(27346);
			this.rbNumeric.CheckedChanged += new System.EventHandler(this.axisType_CheckedChanged);
			this.rbNumeric.Validating += new System.ComponentModel.CancelEventHandler(this.axisType_Validating);
			// 
			// rbCategories
			// 
			resources.ApplyResources(this.rbCategories, ResourceLoader.LookupData(27410));
			this.rbCategories.Name = ResourceLoader.LookupData(27410);
			this.rbCategories.CheckedChanged += new System.EventHandler(this.axisType_CheckedChanged);
			this.rbCategories.Validating += new System.ComponentModel.CancelEventHandler(this.axisType_Validating);
			// 
			// rbLogarithmic
			// 
			resources.ApplyResources(this.rbLogarithmic, ResourceLoader.LookupData(27487));
			this.rbLogarithmic.Name = ResourceLoader.LookupData(27487);
			this.rbLogarithmic.CheckedChanged += new System.EventHandler(this.axisType_CheckedChanged);
			this.rbLogarithmic.Validating += new System.ComponentModel.CancelEventHandler(this.axisType_Validating);
			// 
			// comboBoxAxisPos
			// 
			resources.ApplyResources(this.comboBoxAxisPos, ResourceLoader.LookupData(27543));
			this.comboBoxAxisPos.Items.AddRange(new object[] {
            resources.GetString(ResourceLoader.LookupData(27644))});
			this.comboBoxAxisPos.Name = ResourceLoader.LookupData(27543);
			this.comboBoxAxisPos.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxAxisPos_Validating);
			this.comboBoxAxisPos.Validated += new System.EventHandler(this.field_Validated);
			// 
			// cbLabelsAtBottom
			// 
			resources.ApplyResources(this.cbLabelsAtBottom, ResourceLoader.LookupData(26685));
			this.cbLabelsAtBottom.Name = ResourceLoader.LookupData(26685);
			this.cbLabelsAtBottom.CheckedChanged += new System.EventHandler(this.cbLabelsAtBottom_CheckedChanged);
			// 
			// cbDrawAxisInside
			// 
			resources.ApplyResources(this.cbDrawAxisInside, ResourceLoader.LookupData(26724));
			this.cbDrawAxisInside.Name = ResourceLoader.LookupData(26724);
			this.cbDrawAxisInside.CheckedChanged += new System.EventHandler(this.cbDrawAxisInside_CheckedChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, ResourceLoader.LookupData(26811));
			this.label3.Name = ResourceLoader.LookupData(26811);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, ResourceLoader.LookupData(26864));
			this.label2.Name = ResourceLoader.LookupData(26864);
			// 
			// cbVisible
			// 
			resources.ApplyResources(this.cbVisible, ResourceLoader.LookupData(26827));
			this.cbVisible.Name = ResourceLoader.LookupData(26827);
			this.cbVisible.CheckedChanged += new System.EventHandler(this.cbVisible_CheckedChanged);
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, ResourceLoader.LookupData(26893));
			this.label12.Name = ResourceLoader.LookupData(26893);
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, ResourceLoader.LookupData(26970));
			this.label13.Name = ResourceLoader.LookupData(26970);
			// 
			// comboBoxTickOffset
			// 
			resources.ApplyResources(this.comboBoxTickOffset, ResourceLoader.LookupData(27119));
			this.comboBoxTickOffset.Items.AddRange(new object[] {
            resources.GetString(ResourceLoader.LookupData(26169))});
			this.comboBoxTickOffset.Name = ResourceLoader.LookupData(27119);
			this.comboBoxTickOffset.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxTickOffset_Validating);
			this.comboBoxTickOffset.Validated += new System.EventHandler(this.field_Validated);
			// 
			// comboBoxMin
			// 
			resources.ApplyResources(this.comboBoxMin, ResourceLoader.LookupData(26212));
			this.comboBoxMin.Items.AddRange(new object[] {
            resources.GetString(ResourceLoader.LookupData(26180))});
			this.comboBoxMin.Name = ResourceLoader.LookupData(26212);
			this.comboBoxMin.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxMin_Validating);
			this.comboBoxMin.Validated += new System.EventHandler(this.field_Validated);
			// 
			// comboBoxMax
			// 
			resources.ApplyResources(this.comboBoxMax, ResourceLoader.LookupData(26266));
			this.comboBoxMax.Items.AddRange(new object[] {
            resources.GetString(ResourceLoader.LookupData(26340))});
			this.comboBoxMax.Name = ResourceLoader.LookupData(26266);
			this.comboBoxMax.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxMax_Validating);
			this.comboBoxMax.Validated += new System.EventHandler(this.field_Validated);
			// 
			// tabLabels
			// 
			this.tabLabels.BackColor = System.Drawing.Color.AliceBlue;
			this.tabLabels.Controls.Add(this.label5);
			this.tabLabels.Controls.Add(this.panelCustomLabelsProp);
			this.tabLabels.Controls.Add(this.cbLabelsVisible);
			this.tabLabels.Controls.Add(this.nudLabelsGap);
			this.tabLabels.Controls.Add(this.cbSmartLabels);
			this.tabLabels.Controls.Add(this.label4);
			this.tabLabels.Controls.Add(this.tbarLabelsFont);
			this.tabLabels.Controls.Add(this.checkBoxStaggerLabels);
			resources.ApplyResources(this.tabLabels, ResourceLoader.LookupData(26403));
			this.tabLabels.Name = ResourceLoader.LookupData(26403);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, ResourceLoader.LookupData(26491));
			this.label5.Name = ResourceLoader.LookupData(26491);
			// 
			// panelCustomLabelsProp
			// 
			resources.ApplyResources(this.panelCustomLabelsProp, ResourceLoader.LookupData(26544));
			this.panelCustomLabelsProp.Controls.Add(this.txtLabels);
			this.panelCustomLabelsProp.Controls.Add(this.label10);
			this.panelCustomLabelsProp.Controls.Add(this.label11);
			this.panelCustomLabelsProp.Controls.Add(this.cmbScale);
			this.panelCustomLabelsProp.Controls.Add(this.cbDisplayScaleInTitle);
			this.panelCustomLabelsProp.Controls.Add(this.txtLabelsFormat);
			this.panelCustomLabelsProp.Controls.Add(this.label7);
			this.panelCustomLabelsProp.Name = ResourceLoader.LookupData(26544);
			// 
			// txtLabels
			// 
			this.txtLabels.AcceptsReturn = true;
			resources.ApplyResources(this.txtLabels, ResourceLoader.LookupData(26594));
			this.txtLabels.Name = ResourceLoader.LookupData(26594);
			this.txtLabels.Validated += new System.EventHandler(this.txtLabels_Validated);
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, ResourceLoader.LookupData(25646));
			this.label10.Name = ResourceLoader.LookupData(25646);
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, ResourceLoader.LookupData(25684));
			this.label11.Name = ResourceLoader.LookupData(25684);
			// 
			// cmbScale
			// 
			resources.ApplyResources(this.cmbScale, ResourceLoader.LookupData(25746));
			this.cmbScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbScale.Items.AddRange(new object[] {
            resources.GetString(ResourceLoader.LookupData(25812)),
            resources.GetString(ResourceLoader.LookupData(25872)),
            resources.GetString(ResourceLoader.LookupData(25951)),
            resources.GetString(ResourceLoader.LookupData(25988)),
            resources.GetString(ResourceLoader.LookupData(26067)),
            resources.GetString(ResourceLoader.LookupData(25116)),
            resources.GetString(ResourceLoader.LookupData(25158)),
            resources.GetString(ResourceLoader.LookupData(25224)),
            resources.GetString(ResourceLoader.LookupData(25291)),
            resources.GetString(ResourceLoader.LookupData(25355)),
            resources.GetString(ResourceLoader.LookupData(25526)),
            resources.GetString(ResourceLoader.LookupData(25591)),
            resources.GetString(ResourceLoader.LookupData(24626))});
			this.cmbScale.Name = ResourceLoader.LookupData(25746);
			this.cmbScale.SelectedIndexChanged += new System.EventHandler(this.cmbScale_SelectedIndexChanged);
			// 
			// cbDisplayScaleInTitle
			// 
			resources.ApplyResources(this.cbDisplayScaleInTitle, ResourceLoader.LookupData(24656));
			this.cbDisplayScaleInTitle.Name = ResourceLoader.LookupData(24656);
			this.cbDisplayScaleInTitle.CheckedChanged += new System.EventHandler(this.cbDisplayScaleInTitle_CheckedChanged);
			// 
			// txtLabelsFormat
			// 
			resources.ApplyResources(this.txtLabelsFormat, ResourceLoader.LookupData(24824));
			this.txtLabelsFormat.Name = ResourceLoader.LookupData(24824);
			this.txtLabelsFormat.Validating += new System.ComponentModel.CancelEventHandler(this.txtLabelsFormat_Validating);
			this.txtLabelsFormat.Validated += new System.EventHandler(this.field_Validated);
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, ResourceLoader.LookupData(24839));
			this.label7.Name = ResourceLoader.LookupData(24839);
			// 
			// cbLabelsVisible
			// 
			resources.ApplyResources(this.cbLabelsVisible, ResourceLoader.LookupData(24994));
			this.cbLabelsVisible.Name = ResourceLoader.LookupData(24994);
			this.cbLabelsVisible.CheckedChanged += new System.EventHandler(this.cbLabelsVisible_CheckedChanged);
			// 
			// nudLabelsGap
			// 
			resources.ApplyResources(this.nudLabelsGap, ResourceLoader.LookupData(32310));
			this.nudLabelsGap.Name = ResourceLoader.LookupData(32310);
			this.nudLabelsGap.ValueChanged += new System.EventHandler(this.nudLabelsGap_ValueChanged);
			this.nudLabelsGap.Validated += new System.EventHandler(this.nudLabelsGap_ValueChanged);
			// 
			// cbSmartLabels
			// 
			resources.ApplyResources(this.cbSmartLabels, ResourceLoader.LookupData(32324));
			this.cbSmartLabels.Name = ResourceLoader.LookupData(32324);
			this.cbSmartLabels.CheckedChanged += new System.EventHandler(this.cbSmartLabels_CheckedChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, ResourceLoader.LookupData(32494));
			this.label4.Name = ResourceLoader.LookupData(32494);
			// 
			// tbarLabelsFont
			// 
			resources.ApplyResources(this.tbarLabelsFont, ResourceLoader.LookupData(32527));
			this.tbarLabelsFont.IsStyleAvailable = false;
			this.tbarLabelsFont.Name = ResourceLoader.LookupData(32527);
			// 
			// checkBoxStaggerLabels
			// 
			resources.ApplyResources(this.checkBoxStaggerLabels, ResourceLoader.LookupData(32661));
			this.checkBoxStaggerLabels.Name = ResourceLoader.LookupData(32661);
			this.checkBoxStaggerLabels.CheckedChanged += new System.EventHandler(this.checkBoxStaggerLabels_CheckedChanged);
			// 
			// tabTickmarks
			// 
			this.tabTickmarks.BackColor = System.Drawing.Color.AliceBlue;
			this.tabTickmarks.Controls.Add(this.yaPanel1);
			this.tabTickmarks.Controls.Add(this.yaPanelMajorTick);
			resources.ApplyResources(this.tabTickmarks, ResourceLoader.LookupData(31760));
			this.tabTickmarks.Name = ResourceLoader.LookupData(31760);
			// 
			// yaPanel1
			// 
			resources.ApplyResources(this.yaPanel1, ResourceLoader.LookupData(31927));
			this.yaPanel1.BorderColor = System.Drawing.Color.FromArgb(0, 45, 150);
			this.yaPanel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanel1.BorderWidth = 1;
			this.yaPanel1.Controls.Add(this.majorTickEditor);
			this.yaPanel1.EndColor = System.Drawing.Color.FromArgb(3, 56, 147);
			this.yaPanel1.Expandable = false;
			this.yaPanel1.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.yaPanel1.Name = ResourceLoader.LookupData(31927);
			this.yaPanel1.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanel1.StartColor = System.Drawing.Color.FromArgb(89, 135, 214);
			this.yaPanel1.TabStop = false;
			this.yaPanel1.TitleColor = System.Drawing.Color.White;
			this.yaPanel1.TitleFont = new System.Drawing.Font(ResourceLoader.LookupData(27924), 8F);
			// 
			// majorTickEditor
			// 
			resources.ApplyResources(this.majorTickEditor, ResourceLoader.LookupData(31979));
			this.majorTickEditor.Name = ResourceLoader.LookupData(31979);
			// 
			// yaPanelMajorTick
			// 
			resources.ApplyResources(this.yaPanelMajorTick, ResourceLoader.LookupData(32120));
			this.yaPanelMajorTick.BorderColor = System.Drawing.Color.FromArgb(0, 45, 150);
			this.yaPanelMajorTick.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanelMajorTick.BorderWidth = 1;
			this.yaPanelMajorTick.Controls.Add(this.minorTickEditor);
			this.yaPanelMajorTick.EndColor = System.Drawing.Color.FromArgb(3, 56, 147);
			this.yaPanelMajorTick.Expandable = false;
			this.yaPanelMajorTick.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.yaPanelMajorTick.Name = ResourceLoader.LookupData(32120);
			this.yaPanelMajorTick.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanelMajorTick.StartColor = System.Drawing.Color.FromArgb(89, 135, 214);
			this.yaPanelMajorTick.TabStop = false;
			this.yaPanelMajorTick.TitleColor = System.Drawing.Color.White;
			this.yaPanelMajorTick.TitleFont = new System.Drawing.Font(ResourceLoader.LookupData(27924), 8F);
			// 
			// minorTickEditor
			// 
			resources.ApplyResources(this.minorTickEditor, ResourceLoader.LookupData(32230));
			this.minorTickEditor.Name = ResourceLoader.LookupData(32230);
			// 
			// tabCustomAxis
			// 
			this.tabCustomAxis.BackColor = System.Drawing.Color.AliceBlue;
			this.tabCustomAxis.Controls.Add(this.panel2);
			resources.ApplyResources(this.tabCustomAxis, ResourceLoader.LookupData(31344));
			this.tabCustomAxis.Name = ResourceLoader.LookupData(31344);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.cbCustomAxisDeriveMin);
			this.panel2.Controls.Add(this.cmbParentAxis);
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.cbCustomAxisDeriveMax);
			this.panel2.Controls.Add(this.yaPanel2);
			resources.ApplyResources(this.panel2, ResourceLoader.LookupData(31371));
			this.panel2.Name = ResourceLoader.LookupData(31371);
			// 
			// cbCustomAxisDeriveMin
			// 
			resources.ApplyResources(this.cbCustomAxisDeriveMin, ResourceLoader.LookupData(31488));
			this.cbCustomAxisDeriveMin.Name = ResourceLoader.LookupData(31488);
			this.cbCustomAxisDeriveMin.CheckedChanged += new System.EventHandler(this.cbCustomAxisDeriveMin_CheckedChanged);
			// 
			// cmbParentAxis
			// 
			resources.ApplyResources(this.cmbParentAxis, ResourceLoader.LookupData(31618));
			this.cmbParentAxis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbParentAxis.Items.AddRange(new object[] {
            resources.GetString(ResourceLoader.LookupData(31690)),
            resources.GetString(ResourceLoader.LookupData(30834)),
            resources.GetString(ResourceLoader.LookupData(30864))});
			this.cmbParentAxis.Name = ResourceLoader.LookupData(31618);
			this.cmbParentAxis.SelectedIndexChanged += new System.EventHandler(this.cmbParentAxis_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, ResourceLoader.LookupData(30999));
			this.label1.Name = ResourceLoader.LookupData(30999);
			// 
			// cbCustomAxisDeriveMax
			// 
			resources.ApplyResources(this.cbCustomAxisDeriveMax, ResourceLoader.LookupData(31155));
			this.cbCustomAxisDeriveMax.Name = ResourceLoader.LookupData(31155);
			this.cbCustomAxisDeriveMax.CheckedChanged += new System.EventHandler(this.cbCustomAxisDeriveMax_CheckedChanged);
			// 
			// yaPanel2
			// 
			this.yaPanel2.BorderColor = System.Drawing.Color.FromArgb(0, 45, 150);
			this.yaPanel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanel2.BorderWidth = 1;
			this.yaPanel2.Controls.Add(this.cmbCustomAxisLocation);
			this.yaPanel2.Controls.Add(this.cmbCustomAxisLength);
			this.yaPanel2.Controls.Add(this.label8);
			this.yaPanel2.Controls.Add(this.label9);
			this.yaPanel2.EndColor = System.Drawing.Color.FromArgb(3, 56, 147);
			this.yaPanel2.Expandable = false;
			resources.ApplyResources(this.yaPanel2, ResourceLoader.LookupData(31195));
			this.yaPanel2.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.yaPanel2.Name = ResourceLoader.LookupData(31195);
			this.yaPanel2.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanel2.StartColor = System.Drawing.Color.FromArgb(89, 135, 214);
			this.yaPanel2.TabStop = false;
			this.yaPanel2.TitleColor = System.Drawing.Color.White;
			this.yaPanel2.TitleFont = new System.Drawing.Font(ResourceLoader.LookupData(27924), 8F);
			// 
			// cmbCustomAxisLocation
			// 
			resources.ApplyResources(this.cmbCustomAxisLocation, ResourceLoader.LookupData(30392));
			this.cmbCustomAxisLocation.Items.AddRange(new object[] {
            resources.GetString(ResourceLoader.LookupData(30446))});
			this.cmbCustomAxisLocation.Name = ResourceLoader.LookupData(30392);
			this.cmbCustomAxisLocation.Validating += new System.ComponentModel.CancelEventHandler(this.cmbCustomAxisLocation_Validating);
			// 
			// cmbCustomAxisLength
			// 
			resources.ApplyResources(this.cmbCustomAxisLength, ResourceLoader.LookupData(30545));
			this.cmbCustomAxisLength.Items.AddRange(new object[] {
            resources.GetString(ResourceLoader.LookupData(30605))});
			this.cmbCustomAxisLength.Name = ResourceLoader.LookupData(30545);
			this.cmbCustomAxisLength.Validating += new System.ComponentModel.CancelEventHandler(this.cmbCustomAxisLength_Validating);
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, ResourceLoader.LookupData(29715));
			this.label8.Name = ResourceLoader.LookupData(29715);
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, ResourceLoader.LookupData(29767));
			this.label9.Name = ResourceLoader.LookupData(29767);
			// 
			// AxisEditor
			// 
			resources.ApplyResources(this, ResourceLoader.LookupData(29916));
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.tabControl1);
			this.Name = ResourceLoader.LookupData(30014);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.tabControl1.ResumeLayout(false);
			this.tabCommon.ResumeLayout(false);
			this.tabCommon.PerformLayout();
			this.yaPanel4.ResumeLayout(false);
			this.yaPanel4.PerformLayout();
			this.yaPanel3.ResumeLayout(false);
			this.panelAxisType.ResumeLayout(false);
			this.panelAxisType.PerformLayout();
			this.tabLabels.ResumeLayout(false);
			this.tabLabels.PerformLayout();
			this.panelCustomLabelsProp.ResumeLayout(false);
			this.panelCustomLabelsProp.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudLabelsGap)).EndInit();
			this.tabTickmarks.ResumeLayout(false);
			this.yaPanel1.ResumeLayout(false);
			this.yaPanelMajorTick.ResumeLayout(false);
			this.tabCustomAxis.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.yaPanel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Reads the text box, not the axis.
		/// </summary>
		public string Title
		{
			get
			{
				return txtTitle.Text;
			}
		}

		#region Editor Members

		/// <summary>
		/// Null when the last selection was not an AxisBase.
		/// </summary>
		public AxisBase CurrentItem
		{
			get
			{
				return _currentAxis;
			}
		}

		#region Title controls event handlers
		private void txtTitle_Validated(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
			{
				return;
			}
			// Besides storing the title, this refreshes the item's name in the collection list.
			// txtTitle_TextChanged already stores the title on each keystroke.
			_currentAxis.Title = txtTitle.Text;
			// collMgr is used without a check, so the host must set CollMgr before a title is
			// edited.
			collMgr.UpdateItemName(_currentAxis);
		}

		private void cbVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
			{
				return;
			}
			// The cast relies on this handler being wired only to a CheckBox.
			_currentAxis.Visible = (sender as CheckBox).Checked;
		}

		private void cbDisplayScaleInTitle_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
			{
				return;
			}
			_currentAxis.DisplayScale = (sender as CheckBox).Checked;
		}

		private void cmbScale_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
			{
				return;
			}

			// A scale of 1 is used when nothing is selected and the text is blank. Typed text goes
			// through double.Parse and throws on invalid input.
			double newScale = 1;
			if (cmbScale.SelectedIndex >= 0)
			{
				NamedValue bs = cmbScale.Items[cmbScale.SelectedIndex] as NamedValue;
				// The stored exponent is turned back into the scale; for example, Power -3 gives
				// 0.001.
				newScale = Math.Pow(10, bs.Power);
			}
			else
			{
				if (cmbScale.Text.Trim() != string.Empty)
					newScale = double.Parse(cmbScale.Text);
			}
			_currentAxis.Scale = newScale;
		}

		private void axisType_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void axisType_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
			{
				return;
			}

			// All three radio buttons are cleared first, so an error left from an earlier type
			// choice does not stay on another button.
			errorProvider1.SetError(rbCategories, string.Empty);
			errorProvider1.SetError(rbNumeric, string.Empty);
			errorProvider1.SetError(rbLogarithmic, string.Empty);

			// Any sender other than the categories or numeric button is taken as logarithmic.
			AxisType at = sender == rbCategories ? AxisType.Categories : sender == rbNumeric ? AxisType.Numerical : AxisType.Logarithmic;
			// The axis may reject a type. The message is then shown on the radio button that was
			// clicked, and the axis keeps its previous type.
			try
			{
				_currentAxis.AxisType = at;
			}
			catch(Exception ex)
			{
				errorProvider1.SetError(sender as Control, ex.Message);
			}
		}
		
		private void txtTitle_TextChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
				return;
			// Stores the title on each keystroke; the name in the collection list is refreshed
			// only in txtTitle_Validated.
			_currentAxis.Title = txtTitle.Text;
		}

		/// <summary>
		/// Determines whether the axis labels are drawn inside the chart.
		/// </summary>
		private void cbDrawAxisInside_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
				return;
			_currentAxis.LabelsInside = (sender as CheckBox).Checked;
		}

		/// <summary>
		/// Determines whether the axis labels are displayed at the bottom of the graph area.
		/// </summary>
		private void cbLabelsAtBottom_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
				return;
			_currentAxis.LabelsAtBottom = (sender as CheckBox).Checked;
		}

		private void comboBoxArrowStyle_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Unlike most handlers here, this one also returns when no axis is attached.
			if (_isSelectionChanging || _currentAxis == null)
			{
				return;
			}
			// Unwraps the TypedItem added in the constructor to get the ArrowType value back.
			UiHelpers.TypedItem at = (UiHelpers.TypedItem)comboBoxArrowStyle.SelectedItem;
			_currentAxis.Arrow = (ArrowType)at.Value;
		}
		#endregion

		#region Custom labels
		private void txtLabels_Validated(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
				return;
			// Replaces the whole label list. Each line of the box becomes one label, including
			// empty lines.
			_currentAxis.Labels.Clear();		
			// For example, A, CRLF, B, CRLF becomes A, newline, B, newline, and splitting gives
			// the labels A, B and an empty last label.
			_currentAxis.Labels.AddRange(this.txtLabels.Text.Replace(CRLF, "\n").Split('\n'));
		}
		#endregion

		#region other member labels
		private void cbLabelsVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
				return;
			_currentAxis.LabelsVisible = cbLabelsVisible.Checked;
		}

		/// <summary>
		/// This handler is wired to both ValueChanged and Validated, so a value typed into the box
		/// is stored even without a value change event.
		/// </summary>
		private void nudLabelsGap_ValueChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
				return;
			// The int cast truncates toward zero, so a value of 2.7 is stored as 2.
			_currentAxis.LabelsGap = (int)nudLabelsGap.Value;
		}

		private void txtLabelsFormat_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_isSelectionChanging)
				return;
			// A rejected format cancels validation and keeps focus in the box until the text is
			// accepted.
			try
			{
				// The axis setter decides whether the format is valid, and its exception message
				// becomes the error text; field_Validated clears that error once the text is
				// accepted.
				this._currentAxis.LabelFormat = txtLabelsFormat.Text;
			}
			catch(Exception ex)
			{
				errorProvider1.SetError(sender as Control, ex.Message);
				e.Cancel = true;
			}
		}

		private void cbSmartLabels_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
				return;

			_currentAxis.SmartLabels = (sender as CheckBox).Checked;
			// Smart labels and the custom scale, format and label settings exclude each other, so
			// the panel holding the latter is disabled while smart labels are on.
			panelCustomLabelsProp.Enabled = !_currentAxis.SmartLabels;
		}
		#endregion

		#region common properties
		/// <summary>
		/// Clears any parse error once the field has passed validation.
		/// </summary>
		private void field_Validated(object sender, System.EventArgs e)
		{	
			// Not guarded by _isSelectionChanging, since clearing an error indicator never touches
			// the axis.
			this.errorProvider1.SetError(sender as Control, string.Empty);
		}

		private void comboBoxAxisPos_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_isSelectionChanging)
				return;	
			// val is written to the axis only when validation succeeds.
			double val = 0.0;
			if (validateDoubleValue(sender as Control, e, ref val))
			{
				_currentAxis.Position = val;
			}
		}

		private void comboBoxTickOffset_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_isSelectionChanging)
				return;	
			double val = 0.0;
			if (validateDoubleValue(sender as Control, e, ref val))
			{
				_currentAxis.TickOffset = val;
			}
		}
		
		/// <summary>
		/// The loop runs once and only gives a single exit point through break. A selected list
		/// item always yields NaN. Typed text is parsed and written back in normalized form, for
		/// example "1.50" becomes "1.5" under the current culture. On a parse failure the event is
		/// cancelled, which keeps focus on the control, and the error is shown.
		/// </summary>
		private bool validateDoubleValue(Control sender, System.ComponentModel.CancelEventArgs e, ref double value)
		{
			while (true)
			{
				// Each numeric combo in this editor holds a single designer list item, so a
				// selected item always means that entry and maps to NaN.
				if (sender is ComboBox && ((ComboBox)sender).SelectedIndex >= 0)
				{
					value = double.NaN;
					break;
				}
				// sender is null only when the caller's sender was not a Control, since callers
				// pass it with an as cast.
				if (sender == null)
				{
					return false;
				}
				try
				{
					value = double.Parse(sender.Text);
					sender.Text = value.ToString();
				}
				catch (Exception exc)
				{
					e.Cancel = true;
					errorProvider1.SetError(sender, exc.Message);
					return false;				
				}
				break;
			}
			return true;
		}

		private void comboBoxMin_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_isSelectionChanging)
				return;	
			double val = 0.0;
			if (validateDoubleValue(sender as Control, e, ref val))
			{
				// A NaN from the list item is stored in Min unchanged.
				_currentAxis.Min = val;
			}
		}

		private void comboBoxMax_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_isSelectionChanging)
				return;	
			double val = 0.0;
			if (validateDoubleValue(sender as Control, e, ref val))
			{
				_currentAxis.Max = val;
			}
		}

		private void checkBoxStaggerLabels_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
				return;
			_currentAxis.StaggerLabels = (sender as CheckBox).Checked;
		}
		#endregion

		#region custom axis props
		/// <summary>
		/// The cast to CustomAxis holds because the custom-axis tab exists only while a CustomAxis
		/// is attached. The PARENTAXIS_NONE entry is a string, so the as Axis cast yields null and
		/// clears the parent.
		/// </summary>
		private void cmbParentAxis_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
				return;
			
		    ((CustomAxis)_currentAxis).Parent = cmbParentAxis.SelectedItem as Axis;
		}

		private void cbCustomAxisDeriveMin_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
				return;
			((CustomAxis)_currentAxis).MinDerived = cbCustomAxisDeriveMin.Checked;
		}

		private void cbCustomAxisDeriveMax_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_isSelectionChanging)
				return;
			((CustomAxis)_currentAxis).MaxDerived = cbCustomAxisDeriveMax.Checked;
		}

		/// <summary>
		/// Location and length follow the same NaN convention as the common numeric combos, through
		/// validateDoubleValue.
		/// </summary>
		private void cmbCustomAxisLocation_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_isSelectionChanging)
				return;
			
			double val = 0.0;
			if (validateDoubleValue(sender as Control, e, ref val))
			{
				((CustomAxis)_currentAxis).PlacementLocation = val;
			}
		}

		private void cmbCustomAxisLength_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_isSelectionChanging)
				return;
			
			double val = 0.0;
			if (validateDoubleValue(sender as Control, e, ref val))
			{				
				((CustomAxis)_currentAxis).PlacementLength = val;
			}
		}
		#endregion
		#endregion

		#region IDesignerHost2 Members

		/// <summary>
		/// The remaining host members are no-ops. This editor only reacts to selection changes and
		/// keeps the collection manager for name updates.
		/// </summary>
		public bool ActivateItem(ArrayList parentCollection)
		{
			return false;
		}

		public ChartDesignerForm Form
		{
			set
			{				
			}
		}

		public GrapeCity.ActiveReports.Chart.Win.SharpGraph Control
		{
			set
			{
			}
		}

		public CollectionEditor CollMgr
		{
			set
			{
				collMgr = value;
			}
		}

		public void OnCollectionChange(CollectionType type)
		{			
		}

		/// <summary>
		/// Any selection that is not an AxisBase, including null, attaches null and disables the
		/// editor.
		/// </summary>
		public void OnSelectionChange(object selectedItem)
		{
			attach(selectedItem as AxisBase);
		}

		public void OnItemAddEvent(out object newItem)
		{
			// No item is created; the out value is null.
			newItem = null;
		}

		#endregion
		/// <summary>
		/// A minimal context that carries only Instance, the axis that standard values are asked
		/// for. It has no container, property descriptor or services.
		/// </summary>
		internal sealed class MyTypeDescriptorContext : ITypeDescriptorContext, IServiceProvider
		{
			private object instance;

			/// <summary>
			/// Allows every change and notifies nothing.
			/// </summary>
			public bool OnComponentChanging()
			{
				return true;
			}

			public void OnComponentChanged()
			{
			}

			public IContainer Container
			{
				get
				{
					return null;
				}
			}

			public object Instance
			{
				get
				{
					return this.instance;
				}
				set
				{
					this.instance = value;
				}
			}

			public PropertyDescriptor PropertyDescriptor
			{
				get
				{
					return null;
				}
			}

			/// <summary>
			/// Returns null for every service type, so a converter asking this context for services
			/// gets none.
			/// </summary>
			public object GetService(System.Type serviceType)
			{
				return null;
			}
		}
	}
}
