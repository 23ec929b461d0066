/*
 * Shows an error banner with a warning icon, a message label and a close button, plus a details
 * area that can be shown or hidden and holds the detail text with copy and clear buttons.
 * BindToModel ties the panel's visibility, the message and the detail text to an
 * ErrorPaneViewModel. ShowError and the details button change the bottom panel's visibility and
 * then call UpdateUi, which sets the height to one of two cached values. Those heights are taken
 * from the child panel sizes whenever the font changes. SetFlatDesignerStyle swaps in a flat look
 * once, and GetElements exposes the child colours for theming.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	using Resources = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources;
    internal class ErrorPanel : UserControl, IColorableControl
    {
        /// <summary>
        /// Runs once before any instance exists, so the InjectTo call on the Resources type happens
        /// before the constructor reads icons and texts from Resources.
        /// </summary>
        static ErrorPanel()
        {
            Tools.EmbeddedResourceManager.InjectTo(typeof(Resources));
        }

        /// <summary>
        /// Both arguments are required and throw ArgumentNullException when null.
        /// InitializeComponent must run first because every later line touches the controls it
        /// creates.
        /// </summary>
        public ErrorPanel(BaseApplicationContext context, ViewerModel viewerModel)
        {
            _context = context ?? throw new ArgumentNullException("context");
            _viewerModel = viewerModel ?? throw new ArgumentNullException("viewerModel");

            InitializeComponent();

            _warningPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            _warningPictureBox.Image = Resources.warning_64px;

            if (_viewerModel.IsRunningInsideVisualStudio())
            {
                _closeButton.FlatStyle = FlatStyle.Flat;
                _closeButton.FlatAppearance.BorderSize = 0;
            }

            _clearAllButton.Text = Resources.ClearAllText;
            _copyButton.Text = Resources.CopyText;
            this.Font = DefaultFontFactory.ApplicationDefaultFont;
            _errorLabel.AutoEllipsis = true;
            _errorLabel.AutoSize = true;
            // The handler is attached after the Font assignment above, so that assignment does not
            // trigger it.
            this.FontChanged += (sender, args) => ReInitializeAfterFontChanged();

            // Direct call so the heights, the details button text and the close image exist for
            // the initial font before any FontChanged event.
            ReInitializeAfterFontChanged();
        }

        private void ReInitializeAfterFontChanged()
        {
            // The two heights are cached from the current panel sizes; for example, a 40 px top
            // panel and a 120 px bottom panel give LargeHeight 160 and SmallHeight 40.
            LargeHeight = _topPanel.Height + _bottomPanel.Height;
            SmallHeight = _topPanel.Height;
            UpdateUi();
            // A new bitmap is built 4 px smaller than the button in each direction, so a 24x24
            // button gets a 20x20 image.
            _closeButton.Image = new Bitmap(Resources.x_button_64px, _closeButton.Width - 4, _closeButton.Height - 4);
        }

        internal void SetFlatDesignerStyle()
        {
            // The guard makes this one-shot; without it each call would move the clear and copy
            // buttons down another 4 px.
            if (_usedFlatStyle)
            {
                return;
            }
            _usedFlatStyle = true;

            LargeHeight = _topPanel.Height + _bottomPanel.Height;
            SmallHeight = _topPanel.Height;

            Font = DefaultFontFactory.ApplicationDefaultFont;

            _errorLabel.Margin = new Padding(3, 9, 3, 9);
            _warningPictureBox.Image = Properties.Resources.WarningIcon;
            _warningPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;

            _closeButton.Image = Properties.Resources.CloseIcon;
            _closeButton.FlatStyle = FlatStyle.Flat;
            _closeButton.FlatAppearance.BorderSize = 0;
            _closeButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(224, 224, 224);
            _closeButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(224, 224, 224);
            _closeButton.BackColor = Color.FromArgb(241, 241, 241);

            _detailsTextBox.ReadOnly = true;

            // Moves the buttons down 4 px, which is why the guard above must hold.
            _clearAllButton.Location = new Point(_clearAllButton.Location.X, _clearAllButton.Location.Y + 4);
            _copyButton.Location = new Point(_copyButton.Location.X, _copyButton.Location.Y + 4);
        }

        /// <summary>
        /// Keeps the view model and binds three of its properties one way into the control.
        /// </summary>
        public void BindToModel(ErrorPaneViewModel viewModel)
        {
            _paneViewModel = viewModel;

            _paneViewModel
                .Bind(m => m.IsPanelVisible, this, (t, b) => t.Visible = b);

            _paneViewModel
                .Bind(m => m.MessageText, this, (t, b) => t._errorLabel.Text = b);

            _paneViewModel
                .Bind(m => m.DetailText, this, (t, b) => t._detailsTextBox.Text = b);
        }

        public void ShowError()
        {
            // The details area is always collapsed first, so the panel opens at SmallHeight with
            // the show-details caption.
            _bottomPanel.Visible = false;
            UpdateUi();
            this.Visible = true;
            this.BringToFront();
        }

        /// <summary>
        /// Must be called after every change to _bottomPanel.Visible, because both the button
        /// caption and Height are derived only from that flag.
        /// </summary>
        private void UpdateUi()
        {
            _detailsButton.Text = _bottomPanel.Visible ? Resources.HideDetailsText : Resources.ShowDetailsText;
            Height = _bottomPanel.Visible ? LargeHeight : SmallHeight;
        }

        private void CopyToClipBoard(string text)
        {
            try
            {
                // When no ICopySelectionService is registered, the copy silently does nothing.
                _context.ServiceContainer.GetService<ICopySelectionService>()?.CopyToClipBoard(text);
            }
            catch (System.Security.SecurityException se)
            {
                // Only a SecurityException is caught and passed to the viewer model; any other
                // exception propagates to the click handler.
                _viewerModel.HandleError(se);
            }
        }

        private void DetailsButtonClick(object sender, EventArgs e)
        {
            _bottomPanel.Visible = !_bottomPanel.Visible;
            UpdateUi();
        }

        private void ClearAllButtonClick(object sender, EventArgs e)
        {
            // Clear all and close both only hide this control; neither changes the bound view
            // model.
            this.Visible = false;
        }

        private void CopyButtonClick(object sender, EventArgs e)
        {
            CopyToClipBoard(_detailsTextBox.Text);
        }

        private void CloseButtonClick(object sender, EventArgs e)
        {
            this.Visible = false;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary>
        /// Gives the label's text colour, then the elements of each child control; the warning
        /// picture box and tableLayoutPanel1 are not included.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements() =>
            new[] 
                {     
                    new ColorableElement
                        {
                            ControlType = ControlType.Label,
                            ElementType = ElementType.Text,
                            ApplyColor = color => _errorLabel.ForeColor = color
                        }
                }
                .Concat(_topPanel.GetComponentElements())
                .Concat(_bottomPanel.GetComponentElements())
                .Concat(_closeButton.GetComponentElements())
                .Concat(_detailsButton.GetComponentElements())
                .Concat(_detailsPanel.GetComponentElements())
                .Concat(_detailsTextBox.GetComponentElements())
                .Concat(_copyButton.GetComponentElements())
                .Concat(_clearAllButton.GetComponentElements())
            ;

        /// <summary>
        /// Has no nested colourable controls; all children are covered by GetElements.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls() => Enumerable.Empty<IColorableControl>();

        #region Fields
        /// <summary>
        /// Height with the details area shown (top plus bottom panel); set in
        /// ReInitializeAfterFontChanged and SetFlatDesignerStyle.
        /// </summary>
        private int LargeHeight;
        /// <summary>
        /// Height with only the top panel shown.
        /// </summary>
        private int SmallHeight;

        private readonly BaseApplicationContext _context;
        private readonly ViewerModel _viewerModel;
        private ErrorPaneViewModel _paneViewModel;
        /// <summary>
        /// Set by SetFlatDesignerStyle so that its layout changes apply only once.
        /// </summary>
        private bool _usedFlatStyle = false;
        #endregion

        #region Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Layout comes from the resource file; the table row holds icon, label, details button and
        /// close button in columns 0, 1, 2 and 3.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorPanel));
            this._topPanel = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._warningPictureBox = new System.Windows.Forms.PictureBox();
            this._detailsButton = new System.Windows.Forms.Button();
            this._closeButton = new System.Windows.Forms.Button();
            this._errorLabel = new System.Windows.Forms.Label();
            this._bottomPanel = new System.Windows.Forms.Panel();
            this._detailsPanel = new System.Windows.Forms.Panel();
            this._copyButton = new System.Windows.Forms.Button();
            this._clearAllButton = new System.Windows.Forms.Button();
            this._detailsTextBox = new System.Windows.Forms.TextBox();
            this._topPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this._warningPictureBox).BeginInit();
            this._bottomPanel.SuspendLayout();
            this._detailsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _topPanel
            // 
            resources.ApplyResources(this._topPanel, "_topPanel");
            this._topPanel.Controls.Add(this.tableLayoutPanel1);
            this._topPanel.Name = "_topPanel";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._warningPictureBox, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._detailsButton, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this._closeButton, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this._errorLabel, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _warningPictureBox
            // 
            resources.ApplyResources(this._warningPictureBox, "_warningPictureBox");
            this._warningPictureBox.Name = "_warningPictureBox";
            this._warningPictureBox.TabStop = false;
            // 
            // _detailsButton
            // 
            resources.ApplyResources(this._detailsButton, "_detailsButton");
            this._detailsButton.Name = "_detailsButton";
            this._detailsButton.UseVisualStyleBackColor = true;
            this._detailsButton.Click += new System.EventHandler(this.DetailsButtonClick);
            // 
            // _closeButton
            // 
            resources.ApplyResources(this._closeButton, "_closeButton");
            this._closeButton.Name = "_closeButton";
            this._closeButton.UseVisualStyleBackColor = true;
            this._closeButton.Click += new System.EventHandler(this.CloseButtonClick);
            // 
            // _errorLabel
            // 
            resources.ApplyResources(this._errorLabel, "_errorLabel");
            this._errorLabel.Name = "_errorLabel";
            // 
            // _bottomPanel
            // 
            this._bottomPanel.Controls.Add(this._detailsPanel);
            resources.ApplyResources(this._bottomPanel, "_bottomPanel");
            this._bottomPanel.Name = "_bottomPanel";
            // 
            // _detailsPanel
            // 
            resources.ApplyResources(this._detailsPanel, "_detailsPanel");
            this._detailsPanel.Controls.Add(this._copyButton);
            this._detailsPanel.Controls.Add(this._clearAllButton);
            this._detailsPanel.Controls.Add(this._detailsTextBox);
            this._detailsPanel.Name = "_detailsPanel";
            // 
            // _copyButton
            // 
            resources.ApplyResources(this._copyButton, "_copyButton");
            this._copyButton.Name = "_copyButton";
            this._copyButton.UseVisualStyleBackColor = true;
            this._copyButton.Click += new System.EventHandler(this.CopyButtonClick);
            // 
            // _clearAllButton
            // 
            resources.ApplyResources(this._clearAllButton, "_clearAllButton");
            this._clearAllButton.Name = "_clearAllButton";
            this._clearAllButton.UseVisualStyleBackColor = true;
            this._clearAllButton.Click += new System.EventHandler(this.ClearAllButtonClick);
            // 
            // _detailsTextBox
            // 
            resources.ApplyResources(this._detailsTextBox, "_detailsTextBox");
            this._detailsTextBox.Name = "_detailsTextBox";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._bottomPanel);
            this.Controls.Add(this._topPanel);
            this.Name = "ErrorPanel";
            this._topPanel.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)this._warningPictureBox).EndInit();
            this._bottomPanel.ResumeLayout(false);
            this._detailsPanel.ResumeLayout(false);
            this._detailsPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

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
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Panel _topPanel;
        private System.Windows.Forms.Panel _bottomPanel;
        private System.Windows.Forms.Button _closeButton;
        private System.Windows.Forms.Button _detailsButton;
        private System.Windows.Forms.Label _errorLabel;
        private System.Windows.Forms.PictureBox _warningPictureBox;
        private System.Windows.Forms.Panel _detailsPanel;
        private System.Windows.Forms.TextBox _detailsTextBox;
        private System.Windows.Forms.Button _copyButton;
        private System.Windows.Forms.Button _clearAllButton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

        #endregion
    }
}
