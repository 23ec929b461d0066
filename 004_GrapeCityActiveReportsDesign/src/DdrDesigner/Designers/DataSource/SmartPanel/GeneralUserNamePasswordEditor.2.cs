/*
 * Shows a logon section (heading, user name, masked password and a save-password check box) in a
 * designer action panel and keeps it in step with an advanced connection builder both ways. The
 * constructor subscribes to the builder's connection string and property change events, which
 * refill the fields from the builder's "User Id", "Password" and "Persist Security Info" values.
 * Edits go back when a text box is validated or the check box changes. _suppressUIUpdate is raised
 * around those writes so that builder events fired by them do not rewrite the controls. Layout is
 * computed in DoLayout and cached until the next layout pass.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    /// <summary>
    /// User associates user name and password data connection variable when creating a data connection.
    /// </summary>
    internal sealed class GeneralUserNamePasswordEditor : DesignerActionContainer
    {
        /// <summary>
        /// Holds the logon values this editor reads and writes; its two events are unsubscribed in
        /// Dispose so the builder does not keep calling a disposed control.
        /// </summary>
        private readonly IAdvancedConnectionBuilder _connectionBuilder;
        private ControlGroupHeadingLabel _labelLogonCaption;
        private LabelEx _labelUserName;
        private TextBoxEx _textBoxUserName;
        private LabelEx _labelPassword;
        private TextBoxEx _textBoxPassword;
        private CheckBoxEx _checkBoxSaveMyPassword;
        /// <summary>
        /// Stays false while the child controls are created, so any layout pass that runs before
        /// they all exist is skipped by DoLayout.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Size.Empty means the layout must be recomputed; OnLayout clears it, and GetDesiredSize
        /// returns whatever DoLayout cached.
        /// </summary>
        private Size _cachedLayoutSize = Size.Empty;
        /// <summary>
        /// True only while this editor writes to the builder; UpdateUI and
        /// SetInitialSavePasswordState return early during that time.
        /// </summary>
        public bool _suppressUIUpdate;

        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralUserNamePasswordEditor"/> class.
        /// </summary>
        /// <param name="serviceProvider">Serves services in designer.</param>
        /// <param name="connectionBuilder">Provides advanced settings for specified data provider type connection builders.</param>
        public GeneralUserNamePasswordEditor(IServiceProvider serviceProvider, IAdvancedConnectionBuilder connectionBuilder) :
            base(serviceProvider, false)
        {
            if (connectionBuilder == null)
            {
                throw new ArgumentNullException(nameof(connectionBuilder));
            }

            _connectionBuilder = connectionBuilder;
            // The handlers are attached before the controls exist, so they rely on the builder not
            // raising these events during construction.
            _connectionBuilder.ConnectionStringChanged += OnConnectionStringChanged;
            _connectionBuilder.ConnectionPropertyChanged += OnConnectionPropertyChanged;
            InitializeComponents();

            // When the connection string is not constant, the fields stay blank until a later
            // change event fills them.
            if (_connectionBuilder.ConnectionString.IsConstant)
            {
                UpdateUI();
                // This runs after UpdateUI and overrides its check box value: the box ends up
                // checked only if both fields are non-empty. For example, "Persist Security
                // Info=True" with an empty password leaves it unchecked.
                SetInitialSavePasswordState();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_connectionBuilder != null)
                {
                    _connectionBuilder.ConnectionStringChanged -= OnConnectionStringChanged;
                    _connectionBuilder.ConnectionPropertyChanged -= OnConnectionPropertyChanged;
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponents()
        {
            // Keeps DoLayout from arranging the controls while they are being created and added.
            this._isInitialized = false;
            this._labelLogonCaption = new ControlGroupHeadingLabel(ServiceProvider);
            this._textBoxUserName = new TextBoxEx(ServiceProvider);
            this._labelUserName = new LabelEx(ServiceProvider);
            this._textBoxPassword = new TextBoxEx(ServiceProvider);
            this._labelPassword = new LabelEx(ServiceProvider);
            this._checkBoxSaveMyPassword = new CheckBoxEx(ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this._labelLogonCaption.Dock = DockStyle.Top;
                this._labelLogonCaption.Text = DataSourceSmartPanel.LogonToServer;

                this._labelUserName.Text = DataSourceSmartPanel.UserName;
                this._labelUserName.AutoSize = true;
                this._labelUserName.TextAlign = ContentAlignment.MiddleRight;
                this._labelUserName.Indentions = 1;
                // Validated fires when focus leaves a valid box, so the builder is updated once
                // per edit rather than on every keystroke.
                this._textBoxUserName.Validated += this.OnControlValidated;

                this._labelPassword.Text = DataSourceSmartPanel.Password;
                this._labelPassword.AutoSize = true;
                this._labelPassword.TextAlign = ContentAlignment.MiddleRight;
                this._labelPassword.Indentions = 1;
                this._textBoxPassword.PasswordChar = '*';
                this._textBoxPassword.Validated += this.OnControlValidated;

                this._checkBoxSaveMyPassword.Text = DataSourceSmartPanel.SaveMyPassword;
                this._checkBoxSaveMyPassword.CheckedChanged += this.OnCheckboxCheckedChanged;

                this.Controls.Add(_labelLogonCaption);
                this.Controls.Add(_labelUserName);
                this.Controls.Add(_textBoxUserName);
                this.Controls.Add(_labelPassword);
                this.Controls.Add(_textBoxPassword);
                this.Controls.Add(_checkBoxSaveMyPassword);
            }

            this._isInitialized = true;
        }

        private void OnControlValidated(object sender, EventArgs e)
        {
            UpdateLogonInfo();
        }

        private void OnConnectionStringChanged(object sender, EventArgs e)
        {
            // Same rule as the constructor: only a constant connection string is shown in the
            // fields.
            if (_connectionBuilder.ConnectionString.IsConstant)
            {
                UpdateUI();
                SetInitialSavePasswordState();
            }
        }

        /// <summary>
        /// Unlike a connection string change, a property change refreshes the fields without
        /// checking IsConstant.
        /// </summary>
        private void OnConnectionPropertyChanged(object sender, EventArgs e)
        {
            UpdateUI();
            SetInitialSavePasswordState();
        }

        private void OnCheckboxCheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Suppression keeps any change event the builder raises for this assignment from
                // rerunning UpdateUI and SetInitialSavePasswordState, which could flip the box
                // back.
                this._suppressUIUpdate = true;
                this._connectionBuilder.SavePassword = _checkBoxSaveMyPassword.Checked;
            }
            finally
            {
                this._suppressUIUpdate = false;
            }
        }

        private void UpdateUI()
        {
            if (this._suppressUIUpdate)
            {
                return;
            }

            this._textBoxUserName.Text = this._connectionBuilder["User Id"];
            this._textBoxPassword.Text = this._connectionBuilder["Password"];

            // Case-insensitive invariant comparison, so "true" or "TRUE" checks the box. Any other
            // value, including null or empty, clears it.
            if (string.Compare(this._connectionBuilder["Persist Security Info"], "True", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                this._checkBoxSaveMyPassword.Checked = true;
            }
            else
            {
                this._checkBoxSaveMyPassword.Checked = false;
            }
        }

        private void SetInitialSavePasswordState()
        {
            if (this._suppressUIUpdate)
            {
                return;
            }

            // Checked only when both the password and the user name are non-empty.
            if (this._textBoxPassword.Text.Length > 0 && this._textBoxUserName.Text.Length > 0)
            {
                this._checkBoxSaveMyPassword.Checked = true;
            }
            else
            {
                this._checkBoxSaveMyPassword.Checked = false;
            }
        }

        private void UpdateLogonInfo()
        {
            try
            {
                this._suppressUIUpdate = true;
                // Both keys are written on every validation, even if only one box changed.
                this._connectionBuilder["User Id"] = this._textBoxUserName.Text;
                this._connectionBuilder["Password"] = this._textBoxPassword.Text;
            }
            finally
            {
                this._suppressUIUpdate = false;
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Clears the cache so the DoLayout call below recomputes the positions instead of
            // returning the old size.
            this._cachedLayoutSize = Size.Empty;
            DoLayout();
        }

        private Size DoLayout()
        {
            // Paired with ResumeLayout(false) so the SetBounds calls below do not trigger nested
            // layout passes.
            this.SuspendLayout();

            // Otherwise the cached size is returned as is; before initialization that is
            // Size.Empty.
            if (this._isInitialized && this._cachedLayoutSize.IsEmpty)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    int posY = 0;
                    int indent = ControlRendering.GetIndention(_labelLogonCaption);
                    int clientWidth = this.ClientSize.Width;

                    // Only X, Y and Width are specified, so each control keeps its own height.
                    _labelLogonCaption.SetBounds(indent, posY, clientWidth - indent, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                    int gap = ControlRendering.GetGap(this._labelLogonCaption, this._labelUserName);
                    posY = _labelLogonCaption.Bottom + gap;

                    indent = ControlRendering.GetIndention(_labelUserName);
                    int gutter = ControlRendering.GetGutter(this._labelUserName, this._textBoxUserName);
                    // With integer division, a client width of 400, indent 20 and gutter 8 gives
                    // 380/4 - 8/4 = 95 - 2 = 93.
                    int labelWidth = (ClientSize.Width - indent) / 4 - gutter / 4;
                    _labelUserName.SetBounds(indent, posY, labelWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                    // The text box starts one gutter to the right of the label and fills the rest
                    // of the client width.
                    _textBoxUserName.SetBounds(_labelUserName.Right + gutter, posY, clientWidth - (_labelUserName.Right + gutter), 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                    gap = ControlRendering.GetGap(this._labelUserName, this._labelPassword);
                    posY = _textBoxUserName.Bottom + gap;

                    // Indent and gutter are taken from the user name label again, and the password
                    // box is placed from _labelUserName.Right, so both rows share the same
                    // columns.
                    indent = ControlRendering.GetIndention(_labelUserName);
                    gutter = ControlRendering.GetGutter(this._labelUserName, this._textBoxUserName);
                    labelWidth = (ClientSize.Width - indent) / 4 - gutter / 4;
                    // The height argument is ignored because BoundsSpecified does not include
                    // Height.
                    _labelPassword.SetBounds(indent, posY, labelWidth, _labelPassword.Height, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                    _textBoxPassword.SetBounds(_labelUserName.Right + gutter, posY, clientWidth - (_labelUserName.Right + gutter), 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                    gap = ControlRendering.GetGap(this._labelPassword, this._checkBoxSaveMyPassword);
                    posY = _textBoxPassword.Bottom + gap;
                    // The check box lines up with the left edge of the text boxes, not with the
                    // labels.
                    _checkBoxSaveMyPassword.SetBounds(_textBoxPassword.Left, posY, clientWidth - _textBoxPassword.Left, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                    posY = _checkBoxSaveMyPassword.Bottom;

                    // The desired height ends at the check box bottom; the width is the panel's
                    // current width.
                    this._cachedLayoutSize = new Size(this.Width, posY);
                }
            }

            this.ResumeLayout(false);
            return this._cachedLayoutSize;
        }

        /// <inheritdoc/>
        public override Size GetDesiredSize(Size proposedSize)
        {
            // proposedSize is ignored; the result comes from the cached or freshly computed
            // layout.
            return DoLayout();
        }

    }
}
