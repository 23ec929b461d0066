/*
 * Shows and edits the Name and Value of the mail merge field selected in a
 * MailMergeFieldsListPage. At construction the page subscribes to the owner's ItemChanged event.
 * On each change it rebinds its two TypedValueEditors to the owner's SelectedProperty, or binds
 * them to its own ActiveFieldName and disables itself when nothing is selected. A new name is
 * checked on Validating: "html" in any letter case and names already present in the owner's
 * collection are rejected, and the result is posted through IUserMessageProvider. Layout stacks
 * the heading, the name editor and the value editor and caches the size for GetDesiredSize.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.CustomReportItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
    /// <summary>
    /// Provides end-user interface for editing properties
    /// of mail merge fields.
    /// </summary>
    internal sealed class MailMergeFieldPropertiesPage : DesignerActionPage, ILayoutElement
    {
        /// <summary>
        /// The list page that owns the field collection and the selection. This page only reads
        /// them, through SelectedProperty and GetEntries.
        /// </summary>
        private readonly MailMergeFieldsListPage _owner;
        private TypedValueEditor _nameEditor;
        private TypedValueEditor _valueEditor;
        private ChildPanelHeadingLabel _headingLabel;
        /// <summary>
        /// Stays false until InitializeComponents has created the controls. Until then DoLayout
        /// returns the empty cached size without placing anything.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// The field last loaded by UpdateUI; null means the owner had no field to show.
        /// </summary>
        private DesignMailMergeField _activeField;
        /// <summary>
        /// Size.Empty means the layout must be recomputed. OnLayout resets the field to Empty
        /// before each DoLayout call.
        /// </summary>
        private Size _cachedLayoutSize = Size.Empty;        
        /// <summary>
        /// Obtained with an "as" cast from the service provider, so it is null if the provider
        /// returns nothing of that type.
        /// </summary>
        private readonly IUserMessageProvider _userMessageProvider;

        public MailMergeFieldPropertiesPage(IServiceProvider serviceProvider, MailMergeFieldsListPage owner)
            : base(serviceProvider, string.Empty)
        {
            _owner = owner;
            // Subscribing here is in time for the owner's first notification. The owner builds
            // this page inside its InitializeComponents and raises ItemChanged only later, from
            // the BindListBox call in its constructor, by which point this constructor has created
            // the editors.
            _owner.ItemChanged += OnOwnerSelectedItemChanged;
            _userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
            InitializeComponents();
        }

        private void OnOwnerSelectedItemChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Methods sets up controls which edit properties of the mail merge field.
        /// </summary>
        private void InitializeComponents()
        {
            this.Controls.Clear();

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            // Both editors start out bound to an empty CustomPropertyWrapper. Their real target is
            // set later through ComponentProperty, in UpdateUI or ClearControls.
            _nameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, 
                FormattedTextSmartPanel.MailMergeField, new CustomPropertyWrapper(), "Name");
            _valueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, 
                CommonSmartPanel.ValueLabel, new CustomPropertyWrapper(), "Value");

            using (new SuspendLayoutTransaction(this))
            {
                _headingLabel.Dock = DockStyle.Top;
                _headingLabel.TabIndex = 0;
                _headingLabel.Text = FormattedTextSmartPanel.MailMergeFieldSmartPanelTitle;
                this.Controls.Add(_headingLabel);
                // Only the name editor is validated; the value editor accepts whatever it is
                // given.
                _nameEditor.Validating += OnNameValidating;
                this.Controls.Add(_nameEditor);
                this.Controls.Add(_valueEditor);
            }

            _isInitialized = true;
        }

        /// <summary>
        /// For example, renaming a field to "HTML" fails the first check, and renaming it to
        /// another field's name fails NameExist. The finally block posts a message in every case:
        /// an error with the formatted text on failure, or MessageKind.None with an empty string on
        /// success. Because of this, a passing name clears an earlier error shown against the name
        /// editor.
        /// </summary>
        private bool CustomPropertyNameValid
        {
            get
            {
                MessageKind messageKind = MessageKind.None;
                string message = string.Empty;
                string newName = _nameEditor.Value.ToString();

                try
                {
                    // The comparison ignores case, so "html", "Html" and "HTML" are all rejected.
                    if (string.Compare(newName, "html", ignoreCase: true) == 0)
                    {
                        messageKind = MessageKind.Error;
                        message = string.Format(CommonResources.ErrorReservedMailMergeFieldName, newName);
                        return false;
                    }

                    if ((_owner.GetEntries() as DesignMailMergeFields).NameExist(newName))
                    {
                        messageKind = MessageKind.Error;
                        message = string.Format(CommonResources.ErrorDuplicateMailMergeName, newName);
                        return false;
                    }

                    return true;
                }
                finally
                {
                    UserMessage messageObject = new UserMessage(messageKind, message, _nameEditor);
                    _userMessageProvider.SetMessage(messageObject);
                }
            }
        }

        private void OnNameValidating(object sender, CancelEventArgs e)
        {
            // Cancelling Validating keeps focus on the name editor until the name passes both
            // checks.
            e.Cancel = !CustomPropertyNameValid;
        }
        
        /// <summary>
        /// Method refreshes the controls with properties of the selected mail merge field.
        /// </summary>
        private void UpdateUI()
        {
            // The owner's SelectedProperty falls back to the first field when the list has no
            // selection, so this is null only when there are no fields or the index is out of
            // range.
            _activeField = _owner.SelectedProperty;

            if (_activeField == null)
            {
                // Binding the editors to the placeholder prevents them from staying attached to a
                // field that is no longer selected or has been removed.
                ClearControls();
                this.Enabled = false;
                return;
            }
          
            this.Enabled = true;
            this.SuspendLayout();

            // Each editor is bound by property name, so edits go straight to the active field's
            // Name and Value.
            _nameEditor.ComponentProperty = ComponentProperty.Create(_activeField, "Name");
            _valueEditor.ComponentProperty = ComponentProperty.Create(_activeField, "Value");

            // ResumeLayout(false) does not force an immediate layout pass. ClearControls, by
            // contrast, calls ResumeLayout() and does force one.
            this.ResumeLayout(false);
        }

        /// <summary>
        /// A placeholder the editors can bind to when no field is active. It returns the active
        /// field's name, or an empty string.
        /// </summary>
        public string ActiveFieldName
        {
            get
            {
                if (_activeField != null)
                    return _activeField.Name;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Method resets the control's data bindings.
        /// </summary>
        private void ClearControls()
        {
            this.SuspendLayout();
            // Both editors point at the same read-only placeholder. UpdateUI disables the page
            // right after this call.
            _nameEditor.ComponentProperty = ComponentProperty.Create(this, "ActiveFieldName");
            _valueEditor.ComponentProperty = ComponentProperty.Create(this, "ActiveFieldName");
            this.ResumeLayout();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Emptying the cache makes DoLayout recompute positions for the current client size
            // instead of returning the old result.
            _cachedLayoutSize = Size.Empty;
            DoLayout();
        }

        private Size DoLayout()
        {
            // A size that is already cached is returned unchanged, so GetDesiredSize calls between
            // layouts cost nothing. Before initialization the result is Size.Empty.
            if (!_isInitialized || !_cachedLayoutSize.IsEmpty)
                return _cachedLayoutSize;

            using (new SuspendLayoutTransaction(this, true))
            {
                int gap = LayoutUtils.GetGap(ControlRendering, _headingLabel, _nameEditor);

                int topPosition = _headingLabel.Bottom + gap;

                int indention = LayoutUtils.GetIndention(ControlRendering, _nameEditor);
                // For example, a client width of 200 and an indention of 8 place the editor at x 8
                // with width 192, so its right edge meets the client edge.
                int width = this.ClientSize.Width - indention;

                // The height argument of 0 is ignored because BoundsSpecified leaves out Height.
                // The editor keeps its own height, and the next step reads it through Bottom.
                _nameEditor.SetBounds(indention, topPosition, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                           
                gap = LayoutUtils.GetGap(ControlRendering, _nameEditor, _valueEditor);

                topPosition = _nameEditor.Bottom + gap;

                indention = LayoutUtils.GetIndention(ControlRendering, _valueEditor);
                width = this.ClientSize.Width - indention;

                _valueEditor.SetBounds(indention, topPosition, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
            
                // The height is the value editor's bottom, so the value editor's own height is
                // included.
                _cachedLayoutSize = new Size(this.Width, _valueEditor.Bottom);
            }

            return _cachedLayoutSize;
        }


        #region ILayoutElement

        /// <summary>
        /// Returns the size computed by the layout.
        /// </summary>       
        public Size GetDesiredSize(Size proposedSize)
        {
            // Ignores proposedSize and returns either the cached size or a freshly computed one.
            return DoLayout();
        }

        #endregion
    }
}
