/*
 * Provides a toolbar control that edits a Border's line style, line weight and line color and its
 * shadow weight and shadow color, with an optional style-template picker. AttachObject keeps the
 * Border, raises suppressUpdateData, and has redisplayObject push the Border's values into the
 * buttons. It then runs their change handlers so enabled states and previews refresh without any
 * value being written back. Each handler, on a user edit, writes its value into the shared
 * currentData, tells the style picker the object changed, and repaints the strip. Choosing a
 * template in the style picker copies its values into currentData and redisplays them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars {
    #region ToolBarBorderStyle
    /// <summary>
    /// ToolBarBorderStyle.
    /// </summary>
    internal class ToolBarBorderStyle : UserControl, IDisplayedObjectHost {
        #region Variables

        /// <summary>
        /// Line style button.
        /// </summary>
        private ChooseLineStyleToolBtn chooseLineStyle;
        /// <summary>
        /// Line weight button.
        /// </summary>
        private ChooseLineWeightToolBtn chooseLineWeight;
        /// <summary>
        /// Toolbar.
        /// </summary>
        private ToolStrip tbarBorderStyle;
        /// <summary>
        /// Separators.
        /// </summary>
        private ToolStripSeparator tb3Sep1;
        private ToolStripSeparator tb3Sep2;
        private ToolStripSeparator tb3Sep3;
        private ToolStripSeparator tb3Sep4;
        private ToolStripSeparator tb3Sep5;
        private ToolStripSeparator tb3Sep6;
        /// <summary>
        /// Drop down buttons.
        /// </summary>
        private ToolStripDropDownButton chooseStyleDropDownButton;
        private ToolStripDropDownButton chooseColorDropDownButton;
        private ToolStripDropDownButton chooseShadowWeightDropDownButton;
        private ToolStripDropDownButton chooseShadowColorDropDownButton;
        /// <summary>
        /// Designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Label style.
        /// </summary>
        private Label labelStyle;
        /// <summary>
        /// Suppress data change.
        /// </summary>
        private bool suppressUpdateData = false;

        /// <summary>
        /// Drop down forms.
        /// </summary>
        private StylePickerToolBtn dropDownChooseStyle = new StylePickerToolBtn();
        /// <summary>
        /// Two separate ChooseColorToolBtn instances are used: this one holds the line color that
        /// Color_Picked reads, and dropDownChooseShadowColor holds the shadow color that
        /// ShadowColor_Picked reads.
        /// </summary>
        private ChooseColorToolBtn dropDownChooseColor = new ChooseColorToolBtn();
        private ChooseShadowWeightToolBtn dropDownChooseShadowWeight = new ChooseShadowWeightToolBtn();
        private ChooseColorToolBtn dropDownChooseShadowColor = new ChooseColorToolBtn();

        #endregion

        #region Constructors

        /// <summary>
        /// ToolBarBorderStyle.
        /// </summary>
        public ToolBarBorderStyle() : this(false) { }

        /// <summary>
        /// Constructor: ToolBarBorderStyle.
        /// </summary>
        /// <param name="isStyleAvailable"></param>
        public ToolBarBorderStyle( bool isStyleAvailable ) {
            // InitializeComponent creates every strip item, so it must run before anything below
            // touches the buttons or the label.
            InitializeComponent();

            this.Font = DefaultFontFactory.DefaultWinFormsFont;

            // The renderer is assigned to the strip itself, so it applies to every item on it.
            tbarBorderStyle.Renderer = new Dpi.ToolBarRenderer();

            // Localization only sets tooltip and label text, so it has to follow
            // InitializeComponent, which creates those items.
            LocalizeComponent();

            // Drop down forms.
            dropDownChooseStyle.StyleChanged += new Dpi.ObjectEventHandler(chooseStyle_StyleChanged);

            // Attach forms.
            chooseStyleDropDownButton.DropDown = dropDownChooseStyle;

            // Set toolbar.
            this.Height = tbarBorderStyle.Height;

            // Only true is applied here, so passing false leaves the style button and label at
            // whatever visibility the designer resources gave them.
            if (isStyleAvailable) {
                IsStyleAvailable = true;
            }

            ImageList imgList = new System.Windows.Forms.ImageList();
            // Each image in this list is 1 pixel wide and 16 pixels high.
            imgList.ImageSize = new Size(1, 16);

            tbarBorderStyle.ImageList = imgList;

            // These hooks fire from the controls inside the drop-downs, and each handler copies
            // the picked value into currentData.
            dropDownChooseColor.Control.Picked += new ItemEventHandler(Color_Picked);
            dropDownChooseShadowColor.Control.Picked += new ItemEventHandler(ShadowColor_Picked);
            dropDownChooseShadowWeight.Control.SelectedIndexChanged += new EventHandler(ShadowWeight_SelectedIndexChanged);

            // Attaching the drop-downs makes each button open its picker when clicked, without its
            // own arrow, since ShowDropDownArrow is false.
            chooseColorDropDownButton.DropDown = dropDownChooseColor;
            chooseShadowWeightDropDownButton.DropDown = dropDownChooseShadowWeight;
            chooseShadowColorDropDownButton.DropDown = dropDownChooseShadowColor;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// LocalizeComponent.
        /// </summary>
        private void LocalizeComponent() {
            chooseColorDropDownButton.ToolTipText = Globalization.strings.ToolBarBorderStyleChooseColorToolBtn1ToolTipText;
            labelStyle.Text = Globalization.strings.ToolBarBorderStyleLabelStyleText;
            chooseLineStyle.ToolTipText = Globalization.strings.ToolBarBorderStyleChooseLineStyleToolBtn1ToolTipText;
            chooseLineWeight.ToolTipText = Globalization.strings.ToolBarBorderStyleChooseLineWeightToolBtn1ToolTipText;
            chooseShadowColorDropDownButton.ToolTipText = Globalization.strings.ToolBarBorderStyleChooseShadowColorToolBtnToolTipText;
            chooseShadowWeightDropDownButton.ToolTipText = Globalization.strings.ToolBarBorderStyleChooseShadowWeightToolBtn1ToolTipText;
            chooseStyleDropDownButton.ToolTipText = Globalization.strings.ToolBarBorderStyleChooseStyleToolTipText;
        }

        #endregion

        #region Public properties & methods

        /// <summary>
        /// IsStyleAvailable.
        /// </summary>
        public bool IsStyleAvailable {
            // The getter reports the button's visibility alone, and the setter always keeps the
            // label and the button in step.
            get {
                return chooseStyleDropDownButton.Visible;
            }
            set {
                chooseStyleDropDownButton.Visible = labelStyle.Visible = value;
            }
        }

        /// <summary>
        /// Attach object.
        /// </summary>
        /// <param name="border"></param>
        public void AttachObject( Border border ) {
            // Setting the flag first stops the handlers, which redisplayObject runs, from writing
            // the just-loaded values back into the Border.
            suppressUpdateData = true;

            // The Border is kept by reference, so later edits change the caller's object directly;
            // it may be null.
            currentData = border;

            // A null Border disables the whole strip, so no handler can be reached by a click
            // while there is nothing to edit.
            tbarBorderStyle.Enabled = currentData != null;

            if (currentData != null) {
                // The style picker is given the Border's runtime type and the Border itself before
                // redisplay, so its preview reflects this object.
                dropDownChooseStyle.ObjectType = border.GetType();
                dropDownChooseStyle.ObjectValue = currentData;
                redisplayObject();
                dropDownChooseStyle.OnObjectChanged();
            }

            // The flag is cleared only after the redisplay, so only user edits made from here on
            // are written through.
            tbarBorderStyle.Invalidate();
            suppressUpdateData = false;
        }

        /// <summary>
        /// DisplayedObject.
        /// </summary>
        [System.ComponentModel.Browsable( false ),
        System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden )]
        public object DisplayedObject {
            get {
                return currentData;
            }
            set {
                // Any value that is not a Border becomes null through the as cast; for example,
                // assigning a string attaches null and disables the toolbar.
                AttachObject( value as Border );
            }
        }

        /// <summary>
        /// Border.
        /// </summary>
        private Border currentData = new Border();

        /// <summary>
        /// Redisplay object.
        /// </summary>
        private void redisplayObject() {
            Border border = currentData;
            // Line fields are loaded only when the Border has a Line, while shadow fields are
            // loaded whenever the Border exists.
            if (border != null && border.Line != null) {
                chooseLineStyle.LineStyle = border.Line.Style;
                chooseLineWeight.Weight = border.Line.Weight;
                dropDownChooseColor.Color = border.Line.Color;
            }
            if (border != null) {
                dropDownChooseShadowColor.Color = border.ShadowColor;
                dropDownChooseShadowWeight.ShadowWeight = border.ShadowWeight;
            }

            // Update all buttons.
            foreach (ToolStripItem item in new ToolStripItem[] { chooseLineStyle, chooseLineWeight, chooseColorDropDownButton, 
                                                                 chooseShadowColorDropDownButton }) {
                // Each button's handler is called with null arguments, as if the user had just
                // chosen the shown value, to refresh enabled states and sample previews.
                handleNewButtonValue( item );
            }
        }

        /// <summary>
        /// CopyStyleFrom.
        /// </summary>
        /// <param name="border"></param>
        private void copyStyleFrom( Border border ) {
            // Values are copied into the existing currentData instead of replacing it, so the
            // attached Border object keeps its identity; currentData.Line must not be null here.
            if (border != null && border.Line != null) {
                currentData.Line.Style = border.Line.Style;
                currentData.Line.Weight = border.Line.Weight;
                currentData.Line.Color = border.Line.Color;
            }
            if (border != null) {
                currentData.ShadowColor = border.ShadowColor;
                currentData.ShadowWeight = border.ShadowWeight;
            }

            // The redisplay runs without suppressUpdateData, so the handlers write the copied
            // values into currentData a second time.
            redisplayObject();
            // Passing true also invalidates the strip's child controls.
            tbarBorderStyle.Invalidate( true );
        }
        #endregion

        #region Clean up code

        /// <summary>
        /// Clean up.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose( bool disposing ) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Windows generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ToolBarBorderStyle ) );
            this.tbarBorderStyle = new System.Windows.Forms.ToolStrip();
            this.chooseStyleDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.tb3Sep1 = new System.Windows.Forms.ToolStripSeparator();
            this.chooseLineStyle = new GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseLineStyleToolBtn();
            this.tb3Sep2 = new System.Windows.Forms.ToolStripSeparator();
            this.chooseLineWeight = new GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseLineWeightToolBtn();
            this.tb3Sep3 = new System.Windows.Forms.ToolStripSeparator();
            this.chooseColorDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.tb3Sep4 = new System.Windows.Forms.ToolStripSeparator();
            this.chooseShadowWeightDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.tb3Sep5 = new System.Windows.Forms.ToolStripSeparator();
            this.chooseShadowColorDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.tb3Sep6 = new System.Windows.Forms.ToolStripSeparator();
            this.labelStyle = new System.Windows.Forms.Label();
            this.tbarBorderStyle.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbarBorderStyle
            // 
            this.tbarBorderStyle.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.chooseStyleDropDownButton,
            this.tb3Sep1,
            this.chooseLineStyle,
            this.tb3Sep2,
            this.chooseLineWeight,
            this.tb3Sep3,
            this.chooseColorDropDownButton,
            this.tb3Sep4,
            this.chooseShadowWeightDropDownButton,
            this.tb3Sep5,
            this.chooseShadowColorDropDownButton,
            this.tb3Sep6});
            resources.ApplyResources( this.tbarBorderStyle, "tbarBorderStyle" );
            this.tbarBorderStyle.Name = "tbarBorderStyle";
            this.tbarBorderStyle.Tag = "";
            // 
            // chooseStyleDropDownButton
            // 
            resources.ApplyResources( this.chooseStyleDropDownButton, "chooseStyleDropDownButton" );
            this.chooseStyleDropDownButton.Name = "chooseStyleDropDownButton";
            this.chooseStyleDropDownButton.Size = Dpi.DpiHelper.ScaleSizeToDevice( this.chooseStyleDropDownButton.Size );
            this.chooseStyleDropDownButton.ShowDropDownArrow = false;
            // 
            // tb3Sep1
            // 
            this.tb3Sep1.Name = "tb3Sep1";
            resources.ApplyResources( this.tb3Sep1, "tb3Sep1" );
            // 
            // chooseLineStyle
            // 
            resources.ApplyResources( this.chooseLineStyle, "chooseLineStyle" );
            this.chooseLineStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.chooseLineStyle.DropDownWidth = 90;
            this.chooseLineStyle.LineStyle = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle.None;
            this.chooseLineStyle.Name = "chooseLineStyle";
            this.chooseLineStyle.SelectedIndexChanged += new System.EventHandler( this.chooseLineStyle_SelectedIndexChanged );
            this.chooseLineStyle.Size = Dpi.DpiHelper.ScaleSizeToDevice( this.chooseLineStyle.Size );
            // 
            // tb3Sep2
            // 
            this.tb3Sep2.Name = "tb3Sep2";
            resources.ApplyResources( this.tb3Sep2, "tb3Sep2" );
            // 
            // chooseLineWeight
            // 
            resources.ApplyResources( this.chooseLineWeight, "chooseLineWeight" );
            this.chooseLineWeight.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.chooseLineWeight.DropDownWidth = 90;
            this.chooseLineWeight.GdiDashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            this.chooseLineWeight.Name = "chooseLineWeight";
            this.chooseLineWeight.Weight = 1;
            this.chooseLineWeight.SelectedIndexChanged += new System.EventHandler( this.chooseLineWeight_SelectedIndexChanged );
            this.chooseLineWeight.Size = Dpi.DpiHelper.ScaleSizeToDevice( this.chooseLineWeight.Size );
            // 
            // tb3Sep3
            // 
            this.tb3Sep3.Name = "tb3Sep3";
            resources.ApplyResources( this.tb3Sep3, "tb3Sep3" );
            // 
            // chooseColorDropDownButton
            // 
            resources.ApplyResources( this.chooseColorDropDownButton, "chooseColorDropDownButton" );
            this.chooseColorDropDownButton.Name = "chooseColorDropDownButton";
            this.chooseColorDropDownButton.Size = Dpi.DpiHelper.ScaleSizeToDevice( this.chooseColorDropDownButton.Size );
            this.chooseColorDropDownButton.ShowDropDownArrow = false;
            // 
            // tb3Sep4
            // 
            this.tb3Sep4.Name = "tb3Sep4";
            resources.ApplyResources( this.tb3Sep4, "tb3Sep4" );
            // 
            // chooseShadowWeightDropDownButton
            // 
            resources.ApplyResources( this.chooseShadowWeightDropDownButton, "chooseShadowWeightDropDownButton" );
            this.chooseShadowWeightDropDownButton.Name = "chooseShadowWeightDropDownButton";
            this.chooseShadowWeightDropDownButton.Size = Dpi.DpiHelper.ScaleSizeToDevice( this.chooseShadowWeightDropDownButton.Size );
            this.chooseShadowWeightDropDownButton.ShowDropDownArrow = false;
            // 
            // tb3Sep5
            // 
            this.tb3Sep5.Name = "tb3Sep5";
            resources.ApplyResources( this.tb3Sep5, "tb3Sep5" );
            // 
            // chooseShadowColorDropDownButton
            // 
            resources.ApplyResources( this.chooseShadowColorDropDownButton, "chooseShadowColorDropDownButton" );
            this.chooseShadowColorDropDownButton.Name = "chooseShadowColorDropDownButton";
            this.chooseShadowColorDropDownButton.Size = Dpi.DpiHelper.ScaleSizeToDevice( this.chooseShadowColorDropDownButton.Size );
            this.chooseShadowColorDropDownButton.ShowDropDownArrow = false;
            // 
            // tb3Sep6
            // 
            this.tb3Sep6.Name = "tb3Sep6";
            resources.ApplyResources( this.tb3Sep6, "tb3Sep6" );
            // 
            // labelStyle
            // 
            resources.ApplyResources( this.labelStyle, "labelStyle" );
            this.labelStyle.Name = "labelStyle";
            // 
            // ToolBarBorderStyle
            // 
            this.Controls.Add( this.tbarBorderStyle );
            this.Controls.Add( this.labelStyle );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.tbarBorderStyle.Size = ((System.Drawing.Size)(resources.GetObject( "tbarBorderStyle.Size" )));
            this.Size = ((System.Drawing.Size)(resources.GetObject( "$this.Size" )));
            this.Name = "ToolBarBorderStyle";
            resources.ApplyResources( this, "$this" );
            this.tbarBorderStyle.ResumeLayout( false );
            this.tbarBorderStyle.PerformLayout();
            this.ResumeLayout( false );
            this.PerformLayout();

        }
        #endregion

        #region eventHandlers

        /// <summary>
        /// ChooseStyle_StyleChanged.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="templateObject"></param>
        private void chooseStyle_StyleChanged( object sender, object templateObject ) {
            // Only events from this toolbar's own style picker are handled; a template that is not
            // a Border arrives as null, so nothing is copied but the buttons are still
            // redisplayed.
            if (sender == dropDownChooseStyle) {
                copyStyleFrom( templateObject as Border );
            }
        }

        /// <summary>
        /// HandleNewButtonValue.
        /// </summary>
        /// <param name="button"></param>
        private void handleNewButtonValue( ToolStripItem button ) {
            // Dispatch is by reference; an item with no matching branch does nothing.
            if (button == chooseLineStyle) {
                chooseLineStyle_SelectedIndexChanged( null, null );
            } else if (button == chooseColorDropDownButton) {
                Color_Picked( null, null );
            } else if (button == chooseShadowColorDropDownButton) {
                ShadowColor_Picked( null, null );
            } else if (button == chooseLineWeight) {
                chooseLineWeight_SelectedIndexChanged( null, null );
            } else if (button == chooseShadowWeightDropDownButton) {
                ShadowWeight_SelectedIndexChanged( null, null );
            }
        }

        /// <summary>
        /// ChooseLineStyle_SelectedIndexChanged.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chooseLineStyle_SelectedIndexChanged( object sender, EventArgs e ) {
            // A None line style disables weight and color, since there is no line to size or
            // color; any other style enables both.
            this.chooseLineWeight.Enabled = chooseLineStyle.LineStyle != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle.None;
            this.chooseColorDropDownButton.Enabled = chooseLineStyle.LineStyle != GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle.None;
            // The weight list takes the chosen dash style so its samples are drawn in that
            // pattern.
            this.chooseLineWeight.GdiDashStyle = chooseLineStyle.GdiDashStyle;

            // Without this check, loading a Border would write each shown value straight back into
            // it.
            if (!suppressUpdateData) {
                currentData.Line.Style = chooseLineStyle.LineStyle;
            }

            // The picker is told of every change so its preview follows the current values.
            dropDownChooseStyle.OnObjectChanged();
            tbarBorderStyle.Invalidate();
        }

        /// <summary>
        /// ChooseLineWeight_SelectedIndexChanged.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chooseLineWeight_SelectedIndexChanged( object sender, EventArgs e ) {
            // The shadow-weight picker uses the line weight to draw its sample line.
            dropDownChooseShadowWeight.SampleLineWeight = chooseLineWeight.Weight;

            if (!suppressUpdateData) {
                currentData.Line.Weight = chooseLineWeight.Weight;
            }

            dropDownChooseStyle.OnObjectChanged();
            tbarBorderStyle.Invalidate();
        }

        /// <summary>
        /// Color_Picked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Color_Picked( object sender, ColorChangedEventArgs e ) {
            // The line color is also the sample rectangle color in the shadow-weight picker, so
            // its previews match the border.
            dropDownChooseShadowWeight.SampleRectColor = dropDownChooseColor.Color;

            if (!suppressUpdateData) {
                currentData.Line.Color = dropDownChooseColor.Color;
            }

            dropDownChooseStyle.OnObjectChanged();
            tbarBorderStyle.Invalidate();
        }

        /// <summary>
        /// ShadowColor_Picked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShadowColor_Picked( object sender, ColorChangedEventArgs e ) {
            // The shadow color is passed to the shadow-weight picker so its samples draw shadows
            // in that color.
            dropDownChooseShadowWeight.SampleShadowColor = dropDownChooseShadowColor.Color;

            if (!suppressUpdateData) {
                currentData.ShadowColor = dropDownChooseShadowColor.Color;
            }

            dropDownChooseStyle.OnObjectChanged();
            tbarBorderStyle.Invalidate();
        }

        /// <summary>
        /// ShadowWeight_SelectedIndexChanged.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShadowWeight_SelectedIndexChanged( object sender, EventArgs e ) {
            // Shadow weight is written directly on the Border, not on its Line, so it is stored
            // even when the Border has no Line.
            if (!suppressUpdateData) {
                currentData.ShadowWeight = dropDownChooseShadowWeight.ShadowWeight;
            }

            dropDownChooseStyle.OnObjectChanged();
            tbarBorderStyle.Invalidate();
        }
        #endregion
    }
    #endregion
}
