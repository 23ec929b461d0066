/*
 * An error strip whose top row holds a warning icon, the message, a details toggle and a close
 * button, and whose bottom panel holds a details text box with copy and clear buttons. Height
 * alternates between SmallHeight (top panel only) and LargeHeight (both panels), and UpdateUi
 * applies whichever matches the bottom panel's visibility. Content arrives in two ways: ShowError
 * fills it from an exception, and BindToModel ties visibility and both texts to an
 * ErrorPaneViewModel. GetElements gathers the label colour and the child controls' colourable
 * elements for theming.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    using System.ComponentModel;
    using System.Windows.Forms;
    using ActiveReports.Tools;
    using GrapeCity.ActiveReports.Viewer.Common.Internal;
    using Theming;
    using GrapeCity.Viewer.Common;
    using GrapeCity.Viewer.Common.Model;
    using GrapeCity.Viewer.Common.ViewModel;
    using Properties;

    internal class ErrorPanel : UserControl, IColorableControl
    {
        private readonly BaseApplicationContext _context;
        private readonly ViewerModel _viewerModel;
        private ErrorPaneViewModel _paneViewModel;

        /// <summary>
        /// These must be computed before UpdateUi reads them. They are refreshed whenever the font
        /// changes, because panel heights can change with it.
        /// </summary>
        private int LargeHeight;
        private int SmallHeight;
        private bool _usedFlatStyle = false;

        private IContainer components;
        private Panel _topPanel;
        private Panel _bottomPanel;
        private Button _closeButton;
        private Button _detailsButton;
        private Label _errorLabel;
        private PictureBox _warningPictureBox;
        private Panel _detailsPanel;
        private TextBox _detailsTextBox;
        private Button _copyButton;
        private Button _clearAllButton;
        private TableLayoutPanel tableLayoutPanel1;

        static ErrorPanel()
        {
            // Runs once before the first ErrorPanel is created, so every Resources lookup in
            // instances comes after InjectTo.
            EmbeddedResourceManager.InjectTo(typeof(Resources));
        }

        public ErrorPanel(BaseApplicationContext context, ViewerModel viewerModel)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _viewerModel = viewerModel ?? throw new ArgumentNullException(nameof(viewerModel));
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

            Font = DefaultFontFactory.ApplicationDefaultFont;
            _errorLabel.AutoEllipsis = true;
            _errorLabel.AutoSize = true;

            // Subscribing before the explicit call means later font changes also recompute both
            // heights and rebuild the close image.
            FontChanged += (sender, args) => { ReInitializeAfterFontChanged(); };
            ReInitializeAfterFontChanged();
        }

        private void ReInitializeAfterFontChanged()
        {
            LargeHeight = _topPanel.Height + _bottomPanel.Height;
            SmallHeight = _topPanel.Height;

            UpdateUi();

            // The close icon is rescaled to the button size minus 4 px, for example 20×20 for a
            // 24×24 button, and is recreated on each call.
            _closeButton.Image = new Bitmap(Resources.x_button_64px, _closeButton.Width - 4, _closeButton.Height - 4);
        }

        internal void SetFlatDesignerStyle()
        {
            // The guard makes this run once. Repeated calls would otherwise keep shifting the copy
            // and clear buttons down by another 4 px each time.
            if (_usedFlatStyle)
                return;
            _usedFlatStyle = true;
            LargeHeight = _topPanel.Height + _bottomPanel.Height;
            SmallHeight = _topPanel.Height;

            // Setting Font can raise FontChanged, which replaces the close image. CloseIcon is
            // therefore assigned afterwards so that it is kept.
            Font = DefaultFontFactory.ApplicationDefaultFont;
            _errorLabel.Margin = new Padding(3, 9, 3, 9);

            _warningPictureBox.Image = Resources.WarningIcon;
            _warningPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;

            _closeButton.Image = Resources.CloseIcon;
            _closeButton.FlatStyle = FlatStyle.Flat;
            _closeButton.FlatAppearance.BorderSize = 0;
            _closeButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(224, 224, 224);
            _closeButton.FlatAppearance.MouseDownBackColor = Color.FromArgb(224, 224, 224);
            _closeButton.BackColor = Color.FromArgb(241, 241, 241);

            _detailsTextBox.ReadOnly = true;
            _clearAllButton.Location = new System.Drawing.Point(_clearAllButton.Location.X, _clearAllButton.Location.Y + 4);
            _copyButton.Location = new System.Drawing.Point(_copyButton.Location.X, _copyButton.Location.Y + 4);
        }

        public void BindToModel(ErrorPaneViewModel viewModel)
        {
            _paneViewModel = viewModel;
            // Each binding pushes a view-model property into this panel through its setter lambda:
            // visibility, the label text, or the details text.
            _paneViewModel.Bind(x => x.IsPanelVisible, this, (t, b) => t.Visible = b);
            _paneViewModel.Bind(x => x.MessageText, this, (t, b) => t._errorLabel.Text = b);
            _paneViewModel.Bind(x => x.DetailText, this, (t, b) => t._detailsTextBox.Text = b);
        }

        public void ShowError(Exception ex)
        {
            // Details are collapsed before every new error, so the panel always appears at
            // SmallHeight.
            _bottomPanel.Visible = false;
            UpdateUi();

            string text = Resources.Error + " " + ex.Message;
            _errorLabel.Text = text;
            // ex must not be null. The details hold ex.ToString(), which includes the exception
            // type and stack trace, placed on a new line inside the ErrorDetails format.
            _detailsTextBox.Text = string.Format(Resources.ErrorDetails, Environment.NewLine + ex);
            Visible = true;
            // Brings the panel above sibling controls so it is drawn over them.
            BringToFront();
        }

        private void UpdateUi()
        {
            _detailsButton.Text = _bottomPanel.Visible ? Resources.HideDetailsText : Resources.ShowDetailsText;
            Height = _bottomPanel.Visible ? LargeHeight : SmallHeight;
        }

        private void CopyToClipBoard(string text)
        {
            try
            {
                // Copying is skipped silently if no ICopySelectionService is registered. Only
                // SecurityException is handled, by passing it to the viewer model; other
                // exceptions propagate.
                var copyService = _context.ServiceContainer.GetService<ICopySelectionService>();
                if (copyService != null)
                {
                    copyService.CopyToClipBoard(text);
                }
            }
            catch (System.Security.SecurityException e)
            {
                _viewerModel.HandleError(e);
            }
        }

        private void DetailsButtonClick(object sender, EventArgs e)
        {
            // Toggles the details and then resizes, so the button text and Height always reflect
            // the new state.
            _bottomPanel.Visible = !_bottomPanel.Visible;
            UpdateUi();
        }

        private void ClearAllButtonClick(object sender, EventArgs e)
        {
            // Only hides the panel. The texts stay, and ShowError or the bindings overwrite them
            // later.
            Visible = false;
        }

        private void CopyButtonClick(object sender, EventArgs e)
        {
            CopyToClipBoard(_detailsTextBox.Text);
        }

        private void CloseButtonClick(object sender, EventArgs e)
        {
            Visible = false;
        }

        public System.Collections.Generic.IEnumerable<ColorableElement> GetElements()
        {

            // The error label contributes its own text-colour element, and every other child
            // control contributes through GetComponentElements.
            return new ColorableElement[]
            {
                new ColorableElement
                {
                    ControlType = ControlType.Label,
                    ElementType = ElementType.Text,
                    ApplyColor = color => { _errorLabel.ForeColor = color; },
                }
            }
            .Concat(_topPanel.GetComponentElements())
            .Concat(_bottomPanel.GetComponentElements())
            .Concat(_closeButton.GetComponentElements())
            .Concat(_detailsButton.GetComponentElements())
            .Concat(_detailsPanel.GetComponentElements())
            .Concat(_detailsTextBox.GetComponentElements())
            .Concat(_copyButton.GetComponentElements())
            .Concat(_clearAllButton.GetComponentElements());
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            // Children are themed through GetElements, so no nested colourable controls are
            // reported.
            return Enumerable.Empty<IColorableControl>();
        }

        public Action<IColorableControl> ReApplyColors { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and sizes come from resources. The table row holds, by column: icon 0, label 1,
        /// details button 2, close button 3.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ErrorPanel));
            _topPanel = new Panel();
            tableLayoutPanel1 = new TableLayoutPanel();
            _warningPictureBox = new PictureBox();
            _detailsButton = new Button();
            _closeButton = new Button();
            _errorLabel = new Label();
            _bottomPanel = new Panel();
            _detailsPanel = new Panel();
            _copyButton = new Button();
            _clearAllButton = new Button();
            _detailsTextBox = new TextBox();
            _topPanel.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)_warningPictureBox).BeginInit();
            _bottomPanel.SuspendLayout();
            _detailsPanel.SuspendLayout();
            SuspendLayout();
            // 
            // _topPanel
            // 
            resources.ApplyResources(_topPanel, "_topPanel");
            _topPanel.Controls.Add(tableLayoutPanel1);
            _topPanel.Name = "_topPanel";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(_warningPictureBox, 0, 0);
            tableLayoutPanel1.Controls.Add(_detailsButton, 2, 0);
            tableLayoutPanel1.Controls.Add(_closeButton, 3, 0);
            tableLayoutPanel1.Controls.Add(_errorLabel, 1, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _warningPictureBox
            // 
            resources.ApplyResources(_warningPictureBox, "_warningPictureBox");
            _warningPictureBox.Name = "_warningPictureBox";
            _warningPictureBox.TabStop = false;
            // 
            // _detailsButton
            // 
            resources.ApplyResources(_detailsButton, "_detailsButton");
            _detailsButton.Name = "_detailsButton";
            _detailsButton.UseVisualStyleBackColor = true;
            _detailsButton.Click += DetailsButtonClick;
            // 
            // _closeButton
            // 
            resources.ApplyResources(_closeButton, "_closeButton");
            _closeButton.Name = "_closeButton";
            _closeButton.UseVisualStyleBackColor = true;
            _closeButton.Click += CloseButtonClick;
            // 
            // _errorLabel
            // 
            resources.ApplyResources(_errorLabel, "_errorLabel");
            _errorLabel.Name = "_errorLabel";
            // 
            // _bottomPanel
            // 
            _bottomPanel.Controls.Add(_detailsPanel);
            resources.ApplyResources(_bottomPanel, "_bottomPanel");
            _bottomPanel.Name = "_bottomPanel";
            // 
            // _detailsPanel
            // 
            resources.ApplyResources(_detailsPanel, "_detailsPanel");
            _detailsPanel.Controls.Add(_copyButton);
            _detailsPanel.Controls.Add(_clearAllButton);
            _detailsPanel.Controls.Add(_detailsTextBox);
            _detailsPanel.Name = "_detailsPanel";
            // 
            // _copyButton
            // 
            resources.ApplyResources(_copyButton, "_copyButton");
            _copyButton.Name = "_copyButton";
            _copyButton.UseVisualStyleBackColor = true;
            _copyButton.Click += CopyButtonClick;
            // 
            // _clearAllButton
            // 
            resources.ApplyResources(_clearAllButton, "_clearAllButton");
            _clearAllButton.Name = "_clearAllButton";
            _clearAllButton.UseVisualStyleBackColor = true;
            _clearAllButton.Click += ClearAllButtonClick;
            // 
            // _detailsTextBox
            // 
            resources.ApplyResources(_detailsTextBox, "_detailsTextBox");
            _detailsTextBox.Name = "_detailsTextBox";
            // 
            // ErrorPanel
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_bottomPanel);
            Controls.Add(_topPanel);
            Name = "ErrorPanel";
            _topPanel.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)_warningPictureBox).EndInit();
            _bottomPanel.ResumeLayout(false);
            _detailsPanel.ResumeLayout(false);
            _detailsPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
