/*
 * A WinForms pane that edits one chart axis at a time in the chart designer. OnSelectionChange
 * passes the selected item to attach, which fills every control from the axis while
 * _isSelectionChanging is set, so the change handlers return early instead of writing back. After
 * that, each control's CheckedChanged, SelectedIndexChanged, Validating or Validated handler
 * writes its value straight to _currentAxis. Numeric combo boxes go through validateDoubleValue,
 * where picking the list entry means NaN. Setter errors appear on errorProvider1. The custom-axis
 * tab is shown only when the axis is a CustomAxis, and CollMgr must be set before a title edit is
 * validated.
 */
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;
using ArrowType = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.ArrowType;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
	/// <summary>

	/// Summary description for AxisEditor.

	/// </summary>

	internal class AxisEditor	:
		UserControl ,
		Internal2.IDesignerItemHost
	{
		/// <summary>
		/// Largest power of ten offered in the scale list; the constructor builds one entry per
		/// exponent from -12 to 12, 25 in all.
		/// </summary>
		private const int MAX_SCALE_POW = 12;

		/// <summary>
		/// Separator used when attach joins the axis labels into the multi-line text box.
		/// </summary>
		private const string CRLF = "\r\n";

		/// <summary>
		/// Shown in the parent-axis list in place of a null value from the type converter; since it
		/// is a string, selecting it sets the parent to null.
		/// </summary>
		private const string PARENTAXIS_NONE = "(none)";

		#region Fields

		private Controls.TabControlEx tabControl1;

		private System.Windows.Forms.TabPage tabCommon;

		private System.Windows.Forms.Label label2;

		private System.Windows.Forms.Label label3;

		private System.Windows.Forms.Label label5;

		private System.Windows.Forms.CheckBox cbVisible;

		private ToolBarLineStyle tbarAxisLine;

		private System.Windows.Forms.RadioButton rbNumeric;

		private System.Windows.Forms.RadioButton rbCategories;

		private System.Windows.Forms.TabPage tabLabels;

		private Controls.FlatNumericUpDown nudLabelsGap;

		private Controls.FlatTextBox txtLabels;

		private ToolBarFont tbarLabelsFont;

		private Controls.FlatTextBox txtLabelsFormat;

		private System.Windows.Forms.CheckBox cbLabelsVisible;

		private System.Windows.Forms.TabPage tabTickmarks;

		private ToolBarFont tbatTitleFont;
		
		private Controls.FlatTextBox txtTitle;

		private System.Windows.Forms.TabPage tabCustomAxis;

		private System.Windows.Forms.Panel panel2;

		private System.Windows.Forms.Label label1;

		private System.Windows.Forms.Label label8;

		private System.Windows.Forms.Label label9;

		private Controls.FlatComboBox cmbParentAxis;

		private System.Windows.Forms.CheckBox cbCustomAxisDeriveMin;

		private System.Windows.Forms.CheckBox cbCustomAxisDeriveMax;

		private AxisTickEditor minorTickEditor;

		private System.Windows.Forms.Label label6;

		private Controls.FlatComboBox comboBoxArrowStyle;

		private System.Windows.Forms.RadioButton rbLogarithmic;

		private System.Windows.Forms.CheckBox cbSmartLabels;

		private AxisTickEditor majorTickEditor;

		private System.Windows.Forms.ErrorProvider errorProvider1;
		
		private System.Windows.Forms.Label label7;
		
		private System.Windows.Forms.Label label10;
		
		private Controls.FlatComboBox cmbScale;
		
		private System.Windows.Forms.CheckBox cbDisplayScaleInTitle;

		private System.Windows.Forms.Label label11;

		private System.Windows.Forms.CheckBox cbDrawAxisInside;

		private System.Windows.Forms.Label label4;

		private System.Windows.Forms.Panel panelCustomLabelsProp;

		private System.Windows.Forms.Label label12;

		private Controls.FlatComboBox comboBoxAxisPos;

		private System.Windows.Forms.Label label13;

		private Controls.FlatComboBox comboBoxTickOffset;

		private Controls.FlatComboBox comboBoxMin;

		private Controls.FlatComboBox comboBoxMax;

		private System.Windows.Forms.CheckBox checkBoxStaggerLabels;

		private Controls.YaPanel panelAxisType;

		private Controls.YaPanel yaPanelMajorTick;

        private Controls.YaPanel yaPanel2;

		private Controls.FlatComboBox cmbCustomAxisLength;

		private Controls.FlatComboBox cmbCustomAxisLocation;

        private Controls.YaPanel yaPanel1;

        private Controls.YaPanel yaPanel3;

        private Controls.YaPanel yaPanel4;

		private System.Windows.Forms.CheckBox cbLabelsAtBottom;

		/// <summary>

		/// Required designer variable.

		/// </summary>

		private System.ComponentModel.IContainer components;

		#endregion Fields

		#region Properties

		/// <summary>
		/// Returns the text box contents rather than the axis property; txtTitle_TextChanged keeps
		/// both equal after each edit.
		/// </summary>
		public string Title
		{
			get { return txtTitle.Text; }
		}

		#endregion Properties

		#region Ctor

		/// <summary>
		/// LocalizeComponent must run after InitializeComponent, because it writes to controls that
		/// InitializeComponent creates.
		/// </summary>
		public AxisEditor()
		{
			//initialize all resources

			InitializeComponent();

			//build the localized text for all controls

			LocalizeComponent();

			//assign data for controls

			//

			//the scale combobox

			this.cmbScale.Sorted = false;
			// Clearing removes the resource items that InitializeComponent added, so every item is
			// an EnumValueInfo; attach and cmbScale_SelectedIndexChanged cast to that type.
			this.cmbScale.Items.Clear();
			// Sorting is off, so index i holds exponent i - 12: index 0 is 1e-12, index 12 is 1
			// and index 24 is 1e12.
			for( int pow = -MAX_SCALE_POW; pow <= MAX_SCALE_POW; pow++ )
			{
				// The plain number is built from the positive power and, for negative exponents,
				// turned into a fraction by the character reversal below.
				double d = Math.Pow( 10, Math.Abs( pow ) );
				string n = d.ToString( "#,#.0" );
				if( pow < 0 )
				{
					// For pow = -2, d is 100 and n is "100.0". Reversed, it reads "0.001". Keeping
					// characters 0 and 1 and then everything from index 3 drops one zero, giving
					// "0.01".
					char[] c = n.ToCharArray();
					System.Array.Reverse( c );
					System.Text.StringBuilder sb = new System.Text.StringBuilder( c.Length );
					sb.Append( c, 0, 2 );
					sb.Append( c, 3, c.Length - 3 );
					n = sb.ToString();
				}
				// Puts the exponent form in front of the plain number. For pow = -2 this gives
				// "1e-02   0.01". EnumValueInfo keeps pow, and the scale is always recomputed as
				// 10^pow, so the text is only for display.
				n = Math.Pow( 10, pow ).ToString( "0.#e+00" ) + "   " + n;
				cmbScale.Items.Add( new EnumValueInfo( n, pow ) );
			}

			//the parent axis combobox

			cmbParentAxis.Items.Clear();
			
			//the arrow style combobox

			comboBoxArrowStyle.Items.Clear();
			// Only these three arrow types are offered. Each is wrapped so that its name is shown
			// localized.
			ArrowType[] values = new ArrowType[]{ ArrowType.None, ArrowType.Triangle, ArrowType.Lines };
			foreach( ArrowType value in values )
				comboBoxArrowStyle.Items.Add( new GridSelection.ChartCollectionHelper.LocalizableListItem( value, typeof( ArrowType ) ) );
		}

		#endregion Ctor

		#region Helpers

		/// <summary>
		/// Sets the display text of panels, labels, radio buttons, check boxes and tab pages from
		/// ResourceStrings, replacing the text applied from the form resources.
		/// </summary>
		private void LocalizeComponent()
		{
			//panels

			this.yaPanel1.Text = ResourceStrings.AxisEditor_Title_General;
			this.yaPanel2.Text = ResourceStrings.AxisEditor_Title_Placement;
			this.yaPanel3.Text = ResourceStrings.AxisEditor_Title_Line;			
			this.yaPanel4.Text = ResourceStrings.AxisEditor_Title_Title;

			//labels

			// common tab

			this.label1.Text = ResourceStrings.AxisEditor_Min;
			this.label2.Text = ResourceStrings.AxisEditor_Max;
			this.label3.Text = ResourceStrings.AxisEditor_Position;
			this.label4.Text = ResourceStrings.AxisEditor_TickOffset;
			this.label5.Text = ResourceStrings.AxisEditor_Title_Text;
			this.label6.Text = ResourceStrings.AxisEditor_Arrow;
			this.label7.Text = ResourceStrings.AxisEditor_Format;
			this.label8.Text = ResourceStrings.AxisEditor_Location;
			this.label9.Text = ResourceStrings.AxisEditor_Length;
			this.label10.Text = ResourceStrings.AxisEditor_AxisScale;
			this.label11.Text = ResourceStrings.AxisEditor_CustLabels;
			this.label12.Text = ResourceStrings.AxisEditor_GapInPixels;
			this.label13.Text = ResourceStrings.AxisEditor_StaggerLabels;

			//radio buttons

			this.rbNumeric.Text     = ResourceStrings.AxisEditor_NumericAxis;
			this.rbCategories.Text  = ResourceStrings.AxisEditor_CategoryAxis;
			this.rbLogarithmic.Text = ResourceStrings.AxisEditor_LogarithmicAxis;

			//panels
			
			this.panelAxisType.Text = ResourceStrings.AxisEditor_Type;

			//checkboxes

			this.cbLabelsAtBottom.Text = ResourceStrings.AxisEditor_AlwaysAtBottom;
			this.cbDrawAxisInside.Text = ResourceStrings.AxisEditor_DrawAxisInside;
			this.cbVisible.Text        = ResourceStrings.AxisEditor_Visible;

			// tabpages

			this.tabCommon.Text      = ResourceStrings.AxisEditor_TabLine;
			this.cbDisplayScaleInTitle.Text    = ResourceStrings.AxisEditor_IncludeUnitsInLabel;
			this.cbLabelsVisible.Text  = ResourceStrings.AxisEditor_Show;
			this.cbSmartLabels.Text    = ResourceStrings.AxisEditor_SmartLabels;
			this.checkBoxStaggerLabels.Text = ResourceStrings.AxisEditor_StaggerLabels;
			this.tabLabels.Text      = ResourceStrings.AxisEditor_TabLabels;
			this.yaPanelMajorTick.Text = ResourceStrings.AxisEditor_MajorEditorTitle;
			this.tabTickmarks.Text   = ResourceStrings.AxisEditor_TabTickmarks;
			this.cbCustomAxisDeriveMin.Text              = ResourceStrings.AxisEditor_DeriveMinimum;
			this.cbCustomAxisDeriveMax.Text              = ResourceStrings.AxisEditor_DeriveMaximum;
			this.tabCustomAxis.Text  = ResourceStrings.AxisEditor_TabCustomAxis;
		}
		
		/// <summary>
		/// Besides disposing the designer container, drops the references to the edited axis and
		/// the collection editor.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				this._currentAxis = null;
				this.collMgr = null;
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The first list entry in these combo boxes stands for NaN in both directions. NaN is
		/// shown by selecting index 0 and copying its text, and validateDoubleValue turns any
		/// selected entry back into NaN. Other values are written as their plain ToString text.
		/// </summary>
		private void displayValueToCombo( double value, ComboBox comboBox )
		{
			if( double.IsNaN( value ) )
			{
				comboBox.SelectedIndex = 0;
				comboBox.Text = comboBox.SelectedItem.ToString();
			}
			else
				comboBox.Text = value.ToString();
		}

		/// <summary>
		/// Set through CollMgr; txtTitle_Validated uses it to refresh the axis name in the
		/// collection list.
		/// </summary>
		private CollectionEditor collMgr = null;

		/// <summary>
		/// The axis that every handler writes to; null when nothing or a non-axis item is selected.
		/// </summary>
		AxisBase _currentAxis;

		/// <summary>
		/// True while attach copies axis values into the controls, so the change handlers it
		/// triggers return without touching the axis.
		/// </summary>
		private bool _isSelectionChanging;

		/// <summary>
		/// Loads the given axis into every control. A null axis disables the whole pane and
		/// detaches the line and label-font toolbars.
		/// </summary>
		private void attach( AxisBase axis )
		{
			this._isSelectionChanging = true;
			this._currentAxis = axis;
			this.Enabled = axis != null;
			if( axis == null )
			{
				tbarAxisLine.AttachObject( null );
				tbarLabelsFont.InitFrom( (FontInfo)null );
				return;
			}

			cbVisible.Checked    = axis.Visible;
			( axis.AxisType == AxisType.Categorical ? rbCategories : ( axis.AxisType == AxisType.Numerical ? rbNumeric : rbLogarithmic ) ).Checked = true;
			// The item is newly built, so the combo box finds the match by the equality
			// LocalizableListItem defines for the same arrow value and type.
			this.comboBoxArrowStyle.SelectedItem = new GridSelection.ChartCollectionHelper.LocalizableListItem( axis.Arrow, typeof( ArrowType ) );
			this.cbDrawAxisInside.Checked = axis.LabelsInside;
			this.cbLabelsAtBottom.Checked = axis.LabelsAtBottom;
			this.cbDisplayScaleInTitle.Checked = axis.DisplayScale;
			txtTitle.Text        = axis.Title;
			tbatTitleFont.InitFrom( axis.TitleFont );
			tbarLabelsFont.InitFrom( axis.LabelFont );
			txtLabelsFormat.Text = axis.LabelFormat;
			tbarAxisLine.AttachObject( axis.Line );
			cbLabelsVisible.Checked    = axis.LabelsVisible;
			this.checkBoxStaggerLabels.Checked = axis.StaggerLabels;
			cbSmartLabels.Checked      = axis.SmartLabels;
			nudLabelsGap.Value         = axis.LabelsGap;
			majorTickEditor.InitFromTickInfo( axis.MajorTick );
			minorTickEditor.InitFromTickInfo( axis.MinorTick );
			this.displayValueToCombo( axis.Min, this.comboBoxMin );
			this.displayValueToCombo( axis.Max, this.comboBoxMax );
			this.displayValueToCombo( axis.Position, this.comboBoxAxisPos );
			this.displayValueToCombo( axis.TickOffset, this.comboBoxTickOffset );

			//deal with scale combobox specially

			int selectedIndex = -1;
			// Searches from the last entry down and stops at the first exact match of Scale with
			// 10^pow. If no entry matches, the raw scale is written as the combo text.
			for( int i = cmbScale.Items.Count; ( --i ) >= 0 && selectedIndex < 0; )
			{
				EnumValueInfo item = cmbScale.Items[ i ] as EnumValueInfo;
				if( axis.Scale == Math.Pow( 10, item.Value ) )
				{
					selectedIndex = i;
				}
			}
			if( selectedIndex < 0 )
			{
				cmbScale.Text = axis.Scale.ToString();
			}
			else
			{
				cmbScale.SelectedIndex = selectedIndex;
			}

			// Each label is prefixed with CRLF and the leading one is cut afterwards. For labels
			// "A" and "B", the builder holds "\r\nA\r\nB" and the box gets "A\r\nB"; an empty list
			// gives an empty box.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach( string s in axis.Labels )
			{
				sb.Append( CRLF );
				sb.Append( s );
			}
			if( sb.Length > 0 )
			{
				txtLabels.Text = sb.ToString( CRLF.Length, sb.Length - CRLF.Length );
			}
			else
			{
				txtLabels.Text = string.Empty;
			}

			// should we display the custom axis tab?

			CustomAxis ca = axis as CustomAxis;
			// Only custom axes have placement, derived-range and parent settings, so their tab is
			// added if missing and removed otherwise.
			if( ca != null )
			{
				this.cbCustomAxisDeriveMin.Checked = ca.MinDerived;
				this.cbCustomAxisDeriveMax.Checked = ca.MaxDerived;

				this.displayValueToCombo( ca.PlacementLength, this.cmbCustomAxisLength );
				this.displayValueToCombo( ca.PlacementLocation, this.cmbCustomAxisLocation );

				this.cmbParentAxis.Items.Clear();
				// The parent choices come from the type converter of Axis. The context gives it
				// the custom axis being edited as Instance, and null choices are listed as the
				// "(none)" string.
				TypeConverter converter = TypeDescriptor.GetConverter( typeof( Axis ) );
				MyTypeDescriptorContext m = new MyTypeDescriptorContext();
				m.Instance = ca;
				foreach( AxisBase ax in converter.GetStandardValues( m ) )
					if( ax != null )
						cmbParentAxis.Items.Add( ax );
					else
						cmbParentAxis.Items.Add( PARENTAXIS_NONE );
				cmbParentAxis.SelectedItem = ca.Parent;

				if( !tabControl1.TabPages.Contains( this.tabCustomAxis ) ) 
					tabControl1.TabPages.Add( this.tabCustomAxis );

			}
			else
			{
				// Index 0 is selected again because the removed tab may have been the active one.
				this.tabControl1.TabPages.Remove( this.tabCustomAxis );
				this.tabControl1.SelectedIndex = 0;
			}

			this._isSelectionChanging = false;
		}

		#endregion Helpers

		#region Designer generated code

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
			this.majorTickEditor = new GrapeCity.ActiveReports.Chart.Win.Designer.AxisTickEditor();
			this.yaPanelMajorTick = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.minorTickEditor = new GrapeCity.ActiveReports.Chart.Win.Designer.AxisTickEditor();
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
			resources.ApplyResources(this.errorProvider1, "errorProvider1");
			// 
			// tabControl1
			// 
			this.tabControl1.ActiveFrameColor = System.Drawing.Color.AliceBlue;
			this.tabControl1.Controls.Add(this.tabCommon);
			this.tabControl1.Controls.Add(this.tabLabels);
			this.tabControl1.Controls.Add(this.tabTickmarks);
			this.tabControl1.Controls.Add(this.tabCustomAxis);
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.InactiveColor = System.Drawing.Color.FromArgb(((int)(((byte)(125)))), ((int)(((byte)(165)))), ((int)(((byte)(224)))));
			this.tabControl1.InactiveFrameColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(225)))), ((int)(((byte)(252)))));
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.OutlineColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
			this.tabControl1.SelectedIndex = 0;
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
			resources.ApplyResources(this.tabCommon, "tabCommon");
			this.tabCommon.Name = "tabCommon";
			// 
			// yaPanel4
			// 
			resources.ApplyResources(this.yaPanel4, "yaPanel4");
			this.yaPanel4.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
			this.yaPanel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanel4.BorderWidth = 1;
			this.yaPanel4.Controls.Add(this.tbatTitleFont);
			this.yaPanel4.Controls.Add(this.txtTitle);
			this.yaPanel4.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.yaPanel4.Expandable = false;
			this.yaPanel4.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.yaPanel4.Name = "yaPanel4";
			this.yaPanel4.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanel4.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.yaPanel4.TabStop = false;
			this.yaPanel4.TitleColor = System.Drawing.Color.White;
			// 
			// tbatTitleFont
			// 
			resources.ApplyResources(this.tbatTitleFont, "tbatTitleFont");
			this.tbatTitleFont.IsStyleAvailable = true;
			this.tbatTitleFont.Name = "tbatTitleFont";
			// 
			// txtTitle
			// 
			resources.ApplyResources(this.txtTitle, "txtTitle");
			this.txtTitle.Name = "txtTitle";
			this.txtTitle.TextChanged += new System.EventHandler(this.txtTitle_TextChanged);
			this.txtTitle.Validated += new System.EventHandler(this.txtTitle_Validated);
			// 
			// yaPanel3
			// 
			resources.ApplyResources(this.yaPanel3, "yaPanel3");
			this.yaPanel3.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
			this.yaPanel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanel3.BorderWidth = 1;
			this.yaPanel3.Controls.Add(this.comboBoxArrowStyle);
			this.yaPanel3.Controls.Add(this.label6);
			this.yaPanel3.Controls.Add(this.tbarAxisLine);
			this.yaPanel3.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.yaPanel3.Expandable = false;
			this.yaPanel3.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.yaPanel3.Name = "yaPanel3";
			this.yaPanel3.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanel3.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.yaPanel3.TabStop = false;
			this.yaPanel3.TitleColor = System.Drawing.Color.White;
			// 
			// comboBoxArrowStyle
			// 
			resources.ApplyResources(this.comboBoxArrowStyle, "comboBoxArrowStyle");
			this.comboBoxArrowStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxArrowStyle.Name = "comboBoxArrowStyle";
			this.comboBoxArrowStyle.SelectedIndexChanged += new System.EventHandler(this.comboBoxArrowStyle_SelectedIndexChanged);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// tbarAxisLine
			// 
			resources.ApplyResources(this.tbarAxisLine, "tbarAxisLine");
			this.tbarAxisLine.IsStyleAvailable = true;
			this.tbarAxisLine.Name = "tbarAxisLine";
			// 
			// panelAxisType
			// 
			this.panelAxisType.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
			this.panelAxisType.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelAxisType.BorderWidth = 1;
			this.panelAxisType.Controls.Add(this.rbNumeric);
			this.panelAxisType.Controls.Add(this.rbCategories);
			this.panelAxisType.Controls.Add(this.rbLogarithmic);
			this.panelAxisType.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.panelAxisType.Expandable = false;
			resources.ApplyResources(this.panelAxisType, "panelAxisType");
			this.panelAxisType.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelAxisType.Name = "panelAxisType";
			this.panelAxisType.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.panelAxisType.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.panelAxisType.TabStop = false;
			this.panelAxisType.TitleColor = System.Drawing.Color.White;
			// 
			// rbNumeric
			// 
			resources.ApplyResources(this.rbNumeric, "rbNumeric");
			this.rbNumeric.Name = "rbNumeric";
			this.rbNumeric.CheckedChanged += new System.EventHandler(this.axisType_CheckedChanged);
			this.rbNumeric.Validating += new System.ComponentModel.CancelEventHandler(this.axisType_Validating);
			// 
			// rbCategories
			// 
			resources.ApplyResources(this.rbCategories, "rbCategories");
			this.rbCategories.Name = "rbCategories";
			this.rbCategories.CheckedChanged += new System.EventHandler(this.axisType_CheckedChanged);
			this.rbCategories.Validating += new System.ComponentModel.CancelEventHandler(this.axisType_Validating);
			// 
			// rbLogarithmic
			// 
			resources.ApplyResources(this.rbLogarithmic, "rbLogarithmic");
			this.rbLogarithmic.Name = "rbLogarithmic";
			this.rbLogarithmic.CheckedChanged += new System.EventHandler(this.axisType_CheckedChanged);
			this.rbLogarithmic.Validating += new System.ComponentModel.CancelEventHandler(this.axisType_Validating);
			// 
			// comboBoxAxisPos
			// 
			resources.ApplyResources(this.comboBoxAxisPos, "comboBoxAxisPos");
			this.comboBoxAxisPos.Items.AddRange(new object[] {
            resources.GetString("comboBoxAxisPos.Items")});
			this.comboBoxAxisPos.Name = "comboBoxAxisPos";
			this.comboBoxAxisPos.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxAxisPos_Validating);
			this.comboBoxAxisPos.Validated += new System.EventHandler(this.field_Validated);
			// 
			// cbLabelsAtBottom
			// 
			resources.ApplyResources(this.cbLabelsAtBottom, "cbLabelsAtBottom");
			this.cbLabelsAtBottom.Name = "cbLabelsAtBottom";
			this.cbLabelsAtBottom.CheckedChanged += new System.EventHandler(this.cbLabelsAtBottom_CheckedChanged);
			// 
			// cbDrawAxisInside
			// 
			resources.ApplyResources(this.cbDrawAxisInside, "cbDrawAxisInside");
			this.cbDrawAxisInside.Name = "cbDrawAxisInside";
			this.cbDrawAxisInside.CheckedChanged += new System.EventHandler(this.cbDrawAxisInside_CheckedChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cbVisible
			// 
			resources.ApplyResources(this.cbVisible, "cbVisible");
			this.cbVisible.Name = "cbVisible";
			this.cbVisible.CheckedChanged += new System.EventHandler(this.cbVisible_CheckedChanged);
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			// 
			// comboBoxTickOffset
			// 
			resources.ApplyResources(this.comboBoxTickOffset, "comboBoxTickOffset");
			this.comboBoxTickOffset.Items.AddRange(new object[] {
            resources.GetString("comboBoxTickOffset.Items")});
			this.comboBoxTickOffset.Name = "comboBoxTickOffset";
			this.comboBoxTickOffset.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxTickOffset_Validating);
			this.comboBoxTickOffset.Validated += new System.EventHandler(this.field_Validated);
			// 
			// comboBoxMin
			// 
			resources.ApplyResources(this.comboBoxMin, "comboBoxMin");
			this.comboBoxMin.Items.AddRange(new object[] {
            resources.GetString("comboBoxMin.Items")});
			this.comboBoxMin.Name = "comboBoxMin";
			this.comboBoxMin.Validating += new System.ComponentModel.CancelEventHandler(this.comboBoxMin_Validating);
			this.comboBoxMin.Validated += new System.EventHandler(this.field_Validated);
			// 
			// comboBoxMax
			// 
			resources.ApplyResources(this.comboBoxMax, "comboBoxMax");
			this.comboBoxMax.Items.AddRange(new object[] {
            resources.GetString("comboBoxMax.Items")});
			this.comboBoxMax.Name = "comboBoxMax";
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
			resources.ApplyResources(this.tabLabels, "tabLabels");
			this.tabLabels.Name = "tabLabels";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// panelCustomLabelsProp
			// 
			resources.ApplyResources(this.panelCustomLabelsProp, "panelCustomLabelsProp");
			this.panelCustomLabelsProp.Controls.Add(this.txtLabels);
			this.panelCustomLabelsProp.Controls.Add(this.label10);
			this.panelCustomLabelsProp.Controls.Add(this.label11);
			this.panelCustomLabelsProp.Controls.Add(this.cmbScale);
			this.panelCustomLabelsProp.Controls.Add(this.cbDisplayScaleInTitle);
			this.panelCustomLabelsProp.Controls.Add(this.txtLabelsFormat);
			this.panelCustomLabelsProp.Controls.Add(this.label7);
			this.panelCustomLabelsProp.Name = "panelCustomLabelsProp";
			// 
			// txtLabels
			// 
			this.txtLabels.AcceptsReturn = true;
			resources.ApplyResources(this.txtLabels, "txtLabels");
			this.txtLabels.Name = "txtLabels";
			this.txtLabels.Validated += new System.EventHandler(this.txtLabels_Validated);
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// cmbScale
			// 
			resources.ApplyResources(this.cmbScale, "cmbScale");
			this.cmbScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbScale.Items.AddRange(new object[] {
            resources.GetString("cmbScale.Items"),
            resources.GetString("cmbScale.Items1"),
            resources.GetString("cmbScale.Items2"),
            resources.GetString("cmbScale.Items3"),
            resources.GetString("cmbScale.Items4"),
            resources.GetString("cmbScale.Items5"),
            resources.GetString("cmbScale.Items6"),
            resources.GetString("cmbScale.Items7"),
            resources.GetString("cmbScale.Items8"),
            resources.GetString("cmbScale.Items9"),
            resources.GetString("cmbScale.Items10"),
            resources.GetString("cmbScale.Items11"),
            resources.GetString("cmbScale.Items12")});
			this.cmbScale.Name = "cmbScale";
			this.cmbScale.SelectedIndexChanged += new System.EventHandler(this.cmbScale_SelectedIndexChanged);
			// 
			// cbDisplayScaleInTitle
			// 
			resources.ApplyResources(this.cbDisplayScaleInTitle, "cbDisplayScaleInTitle");
			this.cbDisplayScaleInTitle.Name = "cbDisplayScaleInTitle";
			this.cbDisplayScaleInTitle.CheckedChanged += new System.EventHandler(this.cbDisplayScaleInTitle_CheckedChanged);
			// 
			// txtLabelsFormat
			// 
			resources.ApplyResources(this.txtLabelsFormat, "txtLabelsFormat");
			this.txtLabelsFormat.Name = "txtLabelsFormat";
			this.txtLabelsFormat.Validating += new System.ComponentModel.CancelEventHandler(this.txtLabelsFormat_Validating);
			this.txtLabelsFormat.Validated += new System.EventHandler(this.field_Validated);
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// cbLabelsVisible
			// 
			resources.ApplyResources(this.cbLabelsVisible, "cbLabelsVisible");
			this.cbLabelsVisible.Name = "cbLabelsVisible";
			this.cbLabelsVisible.CheckedChanged += new System.EventHandler(this.cbLabelsVisible_CheckedChanged);
			// 
			// nudLabelsGap
			// 
			resources.ApplyResources(this.nudLabelsGap, "nudLabelsGap");
			this.nudLabelsGap.Name = "nudLabelsGap";
			this.nudLabelsGap.ValueChanged += new System.EventHandler(this.nudLabelsGap_ValueChanged);
			this.nudLabelsGap.Validated += new System.EventHandler(this.nudLabelsGap_ValueChanged);
			// 
			// cbSmartLabels
			// 
			resources.ApplyResources(this.cbSmartLabels, "cbSmartLabels");
			this.cbSmartLabels.Name = "cbSmartLabels";
			this.cbSmartLabels.CheckedChanged += new System.EventHandler(this.cbSmartLabels_CheckedChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// tbarLabelsFont
			// 
			resources.ApplyResources(this.tbarLabelsFont, "tbarLabelsFont");
			this.tbarLabelsFont.IsStyleAvailable = false;
			this.tbarLabelsFont.Name = "tbarLabelsFont";
			// 
			// checkBoxStaggerLabels
			// 
			resources.ApplyResources(this.checkBoxStaggerLabels, "checkBoxStaggerLabels");
			this.checkBoxStaggerLabels.Name = "checkBoxStaggerLabels";
			this.checkBoxStaggerLabels.CheckedChanged += new System.EventHandler(this.checkBoxStaggerLabels_CheckedChanged);
			// 
			// tabTickmarks
			// 
			this.tabTickmarks.BackColor = System.Drawing.Color.AliceBlue;
			this.tabTickmarks.Controls.Add(this.yaPanel1);
			this.tabTickmarks.Controls.Add(this.yaPanelMajorTick);
			resources.ApplyResources(this.tabTickmarks, "tabTickmarks");
			this.tabTickmarks.Name = "tabTickmarks";
			// 
			// yaPanel1
			// 
			resources.ApplyResources(this.yaPanel1, "yaPanel1");
			this.yaPanel1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
			this.yaPanel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanel1.BorderWidth = 1;
			this.yaPanel1.Controls.Add(this.majorTickEditor);
			this.yaPanel1.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.yaPanel1.Expandable = false;
			this.yaPanel1.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.yaPanel1.Name = "yaPanel1";
			this.yaPanel1.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanel1.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.yaPanel1.TabStop = false;
			this.yaPanel1.TitleColor = System.Drawing.Color.White;
			// 
			// majorTickEditor
			// 
			resources.ApplyResources(this.majorTickEditor, "majorTickEditor");
			this.majorTickEditor.Name = "majorTickEditor";
			// 
			// yaPanelMajorTick
			// 
			resources.ApplyResources(this.yaPanelMajorTick, "yaPanelMajorTick");
			this.yaPanelMajorTick.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
			this.yaPanelMajorTick.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanelMajorTick.BorderWidth = 1;
			this.yaPanelMajorTick.Controls.Add(this.minorTickEditor);
			this.yaPanelMajorTick.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.yaPanelMajorTick.Expandable = false;
			this.yaPanelMajorTick.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.yaPanelMajorTick.Name = "yaPanelMajorTick";
			this.yaPanelMajorTick.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanelMajorTick.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.yaPanelMajorTick.TabStop = false;
			this.yaPanelMajorTick.TitleColor = System.Drawing.Color.White;
			// 
			// minorTickEditor
			// 
			resources.ApplyResources(this.minorTickEditor, "minorTickEditor");
			this.minorTickEditor.Name = "minorTickEditor";
			// 
			// tabCustomAxis
			// 
			this.tabCustomAxis.BackColor = System.Drawing.Color.AliceBlue;
			this.tabCustomAxis.Controls.Add(this.panel2);
			resources.ApplyResources(this.tabCustomAxis, "tabCustomAxis");
			this.tabCustomAxis.Name = "tabCustomAxis";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.cbCustomAxisDeriveMin);
			this.panel2.Controls.Add(this.cmbParentAxis);
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.cbCustomAxisDeriveMax);
			this.panel2.Controls.Add(this.yaPanel2);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// cbCustomAxisDeriveMin
			// 
			resources.ApplyResources(this.cbCustomAxisDeriveMin, "cbCustomAxisDeriveMin");
			this.cbCustomAxisDeriveMin.Name = "cbCustomAxisDeriveMin";
			this.cbCustomAxisDeriveMin.CheckedChanged += new System.EventHandler(this.cbCustomAxisDeriveMin_CheckedChanged);
			// 
			// cmbParentAxis
			// 
			resources.ApplyResources(this.cmbParentAxis, "cmbParentAxis");
			this.cmbParentAxis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbParentAxis.Items.AddRange(new object[] {
            resources.GetString("cmbParentAxis.Items"),
            resources.GetString("cmbParentAxis.Items1"),
            resources.GetString("cmbParentAxis.Items2")});
			this.cmbParentAxis.Name = "cmbParentAxis";
			this.cmbParentAxis.SelectedIndexChanged += new System.EventHandler(this.cmbParentAxis_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cbCustomAxisDeriveMax
			// 
			resources.ApplyResources(this.cbCustomAxisDeriveMax, "cbCustomAxisDeriveMax");
			this.cbCustomAxisDeriveMax.Name = "cbCustomAxisDeriveMax";
			this.cbCustomAxisDeriveMax.CheckedChanged += new System.EventHandler(this.cbCustomAxisDeriveMax_CheckedChanged);
			// 
			// yaPanel2
			// 
			this.yaPanel2.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
			this.yaPanel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanel2.BorderWidth = 1;
			this.yaPanel2.Controls.Add(this.cmbCustomAxisLocation);
			this.yaPanel2.Controls.Add(this.cmbCustomAxisLength);
			this.yaPanel2.Controls.Add(this.label8);
			this.yaPanel2.Controls.Add(this.label9);
			this.yaPanel2.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.yaPanel2.Expandable = false;
			resources.ApplyResources(this.yaPanel2, "yaPanel2");
			this.yaPanel2.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.yaPanel2.Name = "yaPanel2";
			this.yaPanel2.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanel2.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.yaPanel2.TabStop = false;
			this.yaPanel2.TitleColor = System.Drawing.Color.White;
			// 
			// cmbCustomAxisLocation
			// 
			resources.ApplyResources(this.cmbCustomAxisLocation, "cmbCustomAxisLocation");
			this.cmbCustomAxisLocation.Items.AddRange(new object[] {
            resources.GetString("cmbCustomAxisLocation.Items")});
			this.cmbCustomAxisLocation.Name = "cmbCustomAxisLocation";
			this.cmbCustomAxisLocation.Validating += new System.ComponentModel.CancelEventHandler(this.cmbCustomAxisLocation_Validating);
			// 
			// cmbCustomAxisLength
			// 
			resources.ApplyResources(this.cmbCustomAxisLength, "cmbCustomAxisLength");
			this.cmbCustomAxisLength.Items.AddRange(new object[] {
            resources.GetString("cmbCustomAxisLength.Items")});
			this.cmbCustomAxisLength.Name = "cmbCustomAxisLength";
			this.cmbCustomAxisLength.Validating += new System.ComponentModel.CancelEventHandler(this.cmbCustomAxisLength_Validating);
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// AxisEditor
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.tabControl1);
			this.Name = "AxisEditor";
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

		#endregion Designer generated code

		#region Event handlers

		#region Tab "Common"

		/// <summary>
		/// Writes the title again on validation and then asks the collection editor to update the
		/// item's displayed name, which TextChanged does not do.
		/// </summary>
		private void txtTitle_Validated( object sender, System.EventArgs e )
		{
			if( this._isSelectionChanging ) return;
			this._currentAxis.Title = this.txtTitle.Text;
			this.collMgr.UpdateItemName( this._currentAxis );
		}

		private void cbVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			if( this._isSelectionChanging ) return;
			this._currentAxis.Visible = ( ( CheckBox ) sender ).Checked;
		}

		private void cbDisplayScaleInTitle_CheckedChanged( object sender, System.EventArgs e )
		{
			if( this._isSelectionChanging ) return;
			this._currentAxis.DisplayScale = ( ( CheckBox ) sender ).Checked;
		}

		/// <summary>
		/// A list entry gives 10^pow; for example, index 10 is pow -2, so the scale becomes 0.01.
		/// With no selection, non-blank text is parsed, and blank text leaves the scale at 1.
		/// </summary>
		private void cmbScale_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( this._isSelectionChanging ) return;
			double scale = 1;
			if( cmbScale.SelectedIndex >= 0 )
			{
				EnumValueInfo pair = cmbScale.Items[ cmbScale.SelectedIndex ] as EnumValueInfo;
				scale = Math.Pow( 10, pair.Value );
			}
			else if( cmbScale.Text.Trim() != string.Empty ) scale = double.Parse( cmbScale.Text );
			_currentAxis.Scale = scale;
		}

		/// <summary>
		/// Wired to all three type radio buttons but does nothing; setter errors are handled in
		/// axisType_CheckedChanged instead.
		/// </summary>
		private void axisType_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		/// <summary>
		/// Runs for the button being cleared as well as the one being set and does not test
		/// Checked; the type comes from sender alone. Old errors on all three buttons are cleared
		/// first, and a setter exception is shown on the sender instead of being thrown.
		/// </summary>
		private void axisType_CheckedChanged(object sender, System.EventArgs e)
		{
			if( this._isSelectionChanging ) return;
			this.errorProvider1.SetError( this.rbCategories, string.Empty );
			this.errorProvider1.SetError( this.rbNumeric, string.Empty );
			this.errorProvider1.SetError( this.rbLogarithmic, string.Empty );
			AxisType t = sender == this.rbCategories ? AxisType.Categorical : ( sender == this.rbNumeric ? AxisType.Numerical : AxisType.Logarithmic );
			try
			{
				this._currentAxis.AxisType = t;
			}
			catch( Exception ex )
			{
				this.errorProvider1.SetError( sender as Control, ex.Message );
			}
		}

		/// <summary>
		/// Updates the axis on every keystroke, so the chart follows the typed title before the box
		/// loses focus.
		/// </summary>
		private void txtTitle_TextChanged(object sender, System.EventArgs e)
		{
			if( this._isSelectionChanging ) return;
			this._currentAxis.Title = this.txtTitle.Text;
		}

		private void cbDrawAxisInside_CheckedChanged( object sender, System.EventArgs e )
		{
			if( this._isSelectionChanging ) return;
			this._currentAxis.LabelsInside = ( ( CheckBox ) sender ).Checked;
		}

		private void cbLabelsAtBottom_CheckedChanged(object sender, System.EventArgs e)
		{
			if( this._isSelectionChanging ) return;
			this._currentAxis.LabelsAtBottom = ( ( CheckBox ) sender ).Checked;
		}

		private void comboBoxArrowStyle_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Unlike the other handlers, this one also returns when no axis is attached.
			if( this._isSelectionChanging || this._currentAxis == null ) return;
			GridSelection.ChartCollectionHelper.LocalizableListItem item = ( GridSelection.ChartCollectionHelper.LocalizableListItem ) this.comboBoxArrowStyle.SelectedItem;
			this._currentAxis.Arrow = ( ArrowType ) item.Item;
		}
		#endregion

		#region Tab "Labels"

		/// <summary>
		/// Line breaks are normalized to "\n" and split, so each line becomes one label. An empty
		/// box yields one empty label, because Split returns a single element.
		/// </summary>
		private void txtLabels_Validated(object sender, System.EventArgs e)
		{
			if( this._isSelectionChanging ) return;
			this._currentAxis.Labels.Clear();
			this._currentAxis.Labels.AddRange( this.txtLabels.Text.Replace( "\r", string.Empty ).Split( '\n' ) );
		}

		private void cbLabelsVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			if( this._isSelectionChanging ) return;
			this._currentAxis.LabelsVisible = cbLabelsVisible.Checked;
		}

		/// <summary>
		/// Also wired to the control's Validated event. The decimal value is truncated to int.
		/// </summary>
		private void nudLabelsGap_ValueChanged(object sender, System.EventArgs e)
		{
			if( this._isSelectionChanging ) return;
			this._currentAxis.LabelsGap = (int) nudLabelsGap.Value;
		}

		/// <summary>
		/// If the setter rejects the format, its message is shown and the Validating event is
		/// cancelled, which keeps focus in the box; field_Validated clears the error once a value
		/// is accepted.
		/// </summary>
		private void txtLabelsFormat_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if( this._isSelectionChanging ) return;
			try
			{
				this._currentAxis.LabelFormat = txtLabelsFormat.Text;
			}
			catch( Exception ex )
			{
				this.errorProvider1.SetError( sender as Control, ex.Message );
				e.Cancel = true;
			}
		}

		private void cbSmartLabels_CheckedChanged(object sender, System.EventArgs e)
		{
			if( this._isSelectionChanging ) return;
			this._currentAxis.SmartLabels = ( ( CheckBox ) sender ).Checked;
			// Custom labels, format and scale are disabled while smart labels are on.
			this.panelCustomLabelsProp.Enabled = !this._currentAxis.SmartLabels;
		}
		#endregion

		#region Common validation handlers

		/// <summary>
		/// Clears the error mark after a control passes validation; wired to the Min, Max,
		/// position, tick offset and label format fields.
		/// </summary>
		private void field_Validated( object sender, EventArgs e )
		{
			this.errorProvider1.SetError( sender as Control, string.Empty );
		}

		private void comboBoxAxisPos_Validating( object sender, CancelEventArgs e )
		{
			if( this._isSelectionChanging ) return;
			double value = 0;
			if( validateDoubleValue( sender as Control, e, ref value ) )
				this._currentAxis.Position = value;
		}

		private void comboBoxTickOffset_Validating(object sender, CancelEventArgs e)
		{
			if( this._isSelectionChanging ) return;
			double value = 0;
			if( validateDoubleValue( sender as Control, e, ref value ) )
				this._currentAxis.TickOffset = value;
		}

		/// <summary>
		/// Returns true with NaN when a list entry is selected. Otherwise it parses the text,
		/// rewrites it in the parsed value's own format and returns true. On a parse failure it
		/// cancels validation, shows the message and returns false, leaving value unchanged.
		/// </summary>
		private bool validateDoubleValue( Control sender, CancelEventArgs e, ref double value )
		{
			bool ok = true;
			if( sender == null ) return false;
			if( sender is ComboBox )
				if( ( sender as ComboBox ).SelectedIndex >= 0 )
				{
					value = double.NaN;
					return true;
				}
			try
			{
				value = double.Parse( sender.Text );
				sender.Text = value.ToString();
			}
			catch( Exception ex )
			{
				e.Cancel = true;
				this.errorProvider1.SetError( sender, ex.Message );
				ok = false;
			}
			return ok;
		}

		private void comboBoxMin_Validating(object sender, CancelEventArgs e)
		{
			if( this._isSelectionChanging ) return;
			double value = 0;
			if( validateDoubleValue( sender as Control, e, ref value ) )
				this._currentAxis.Min = value;
		}

		private void comboBoxMax_Validating(object sender, CancelEventArgs e)
		{
			if( this._isSelectionChanging ) return;
			double value = 0;
			if( validateDoubleValue( sender as Control, e, ref value ) )
				this._currentAxis.Max = value;
		}

		private void checkBoxStaggerLabels_CheckedChanged( object sender, EventArgs e )
		{
			if( this._isSelectionChanging ) return;
			this._currentAxis.StaggerLabels = ( ( CheckBox ) sender ).Checked;
		}
		#endregion

		/// <summary>
		/// The "(none)" entry is a string, so the as-cast yields null and the parent is cleared.
		/// </summary>
		private void cmbParentAxis_SelectedIndexChanged(object sender, EventArgs e)
		{
			if( this._isSelectionChanging ) return;
			( ( CustomAxis ) this._currentAxis ).Parent = this.cmbParentAxis.SelectedItem as Axis;
		}

		private void cbCustomAxisDeriveMin_CheckedChanged(object sender, System.EventArgs e)
		{
			if( this._isSelectionChanging ) return;
			( ( CustomAxis ) this._currentAxis ).MinDerived = this.cbCustomAxisDeriveMin.Checked;
		}

		private void cbCustomAxisDeriveMax_CheckedChanged(object sender, System.EventArgs e)
		{
			if( this._isSelectionChanging ) return;
			( ( CustomAxis ) this._currentAxis ).MaxDerived = this.cbCustomAxisDeriveMax.Checked;
		}

		private void cmbCustomAxisLocation_Validating(object sender, CancelEventArgs e)
		{
			if( this._isSelectionChanging ) return;
			double value = 0;
			if( validateDoubleValue( sender as Control, e, ref value ) )
				( ( CustomAxis ) this._currentAxis ).PlacementLocation = value;
		}

		private void cmbCustomAxisLength_Validating(object sender, CancelEventArgs e)
		{
			if( this._isSelectionChanging ) return;
			double value = 0;
			if( validateDoubleValue( sender as Control, e, ref value ) )
				( ( CustomAxis ) this._currentAxis ).PlacementLength = value;
		}

		#endregion Event handlers

		#region IDesignerPane implementation

		/// <summary>
		/// The members below let the collection editor drive the pane; only CollMgr and
		/// OnSelectionChange do any work, and the rest return defaults or ignore their input.
		/// </summary>
		public bool ActivateItem( System.Collections.ArrayList parentCollection )
		{
			return false;
		}

		public ChartDesignerForm Form { set { } }

		public SharpGraph Control { set { } }

		public CollectionEditor CollMgr { set { this.collMgr = value; } }

		public void OnCollectionChange(CollectionType type)
		{
		}

		public AxisBase CurrentItem
		{
			get { return this._currentAxis; }
		}

		public void OnSelectionChange( object selectedItem )
		{
			this.attach( selectedItem as AxisBase );
		}

		/// <summary>
		/// This pane creates no items, so the out value is always null.
		/// </summary>
		public void OnItemAddEvent( out object newItem )
		{
			newItem = null;
		}

		#endregion IDesignerPane implementation

		#region Helper classes

        /// <summary>
        /// Minimal type-descriptor context used only to hand the custom axis to the Axis type
        /// converter as Instance; its container, property descriptor and services are all null, and
        /// the change notifications do nothing.
        /// </summary>
        internal sealed class MyTypeDescriptorContext : ITypeDescriptorContext, IServiceProvider
        {
            private object instance = null;
            public bool OnComponentChanging()
            {
                return true;
            }

            public void OnComponentChanged()
            { }

            public IContainer Container
            {
                get { return null; }
            }

            public object Instance
            {
                get { return instance; }
                set { instance = value; }
            }

            public PropertyDescriptor PropertyDescriptor
            {
                get { return null; }
            }

            public object GetService(Type serviceType)
            {
                return null;
            }
        }

		#endregion Helper classes
	}
}
