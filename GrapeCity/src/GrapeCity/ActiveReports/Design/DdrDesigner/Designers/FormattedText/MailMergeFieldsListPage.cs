/*
 * Manages the mail merge fields of a custom report item through three parts: a list with a
 * collection toolbar, an editor for the item's EncodeMailMergeFields element, and a child smart
 * panel holding a MailMergeFieldPropertiesPage. The fields come from the designer's
 * MailMergeFields shadow property, are wrapped in a DesignMailMergeFields, and serve as the list's
 * data source. Selection changes, adds and deletes all end in OnItemChanged. That method enables
 * the child panel only when fields exist and raises ItemChanged, so the properties page rebinds to
 * SelectedProperty. The constructor reads the fields first, then builds the controls, then binds
 * the list.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
    /// <summary>
    /// End user interface for creating, editing and removing the mail merge fields.
    /// </summary>
    internal sealed class MailMergeFieldsListPage : ReportItemPageBase, INonSortableCollectionWithAddEditor, ILayoutElement
    {
        /// <summary>
        /// Enabled only while the collection holds at least one field; SetChildEnableState
        /// recomputes this on every item change.
        /// </summary>
        private SmartPanelControl _childPanel;
        /// <summary>
        /// Stays null when the shadow property does not yield a CustomPropertyDefinitionCollection.
        /// In that case the list has no data source and the child panel stays disabled.
        /// </summary>
        private DesignMailMergeFields _fieldsCollection;
        private ListBoxEx _listProperties;
        private CollectionToolbar _collectionToolbar;
        private bool _isInitialized;
        private AssociatedControlGroup _controlGroup;
        /// <summary>
        /// Size.Empty marks the layout as stale. OnLayout clears it, and DoLayout fills it.
        /// </summary>
        private Size _cachedSize = Size.Empty;

        private readonly CustomReportItem _customReportItem;
        private readonly CustomReportItemDesigner _designer;

        public MailMergeFieldsListPage(CustomReportItemDesigner designer)
            : base(designer, true, "MailMerge_Panel")
        {
            _designer = designer;
            // The "as" cast leaves this null when the designer's item is not a CustomReportItem.
            _customReportItem = _designer.ReportItem as CustomReportItem;
            // SetInitialValues calls BindListBox, which returns at once because _listProperties
            // does not exist yet. The binding that takes effect is the call after
            // InitializeComponents.
            SetInitialValues();
            InitializeComponents();
            BindListBox();
        }

        /// <summary>
        /// Methods creates the controls which allow the user to edit the mail merge fields.
        /// </summary>
        private void InitializeComponents()
        {
            // Kept false while the controls are being built, so a layout raised in the meantime
            // makes DoLayout return without touching half-created controls.
            _isInitialized = false;
            _listProperties = new ListBoxEx(ServiceProvider, null);
            _collectionToolbar = new CollectionToolbar(this, ServiceProvider);
            _childPanel = new SmartPanelControl(ServiceProvider);

            this.Controls.Clear();

            _listProperties.BorderStyle = System.Windows.Forms.BorderStyle.None;
            _listProperties.IntegralHeight = false;
            _listProperties.TabIndex = 0;
            _listProperties.SelectedIndexChanged += OnSelectedIndexChanged;

            // The toolbar receives this page as its collection editor, and the group places the
            // toolbar and the list together inside one bordered frame.
            _controlGroup = new AssociatedControlGroup(_collectionToolbar, _listProperties, ServiceProvider);
            _controlGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

            // Building the wizard group constructs the MailMergeFieldPropertiesPage, which
            // subscribes to ItemChanged at that point. It therefore receives the first
            // notification from BindListBox.
            _childPanel.WizardGroup = CreateCustomPropertyWizardGroup(ServiceProvider, this);
            _childPanel.Style = SmartPanelStyle.DocumentView;
            _childPanel.Enabled = false;

            // This editor is bound to the report item's EncodeMailMergeFields data element, not to
            // any single field.
            TypedValueEditor editor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
                                                FormattedTextSmartPanel.EncodeMailMergeFields,
                                                ReportItem, DataElementNames.EncodeMailMergeFields);
            this.Controls.Add(editor);
            this.Controls.Add(_controlGroup);
            this.Controls.Add(_childPanel);
            _isInitialized = true;
        }

        /// <summary>
        /// Method creates wizard group with one wizard page, defining the settings for a mail merge field.
        /// </summary>
        /// <param name="serviceProvider">Object used by the smart panel.</param>
        /// <param name="owner">Parent smart panel for property wizard.</param>
        /// <returns>Wizards with property editors.</returns>
        private static WizardGroup CreateCustomPropertyWizardGroup(
            IServiceProvider serviceProvider,
            MailMergeFieldsListPage owner)
        {
            WizardGroup wizardGroup = new WizardGroup(null, null, serviceProvider);

            wizardGroup.Steps.Add(new WizardStep(wizardGroup, new MailMergeFieldPropertiesPage(serviceProvider, owner),
                FormattedTextSmartPanel.MailMergeFieldSmartPanelTitle,
                global::GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.ReportSmartPanelParametersIconSmall));
            return wizardGroup;
        }
        
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            OnItemChanged();
        }

        /// <summary>
        /// Method sets the initial values for controls.
        /// </summary>
        private void SetInitialValues()
        {
            // The fields are read through the designer's shadow property, not from the report item
            // directly.
            var mms = _designer.ShadowProperties["MailMergeFields"].GetValue(_designer) as CustomPropertyDefinitionCollection;

            if (mms != null)
                _fieldsCollection = new DesignMailMergeFields(mms, _customReportItem);

            BindListBox();
        }

        /// <summary>
        /// Method set data binding to the controls.
        /// </summary>
        private void BindListBox()
        {
            if (_listProperties == null)
                return;

            _listProperties.DataSource = _fieldsCollection;
            _listProperties.DisplayMember = "Name";
            SetChildEnableState();
            OnItemChanged();
        }

        /// <summary>
        /// Worked examples with three fields: index -1 returns the first field and index 2 returns
        /// the third. With no fields, or no collection, the result is null. The properties page
        /// relies on this fallback to show the first field before the user picks one.
        /// </summary>
        public DesignMailMergeField SelectedProperty 
        {
            get
            {
                int idx = _listProperties.SelectedIndex;

                // The check uses idx >= Count, so only an index inside the collection reaches the
                // indexer.
                if (_fieldsCollection == null ||
                    _fieldsCollection.Count == 0 ||
                    idx >= _fieldsCollection.Count)
                {
                    return null;
                }

                if (idx == -1 && _fieldsCollection.Count > 0)
                    return _fieldsCollection[0];
                else
                    return _fieldsCollection[idx];
            }
        }

        #region INonSortableCollectionEditor Members

        /// <summary>
        /// The single path for every change. It first re-enables or disables the child panel, then
        /// notifies subscribers, so the properties page never rebinds while the panel is in a stale
        /// state.
        /// </summary>
        private void OnItemChanged()
        {
            SetChildEnableState();
            if (ItemChanged != null)
            {
                ItemChanged(this, new EventArgs());
            }
        }

        private void SetChildEnableState()
        {
            _childPanel.Enabled = _fieldsCollection != null && _fieldsCollection.Count > 0;
        }

        /// <summary>
        /// Worked examples with three items. Deleting index 2 leaves two items, and 2 &gt;= 2, so
        /// index 1 is selected. Deleting index 0 keeps index 0, which is now the former second
        /// item. Deleting the only item leaves the list empty and sets the selection to -1.
        /// </summary>
        public void Delete()
        {
            if (!CanDelete)
                return;

            int selectedIndex = _listProperties.SelectedIndex;

            try
            {
                // Repainting is suspended during the removal. EndUpdate sits in the finally block,
                // so it runs even if RemoveAt throws.
                _listProperties.BeginUpdate();
                _fieldsCollection.RemoveAt(selectedIndex);

                // Items.Count is read after RemoveAt, so these checks see the list with the item
                // already removed.
                if (_listProperties.Items.Count > 0 &&
                    selectedIndex >= _listProperties.Items.Count)
                    _listProperties.SelectedIndex = _listProperties.Items.Count - 1;
                else
                    _listProperties.SelectedIndex = _listProperties.Items.Count == 0
                                ? -1
                                : selectedIndex;

                OnSelectedReportParameterChanged();
            }
            finally
            {
                _listProperties.EndUpdate();
            }
        }

        private void OnSelectedReportParameterChanged()
        {
            OnItemChanged();
        }

        public bool CanDelete => _listProperties.SelectedItem != null;

        /// <summary>
        /// Returns the DesignMailMergeFields instance typed as ICollection. The properties page
        /// casts it back to call NameExist.
        /// </summary>
        public ICollection GetEntries()
        {
            return _fieldsCollection;
        }

        public event EventHandler ItemChanged;

        #endregion

        #region INonSortableCollectionWithAddEditor Members

        /// <summary>
        /// Appends a new field, selects it as the last list item, and then raises ItemChanged
        /// explicitly so the properties page rebinds to the new field.
        /// </summary>
        public void AddItem()
        {
            _listProperties.BeginUpdate();

            try
            {
                _fieldsCollection.AddNew();
                _listProperties.SelectedIndex = _listProperties.Items.Count - 1;
                OnSelectedReportParameterChanged();
            }
            finally
            {
                _listProperties.EndUpdate();
            }
        }

        #endregion  

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);

            // With no collection, the cached size is left as it is and nothing is placed.
            if (_fieldsCollection == null)
                return;

            _cachedSize = Size.Empty;
            DoLayout();
        }

        private void DoLayout()
        {
            if (!_isInitialized || _cachedSize != Size.Empty)
                return;

            using (new SuspendLayoutTransaction(this, true))
            {
                int indention = LayoutUtils.GetIndention(ControlRendering, _controlGroup);
                // Only the width is applied, because BoundsSpecified.Width excludes the 0 values
                // for position and height. The group keeps its own height, which the next step
                // reads through Bottom.
                _controlGroup.SetBounds(0, 0, this.ClientSize.Width - indention, 0, BoundsSpecified.Width);

                int gap = LayoutUtils.GetGap(ControlRendering, _controlGroup, _childPanel);

                // Adds 6 pixels beyond the computed gap between the list group and the child
                // panel.
                int top = _controlGroup.Bottom + gap + 6;
                indention = LayoutUtils.GetIndention(ControlRendering, _childPanel);
                // The child panel fills the remaining client height. For example, a client height
                // of 300 and a top of 120 give a panel height of 180.
                _childPanel.SetBounds(indention, top, this.ClientSize.Width - indention, this.ClientSize.Height - top);
                top = _childPanel.Bottom;
                _cachedSize = new Size(this.ClientSize.Width, top);
            }

        }

        #region ILayoutElement

        /// <summary>
        /// Does not use _cachedSize. The width comes from proposedSize and the height is the child
        /// panel's current bottom edge.
        /// </summary>
        public Size GetDesiredSize(Size proposedSize)
        {
            return new Size(proposedSize.Width, _childPanel.Bottom);
        }
        #endregion

    }
}
