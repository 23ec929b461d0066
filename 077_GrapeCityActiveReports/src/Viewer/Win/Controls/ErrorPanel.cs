/*
 * A collapsible error banner. The top strip holds a warning icon, the message, a details toggle
 * and a close button; the bottom strip holds the detail text with copy and clear-all buttons.
 * BindToModel connects visibility, the message and the detail text to an ErrorPaneViewModel, and
 * ShowError then opens the banner collapsed. The height switches between SmallHeight (top strip
 * only) and LargeHeight (both strips), which are read from the strips' heights after font changes
 * or the flat restyle. Copying goes through the context's ICopySelectionService, and GetElements
 * exposes the parts to theming.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    internal class ErrorPanel  : UserControl, IColorableControl
    {
        private readonly BaseApplicationContext _context;
        private readonly ViewerModel _viewerModel;
        private ErrorPaneViewModel _paneViewModel;
        private bool _usedFlatStyle;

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

        /// <summary>
        /// Runs once before the type is first used, so the resource injection comes before the
        /// constructor reads Properties.Resources.
        /// </summary>
        static ErrorPanel()
        {
            GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(GrapeCity.ActiveReports.Viewer.Win.Properties.Resources));
        }

        public ErrorPanel(BaseApplicationContext context, ViewerModel viewerModel)
        {
            // Both dependencies are required; a null throws before any control is created.
            _context = context ?? throw new ArgumentNullException("context");
            _viewerModel = viewerModel ?? throw new ArgumentNullException("viewerModel");
            InitializeComponent();
            _warningPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            _warningPictureBox.Image = Properties.Resources.warning_64px;
            if (_viewerModel.IsRunningInsideVisualStudio())
            {
                _closeButton.FlatStyle = FlatStyle.Flat;
                _closeButton.FlatAppearance.BorderSize = 0;
            }

            _clearAllButton.Text = Properties.Resources.ClearAllText;
            _copyButton.Text = Properties.Resources.CopyText;
            Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
            _errorLabel.AutoEllipsis = true;
            _errorLabel.AutoSize = true;
            // The strip heights scale with the font, so both heights are recomputed and reapplied
            // on every font change.
            FontChanged += (sender, args) =>
            {
                ReInitializeAfterFontChanged();
            };
            // The Font assignment above happens before the handler is attached, so the first
            // computation is done here.
            ReInitializeAfterFontChanged();
        }

        private int LargeHeight;
        private int SmallHeight;

        private void ReInitializeAfterFontChanged()
        {
            // Measured from the strips before UpdateUi resizes the control.
            LargeHeight = _topPanel.Height + _bottomPanel.Height;
            SmallHeight = _topPanel.Height;

            UpdateUi();

            // The icon is rescaled to the button size less 4 pixels each way, for example 20×20
            // for a 24×24 button.
            _closeButton.Image = new Bitmap(Properties.Resources.x_button_64px, _closeButton.Width - 4, _closeButton.Height - 4);
        }

        /// <summary>
        /// Use is only to alloved apply resources ones from designer
        /// both at one instnace of constructor
        /// </summary>
        internal void SetFlatDesignerStyle()
        {
            // Only the first call has any effect; without this guard, each further call would move
            // the two buttons another 4 pixels down.
            if (_usedFlatStyle)
                return;

            _usedFlatStyle = true;

            LargeHeight = _topPanel.Height + _bottomPanel.Height;
            SmallHeight = _topPanel.Height;

            Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
            _errorLabel.Margin = new System.Windows.Forms.Padding(3, 9, 3, 9);
            _warningPictureBox.Image = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.WarningIcon;
            _warningPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;

            _closeButton.Image = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CloseIcon;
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
            // Each binding routes one view-model property into a setter on this panel.
            _paneViewModel.Bind(m => m.IsPanelVisible, this, (t, b) => t.Visible = b);
            _paneViewModel.Bind(m => m.MessageText, this, (t, b) => t._errorLabel.Text = b);
            _paneViewModel.Bind(m => m.DetailText, this, (t, b) => t._detailsTextBox.Text = b);
        }

        public void ShowError()
        {
            // Each new error starts collapsed, whatever the previous toggle state was, so UpdateUi
            // applies SmallHeight before the panel is shown and raised above its siblings.
            _bottomPanel.Visible = false;
            UpdateUi();
            Visible = true;
            BringToFront();
        }

        private void UpdateUi()
        {
            // A visible bottom strip means the hide caption and LargeHeight.
            _detailsButton.Text = _bottomPanel.Visible ? Properties.Resources.HideDetailsText : Properties.Resources.ShowDetailsText;
            Height = _bottomPanel.Visible ? LargeHeight : SmallHeight;
        }

        private void CopyToClipBoard(string text)
        {
            try
            {
                // If no copy service is registered, nothing is copied; only a SecurityException is
                // caught and passed to the viewer model, and other exceptions propagate.
                ICopySelectionService copyService =
                    _context.ServiceContainer.GetService<ICopySelectionService>();
                if (copyService != null)
                {
                    copyService.CopyToClipBoard(text);
                }
            }
            catch (SecurityException ex)
            {
                _viewerModel.HandleError(ex);
            }
        }

        void DetailsButtonClick(object sender, EventArgs e)
        {
            _bottomPanel.Visible = !_bottomPanel.Visible;
            UpdateUi();
        }

        void ClearAllButtonClick(object sender, EventArgs e)
        {
            // Only hides this control; the label and detail text keep their content, and nothing
            // here writes back to the view model.
            Visible = false;
        }

        void CopyButtonClick(object sender, EventArgs e)
        {
            CopyToClipBoard(_detailsTextBox.Text);
        }

        void CloseButtonClick(object sender, EventArgs e)
        {
            // Same effect as clear-all: the panel is only hidden.
            Visible = false;
        }

        public System.Collections.Generic.IEnumerable<ColorableElement> GetElements()
        {
            // The error label contributes a text-color element, followed by the elements of the
            // strips, the buttons, the details panel and the text box; the table layout and the
            // warning picture are not included.
            return
                new ColorableElement[]
                    {
                        new ColorableElement()
                        {
                            ControlType = ControlType.Label,
                            ElementType = ElementType.Text,
                            ApplyColor = color => { _errorLabel.ForeColor = color; }
                        },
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

        public System.Collections.Generic.IEnumerable<IColorableControl> GetChildControls()
        {
            // Reports no nested colorable controls, so theming reaches this panel's parts only
            // through GetElements.
            return Enumerable.Empty<IColorableControl>();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl> ReApplyColors { get; set; }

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
        /// Sizes, positions and text come from the ErrorPanel resources, keyed by each control's
        /// name, while layout stays suspended. Row 0 of the table holds the icon, the label, the
        /// details button and the close button in columns 0 to 3.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ErrorPanel));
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
