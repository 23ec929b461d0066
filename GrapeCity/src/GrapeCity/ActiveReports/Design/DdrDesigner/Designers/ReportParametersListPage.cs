/*
 * Lists the report's parameters in a list box with a toolbar for add, delete and move, and edits
 * the selected parameter in a child smart panel below the list. Toolbar operations wrap their work
 * in BeginUpdate and EndUpdate. This nesting counter turns selection-change notifications during
 * the batch into a pending flag, then raises them once when the outermost EndUpdate runs. A
 * parameter passed to the constructor is selected once the list box gets its binding context. The
 * child panel is enabled only while the collection has entries.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using Container = System.ComponentModel.Container;
	internal class ReportParametersListPage : ReportPageBase, ILayoutElement, ISortableCollectionWithAddEditor
	{
		private CollectionToolbar _collectionToolbar;
		private ListBoxEx _listParameters;
		private AssociatedControlGroup _controlGroup;
		private SmartPanelControl _childPanel;
		private Size _cachedSize = Size.Empty;
		private bool _isInitialized;

		private DesignReportParameterCollection _reportParameters;

		/// <summary>
		/// A nesting depth, not a flag. Notifications are held back while it is above zero.
		/// </summary>
		private int _supressSelectedReportParameterChanged;
		private bool _isSelectedReportParameterChangePending;
		/// <summary>
		/// -1 means no selection is waiting to be applied.
		/// </summary>
		private int _indexToSelect = -1;

		private readonly ReportParameter _parameterToSelect;

		public ReportParametersListPage(ReportDesigner rd, ReportParameter parameterToSelect)
			: base(rd, true)
		{
			_supressSelectedReportParameterChanged = 0;
			_isSelectedReportParameterChangePending = false;
			_parameterToSelect = parameterToSelect;
			// SetInitialValues runs before the list box exists, so its own BindListBox call
			// returns early. The constructor therefore binds again after InitializeComponent.
			SetInitialValues();
			InitializeComponent();
			BindListBox();
		}


		/// <summary>
		/// _isInitialized stays false until every control is added, so layout passes raised in the
		/// meantime skip DoLayout.
		/// </summary>
		private void InitializeComponent()
		{
			_isInitialized = false;
			_listParameters = new ListBoxEx(ServiceProvider, null);
			_collectionToolbar = new CollectionToolbar(this, ServiceProvider);
			_childPanel = new SmartPanelControl(ServiceProvider);

			SuspendLayout();
			Controls.Clear();

			// 
			// _listParameters
			// 
			_listParameters.BorderStyle = System.Windows.Forms.BorderStyle.None;
			_listParameters.IntegralHeight = false;
			_listParameters.TabIndex = 0;
			_listParameters.SelectedIndexChanged += _listParameters_SelectedIndexChanged;
			_listParameters.BindingContextChanged += _listParameters_BindingContextChanged;

			// 
			// _controlGroup
			// 
			_controlGroup = new AssociatedControlGroup(_collectionToolbar, _listParameters, ServiceProvider);
			_controlGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

			// 
			// _childPanel
			// 
			_childPanel.WizardGroup = ReportSmartPanelBuilder.BuildReportParameterChildSmartPanel(this, ReportDesigner);
			_childPanel.Style = SmartPanelStyle.DocumentView;
			_childPanel.Enabled = false;

			//
			// ReportParametersListPage
			//
			Controls.Add(_controlGroup);
			Controls.Add(_childPanel);

			ResumeLayout(false);

			_isInitialized = true;
		}

		public void SetStateOfNonactiveTabs(bool isActive)
		{
			_childPanel.SetStateOfNonactiveTabs(isActive);
		}

		/// <summary>
		/// The deferred selection is applied only once the bound list has items, then cleared so
		/// later binding-context changes do not reselect it.
		/// </summary>
		private void _listParameters_BindingContextChanged(object sender, EventArgs e)
		{
			if (_listParameters.Items.Count > 0)
			{
				if (_indexToSelect != -1)
				{
					_listParameters.SelectedIndex = _indexToSelect;
					_indexToSelect = -1;
				}
			}
		}

		#region Public methods

		/// <summary>
		/// Checks whether a name is unique
		/// </summary>
		public bool IsUniqueName(string name)
		{
			// The comparison is case-sensitive ordinal equality. An empty collection counts every
			// name as unique.
			return ReportParameters.Cast<DesignReportParameter>().All(by => by.Name != name);
		}

		#endregion

		private void _listParameters_SelectedIndexChanged(object sender, EventArgs e)
		{
			OnSelectedReportParameterChanged();
		}

		/// <summary>
		/// Sets the values in the dialog box when being loaded
		/// </summary>
		public void SetInitialValues()
		{
			object obj = Properties["ReportParameters"];
			PropertyDescriptor pd = Properties.GetPropertyDescriptor("ReportParameters");

			// If the report exposes no ReportParameters property, the collection stays unset and
			// nothing is bound.
			if (obj == null || pd == null)
			{
				return;
			}

			var objectList = (ReportParameterCollection)obj;
			if (_parameterToSelect != null)
			{
				_indexToSelect = objectList.IndexOf(_parameterToSelect);
			}
			else
			{
				_indexToSelect = -1;
			}

			var masterContentService = ServiceProvider.GetService(typeof(IMasterContentService)) as IMasterContentService;

			_reportParameters = new DesignReportParameterCollection(Report, pd, objectList, masterContentService);
			BindListBox();
		}

		public DesignReportParameter SelectedReportParameter
		{
			get
			{
				// A list with no selection (-1) still reports the first parameter. For example,
				// three parameters and index -1 return item 0.
				int selectedIndex = _listParameters.SelectedIndex;
				if (ReportParameters == null || ReportParameters.Count == 0 || selectedIndex > ReportParameters.Count)
				{
					return null;
				}

				if (selectedIndex == -1 && ReportParameters.Count > 0)
				{
					return ReportParameters[0];
				}

				return ReportParameters[selectedIndex];
			}
		}

		#region Update Methods

		private void BeginUpdate()
		{
			_supressSelectedReportParameterChanged++;
		}

		private void EndUpdate()
		{
			_supressSelectedReportParameterChanged--;

			// Only the outermost EndUpdate raises a held-back notification. For example, two
			// nested BeginUpdate calls need two EndUpdate calls before anything fires.
			if (_supressSelectedReportParameterChanged == 0)
			{
				if (_isSelectedReportParameterChangePending)
				{
					OnSelectedReportParameterChanged();
				}
			}
		}

		#endregion

		#region Event Handling

		public event EventHandler SelectedReportParameterChanged;

		private void OnSelectedReportParameterChanged()
		{
			// The panel's enabled state is refreshed even while notifications are held back, so it
			// tracks the collection count immediately.
			SetChildPanelEnabledState();

			if (_supressSelectedReportParameterChanged > 0)
			{
				_isSelectedReportParameterChangePending = true;
				return;
			}

			OnItemChanged();
			SelectedReportParameterChanged?.Invoke(this, EventArgs.Empty);
			_isSelectedReportParameterChangePending = false;
		}

		private void BindListBox()
		{
			if (_listParameters == null)
			{
				return;
			}

			_listParameters.DisplayMember = "Name";
			_listParameters.ValueMember = "Name";
			_listParameters.DataSource = ReportParameters;
			SetChildPanelEnabledState();
			OnItemChanged();
		}

		private void SetChildPanelEnabledState()
		{
			_childPanel.Enabled = ReportParameters.Count > 0;
		}

		#endregion

		#region ISortableCollectionWithAddEditor Members

		public ICollection GetEntries()
		{
			return ReportParameters;
		}

		public void MoveUp()
		{
			if (!CanMoveUp)
			{
				return;
			}

			// The index is read before the move. The notification inside the try only marks it
			// pending, and it fires in EndUpdate after the list box has resumed drawing.
			int selectedIndex = _listParameters.SelectedIndex;

			BeginUpdate();
			_listParameters.BeginUpdate();
			try
			{
				ReportParameters.MoveUp(selectedIndex);
				OnSelectedReportParameterChanged();
			}
			finally
			{
				_listParameters.EndUpdate();
				EndUpdate();
			}
		}

		public void MoveDown()
		{

			if (!CanMoveDown)
			{
				return;
			}

			int selectedIndex = _listParameters.SelectedIndex;

			BeginUpdate();
			_listParameters.BeginUpdate();
			try
			{
				ReportParameters.MoveDown(selectedIndex);
				OnSelectedReportParameterChanged();
			}
			finally
			{
				_listParameters.EndUpdate();
				EndUpdate();
			}
		}

		public void AddItem()
		{
			// The child panel's wizard restarts at its first step for the new parameter.
			_childPanel.WizardGroup.CurrentStepIndex = 0;
			BeginUpdate();
			_listParameters.BeginUpdate();
			try
			{
				ReportParameters.AddNew();
				_listParameters.SelectedIndex = _listParameters.Items.Count - 1;
				OnSelectedReportParameterChanged();
			}
			finally
			{
				_listParameters.EndUpdate();
				EndUpdate();
			}
		}

		public void Delete()
		{
			if (!CanDelete)
			{
				return;
			}

			int selectedIndex = _listParameters.SelectedIndex;
			BeginUpdate();
			_listParameters.BeginUpdate();
			try
			{
				ReportParameters.RemoveAt(selectedIndex);
				// Selection after removal: deleting the last of three (index 2) selects the new
				// last item, index 1. Deleting index 0 of three selects the item that moved into
				// index 0. Deleting the only item clears the selection.
				if (_listParameters.Items.Count > 0 && selectedIndex >= _listParameters.Items.Count)
				{
					_listParameters.SelectedIndex = _listParameters.Items.Count - 1;
				}
				else
				{
					_listParameters.SelectedIndex = _listParameters.Items.Count == 0 ? -1 : selectedIndex;
				}
				OnSelectedReportParameterChanged();
			}
			finally
			{
				_listParameters.EndUpdate();
				EndUpdate();
			}
		}

		public event EventHandler ItemChanged;

		private void OnItemChanged()
		{
			ItemChanged?.Invoke(this, EventArgs.Empty);
		}

		public bool CanDelete
		{
			// Read-only parameters cannot be deleted.
			get { return _listParameters.SelectedIndex >= 0 && !SelectedReportParameter.IsReadonly; }
		}

		public bool CanMoveDown
		{
			get
			{
				return _listParameters.SelectedIndex < (_listParameters.Items.Count - 1) && !SelectedReportParameter.IsReadonly;
			}
		}

		public bool CanMoveUp
		{
			get
			{
				// Besides the selected parameter, the one above must also be editable, so an
				// editable parameter can never be moved above a read-only one.
				return _listParameters.SelectedIndex > 0 && !SelectedReportParameter.IsReadonly && !ReportParameters[_listParameters.SelectedIndex - 1].IsReadonly;
			}
		}

		#endregion

		public DesignReportParameterCollection ReportParameters => _reportParameters;

		#region Layout Handling

		protected override void OnLayout(LayoutEventArgs args)
		{
			base.OnLayout(args);
			if (_listParameters == null)
			{
				return;
			}
			// The cached size is cleared on every layout pass, so DoLayout always recomputes once
			// the page is initialized.
			_cachedSize = Size.Empty;
			DoLayout();
		}


		private void DoLayout()
		{
			if (!_isInitialized || _cachedSize != Size.Empty)
			{
				return;
			}

			using (new SuspendLayoutTransaction(this, true))
			{
				int gap = LayoutUtils.GetGap(ControlRendering, _controlGroup, _childPanel);
				// Example: a control group ending at 120 with a gap of 4 places the child panel at
				// 130. In a client area 400 high, the panel then gets a height of 270.
				int childY = _controlGroup.Bottom + gap + 6;
				int childIndention = LayoutUtils.GetIndention(ControlRendering, _childPanel);

				_childPanel.SetBounds(
					childIndention,
					childY,
					ClientSize.Width - childIndention,
					ClientSize.Height - childY
				);

				childY = _childPanel.Bottom;

				_cachedSize = new Size(ClientSize.Width, childY);
			}
		}

		#endregion

		#region ILayoutElement Members

		Size ILayoutElement.GetDesiredSize(Size specifiedSize)
		{
			// The desired height is where the child panel ends. The width is taken as given.
			return new Size(specifiedSize.Width, _childPanel.Bottom);
		}

		#endregion

		#region Exposing some properties from parent

		public PropertyItemProvider Properties => base.Properties;

		public new ReportDesigner ReportDesigner => base.ReportDesigner;

		public new IServiceProvider ServiceProvider => base.ServiceProvider;

		public Container GetComponentsToDispose()
		{
			return ComponentsToDispose;
		}

		#endregion

		public void PopulateDatasetLists(ComboBoxEx lst)
		{
			lst.Items.Clear();
			// Nested datasets are left out, so only top-level dataset names are offered.
			foreach (GrapeCity.ActiveReports.PageReportModel.DataSet ds in Report.DataSets)
			{
				if (!ds.IsNested())
				{
					lst.Items.Add(ds.Name);
				}
			}
		}

		public override Guid UserContext => SmartPanelContexts.ReportParametersSPContext;
	}
}
