/*
 * Runs a modal dialog that edits the style and colour of the four border edges, plus a shadow
 * flag, for a set of report controls in the designer. The constructor copies the selected
 * controls' borders into the BorderPreview's border context and marks any edge that differs
 * between controls as Undefined. The user then reshapes that context by clicking edges on the
 * preview, pressing preset buttons and toggling the shadow box, while the line-style list and
 * colour drop-down choose what those clicks apply. On OK, every edge that is not Undefined is
 * written to all controls inside one designer transaction wrapped in component-change
 * notifications. Cancel, or having no controls, closes without touching them.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win;
using VSDesignerInternal = GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
    using UndoManager = GrapeCity.ActiveReports.Design.Win.Internal.UndoManager;
    internal class FormatBorderDialog : Form
    {
        #region Private Members

        /// <summary>
        /// Designer host, used by InitializeComponent2 for the colour editor and by btnOk_Click for
        /// the change service and the transaction. It is null after the parameterless constructor,
        /// but _arControls is then null too, so OK returns before the host is used.
        /// </summary>
        private IDesignerHost? _host;

        /// <summary>
        /// Colour that edge clicks and presets apply. It starts black, which matches the drop-down
        /// that InitializeComponent2 sets to black, and only colorDropDown_ColorChanged replaces
        /// it.
        /// </summary>
        private Color m_currentColor = Color.Black;
        /// <summary>
        /// Style that edge clicks apply. It is taken straight from the list's selected index, so
        /// list position and enum value must stay in step.
        /// </summary>
        private FormatDialogBorderLineStyle m_currentLineStyle;

        /// <summary>
        /// Set only by InitARControls, and only for a non-empty array. btnOk_Click treats null as
        /// having nothing to edit.
        /// </summary>
        private ARControl[]? _arControls; // remember the array of ARControls on which we are operating

        //this array holds the presets for all the buttons. The first index
        //denotes the button, while the second denotes the Top, Left, Right
        //and Bottom border line styles.
        private byte[,] _presetBorders =
        {
            { 0, 0, 0, 0 },
            { 0, 0, 0, 1 },
            { 0, 1, 0, 0 },
            { 0, 0, 1, 0 },
            { 1, 0, 0, 0 },
            { 1, 1, 1, 1 },
            { 0, 0, 0, 6 },
            { 0, 0, 0, 13 },
            { 1, 0, 0, 1 },
            { 1, 0, 0, 6 },
            { 1, 0, 0, 13 },
            { 13, 13, 13, 13 }
        };

        private readonly UndoManager _undoManager;
        #endregion

        #region Designer Members

        private readonly System.ComponentModel.IContainer components;
        private SleekButton btnPreset0;
        private SleekButton btnPreset1;
        private SleekButton btnPreset2;
        private SleekButton btnPreset3;
        private SleekButton btnPreset4;
        private SleekButton btnPreset5;
        private SleekButton btnPreset6;
        private SleekButton btnPreset7;
        private SleekButton btnPreset8;
        private SleekButton btnPreset9;
        private SleekButton btnPreset10;
        private SleekButton btnPreset11;
        /// <summary>
        /// Owns m_borderContext, the working copy of all four edges plus shadow that every handler
        /// edits and OK reads back.
        /// </summary>
        private BorderPreview borderPreview;
        private DDColorDropDown colorDropDown;
        private System.Windows.Forms.GroupBox grpPreview;
        /// <summary>
        /// Owner-drawn multi-column list whose item index is the line-style number.
        /// </summary>
        private System.Windows.Forms.ListBox lbLineStyles;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblPreviewText;
        private System.Windows.Forms.GroupBox grpPresets;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.CheckBox chkShadow;
        private System.Windows.Forms.Button btnCancel;
        #endregion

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Loads layout and accessibility values for each control from the form's resource set and
        /// wires the click and change handlers. Each preset button's Tag, "0" to "11", selects a
        /// row of the preset table. The texts set here are later replaced by InitializeComponent2.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormatBorderDialog));
            this.btnPreset0 = new SleekButton();
            this.btnPreset1 = new SleekButton();
            this.btnPreset2 = new SleekButton();
            this.btnPreset3 = new SleekButton();
            this.btnPreset4 = new SleekButton();
            this.btnPreset5 = new SleekButton();
            this.btnPreset6 = new SleekButton();
            this.btnPreset7 = new SleekButton();
            this.btnPreset8 = new SleekButton();
            this.btnPreset9 = new SleekButton();
            this.btnPreset10 = new SleekButton();
            this.btnPreset11 = new SleekButton();
            this.borderPreview = new BorderPreview();
            this.colorDropDown = new DDColorDropDown();
            this.grpPreview = new System.Windows.Forms.GroupBox();
            this.lblPreviewText = new System.Windows.Forms.Label();
            this.lbLineStyles = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.grpPresets = new System.Windows.Forms.GroupBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkShadow = new System.Windows.Forms.CheckBox();
            this.grpPreview.SuspendLayout();
            this.grpPresets.SuspendLayout();
            this.SuspendLayout();
            //
            // btnPreset0
            //
            this.btnPreset0.AccessibleDescription = resources.GetString("btnPreset0.AccessibleDescription");
            this.btnPreset0.AccessibleName = resources.GetString("btnPreset0.AccessibleName");
            this.btnPreset0.Anchor = (AnchorStyles)resources.GetObject("btnPreset0.Anchor");
            this.btnPreset0.AutoScroll = (bool)resources.GetObject("btnPreset0.AutoScroll");
            this.btnPreset0.AutoScrollMargin = (Size)resources.GetObject("btnPreset0.AutoScrollMargin");
            this.btnPreset0.AutoScrollMinSize = (Size)resources.GetObject("btnPreset0.AutoScrollMinSize");
            this.btnPreset0.BackgroundImage = (Image)resources.GetObject("btnPreset0.BackgroundImage");
            this.btnPreset0.Dock = (DockStyle)resources.GetObject("btnPreset0.Dock");
            this.btnPreset0.Enabled = (bool)resources.GetObject("btnPreset0.Enabled");
            this.btnPreset0.Font = (Font)resources.GetObject("btnPreset0.Font");
            this.btnPreset0.Image = null;
            this.btnPreset0.ImeMode = (ImeMode)resources.GetObject("btnPreset0.ImeMode");
            this.btnPreset0.Location = (Point)resources.GetObject("btnPreset0.Location");
            this.btnPreset0.Name = "btnPreset0";
            this.btnPreset0.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("btnPreset0.RightToLeft");
            this.btnPreset0.Size = (Size)resources.GetObject("btnPreset0.Size");
            this.btnPreset0.TabIndex = (int)resources.GetObject("btnPreset0.TabIndex");
            this.btnPreset0.Tag = "0";
            this.btnPreset0.Visible = (bool)resources.GetObject("btnPreset0.Visible");
            this.btnPreset0.Click += new EventHandler(this.presetButton_Click);
            //
            // btnPreset1
            //
            this.btnPreset1.AccessibleDescription = resources.GetString("btnPreset1.AccessibleDescription");
            this.btnPreset1.AccessibleName = resources.GetString("btnPreset1.AccessibleName");
            this.btnPreset1.Anchor = (AnchorStyles)resources.GetObject("btnPreset1.Anchor");
            this.btnPreset1.AutoScroll = (bool)resources.GetObject("btnPreset1.AutoScroll");
            this.btnPreset1.AutoScrollMargin = (Size)resources.GetObject("btnPreset1.AutoScrollMargin");
            this.btnPreset1.AutoScrollMinSize = (Size)resources.GetObject("btnPreset1.AutoScrollMinSize");
            this.btnPreset1.BackgroundImage = (Image)resources.GetObject("btnPreset1.BackgroundImage");
            this.btnPreset1.Dock = (DockStyle)resources.GetObject("btnPreset1.Dock");
            this.btnPreset1.Enabled = (bool)resources.GetObject("btnPreset1.Enabled");
            this.btnPreset1.Font = (Font)resources.GetObject("btnPreset1.Font");
            this.btnPreset1.Image = null;
            this.btnPreset1.ImeMode = (ImeMode)resources.GetObject("btnPreset1.ImeMode");
            this.btnPreset1.Location = (Point)resources.GetObject("btnPreset1.Location");
            this.btnPreset1.Name = "btnPreset1";
            this.btnPreset1.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("btnPreset1.RightToLeft");
            this.btnPreset1.Size = (Size)resources.GetObject("btnPreset1.Size");
            this.btnPreset1.TabIndex = (int)resources.GetObject("btnPreset1.TabIndex");
            this.btnPreset1.Tag = "1";
            this.btnPreset1.Visible = (bool)resources.GetObject("btnPreset1.Visible");
            this.btnPreset1.Click += new EventHandler(this.presetButton_Click);
            //
            // btnPreset2
            //
            this.btnPreset2.AccessibleDescription = resources.GetString("btnPreset2.AccessibleDescription");
            this.btnPreset2.AccessibleName = resources.GetString("btnPreset2.AccessibleName");
            this.btnPreset2.Anchor = (AnchorStyles)resources.GetObject("btnPreset2.Anchor");
            this.btnPreset2.AutoScroll = (bool)resources.GetObject("btnPreset2.AutoScroll");
            this.btnPreset2.AutoScrollMargin = (Size)resources.GetObject("btnPreset2.AutoScrollMargin");
            this.btnPreset2.AutoScrollMinSize = (Size)resources.GetObject("btnPreset2.AutoScrollMinSize");
            this.btnPreset2.BackgroundImage = (Image)resources.GetObject("btnPreset2.BackgroundImage");
            this.btnPreset2.Dock = (DockStyle)resources.GetObject("btnPreset2.Dock");
            this.btnPreset2.Enabled = (bool)resources.GetObject("btnPreset2.Enabled");
            this.btnPreset2.Font = (Font)resources.GetObject("btnPreset2.Font");
            this.btnPreset2.Image = null;
            this.btnPreset2.ImeMode = (ImeMode)resources.GetObject("btnPreset2.ImeMode");
            this.btnPreset2.Location = (Point)resources.GetObject("btnPreset2.Location");
            this.btnPreset2.Name = "btnPreset2";
            this.btnPreset2.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("btnPreset2.RightToLeft");
            this.btnPreset2.Size = (Size)resources.GetObject("btnPreset2.Size");
            this.btnPreset2.TabIndex = (int)resources.GetObject("btnPreset2.TabIndex");
            this.btnPreset2.Tag = "2";
            this.btnPreset2.Visible = (bool)resources.GetObject("btnPreset2.Visible");
            this.btnPreset2.Click += new EventHandler(this.presetButton_Click);
            //
            // btnPreset3
            //
            this.btnPreset3.AccessibleDescription = resources.GetString("btnPreset3.AccessibleDescription");
            this.btnPreset3.AccessibleName = resources.GetString("btnPreset3.AccessibleName");
            this.btnPreset3.Anchor = (AnchorStyles)resources.GetObject("btnPreset3.Anchor");
            this.btnPreset3.AutoScroll = (bool)resources.GetObject("btnPreset3.AutoScroll");
            this.btnPreset3.AutoScrollMargin = (Size)resources.GetObject("btnPreset3.AutoScrollMargin");
            this.btnPreset3.AutoScrollMinSize = (Size)resources.GetObject("btnPreset3.AutoScrollMinSize");
            this.btnPreset3.BackgroundImage = (Image)resources.GetObject("btnPreset3.BackgroundImage");
            this.btnPreset3.Dock = (DockStyle)resources.GetObject("btnPreset3.Dock");
            this.btnPreset3.Enabled = (bool)resources.GetObject("btnPreset3.Enabled");
            this.btnPreset3.Font = (Font)resources.GetObject("btnPreset3.Font");
            this.btnPreset3.Image = null;
            this.btnPreset3.ImeMode = (ImeMode)resources.GetObject("btnPreset3.ImeMode");
            this.btnPreset3.Location = (Point)resources.GetObject("btnPreset3.Location");
            this.btnPreset3.Name = "btnPreset3";
            this.btnPreset3.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("btnPreset3.RightToLeft");
            this.btnPreset3.Size = (Size)resources.GetObject("btnPreset3.Size");
            this.btnPreset3.TabIndex = (int)resources.GetObject("btnPreset3.TabIndex");
            this.btnPreset3.Tag = "3";
            this.btnPreset3.Visible = (bool)resources.GetObject("btnPreset3.Visible");
            this.btnPreset3.Click += new EventHandler(this.presetButton_Click);
            //
            // btnPreset4
            //
            this.btnPreset4.AccessibleDescription = resources.GetString("btnPreset4.AccessibleDescription");
            this.btnPreset4.AccessibleName = resources.GetString("btnPreset4.AccessibleName");
            this.btnPreset4.Anchor = (AnchorStyles)resources.GetObject("btnPreset4.Anchor");
            this.btnPreset4.AutoScroll = (bool)resources.GetObject("btnPreset4.AutoScroll");
            this.btnPreset4.AutoScrollMargin = (Size)resources.GetObject("btnPreset4.AutoScrollMargin");
            this.btnPreset4.AutoScrollMinSize = (Size)resources.GetObject("btnPreset4.AutoScrollMinSize");
            this.btnPreset4.BackgroundImage = (Image)resources.GetObject("btnPreset4.BackgroundImage");
            this.btnPreset4.Dock = (DockStyle)resources.GetObject("btnPreset4.Dock");
            this.btnPreset4.Enabled = (bool)resources.GetObject("btnPreset4.Enabled");
            this.btnPreset4.Font = (Font)resources.GetObject("btnPreset4.Font");
            this.btnPreset4.Image = null;
            this.btnPreset4.ImeMode = (ImeMode)resources.GetObject("btnPreset4.ImeMode");
            this.btnPreset4.Location = (Point)resources.GetObject("btnPreset4.Location");
            this.btnPreset4.Name = "btnPreset4";
            this.btnPreset4.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("btnPreset4.RightToLeft");
            this.btnPreset4.Size = (Size)resources.GetObject("btnPreset4.Size");
            this.btnPreset4.TabIndex = (int)resources.GetObject("btnPreset4.TabIndex");
            this.btnPreset4.Tag = "4";
            this.btnPreset4.Visible = (bool)resources.GetObject("btnPreset4.Visible");
            this.btnPreset4.Click += new EventHandler(this.presetButton_Click);
            //
            // btnPreset5
            //
            this.btnPreset5.AccessibleDescription = resources.GetString("btnPreset5.AccessibleDescription");
            this.btnPreset5.AccessibleName = resources.GetString("btnPreset5.AccessibleName");
            this.btnPreset5.Anchor = (AnchorStyles)resources.GetObject("btnPreset5.Anchor");
            this.btnPreset5.AutoScroll = (bool)resources.GetObject("btnPreset5.AutoScroll");
            this.btnPreset5.AutoScrollMargin = (Size)resources.GetObject("btnPreset5.AutoScrollMargin");
            this.btnPreset5.AutoScrollMinSize = (Size)resources.GetObject("btnPreset5.AutoScrollMinSize");
            this.btnPreset5.BackgroundImage = (Image)resources.GetObject("btnPreset5.BackgroundImage");
            this.btnPreset5.Dock = (DockStyle)resources.GetObject("btnPreset5.Dock");
            this.btnPreset5.Enabled = (bool)resources.GetObject("btnPreset5.Enabled");
            this.btnPreset5.Font = (Font)resources.GetObject("btnPreset5.Font");
            this.btnPreset5.Image = null;
            this.btnPreset5.ImeMode = (ImeMode)resources.GetObject("btnPreset5.ImeMode");
            this.btnPreset5.Location = (Point)resources.GetObject("btnPreset5.Location");
            this.btnPreset5.Name = "btnPreset5";
            this.btnPreset5.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("btnPreset5.RightToLeft");
            this.btnPreset5.Size = (Size)resources.GetObject("btnPreset5.Size");
            this.btnPreset5.TabIndex = (int)resources.GetObject("btnPreset5.TabIndex");
            this.btnPreset5.Tag = "5";
            this.btnPreset5.Visible = (bool)resources.GetObject("btnPreset5.Visible");
            this.btnPreset5.Click += new EventHandler(this.presetButton_Click);
            //
            // btnPreset6
            //
            this.btnPreset6.AccessibleDescription = resources.GetString("btnPreset6.AccessibleDescription");
            this.btnPreset6.AccessibleName = resources.GetString("btnPreset6.AccessibleName");
            this.btnPreset6.Anchor = (AnchorStyles)resources.GetObject("btnPreset6.Anchor");
            this.btnPreset6.AutoScroll = (bool)resources.GetObject("btnPreset6.AutoScroll");
            this.btnPreset6.AutoScrollMargin = (Size)resources.GetObject("btnPreset6.AutoScrollMargin");
            this.btnPreset6.AutoScrollMinSize = (Size)resources.GetObject("btnPreset6.AutoScrollMinSize");
            this.btnPreset6.BackgroundImage = (Image)resources.GetObject("btnPreset6.BackgroundImage");
            this.btnPreset6.Dock = (DockStyle)resources.GetObject("btnPreset6.Dock");
            this.btnPreset6.Enabled = (bool)resources.GetObject("btnPreset6.Enabled");
            this.btnPreset6.Font = (Font)resources.GetObject("btnPreset6.Font");
            this.btnPreset6.Image = null;
            this.btnPreset6.ImeMode = (ImeMode)resources.GetObject("btnPreset6.ImeMode");
            this.btnPreset6.Location = (Point)resources.GetObject("btnPreset6.Location");
            this.btnPreset6.Name = "btnPreset6";
            this.btnPreset6.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("btnPreset6.RightToLeft");
            this.btnPreset6.Size = (Size)resources.GetObject("btnPreset6.Size");
            this.btnPreset6.TabIndex = (int)resources.GetObject("btnPreset6.TabIndex");
            this.btnPreset6.Tag = "6";
            this.btnPreset6.Visible = (bool)resources.GetObject("btnPreset6.Visible");
            this.btnPreset6.Click += new EventHandler(this.presetButton_Click);
            //
            // btnPreset7
            //
            this.btnPreset7.AccessibleDescription = resources.GetString("btnPreset7.AccessibleDescription");
            this.btnPreset7.AccessibleName = resources.GetString("btnPreset7.AccessibleName");
            this.btnPreset7.Anchor = (AnchorStyles)resources.GetObject("btnPreset7.Anchor");
            this.btnPreset7.AutoScroll = (bool)resources.GetObject("btnPreset7.AutoScroll");
            this.btnPreset7.AutoScrollMargin = (Size)resources.GetObject("btnPreset7.AutoScrollMargin");
            this.btnPreset7.AutoScrollMinSize = (Size)resources.GetObject("btnPreset7.AutoScrollMinSize");
            this.btnPreset7.BackgroundImage = (Image)resources.GetObject("btnPreset7.BackgroundImage");
            this.btnPreset7.Dock = (DockStyle)resources.GetObject("btnPreset7.Dock");
            this.btnPreset7.Enabled = (bool)resources.GetObject("btnPreset7.Enabled");
            this.btnPreset7.Font = (Font)resources.GetObject("btnPreset7.Font");
            this.btnPreset7.Image = null;
            this.btnPreset7.ImeMode = (ImeMode)resources.GetObject("btnPreset7.ImeMode");
            this.btnPreset7.Location = (Point)resources.GetObject("btnPreset7.Location");
            this.btnPreset7.Name = "btnPreset7";
            this.btnPreset7.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("btnPreset7.RightToLeft");
            this.btnPreset7.Size = (Size)resources.GetObject("btnPreset7.Size");
            this.btnPreset7.TabIndex = (int)resources.GetObject("btnPreset7.TabIndex");
            this.btnPreset7.Tag = "7";
            this.btnPreset7.Visible = (bool)resources.GetObject("btnPreset7.Visible");
            this.btnPreset7.Click += new EventHandler(this.presetButton_Click);
            //
            // btnPreset8
            //
            this.btnPreset8.AccessibleDescription = resources.GetString("btnPreset8.AccessibleDescription");
            this.btnPreset8.AccessibleName = resources.GetString("btnPreset8.AccessibleName");
            this.btnPreset8.Anchor = (AnchorStyles)resources.GetObject("btnPreset8.Anchor");
            this.btnPreset8.AutoScroll = (bool)resources.GetObject("btnPreset8.AutoScroll");
            this.btnPreset8.AutoScrollMargin = (Size)resources.GetObject("btnPreset8.AutoScrollMargin");
            this.btnPreset8.AutoScrollMinSize = (Size)resources.GetObject("btnPreset8.AutoScrollMinSize");
            this.btnPreset8.BackgroundImage = (Image)resources.GetObject("btnPreset8.BackgroundImage");
            this.btnPreset8.Dock = (DockStyle)resources.GetObject("btnPreset8.Dock");
            this.btnPreset8.Enabled = (bool)resources.GetObject("btnPreset8.Enabled");
            this.btnPreset8.Font = (Font)resources.GetObject("btnPreset8.Font");
            this.btnPreset8.Image = null;
            this.btnPreset8.ImeMode = (ImeMode)resources.GetObject("btnPreset8.ImeMode");
            this.btnPreset8.Location = (Point)resources.GetObject("btnPreset8.Location");
            this.btnPreset8.Name = "btnPreset8";
            this.btnPreset8.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("btnPreset8.RightToLeft");
            this.btnPreset8.Size = (Size)resources.GetObject("btnPreset8.Size");
            this.btnPreset8.TabIndex = (int)resources.GetObject("btnPreset8.TabIndex");
            this.btnPreset8.Tag = "8";
            this.btnPreset8.Visible = (bool)resources.GetObject("btnPreset8.Visible");
            this.btnPreset8.Click += new EventHandler(this.presetButton_Click);
            //
            // btnPreset9
            //
            this.btnPreset9.AccessibleDescription = resources.GetString("btnPreset9.AccessibleDescription");
            this.btnPreset9.AccessibleName = resources.GetString("btnPreset9.AccessibleName");
            this.btnPreset9.Anchor = (AnchorStyles)resources.GetObject("btnPreset9.Anchor");
            this.btnPreset9.AutoScroll = (bool)resources.GetObject("btnPreset9.AutoScroll");
            this.btnPreset9.AutoScrollMargin = (Size)resources.GetObject("btnPreset9.AutoScrollMargin");
            this.btnPreset9.AutoScrollMinSize = (Size)resources.GetObject("btnPreset9.AutoScrollMinSize");
            this.btnPreset9.BackgroundImage = (Image)resources.GetObject("btnPreset9.BackgroundImage");
            this.btnPreset9.Dock = (DockStyle)resources.GetObject("btnPreset9.Dock");
            this.btnPreset9.Enabled = (bool)resources.GetObject("btnPreset9.Enabled");
            this.btnPreset9.Font = (Font)resources.GetObject("btnPreset9.Font");
            this.btnPreset9.Image = null;
            this.btnPreset9.ImeMode = (ImeMode)resources.GetObject("btnPreset9.ImeMode");
            this.btnPreset9.Location = (Point)resources.GetObject("btnPreset9.Location");
            this.btnPreset9.Name = "btnPreset9";
            this.btnPreset9.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("btnPreset9.RightToLeft");
            this.btnPreset9.Size = (Size)resources.GetObject("btnPreset9.Size");
            this.btnPreset9.TabIndex = (int)resources.GetObject("btnPreset9.TabIndex");
            this.btnPreset9.Tag = "9";
            this.btnPreset9.Visible = (bool)resources.GetObject("btnPreset9.Visible");
            this.btnPreset9.Click += new EventHandler(this.presetButton_Click);
            //
            // btnPreset10
            //
            this.btnPreset10.AccessibleDescription = resources.GetString("btnPreset10.AccessibleDescription");
            this.btnPreset10.AccessibleName = resources.GetString("btnPreset10.AccessibleName");
            this.btnPreset10.Anchor = (AnchorStyles)resources.GetObject("btnPreset10.Anchor");
            this.btnPreset10.AutoScroll = (bool)resources.GetObject("btnPreset10.AutoScroll");
            this.btnPreset10.AutoScrollMargin = (Size)resources.GetObject("btnPreset10.AutoScrollMargin");
            this.btnPreset10.AutoScrollMinSize = (Size)resources.GetObject("btnPreset10.AutoScrollMinSize");
            this.btnPreset10.BackgroundImage = (Image)resources.GetObject("btnPreset10.BackgroundImage");
            this.btnPreset10.Dock = (DockStyle)resources.GetObject("btnPreset10.Dock");
            this.btnPreset10.Enabled = (bool)resources.GetObject("btnPreset10.Enabled");
            this.btnPreset10.Font = (Font)resources.GetObject("btnPreset10.Font");
            this.btnPreset10.Image = null;
            this.btnPreset10.ImeMode = (ImeMode)resources.GetObject("btnPreset10.ImeMode");
            this.btnPreset10.Location = (Point)resources.GetObject("btnPreset10.Location");
            this.btnPreset10.Name = "btnPreset10";
            this.btnPreset10.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("btnPreset10.RightToLeft");
            this.btnPreset10.Size = (Size)resources.GetObject("btnPreset10.Size");
            this.btnPreset10.TabIndex = (int)resources.GetObject("btnPreset10.TabIndex");
            this.btnPreset10.Tag = "10";
            this.btnPreset10.Visible = (bool)resources.GetObject("btnPreset10.Visible");
            this.btnPreset10.Click += new EventHandler(this.presetButton_Click);
            //
            // btnPreset11
            //
            this.btnPreset11.AccessibleDescription = resources.GetString("btnPreset11.AccessibleDescription");
            this.btnPreset11.AccessibleName = resources.GetString("btnPreset11.AccessibleName");
            this.btnPreset11.Anchor = (AnchorStyles)resources.GetObject("btnPreset11.Anchor");
            this.btnPreset11.AutoScroll = (bool)resources.GetObject("btnPreset11.AutoScroll");
            this.btnPreset11.AutoScrollMargin = (Size)resources.GetObject("btnPreset11.AutoScrollMargin");
            this.btnPreset11.AutoScrollMinSize = (Size)resources.GetObject("btnPreset11.AutoScrollMinSize");
            this.btnPreset11.BackgroundImage = (Image)resources.GetObject("btnPreset11.BackgroundImage");
            this.btnPreset11.Dock = (DockStyle)resources.GetObject("btnPreset11.Dock");
            this.btnPreset11.Enabled = (bool)resources.GetObject("btnPreset11.Enabled");
            this.btnPreset11.Font = (Font)resources.GetObject("btnPreset11.Font");
            this.btnPreset11.Image = null;
            this.btnPreset11.ImeMode = (ImeMode)resources.GetObject("btnPreset11.ImeMode");
            this.btnPreset11.Location = (Point)resources.GetObject("btnPreset11.Location");
            this.btnPreset11.Name = "btnPreset11";
            this.btnPreset11.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("btnPreset11.RightToLeft");
            this.btnPreset11.Size = (Size)resources.GetObject("btnPreset11.Size");
            this.btnPreset11.TabIndex = (int)resources.GetObject("btnPreset11.TabIndex");
            this.btnPreset11.Tag = "11";
            this.btnPreset11.Visible = (bool)resources.GetObject("btnPreset11.Visible");
            this.btnPreset11.Click += new EventHandler(this.presetButton_Click);
            //
            // borderPreview
            //
            this.borderPreview.AccessibleDescription = resources.GetString("borderPreview.AccessibleDescription");
            this.borderPreview.AccessibleName = resources.GetString("borderPreview.AccessibleName");
            this.borderPreview.Anchor = (AnchorStyles)resources.GetObject("borderPreview.Anchor");
            this.borderPreview.AutoScroll = (bool)resources.GetObject("borderPreview.AutoScroll");
            this.borderPreview.AutoScrollMargin = (Size)resources.GetObject("borderPreview.AutoScrollMargin");
            this.borderPreview.AutoScrollMinSize = (Size)resources.GetObject("borderPreview.AutoScrollMinSize");
            this.borderPreview.BackColor = SystemColors.ControlLightLight;
            this.borderPreview.BackgroundImage = (Image)resources.GetObject("borderPreview.BackgroundImage");
            this.borderPreview.Dock = (DockStyle)resources.GetObject("borderPreview.Dock");
            this.borderPreview.Enabled = (bool)resources.GetObject("borderPreview.Enabled");
            this.borderPreview.Font = (Font)resources.GetObject("borderPreview.Font");
            this.borderPreview.ImeMode = (ImeMode)resources.GetObject("borderPreview.ImeMode");
            this.borderPreview.Location = (Point)resources.GetObject("borderPreview.Location");
            this.borderPreview.Name = "borderPreview";
            this.borderPreview.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("borderPreview.RightToLeft");
            this.borderPreview.Size = (Size)resources.GetObject("borderPreview.Size");
            this.borderPreview.TabIndex = (int)resources.GetObject("borderPreview.TabIndex");
            this.borderPreview.TabStop = false;
            this.borderPreview.Visible = (bool)resources.GetObject("borderPreview.Visible");
            //
            // colorDropDown
            //
            this.colorDropDown.AccessibleDescription = resources.GetString("colorDropDown.AccessibleDescription");
            this.colorDropDown.AccessibleName = resources.GetString("colorDropDown.AccessibleName");
            this.colorDropDown.Anchor = (AnchorStyles)resources.GetObject("colorDropDown.Anchor");
            this.colorDropDown.AutoScroll = (bool)resources.GetObject("colorDropDown.AutoScroll");
            this.colorDropDown.AutoScrollMargin = (Size)resources.GetObject("colorDropDown.AutoScrollMargin");
            this.colorDropDown.AutoScrollMinSize = (Size)resources.GetObject("colorDropDown.AutoScrollMinSize");
            this.colorDropDown.BackgroundImage = (Image)resources.GetObject("colorDropDown.BackgroundImage");
            this.colorDropDown.Color = Color.Empty;
            this.colorDropDown.Dock = (DockStyle)resources.GetObject("colorDropDown.Dock");
            this.colorDropDown.Enabled = (bool)resources.GetObject("colorDropDown.Enabled");
            this.colorDropDown.Font = (Font)resources.GetObject("colorDropDown.Font");
            this.colorDropDown.ImeMode = (ImeMode)resources.GetObject("colorDropDown.ImeMode");
            this.colorDropDown.Location = (Point)resources.GetObject("colorDropDown.Location");
            this.colorDropDown.Name = "colorDropDown";
            this.colorDropDown.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("colorDropDown.RightToLeft");
            this.colorDropDown.Size = (Size)resources.GetObject("colorDropDown.Size");
            this.colorDropDown.TabIndex = (int)resources.GetObject("colorDropDown.TabIndex");
            this.colorDropDown.Visible = (bool)resources.GetObject("colorDropDown.Visible");
            this.colorDropDown.ColorChanged += new EventHandler(this.colorDropDown_ColorChanged);
            //
            // grpPreview
            //
            this.grpPreview.AccessibleDescription = resources.GetString("grpPreview.AccessibleDescription");
            this.grpPreview.AccessibleName = resources.GetString("grpPreview.AccessibleName");
            this.grpPreview.Anchor = (AnchorStyles)resources.GetObject("grpPreview.Anchor");
            this.grpPreview.BackColor = SystemColors.Control;
            this.grpPreview.BackgroundImage = (Image)resources.GetObject("grpPreview.BackgroundImage");
            this.grpPreview.Controls.Add(this.borderPreview);
            this.grpPreview.Controls.Add(this.lblPreviewText);
            this.grpPreview.Dock = (DockStyle)resources.GetObject("grpPreview.Dock");
            this.grpPreview.Enabled = (bool)resources.GetObject("grpPreview.Enabled");
            this.grpPreview.FlatStyle = FlatStyle.System;
            this.grpPreview.Font = (Font)resources.GetObject("grpPreview.Font");
            this.grpPreview.ImeMode = (ImeMode)resources.GetObject("grpPreview.ImeMode");
            this.grpPreview.Location = (Point)resources.GetObject("grpPreview.Location");
            this.grpPreview.Name = "grpPreview";
            this.grpPreview.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("grpPreview.RightToLeft");
            this.grpPreview.Size = (Size)resources.GetObject("grpPreview.Size");
            this.grpPreview.TabIndex = (int)resources.GetObject("grpPreview.TabIndex");
            this.grpPreview.TabStop = false;
            this.grpPreview.Text = resources.GetString("grpPreview.Text");
            this.grpPreview.Visible = (bool)resources.GetObject("grpPreview.Visible");
            //
            // lblPreviewText
            //
            this.lblPreviewText.AccessibleDescription = resources.GetString("lblPreviewText.AccessibleDescription");
            this.lblPreviewText.AccessibleName = resources.GetString("lblPreviewText.AccessibleName");
            this.lblPreviewText.Anchor = (AnchorStyles)resources.GetObject("lblPreviewText.Anchor");
            this.lblPreviewText.AutoSize = (bool)resources.GetObject("lblPreviewText.AutoSize");
            this.lblPreviewText.Dock = (DockStyle)resources.GetObject("lblPreviewText.Dock");
            this.lblPreviewText.Enabled = (bool)resources.GetObject("lblPreviewText.Enabled");
            this.lblPreviewText.FlatStyle = FlatStyle.System;
            this.lblPreviewText.Font = (Font)resources.GetObject("lblPreviewText.Font");
            this.lblPreviewText.Image = (Image)resources.GetObject("lblPreviewText.Image");
            this.lblPreviewText.ImageAlign = (ContentAlignment)resources.GetObject("lblPreviewText.ImageAlign");
            this.lblPreviewText.ImageIndex = (int)resources.GetObject("lblPreviewText.ImageIndex");
            this.lblPreviewText.ImeMode = (ImeMode)resources.GetObject("lblPreviewText.ImeMode");
            this.lblPreviewText.Location = (Point)resources.GetObject("lblPreviewText.Location");
            this.lblPreviewText.Name = "lblPreviewText";
            this.lblPreviewText.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("lblPreviewText.RightToLeft");
            this.lblPreviewText.Size = (Size)resources.GetObject("lblPreviewText.Size");
            this.lblPreviewText.TabIndex = (int)resources.GetObject("lblPreviewText.TabIndex");
            this.lblPreviewText.Text = resources.GetString("lblPreviewText.Text");
            this.lblPreviewText.TextAlign = (ContentAlignment)resources.GetObject("lblPreviewText.TextAlign");
            this.lblPreviewText.Visible = (bool)resources.GetObject("lblPreviewText.Visible");
            //
            // lbLineStyles
            //
            this.lbLineStyles.AccessibleDescription = resources.GetString("lbLineStyles.AccessibleDescription");
            this.lbLineStyles.AccessibleName = resources.GetString("lbLineStyles.AccessibleName");
            this.lbLineStyles.Anchor = (AnchorStyles)resources.GetObject("lbLineStyles.Anchor");
            this.lbLineStyles.BackgroundImage = (Image)resources.GetObject("lbLineStyles.BackgroundImage");
            this.lbLineStyles.ColumnWidth = (int)resources.GetObject("lbLineStyles.ColumnWidth");
            this.lbLineStyles.Dock = (DockStyle)resources.GetObject("lbLineStyles.Dock");
            this.lbLineStyles.DrawMode = DrawMode.OwnerDrawFixed;
            this.lbLineStyles.Enabled = (bool)resources.GetObject("lbLineStyles.Enabled");
            this.lbLineStyles.Font = (Font)resources.GetObject("lbLineStyles.Font");
            this.lbLineStyles.HorizontalExtent = (int)resources.GetObject("lbLineStyles.HorizontalExtent");
            this.lbLineStyles.HorizontalScrollbar = (bool)resources.GetObject("lbLineStyles.HorizontalScrollbar");
            this.lbLineStyles.ImeMode = (ImeMode)resources.GetObject("lbLineStyles.ImeMode");
            this.lbLineStyles.IntegralHeight = (bool)resources.GetObject("lbLineStyles.IntegralHeight");
            this.lbLineStyles.ItemHeight = (int)resources.GetObject("lbLineStyles.ItemHeight");
            this.lbLineStyles.Location = (Point)resources.GetObject("lbLineStyles.Location");
            this.lbLineStyles.MultiColumn = true;
            this.lbLineStyles.Name = "lbLineStyles";
            this.lbLineStyles.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("lbLineStyles.RightToLeft");
            this.lbLineStyles.ScrollAlwaysVisible = (bool)resources.GetObject("lbLineStyles.ScrollAlwaysVisible");
            this.lbLineStyles.Size = (Size)resources.GetObject("lbLineStyles.Size");
            this.lbLineStyles.TabIndex = (int)resources.GetObject("lbLineStyles.TabIndex");
            this.lbLineStyles.Visible = (bool)resources.GetObject("lbLineStyles.Visible");
            this.lbLineStyles.SelectedIndexChanged += new EventHandler(this.lbLineStyles_SelectedIndexChanged);
            //
            // label1
            //
            this.label1.AccessibleDescription = resources.GetString("label1.AccessibleDescription");
            this.label1.AccessibleName = resources.GetString("label1.AccessibleName");
            this.label1.Anchor = (AnchorStyles)resources.GetObject("label1.Anchor");
            this.label1.AutoSize = (bool)resources.GetObject("label1.AutoSize");
            this.label1.Dock = (DockStyle)resources.GetObject("label1.Dock");
            this.label1.Enabled = (bool)resources.GetObject("label1.Enabled");
            this.label1.FlatStyle = FlatStyle.System;
            this.label1.Font = (Font)resources.GetObject("label1.Font");
            this.label1.Image = (Image)resources.GetObject("label1.Image");
            this.label1.ImageAlign = (ContentAlignment)resources.GetObject("label1.ImageAlign");
            this.label1.ImageIndex = (int)resources.GetObject("label1.ImageIndex");
            this.label1.ImeMode = (ImeMode)resources.GetObject("label1.ImeMode");
            this.label1.Location = (Point)resources.GetObject("label1.Location");
            this.label1.Name = "label1";
            this.label1.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("label1.RightToLeft");
            this.label1.Size = (Size)resources.GetObject("label1.Size");
            this.label1.TabIndex = (int)resources.GetObject("label1.TabIndex");
            this.label1.Text = resources.GetString("label1.Text");
            this.label1.TextAlign = (ContentAlignment)resources.GetObject("label1.TextAlign");
            this.label1.Visible = (bool)resources.GetObject("label1.Visible");
            //
            // grpPresets
            //
            this.grpPresets.AccessibleDescription = resources.GetString("grpPresets.AccessibleDescription");
            this.grpPresets.AccessibleName = resources.GetString("grpPresets.AccessibleName");
            this.grpPresets.Anchor = (AnchorStyles)resources.GetObject("grpPresets.Anchor");
            this.grpPresets.BackgroundImage = (Image)resources.GetObject("grpPresets.BackgroundImage");
            this.grpPresets.Controls.Add(this.btnPreset0);
            this.grpPresets.Controls.Add(this.btnPreset1);
            this.grpPresets.Controls.Add(this.btnPreset2);
            this.grpPresets.Controls.Add(this.btnPreset3);
            this.grpPresets.Controls.Add(this.btnPreset4);
            this.grpPresets.Controls.Add(this.btnPreset5);
            this.grpPresets.Controls.Add(this.btnPreset6);
            this.grpPresets.Controls.Add(this.btnPreset7);
            this.grpPresets.Controls.Add(this.btnPreset8);
            this.grpPresets.Controls.Add(this.btnPreset9);
            this.grpPresets.Controls.Add(this.btnPreset10);
            this.grpPresets.Controls.Add(this.btnPreset11);
            this.grpPresets.Dock = (DockStyle)resources.GetObject("grpPresets.Dock");
            this.grpPresets.Enabled = (bool)resources.GetObject("grpPresets.Enabled");
            this.grpPresets.FlatStyle = FlatStyle.System;
            this.grpPresets.Font = (Font)resources.GetObject("grpPresets.Font");
            this.grpPresets.ImeMode = (ImeMode)resources.GetObject("grpPresets.ImeMode");
            this.grpPresets.Location = (Point)resources.GetObject("grpPresets.Location");
            this.grpPresets.Name = "grpPresets";
            this.grpPresets.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("grpPresets.RightToLeft");
            this.grpPresets.Size = (Size)resources.GetObject("grpPresets.Size");
            this.grpPresets.TabIndex = (int)resources.GetObject("grpPresets.TabIndex");
            this.grpPresets.TabStop = false;
            this.grpPresets.Text = resources.GetString("grpPresets.Text");
            this.grpPresets.Visible = (bool)resources.GetObject("grpPresets.Visible");
            //
            // btnOk
            //
            this.btnOk.AccessibleDescription = resources.GetString("btnOk.AccessibleDescription");
            this.btnOk.AccessibleName = resources.GetString("btnOk.AccessibleName");
            this.btnOk.Anchor = (AnchorStyles)resources.GetObject("btnOk.Anchor");
            this.btnOk.BackgroundImage = (Image)resources.GetObject("btnOk.BackgroundImage");
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Dock = (DockStyle)resources.GetObject("btnOk.Dock");
            this.btnOk.Enabled = (bool)resources.GetObject("btnOk.Enabled");
            this.btnOk.FlatStyle = (FlatStyle)resources.GetObject("btnOk.FlatStyle");
            this.btnOk.Font = (Font)resources.GetObject("btnOk.Font");
            this.btnOk.Image = (Image)resources.GetObject("btnOk.Image");
            this.btnOk.ImageAlign = (ContentAlignment)resources.GetObject("btnOk.ImageAlign");
            this.btnOk.ImageIndex = (int)resources.GetObject("btnOk.ImageIndex");
            this.btnOk.ImeMode = (ImeMode)resources.GetObject("btnOk.ImeMode");
            this.btnOk.Location = (Point)resources.GetObject("btnOk.Location");
            this.btnOk.Name = "btnOk";
            this.btnOk.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("btnOk.RightToLeft");
            this.btnOk.Size = (Size)resources.GetObject("btnOk.Size");
            this.btnOk.TabIndex = (int)resources.GetObject("btnOk.TabIndex");
            this.btnOk.Text = resources.GetString("btnOk.Text");
            this.btnOk.TextAlign = (ContentAlignment)resources.GetObject("btnOk.TextAlign");
            this.btnOk.Visible = (bool)resources.GetObject("btnOk.Visible");
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            //
            // btnCancel
            //
            this.btnCancel.AccessibleDescription = resources.GetString("btnCancel.AccessibleDescription");
            this.btnCancel.AccessibleName = resources.GetString("btnCancel.AccessibleName");
            this.btnCancel.Anchor = (AnchorStyles)resources.GetObject("btnCancel.Anchor");
            this.btnCancel.BackgroundImage = (Image)resources.GetObject("btnCancel.BackgroundImage");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Dock = (DockStyle)resources.GetObject("btnCancel.Dock");
            this.btnCancel.Enabled = (bool)resources.GetObject("btnCancel.Enabled");
            this.btnCancel.FlatStyle = (FlatStyle)resources.GetObject("btnCancel.FlatStyle");
            this.btnCancel.Font = (Font)resources.GetObject("btnCancel.Font");
            this.btnCancel.Image = (Image)resources.GetObject("btnCancel.Image");
            this.btnCancel.ImageAlign = (ContentAlignment)resources.GetObject("btnCancel.ImageAlign");
            this.btnCancel.ImageIndex = (int)resources.GetObject("btnCancel.ImageIndex");
            this.btnCancel.ImeMode = (ImeMode)resources.GetObject("btnCancel.ImeMode");
            this.btnCancel.Location = (Point)resources.GetObject("btnCancel.Location");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("btnCancel.RightToLeft");
            this.btnCancel.Size = (Size)resources.GetObject("btnCancel.Size");
            this.btnCancel.TabIndex = (int)resources.GetObject("btnCancel.TabIndex");
            this.btnCancel.Text = resources.GetString("btnCancel.Text");
            this.btnCancel.TextAlign = (ContentAlignment)resources.GetObject("btnCancel.TextAlign");
            this.btnCancel.Visible = (bool)resources.GetObject("btnCancel.Visible");
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            //
            // chkShadow
            //
            this.chkShadow.AccessibleDescription = resources.GetString("chkShadow.AccessibleDescription");
            this.chkShadow.AccessibleName = resources.GetString("chkShadow.AccessibleName");
            this.chkShadow.Anchor = (AnchorStyles)resources.GetObject("chkShadow.Anchor");
            this.chkShadow.Appearance = (System.Windows.Forms.Appearance)resources.GetObject("chkShadow.Appearance");
            this.chkShadow.BackgroundImage = (Image)resources.GetObject("chkShadow.BackgroundImage");
            this.chkShadow.CheckAlign = (ContentAlignment)resources.GetObject("chkShadow.CheckAlign");
            this.chkShadow.Dock = (DockStyle)resources.GetObject("chkShadow.Dock");
            this.chkShadow.Enabled = (bool)resources.GetObject("chkShadow.Enabled");
            this.chkShadow.FlatStyle = (FlatStyle)resources.GetObject("chkShadow.FlatStyle");
            this.chkShadow.Font = (Font)resources.GetObject("chkShadow.Font");
            this.chkShadow.Image = (Image)resources.GetObject("chkShadow.Image");
            this.chkShadow.ImageAlign = (ContentAlignment)resources.GetObject("chkShadow.ImageAlign");
            this.chkShadow.ImageIndex = (int)resources.GetObject("chkShadow.ImageIndex");
            this.chkShadow.ImeMode = (ImeMode)resources.GetObject("chkShadow.ImeMode");
            this.chkShadow.Location = (Point)resources.GetObject("chkShadow.Location");
            this.chkShadow.Name = "chkShadow";
            this.chkShadow.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("chkShadow.RightToLeft");
            this.chkShadow.Size = (Size)resources.GetObject("chkShadow.Size");
            this.chkShadow.TabIndex = (int)resources.GetObject("chkShadow.TabIndex");
            this.chkShadow.Text = resources.GetString("chkShadow.Text");
            this.chkShadow.TextAlign = (ContentAlignment)resources.GetObject("chkShadow.TextAlign");
            this.chkShadow.Visible = (bool)resources.GetObject("chkShadow.Visible");
            this.chkShadow.CheckedChanged += new EventHandler(this.chkShadow_CheckedChanged);
            //
            // FormatBorderDialog
            //
            this.AcceptButton = this.btnOk;
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScaleBaseSize = (Size)resources.GetObject("$this.AutoScaleBaseSize");
            this.AutoScroll = (bool)resources.GetObject("$this.AutoScroll");
            this.AutoScrollMargin = (Size)resources.GetObject("$this.AutoScrollMargin");
            this.AutoScrollMinSize = (Size)resources.GetObject("$this.AutoScrollMinSize");
            this.BackgroundImage = (Image)resources.GetObject("$this.BackgroundImage");
            this.CancelButton = this.btnCancel;
            this.ClientSize = (Size)resources.GetObject("$this.ClientSize");
            this.Controls.Add(this.colorDropDown);
            this.Controls.Add(this.chkShadow);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.grpPresets);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lbLineStyles);
            this.Controls.Add(this.grpPreview);
            this.Enabled = (bool)resources.GetObject("$this.Enabled");
            this.Font = (Font)resources.GetObject("$this.Font");
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.ImeMode = (ImeMode)resources.GetObject("$this.ImeMode");
            this.Location = (Point)resources.GetObject("$this.Location");
            this.MaximizeBox = false;
            this.MaximumSize = (Size)resources.GetObject("$this.MaximumSize");
            this.MinimizeBox = false;
            this.MinimumSize = (Size)resources.GetObject("$this.MinimumSize");
            this.Name = "FormatBorderDialog";
            this.RightToLeft = (System.Windows.Forms.RightToLeft)resources.GetObject("$this.RightToLeft");
            this.StartPosition = (FormStartPosition)resources.GetObject("$this.StartPosition");
            this.Text = resources.GetString("$this.Text");
            this.grpPreview.ResumeLayout(false);
            this.grpPresets.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        // This constructor is for use by the ActiveReports Designer.
        // Do not change it.
        public FormatBorderDialog()
        {
            this.components = null;
            this.InitializeComponent();

            // Must come after InitializeComponent, because it sets images, list items and texts on
            // controls that method creates.
            InitializeComponent2();
            // Replaces the font loaded from resources with the application's default font.
            Font = DefaultFontFactory.ApplicationDefaultFont;
        }

        /// <summary>
        /// Designer entry point: builds the form, then loads the borders of the given controls into
        /// the preview.
        /// </summary>
        public FormatBorderDialog(IDesignerHost host, UndoManager undoManager, ARControl[] arControls)
        {
            // _host must be set before InitializeComponent2 runs, because that method asks the
            // host for the colour editor.
            this._host = host;
            this._undoManager = undoManager;

            // Exceptions during setup and while reading the controls are swallowed, so the dialog
            // still opens with its defaults.
            try
            {
                this.InitializeComponent();
                this.InitializeComponent2();
                Font = DefaultFontFactory.ApplicationDefaultFont;
            }
            catch (Exception)
            {
            }

            // Runs in its own try, so a failure while reading the controls leaves the preview at
            // its defaults without undoing the setup above. It relies on borderPreview, which
            // InitializeComponent creates.
            try
            {
                this.InitARControls(arControls);
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Second setup pass. It assigns the preset images, fills the line-style list, selects the
        /// starting style and colour, hooks the preview's click event, optionally takes the host's
        /// colour editor, and sets the localized texts.
        /// </summary>
        private void InitializeComponent2()
        {
            btnPreset0.Image = CommonResources.BorderPreset0;
            btnPreset1.Image = CommonResources.BorderPreset1;
            btnPreset2.Image = CommonResources.BorderPreset2;
            btnPreset3.Image = CommonResources.BorderPreset3;
            btnPreset4.Image = CommonResources.BorderPreset4;
            btnPreset5.Image = CommonResources.BorderPreset5;
            btnPreset6.Image = CommonResources.BorderPreset6;
            btnPreset7.Image = CommonResources.BorderPreset7;
            btnPreset8.Image = CommonResources.BorderPreset8;
            btnPreset9.Image = CommonResources.BorderPreset9;
            btnPreset10.Image = CommonResources.BorderPreset10;
            btnPreset11.Image = CommonResources.BorderPreset11;

            // Each column is 48 pixels wide, the cell width used in the centring example in
            // lbLineStyles_DrawItem.
            lbLineStyles.ColumnWidth = 48;
            // Clearing first makes the list hold exactly these fourteen entries, so each index
            // equals its style number.
            lbLineStyles.Items.Clear();
            lbLineStyles.Items.Add(CommonResources.BLStyleNone);
            lbLineStyles.Items.Add(CommonResources.BLStyleSolid);
            lbLineStyles.Items.Add(CommonResources.BLStyleDash);
            lbLineStyles.Items.Add(CommonResources.BLStyleDot);
            lbLineStyles.Items.Add(CommonResources.BLStyleDashDot);
            lbLineStyles.Items.Add(CommonResources.BLStyleDashDotDot);
            lbLineStyles.Items.Add(CommonResources.BLStyleDouble);
            lbLineStyles.Items.Add(CommonResources.BLStyleThickSolid);
            lbLineStyles.Items.Add(CommonResources.BLStyleThickDash);
            lbLineStyles.Items.Add(CommonResources.BLStyleThickDot);
            lbLineStyles.Items.Add(CommonResources.BLStyleThickDashDot);
            lbLineStyles.Items.Add(CommonResources.BLStyleThickDashDotDot);
            lbLineStyles.Items.Add(CommonResources.BLStyleThickDouble);
            lbLineStyles.Items.Add(CommonResources.BLStyleExtraThickSolid);

            // Owner drawing is forced again here whatever the resources set, and the DrawItem
            // handler is attached only at this point.
            lbLineStyles.DrawMode = DrawMode.OwnerDrawFixed;
            this.lbLineStyles.DrawItem += new DrawItemEventHandler(lbLineStyles_DrawItem);
            // Fixed row height of 18 pixels for every entry.
            lbLineStyles.ItemHeight = 18;

            // SelectedIndexChanged is already wired by InitializeComponent, so this sets
            // m_currentLineStyle to index 1 before the user touches the list. Without it the
            // current style would stay at 0.
            lbLineStyles.SelectedIndex = 1;

            //connect the border preview's event
            this.borderPreview.BorderClick += new BorderPreview.BorderClickHandler(borderPreview_BorderClick);

            //initialize the color drop down
            colorDropDown.Color = Color.Black;

            //get the designer's color editor provider and use its editor
            //for the color dropdown
            if (this._host != null)
            {
                // Without a host, or without this service, the drop-down keeps its own editor. The
                // parameterless constructor always takes this path.
                var uiSvc = this._host.GetService(typeof(VSDesignerInternal.IColorEditorProvider)) as VSDesignerInternal.IColorEditorProvider;
                if (uiSvc != null)
                {
                    this.colorDropDown.Editor = uiSvc.Editor;
                }
            }

            // These resource strings overwrite the texts InitializeComponent loaded, so they are
            // what the user sees.
            this.grpPreview.Text = Resources.FormatBorderDialog_grpPreviewText;
            this.grpPresets.Text = Resources.FormatBorderDialog_grpPresetsText;
            this.lblPreviewText.Text = Resources.FormatBorderDialog_lblPreviewTextText;
            this.label1.Text = Resources.FormatBorderDialog_label1Text;
            this.btnOk.Text = Resources.FormatBorderDialog_btnOkText;
            this.btnCancel.Text = Resources.FormatBorderDialog_btnCancelText;
            this.chkShadow.Text = Resources.FormatBorderDialog_chkShadowText;
            this.Text = Resources.FormatBorderDialog_Text;
        }

        // This method is for initializing the border preview with the
        // options selected in the ARControls.
        private void InitARControls(ARControl[] arControls)
        {
            if (arControls == null)
            {
                // A null array leaves _arControls null and the preview at its default context.
                return;
            }
            if (arControls.Length == 0)
            {
                // An empty array is handled the same way as null.
                return;
            }

            // Kept so btnOk_Click writes back to the same controls that seeded the preview.
            _arControls = arControls;

            int size = _arControls.Length;

            //use the last control's styles to initialize the preview
            ARControl control = _arControls[size - 1];
            // These start as the last control's values and serve as the reference that every other
            // control is compared against.
            FormatDialogBorderLineStyle leftStyle, topStyle, rightStyle, bottomStyle;
            Color leftColor, topColor, rightColor, bottomColor;
            // The cast relies on the dialog's style numbers matching BorderLineStyle numerically,
            // the same assumption btnOk_Click makes in reverse.
            leftStyle = (FormatDialogBorderLineStyle)control.Border.LeftStyle;
            leftColor = control.Border.LeftColor;

            topStyle = (FormatDialogBorderLineStyle)control.Border.TopStyle;
            topColor = control.Border.TopColor;

            rightStyle = (FormatDialogBorderLineStyle)control.Border.RightStyle;
            rightColor = control.Border.RightColor;

            bottomStyle = (FormatDialogBorderLineStyle)control.Border.BottomStyle;
            bottomColor = control.Border.BottomColor;

            // Walks the remaining controls backwards from the second to last. An edge is only ever
            // switched to Undefined here and never back, so one mismatch is enough.
            for (int i = size - 2; i >= 0; i--)
            {
                control = _arControls[i];

                //check if the left device styles are the same
                if (((int)leftStyle != (byte)control.Border.LeftStyle) || (leftColor != control.Border.LeftColor))
                {
                    // Colour mismatches count too, and Color equality in System.Drawing also
                    // compares named-colour state, so a named colour and the same ARGB value count
                    // as different. For example, left edges Solid, Solid, Dash: the reference is
                    // Dash, and index 1 (Solid) already turns it Undefined.
                    leftStyle = FormatDialogBorderLineStyle.Undefined;
                }

                //check if the top device styles are the same
                if (((int)topStyle != (byte)control.Border.TopStyle) || (topColor != control.Border.TopColor))
                {
                    topStyle = FormatDialogBorderLineStyle.Undefined;
                }

                //check if the right device styles are the same
                if (((int)rightStyle != (byte)control.Border.RightStyle) || (rightColor != control.Border.RightColor))
                {
                    rightStyle = FormatDialogBorderLineStyle.Undefined;
                }

                //check if the bottom device styles are the same
                if (((int)bottomStyle != (byte)control.Border.BottomStyle) || (bottomColor != control.Border.BottomColor))
                {
                    bottomStyle = FormatDialogBorderLineStyle.Undefined;
                }
            }

            // An Undefined edge still carries the last control's colour into the preview.
            borderPreview.m_borderContext.LeftColor = leftColor;
            borderPreview.m_borderContext.LeftStyle = leftStyle;
            borderPreview.m_borderContext.TopColor = topColor;
            borderPreview.m_borderContext.TopStyle = topStyle;
            borderPreview.m_borderContext.RightColor = rightColor;
            borderPreview.m_borderContext.RightStyle = rightStyle;
            borderPreview.m_borderContext.BottomColor = bottomColor;
            borderPreview.m_borderContext.BottomStyle = bottomStyle;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // With no controls to edit, OK closes the dialog without opening a transaction.
            if (this._arControls == null || _arControls.Length == 0)
            {
                // The button's DialogResult is OK, so a caller that shows this dialog modally
                // still receives OK here even though nothing was written.
                this.Close();
                return;
            }
            // The context the preview and the handlers have been editing since construction.
            BorderPreview.BorderContext borderContext = this.borderPreview.m_borderContext;

            IComponentChangeService changeService = (IComponentChangeService)this._host.GetService(typeof(IComponentChangeService));

            // All controls change inside one transaction, so a single undo reverts them all. If
            // anything throws before Commit, disposing the uncommitted transaction cancels it.
            using (DesignerTransaction dt = _host.CreateTransaction(CommonResources.BorderTransaction))
            {
                // Descriptor for ARControl's Border property, passed to both change notifications
                // for each control.
                PropertyDescriptor propDesc = TypeDescriptor.GetProperties(typeof(ARControl))["Border"];

                //loop through each control and set its Border
                foreach (ARControl control in this._arControls)
                {
                    // The OnComponentChanging and OnComponentChanged calls around each control let
                    // the designer record the Border change for undo.
                    changeService.OnComponentChanging(control, propDesc);
                    // Border's own properties are looked up by name, so the string keys below must
                    // match its property names.
                    PropertyDescriptorCollection innerProps = TypeDescriptor.GetProperties(control.Border);

                    // Style and colour are written together only for edges that are not Undefined.
                    // Edges left mixed keep each control's own values.
                    if (borderContext.LeftStyle != FormatDialogBorderLineStyle.Undefined)
                    {
                        // The double cast assumes the dialog's style numbers match BorderLineStyle
                        // for every defined style.
                        innerProps["LeftStyle"].SetValue(control.Border, (BorderLineStyle)(byte)borderContext.LeftStyle);
                        innerProps["LeftColor"].SetValue(control.Border, borderContext.LeftColor);
                    }
                    if (borderContext.TopStyle != FormatDialogBorderLineStyle.Undefined)
                    {
                        innerProps["TopStyle"].SetValue(control.Border, (BorderLineStyle)(byte)borderContext.TopStyle);
                        innerProps["TopColor"].SetValue(control.Border, borderContext.TopColor);
                    }
                    if (borderContext.RightStyle != FormatDialogBorderLineStyle.Undefined)
                    {
                        innerProps["RightStyle"].SetValue(control.Border, (BorderLineStyle)(byte)borderContext.RightStyle);
                        innerProps["RightColor"].SetValue(control.Border, borderContext.RightColor);
                    }

                    if (borderContext.BottomStyle != FormatDialogBorderLineStyle.Undefined)
                    {
                        innerProps["BottomStyle"].SetValue(control.Border, (BorderLineStyle)(byte)borderContext.BottomStyle);
                        innerProps["BottomColor"].SetValue(control.Border, borderContext.BottomColor);
                    }
                    // No old value is given, and the new value is the Border object that was just
                    // changed.
                    changeService.OnComponentChanged(control, propDesc, null, control.Border);
                }

                // Commit must come before the using block ends, or disposing the transaction
                // cancels the changes.
                dt.Commit();
            }

            // Close runs only after a successful commit. An exception thrown above escapes before
            // this line.
            this.Close();
        }

        #region ListBox drawing event handler

        /// <summary>
        /// Draws each list entry centred in its cell, whether the entry is an image or a string.
        /// </summary>
        private void lbLineStyles_DrawItem(object sender, DrawItemEventArgs e)
        {
            //This is the DrawItem call back function which draws the
            //ListBox items.

            int index = e.Index;
            Graphics graph = e.Graphics;
            Rectangle bounds = e.Bounds;

            // The items are the resource values added in InitializeComponent2. Only Image and
            // string items get content, and anything else gets only its background.
            object item = lbLineStyles.Items[index];

            // The listbox items are either bitmaps or strings
            e.DrawBackground();

            if (item is Image)
            {
                //handle the bitmap items by drawing the bitmap
                //in the middle of each item.
                Image img = (Image)item;
                // Centres the item in its cell. For example, in a 48-pixel cell a 30-pixel-wide
                // image starts at (48 - 30) / 2 = 9, and then the cell's own Left and Top are
                // added.
                Rectangle rect = new Rectangle(
                    (bounds.Width - img.Width) / 2,
                    (bounds.Height - img.Height) / 2,
                    img.Width,
                    img.Height);

                rect.Offset(bounds.Left, bounds.Top);

                graph.DrawImage(img, rect);
            }
            else if (item is string)
            {
                //draw the string items as is

                SolidBrush brush = new SolidBrush(e.ForeColor);

                // Strings are centred the same way as images, measured within the cell size so
                // that long text wraps inside it.
                string val = (string)item;

                SizeF size = graph.MeasureString(val, e.Font, bounds.Size);

                RectangleF rect = new RectangleF(
                    (bounds.Width - size.Width) / 2,
                    (bounds.Height - size.Height) / 2,
                    size.Width,
                    size.Height);
                rect.Offset(bounds.Left, bounds.Top);

                graph.DrawString(val, e.Font, brush, rect);
                // The brush is created per item, so it is disposed after each draw.
                brush.Dispose();
            }
            // The focus rectangle follows the selected index rather than the item's draw state.
            if (index == lbLineStyles.SelectedIndex)
            {
                e.DrawFocusRectangle();
            }
        }
        #endregion

        #region BorderPreview's Event Handler

        /// <summary>
        /// Applies the current style and colour to the single edge the user clicked in the preview.
        /// </summary>
        private void borderPreview_BorderClick(BorderEdges borderPosition)
        {
            //This is the event handler for when any edge of the border on the preview
            //widget is clicked. It simply changes the preview's border according to
            //the position of the current selected border of the dialog.

            switch (borderPosition)
            {
                // Each case copies both colour and style, so clicking an edge while list entry 0
                // is selected sets it to style 0.
                case BorderEdges.Top:
                    this.borderPreview.m_borderContext.TopColor = m_currentColor;
                    this.borderPreview.m_borderContext.TopStyle = m_currentLineStyle;
                    break;

                case BorderEdges.Left:
                    this.borderPreview.m_borderContext.LeftColor = m_currentColor;
                    this.borderPreview.m_borderContext.LeftStyle = m_currentLineStyle;
                    break;
                case BorderEdges.Right:
                    this.borderPreview.m_borderContext.RightColor = m_currentColor;
                    this.borderPreview.m_borderContext.RightStyle = m_currentLineStyle;
                    break;
                case BorderEdges.Bottom:
                    this.borderPreview.m_borderContext.BottomColor = m_currentColor;
                    this.borderPreview.m_borderContext.BottomStyle = m_currentLineStyle;
                    break;
            }
            // Update repaints at once, while the other handlers only invalidate and wait for the
            // next paint.
            this.borderPreview.Invalidate();
            this.borderPreview.Update();
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs on every selection change, including the one InitializeComponent2 makes. A cleared
        /// selection gives -1, and that value is cast as is.
        /// </summary>
        private void lbLineStyles_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            //code to handle selected index changed of lbLineStyles
            m_currentLineStyle = (FormatDialogBorderLineStyle)this.lbLineStyles.SelectedIndex;
        }

        /// <summary>
        /// Changes only the preview's context and repaints it on the next paint.
        /// </summary>
        private void chkShadow_CheckedChanged(object sender, System.EventArgs e)
        {
            //code to handle shadow is checked
            this.borderPreview.m_borderContext.Shadow = chkShadow.Checked;
            this.borderPreview.Invalidate();
        }

        private void presetButton_Click(object sender, System.EventArgs e)
        {
            // Index into the preset table's rows, taken from the button's Tag.
            int id;
            if (sender is SleekButton)
            {
                SleekButton preset = (SleekButton)sender;
                // A Tag that is neither a string nor an int falls back to preset 0, which clears
                // all edges. A Tag outside 0 to 11 would index past the table.
                id = 0;
                if (preset.Tag != null)
                {
                    if (preset.Tag is string)
                    {
                        // A string Tag that is not a number makes int.Parse throw. The Tags set in
                        // InitializeComponent are "0" to "11".
                        id = int.Parse((string)preset.Tag);
                    }
                    else if (preset.Tag is int)
                    {
                        id = (int)preset.Tag;
                    }
                }
            }
            else
            {
                // Clicks from anything other than a SleekButton are ignored.
                return;
            }
            // The all-zero row is the only preset that clears edges. It writes style 0, which is
            // the first list entry, to all four edges. Every other preset overwrites only its
            // non-zero edges and leaves the rest unchanged.
            bool no_border = ((this._presetBorders[id, 0] == 0) && (this._presetBorders[id, 1] == 0) && (this._presetBorders[id, 2] == 0) && (this._presetBorders[id, 3] == 0));
            // The table columns are Top, Left, Right, Bottom. For example, row 8 { 1, 0, 0, 1 }
            // sets top and bottom to style 1 and keeps left and right.
            if ((this._presetBorders[id, 0] != 0) || no_border)
            {
                // Table values are list indexes, so row 6 { 0, 0, 0, 6 } sets only the bottom
                // edge, to list entry 6.
                this.borderPreview.m_borderContext.TopStyle = (FormatDialogBorderLineStyle)this._presetBorders[id, 0];
                // Presets take the current colour from the drop-down, not the selected line style.
                this.borderPreview.m_borderContext.TopColor = this.m_currentColor;
            }
            if ((this._presetBorders[id, 1] != 0) || no_border)
            {
                this.borderPreview.m_borderContext.LeftStyle = (FormatDialogBorderLineStyle)this._presetBorders[id, 1];
                this.borderPreview.m_borderContext.LeftColor = this.m_currentColor;
            }
            if ((this._presetBorders[id, 2] != 0) || no_border)
            {
                this.borderPreview.m_borderContext.RightStyle = (FormatDialogBorderLineStyle)this._presetBorders[id, 2];
                this.borderPreview.m_borderContext.RightColor = this.m_currentColor;
            }
            if ((this._presetBorders[id, 3] != 0) || no_border)
            {
                this.borderPreview.m_borderContext.BottomStyle = (FormatDialogBorderLineStyle)this._presetBorders[id, 3];
                this.borderPreview.m_borderContext.BottomColor = this.m_currentColor;
            }
            // Repaints later. Unlike an edge click, no immediate Update is forced.
            this.borderPreview.Invalidate();
        }

        private void colorDropDown_ColorChanged(object sender, EventArgs e)
        {
            // Only later edge clicks and presets use the new colour. Edges already set in the
            // preview keep theirs.
            this.m_currentColor = colorDropDown.Color;
        }

        /// <summary>
        /// The button's DialogResult is Cancel, so a modal caller receives Cancel, and the
        /// preview's edits are discarded with the form.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            Close();
        }
        #endregion

        /// <summary>
        /// BorderPreview reports clicks with these values. A value not handled in
        /// borderPreview_BorderClick still repaints the preview but changes nothing.
        /// </summary>
        internal enum BorderEdges
        {
            Top,
            Left,
            Right,
            Bottom
        }
    }
}
