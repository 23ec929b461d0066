/*
 * Lists the mail-merge fields of a custom report item in a list box and hosts a child page that
 * edits the selected field. The constructor wraps the designer's "MailMergeFields" shadow property
 * in a DesignMailMergeFields collection and binds it to the list box by Name. After that,
 * selection changes, AddItem and Delete all end in OnItemChanged. OnItemChanged refreshes the
 * child panel's enabled state and raises ItemChanged, which the properties page from
 * CreateCustomPropertyWizardGroup uses to rebind its editors.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.CustomReportItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
	internal sealed partial class MailMergeFieldsListPage : ReportItemPageBase, INonSortableCollectionWithAddEditor, ILayoutElement
	{
		public MailMergeFieldsListPage(CustomReportItemDesigner designer)
			: base(designer, true, "MailMerge_Panel")
		{
			_cachedSize = System.Drawing.Size.Empty;
			_designer = designer;
			_customReportItem = _designer.ReportItem as CustomReportItem;
			SetInitialValues();
			InitializeComponents();
			// Also runs inside SetInitialValues; there it does nothing while _listProperties is
			// null, so this call performs the binding.
			BindListBox();

		}

		private static WizardGroup CreateCustomPropertyWizardGroup(IServiceProvider sp, MailMergeFieldsListPage owner)
		{
			// A single-step group whose step is a MailMergeFieldPropertiesPage tied to this owner,
			// so that page follows this list's ItemChanged.
			WizardGroup group = new WizardGroup(null, null, sp);
			group.Steps.Add(new WizardStep(group,
				new MailMergeFieldPropertiesPage(sp, owner),
				FormattedTextSmartPanel.MailMergeFieldSmartPanelTitle,
				CommonResources.ReportSmartPanelParametersIconSmall));

			return group;
		}

		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			OnItemChanged();
		}

		private void SetInitialValues()
		{
			CustomPropertyDefinitionCollection mailMergeFields = _designer.ShadowProperties["MailMergeFields"].GetValue(_designer) as CustomPropertyDefinitionCollection;
			// If the shadow property does not hold a CustomPropertyDefinitionCollection,
			// _fieldsCollection is left unset.
			if (mailMergeFields != null)
			{
				_fieldsCollection = new DesignMailMergeFields(mailMergeFields, _customReportItem);
			}
			BindListBox();
		}

		private void BindListBox()
		{
			if (_listProperties == null)
			{
				return;
			}
			_listProperties.DataSource = _fieldsCollection;
			_listProperties.DisplayMember = nameof(DesignMailMergeField.Name);

			SetChildEnableState();
			// Raising ItemChanged right after binding lets the properties page show the initial
			// field.
			OnItemChanged();
		}

		public DesignMailMergeField SelectedProperty
		{
			get
			{
				var index = _listProperties.SelectedIndex;

				if (_fieldsCollection == null || _fieldsCollection.Count == 0 || index > _fieldsCollection.Count)
				{
					return null;
				}
				// With no selection (-1) the first field is used, so the properties page edits
				// entry 0 instead of going blank.
				if (index == -1 && _fieldsCollection.Count > 0)
				{
					return _fieldsCollection[0];
				}
				else
					return _fieldsCollection[index];
			}
		}

		private void OnItemChanged()
		{
			SetChildEnableState();
			if (ItemChanged != null)
				ItemChanged(this, new EventArgs());
		}

		private void SetChildEnableState()
		{
			_childPanel.Enabled = _fieldsCollection.Count > 0;
		}

		public void Delete()
		{
			if (CanDelete == false)
				return;

			int index = _listProperties.SelectedIndex;
			try
			{
				_listProperties.BeginUpdate();
				_fieldsCollection.RemoveAt(index);
				// Example: deleting index 2 of 3 leaves 2 items, 2 >= 2, so selection moves to 1;
				// deleting index 0 keeps 0, now the former second item; deleting the last
				// remaining item sets -1.
				if (_listProperties.Items.Count > 0 && index >= _listProperties.Items.Count)
				{
					_listProperties.SelectedIndex = _listProperties.Items.Count - 1;
				}
				else
					_listProperties.SelectedIndex = (_listProperties.Items.Count == 0) ? -1 : index;
				OnSelectedReportParameterChanged();
			}
			finally
			{
				// In finally so the list resumes painting even if RemoveAt throws.
				_listProperties.EndUpdate();
			}
		}

		private void OnSelectedReportParameterChanged()
		{
			OnItemChanged();

		}

		/// <summary>
		/// Delete returns without acting when nothing is selected.
		/// </summary>
		public bool CanDelete => (_listProperties.SelectedItem != null);

		public ICollection GetEntries()
		{
			return _fieldsCollection;
		}

		public event EventHandler ItemChanged;

		public void AddItem()
		{
			_listProperties.BeginUpdate();
			try
			{
				_fieldsCollection.AddNew();
				// AddNew appends, so the last index selects the new entry: 2 fields become 3 and
				// SelectedIndex becomes 2.
				_listProperties.SelectedIndex = _listProperties.Items.Count - 1;
				OnSelectedReportParameterChanged();
			}
			finally
			{
				_listProperties.EndUpdate();
			}
		}

		protected override void OnLayout(System.Windows.Forms.LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			// No layout is attempted until the fields collection exists.
			if (_fieldsCollection == null)
				return;
			_cachedSize = System.Drawing.Size.Empty;
			DoLayout();
		}

		private void DoLayout()
		{
			if (!_isInitialized || _cachedSize != System.Drawing.Size.Empty)
				return;

			using (new SuspendLayoutTransaction(this, true))
			{
				int indention = LayoutUtils.GetIndention(ControlRendering, _controlGroup);
				_controlGroup.SetBounds(0, 0, ClientSize.Width - indention, 0, System.Windows.Forms.BoundsSpecified.Width);

				int gap = LayoutUtils.GetGap(ControlRendering, _controlGroup, _childPanel);
				// Adds 6 pixels beyond the rendering gap between the control group and the child
				// panel.
				int top = _controlGroup.Bottom + gap + 6;
				indention = LayoutUtils.GetIndention(ControlRendering, _childPanel);
				// The child panel fills the remaining height: client height 400 with top 50 gives
				// 350.
				_childPanel.SetBounds(indention, top, ClientSize.Width - indention, ClientSize.Height - top);

				top = _childPanel.Bottom;

				_cachedSize = new System.Drawing.Size(ClientSize.Width, top);
			}
		}

		public System.Drawing.Size GetDesiredSize(System.Drawing.Size constrainingSize)
		{
			// Uses the caller's width and the child panel's bottom, which DoLayout places at the
			// client height.
			return new System.Drawing.Size(constrainingSize.Width, _childPanel.Bottom);
		}

		private System.Drawing.Size _cachedSize;
		private CustomReportItemDesigner _designer;
		private CustomReportItem _customReportItem;
		private DesignMailMergeFields _fieldsCollection;
	}
}
