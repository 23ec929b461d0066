/*
 * Builds the smart-panel wizard for a subreport item in the page report designer.
 * CreateHomePageWizard puts five pages into a WizardGroup: general, visibility, navigation,
 * parameters and data output. BuildParametersSmartPanel builds a group that holds only the
 * parameters page. Each page hosts an editor control bound to the designer's ReportItem and
 * registers a StackLayoutManager for disposal, except the parameters page, which docks its editor
 * to fill. The parameters page wraps the subreport's parameter collection in a binding list shown
 * in a grid, and the grid is handed to a CollectionToolbar as its collection editor.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal class SubreportWizard
	{

		#region const
		/// <summary>
		/// Unique page names passed to each page's base constructor, one per wizard step.
		/// </summary>
		const string General_Panel = "General_Panel";
		const string Visibility_Panel = "Visibility_Panel";
		const string Navigation_Panel = "Navigation_Panel";
		const string Parameters_Panel = "Parameters_Panel";
		const string DataOutput_Panel = "DataOutput_Panel";

		#endregion

		#region sub class

		/// <summary>
		/// Base for the general and visibility pages; its two-argument constructor passes
		/// usePersister as true, whereas the navigation, parameters and data output pages call
		/// ReportItemPageBase directly with false.
		/// </summary>
		private class SubreportPageBase : ReportItemPageBase
		{
			protected SubreportPageBase(SubreportDesigner designer, string uniquePageName) :
				this(designer, true, uniquePageName)
			{
			}

			protected SubreportPageBase(SubreportDesigner designer, bool usePersister, string uniquePageName) :
				base(designer, usePersister, uniquePageName)
			{
			}
		}

		private class GeneralPage : SubreportPageBase
		{
			public GeneralPage(SubreportDesigner designer)
				: base(designer, General_Panel)
			{
				// Layout is suspended while the editor is added, and the StackLayoutManager goes
				// into ComponentsToDispose so the page owns and disposes it.
				using (SuspendLayoutTransaction.Create(this))
				{
					Controls.Add(new SubreportGeneralLayout(ServiceProvider, ReportItem));
					ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
				}
			}

			public override Guid UserContext { get { return SmartPanelContexts.SubreportSPGeneralContext; } }

			/// <summary>
			/// Re-exposes the protected Properties provider so SubreportGeneralLayout's checkbox
			/// handlers can write through it via their Parent.
			/// </summary>
			internal new PropertyItemProvider Properties { get { return base.Properties; } }
		}

		private class VisibilityPage : SubreportPageBase
		{
			private VisibilityEditor _visibilityEditor;

			public VisibilityPage(SubreportDesigner designer)
				: base(designer, Visibility_Panel)
			{
				// The editor works on a wrapper around the item's current Visibility object,
				// created before layout is suspended.
				_visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(ReportItem.Visibility, ReportItem));
				using (SuspendLayoutTransaction.Create(this))
				{
					Controls.Add(_visibilityEditor);
					ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
				}
			}

			public override Guid UserContext { get { return SmartPanelContexts.SubreportSPVisibilityContext; } }
		}

		private class NavigationPage : ReportItemPageBase
		{
			private DocumentMapLabelAndBookmarkId _documentMapLabelAndBookmarkId;

			public NavigationPage(ReportItemDesigner designer)
				: base(designer, false, Navigation_Panel)
			{
				_documentMapLabelAndBookmarkId = new DocumentMapLabelAndBookmarkId(ServiceProvider, ReportItem);
				using (SuspendLayoutTransaction.Create(this))
				{
					Controls.Add(_documentMapLabelAndBookmarkId);
					ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
				}
			}

			public override Guid UserContext { get { return SmartPanelContexts.SubreportSPNavigationContext; } }
		}

		private class ParametersPage : ReportItemPageBase
		{
			private SubreportParameterEditor _subreportParameterEditor;

			public ParametersPage(ReportItemDesigner designer)
				: base(designer, false, Parameters_Panel)
			{
				// The cast through object throws InvalidCastException if the designer's ReportItem
				// is not a Subreport.
				_subreportParameterEditor = new SubreportParameterEditor(ServiceProvider, ((Subreport)(object)ReportItem).Parameters, ReportItem);
				// Unlike the other pages, this one uses no StackLayoutManager; the editor is
				// docked to fill the page.
				using (new SuspendLayoutTransaction(this, true))
				{
					_subreportParameterEditor.Dock = DockStyle.Fill;
					Controls.Add(_subreportParameterEditor);
				}
			}

			public override Guid UserContext { get { return SmartPanelContexts.SubreportSPParametersContext; } }
		}

		private class DataOutputPage : ReportItemPageBase
		{
			public DataOutputPage(ReportItemDesigner designer)
				: base(designer, false, DataOutput_Panel)
			{
				using (SuspendLayoutTransaction.Create(this))
				{
					Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, ReportItem));
					ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
				}
			}
			public override Guid UserContext { get { return SmartPanelContexts.SubreportSPDataOutputContext; } }

		}
		private sealed class SubreportGeneralLayout : ReportItemNameAndToolTipEditor
		{
			private TypedValueEditor _subreportCombo; 
			private CheckBoxEx _checkBoxSubstTheme;
			private CheckBoxEx _checkBoxInheritStyleSheet;

			public SubreportGeneralLayout(IServiceProvider provider, ReportItem designer)
				: base(provider, designer) { }

			/// <summary>
			/// The base editor runs first, then the report-name editor and two checkboxes are
			/// appended. Each checkbox takes its value from the Subreport before CheckedChanged is
			/// hooked, so the initial assignment writes nothing back.
			/// </summary>
			protected override void InitializeComponent()
			{
				base.InitializeComponent();
				_subreportCombo = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SubreportSmartPanel.SubreportSmartPanelSubreportLabel,
					_component, "ReportName");
				Controls.Add(_subreportCombo);

				_checkBoxSubstTheme = new CheckBoxEx(ServiceProvider);
				_checkBoxSubstTheme.Text = SubreportSmartPanel.SubreportSmartPanelSubstThemeLabel;
				_checkBoxSubstTheme.Checked = (_component as Subreport).SubstituteThemeOnSubreport;
				_checkBoxSubstTheme.CheckedChanged += new EventHandler(checkBoxSubstTheme_CheckedChanged);
				Controls.Add(_checkBoxSubstTheme);

				_checkBoxInheritStyleSheet = new CheckBoxEx(ServiceProvider);
				_checkBoxInheritStyleSheet.Text = SubreportSmartPanel.SubreportSmartPanelInheritStylesLabel;
				_checkBoxInheritStyleSheet.Checked = (_component as Subreport).InheritStyleSheet;
				_checkBoxInheritStyleSheet.CheckedChanged += new EventHandler(checkBoxInheritStyleSheet_CheckedChanged);
				Controls.Add(_checkBoxInheritStyleSheet);
			}

			/// <summary>
			/// Relies on this control sitting directly inside a GeneralPage, as GeneralPage's
			/// constructor arranges; otherwise the as-cast yields null and the handler throws.
			/// </summary>
			private void checkBoxSubstTheme_CheckedChanged(object sender, EventArgs e)
			{
				(this.Parent as GeneralPage).Properties["SubstituteThemeOnSubreport"] = _checkBoxSubstTheme.Checked;
			}

			private void checkBoxInheritStyleSheet_CheckedChanged(object sender, EventArgs e)
			{
				(this.Parent as GeneralPage).Properties["InheritStyleSheet"] = _checkBoxInheritStyleSheet.Checked;
			}
		}

		/// <summary>
		/// Hosts a CollectionToolbar above a ParametersGrid and forwards the grid's
		/// ParametersChanged event to its own subscribers.
		/// </summary>
		internal class SubreportParameterEditor : DesignerActionContainer
		{
			/// <summary>
			/// Represents the class that's used to view/edit the parameters through a UI.
			/// </summary>
			private sealed class ParametersGrid : System.Windows.Forms.UserControl, INonSortableCollectionEditor
			{
				#region designer members declarations

				private System.Windows.Forms.DataGridView dataGrid;

				#endregion

				private IServiceProvider _serviceProvider;
				private ReportItem _owner;

				/// <summary>
				/// Null until SetParameters supplies a collection; every action and Can* property
				/// checks for null first.
				/// </summary>
				private ParameterCollectionBindingList designParameters;

				/// <summary>
				/// This event is fired whenever the current item is changed in some way.
				/// </summary>
				public event System.EventHandler ItemChanged;

				/// <summary>
				/// This event is fired whenever the current parameter is changed in some way.
				/// </summary>
				public event System.EventHandler ParametersChanged;

				/// <summary>
				/// Makes Dispose idempotent, so a second call skips unhooking and the base call.
				/// </summary>
				private bool isDisposed = false;

				/// <summary>
				/// Clean up any resources being used.
				/// </summary>
				/// <param name="disposing"></param>
				protected override void Dispose(bool disposing)
				{
					// Grid events are unhooked only on explicit disposal, but list events are
					// detached in either case, and base.Dispose runs even if unhooking throws.
					if (isDisposed)
						return;

					try
					{
						if (disposing)
						{
							UnhookGridEvents();
						}
						if (designParameters != null)
							DetachSortingEvents();
						isDisposed = true;
					}
					finally
					{
						base.Dispose(disposing);
					}
				}

				#region designerActions

				public void MoveUp()
				{
					if (designParameters == null)
						return;

					if (!CanMoveUp)
						return;

					// Column is kept so the selection follows the moved row. Example: a cell at
					// row 2, column 1 moves the item to index 1 and selects cell [1,1].
					int current = dataGrid.CurrentCell.RowIndex;
					int col = dataGrid.CurrentCell.ColumnIndex;

					designParameters.MoveUp(current);
					dataGrid.CurrentCell = dataGrid[col, current - 1];
				}

				public void MoveDown()
				{
					if (designParameters == null)
						return;

					if (!CanMoveDown)
						return;

					int current = dataGrid.CurrentCell.RowIndex;
					int col = dataGrid.CurrentCell.ColumnIndex;

					designParameters.MoveDown(current);
					dataGrid.CurrentCell = dataGrid[col, current + 1];
				}

				public void Delete()
				{
					if (designParameters == null)
						return;

					if (!CanDelete)
						return;

					int current = dataGrid.CurrentCell.RowIndex;
					int col = dataGrid.CurrentCell.ColumnIndex;

					designParameters.RemoveAt(current);

					// Example with three parameters: deleting row 2 leaves Count 2, so row 1 is
					// selected. Deleting row 0 leaves 0 < 2, so cell [0,0] is selected and
					// ItemChanged is raised.
					if (current >= designParameters.Count && current > 0)
					{
						dataGrid.CurrentCell = dataGrid[col, current - 1];
					}
					else
					{
						dataGrid.CurrentCell = dataGrid[0, 0];
						OnItemChanged();
					}
				}

				/// <summary>
				/// True only for rows 1 through Count-1 that are not a new item. Row 0 cannot go
				/// higher, and the grid's new-item row at index Count is excluded.
				/// </summary>
				public bool CanMoveUp
				{
					get
					{
						if (designParameters == null)
							return false;

						if (dataGrid?.CurrentCell == null)
							return false;

						if (dataGrid.CurrentCell.RowIndex <= 0 || dataGrid.CurrentCell.RowIndex >= designParameters.Count)
							return false;

						return !(designParameters[dataGrid.CurrentCell.RowIndex].IsNew);
					}
				}

				/// <summary>
				/// True for rows 0 through Count-2. With three parameters, only rows 0 and 1 can
				/// move down.
				/// </summary>
				public bool CanMoveDown
				{
					get
					{
						if (designParameters == null)
							return false;

						if (dataGrid?.CurrentCell == null)
							return false;

						if (dataGrid.CurrentCell.RowIndex < 0 || dataGrid.CurrentCell.RowIndex >= designParameters.Count - 1)
							return false;

						//Last existing item in a standard grid can never be moved down since if it's moved, it would be
						//automatically followed by a new item, thereby rendering its move down invalid.
						return true;
					}
				}

				/// <summary>
				/// Any existing row from 0 to Count-1 can be deleted unless its wrapper is marked
				/// IsNew.
				/// </summary>
				public bool CanDelete
				{
					get
					{
						if (designParameters == null)
							return false;

						if (dataGrid?.CurrentCell == null)
							return false;

						if (dataGrid.CurrentCell.RowIndex < 0 || dataGrid.CurrentCell.RowIndex >= designParameters.Count)
							return false;

						//Can never delete a new item.
						return !(designParameters[dataGrid.CurrentCell.RowIndex].IsNew);
					}
				}
				#endregion


				/// <summary>
				/// Allows to create a new <see cref="ParametersGrid"/> to view and edit parameters of the report.
				/// </summary>
				public ParametersGrid(IServiceProvider provider, ReportItem owner)
				{
					// The grid is built and bound before any list exists, so designParameters is
					// still null when RebindGrid first runs here.
					_serviceProvider = provider;
					_owner = owner;

					// This call is required by the Windows.Forms Designer.
					InitializeComponent();

					// Finally bind the grid to the report parameters.
					RebindGrid();
				}

				/// <summary>
				/// The chained constructor runs first, then the null check. The new binding list is
				/// wrapped around the given collection and its ListChanged event is subscribed.
				/// </summary>
				public ParametersGrid(ParameterCollection parameters, IServiceProvider provider, ReportItem owner) : this(provider, owner)
				{
					if (parameters == null)
						throw new ArgumentNullException("parameters");

					//Set up the proper sorting events & initiate the DataSource for parameters grid
					designParameters = new ParameterCollectionBindingList(parameters, owner);
					AttachedSortingEvents();
				}

				private void AttachedSortingEvents()
				{
					if (designParameters != null)
						designParameters.ListChanged += new ListChangedEventHandler(OnParameterChanged);
				}

				private void DetachSortingEvents()
				{
					if (designParameters != null)
						designParameters.ListChanged -= new ListChangedEventHandler(OnParameterChanged);
				}

				/// <summary>
				/// Relays every ListChanged of the binding list, with the list as sender, to
				/// ParametersChanged subscribers.
				/// </summary>
				private void OnParameterChanged(object sender, ListChangedEventArgs e)
				{
					if (ParametersChanged != null)
						ParametersChanged(sender, e);
				}

				#region ParameterEditor Members

				public void SetParameters(ParameterCollection parameters, ISortableCollectionEditor e)
				{
					// The old list is detached before it is replaced, so it stops raising
					// ParametersChanged. The grid is then rebound to the new list.
					DetachSortingEvents();
					designParameters = new ParameterCollectionBindingList(parameters, _owner);
					AttachedSortingEvents();
					RebindGrid();
				}
				#endregion

				#region Designer generated code

				/// <summary>
				/// Required method for Designer support - do not modify
				/// the contents of this method with the code editor.
				/// </summary>
				private void InitializeComponent()
				{
					this.SuspendLayout();
					// 
					// dataGrid
					// 
					dataGrid = DataGridEx.SmartPanelGrid(_serviceProvider);
					dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
					dataGrid.Location = new System.Drawing.Point(0, 0);
					dataGrid.Name = "dataGrid";
					dataGrid.RowHeadersWidth = 20;
					dataGrid.Size = new System.Drawing.Size(224, 152);
					dataGrid.TabIndex = 0;
					// 
					// ParametersGrid
					// 
					this.Controls.Add(this.dataGrid);
					this.Name = "ParametersGrid";
					this.Size = new System.Drawing.Size(224, 152);
					this.ResumeLayout(false);
					HookGridEvents();
				}

				private void OnItemChanged()
				{
					if (ItemChanged != null)
						ItemChanged(this, EventArgs.Empty);
				}

				private void CurrentCellChangedHandler(object sender, EventArgs e)
				{
					OnItemChanged();
				}

				private void HookGridEvents()
				{
					// Any change of the current cell raises ItemChanged.
					dataGrid.CurrentCellChanged += new EventHandler(CurrentCellChangedHandler);
				}

				private void UnhookGridEvents()
				{
					if (null == dataGrid)
						return;

					dataGrid.CurrentCellChanged -= new EventHandler(CurrentCellChangedHandler);
				}

				/// <summary>
				/// Get's all fields for all available datasets.
				/// </summary>
				private static StringCollection GetFieldsForAllDataSets(IServiceProvider service)
				{
					// Returns an empty collection when no report is found. Otherwise it collects
					// one entry per field of every data set, each prefixed with "=" to form an
					// expression.
					StringCollection col = new StringCollection();
					Report report = ReportDesignHelpers.GetReportFromServiceProvider(service);
					if (report == null)
						return col;

					foreach (GrapeCity.ActiveReports.PageReportModel.DataSet set in report.DataSets)
					{
						foreach (Field field in set.Fields)
						{
							col.Add(string.Format("={0}", ReportDesignHelpers.GenerateFieldValueExpression(field.Name)));
						}
					}
					return col;
				}

				private void RebindGrid()
				{
					// The grid is hidden while columns are rebuilt and shown again in finally,
					// even if binding fails.
					dataGrid.Hide();
					try
					{
						// Columns are cleared before DataSource is set, then added by hand, bound
						// to the wrapper's Name and Value properties.
						dataGrid.Columns.Clear();
						dataGrid.DataSource = designParameters; //Bind to the Parameters
						dataGrid.RowHeadersWidth = 16;

						System.Windows.Forms.DataGridViewTextBoxColumn nameCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
						nameCol.DataPropertyName = "Name";
						nameCol.HeaderText = ParameterWrapper.NameColumnHeaderText;
						nameCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

						// Rows are sized to a default TextBox height plus one pixel.
						dataGrid.RowTemplate.Height = new System.Windows.Forms.TextBox().Height + 1;

						dataGrid.Columns.Add(nameCol);

						DataGridViewComboboxColumnEx dc = new DataGridViewComboboxColumnEx(_serviceProvider);
						dc.DropDownStyle = ComboBoxStyle.DropDown;
						dc.DataPropertyName = "Value";
						dc.HeaderText = ParameterWrapper.ValueColumnHeaderText;
						dc.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
						// ToArray runs the lazy iterator once, fixing the drop-down hints at the
						// moment the grid is bound.
						dc.DropDownItems = System.Linq.Enumerable.ToArray<string>(PopulateExpressionHints());
						dataGrid.Columns.Add(dc);
					}
					finally
					{
						dataGrid.Show();
					}
				}

				/// <summary>
				/// Generate common drop down values for Value property cell.
				/// </summary>
				private IEnumerable<string> PopulateExpressionHints()
				{
					// The common value-expression entry always comes first, followed by each field
					// expression in data-set order.
					yield return CommonResources.ValueExpression;

					StringCollection fields = GetFieldsForAllDataSets(_serviceProvider);
					if (fields == null)
						yield break;

					foreach (string field in fields)
					{
						yield return field;
					}
				}

				#endregion


				/// <summary>
				/// This method returns an array of user-defined parameteres.
				/// </summary>
				private Parameter[] GetParameter()
				{
					// Each wrapper is cast to Parameter; the result is an empty array when no list
					// is bound.
					System.Collections.Generic.List<Parameter> p = new System.Collections.Generic.List<Parameter>();

					if (null != designParameters)
					{
						foreach (ParameterWrapper pw in designParameters)
							p.Add((Parameter)pw);
					}
					return p.ToArray();
				}

				#region INonSortedableEditor Members


				/// <summary>
				/// Supplies the collection editor with the current parameters as a Parameter array.
				/// </summary>
				public ICollection GetEntries()
				{
					return GetParameter();
				}


				#endregion
			}

			private ParametersGrid _parametersGrid;

			private CollectionToolbar _collectionToolbar;
			/// <summary>
			/// This event is fired whenever the a parameter is changed in some way.
			/// </summary>
			public event EventHandler ParametersChanged;

			public SubreportParameterEditor(IServiceProvider provider, ReportItem owner) : this(provider, null, owner)
			{
			}

			public SubreportParameterEditor(IServiceProvider provider, ParameterCollection parameters, ReportItem owner)
				: base(provider)
			{
				// The grid must exist before SetParameters passes the collection on to it.
				InitializeComponent(owner);
				SetParameters(parameters);
			}

			/// <summary>
			/// The grid is created without a collection; parameters arrive later through
			/// SetParameters.
			/// </summary>
			private void InitializeComponent(ReportItem owner)
			{
				_parametersGrid = new ParametersGrid(ServiceProvider, owner);
				_collectionToolbar = new CollectionToolbar(_parametersGrid, CommonSmartPanel.ParametersLabel, ServiceProvider);
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Clear();
					_collectionToolbar.Dock = DockStyle.Top;

					_parametersGrid.ParametersChanged += new EventHandler(OnParametersChanged);
					_parametersGrid.Dock = DockStyle.Fill;
					Controls.Add(_collectionToolbar);
					Controls.Add(_parametersGrid);
					_parametersGrid.BringToFront();
				}
			}

			private void OnParametersChanged(object sender, EventArgs e)
			{
				if (ParametersChanged != null)
					ParametersChanged(sender, e);
			}

			/// <summary>
			/// Sets the ReportParameters instance that is to be used for the editing.
			/// </summary>
			/// <param name="parameters"></param>
			public void SetParameters(ParameterCollection parameters)
			{
				// The second argument is passed as null.
				_parametersGrid.SetParameters(parameters, null);
			}
		}
		#endregion

		#region ctor

		static SubreportWizard()
		{
			// Runs once, before any wizard is built, so the SubreportSmartPanel resource strings
			// and icons are available to the pages.
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(GrapeCity.ActiveReports.Design.Resources.SubreportSmartPanel));
		}

		public SubreportWizard()
		{
		}

		#endregion

		#region BuildSmartPanel

		/// <summary>
		/// create the smart panel wizard for the subreport
		/// </summary>
		/// <param name="designer"></param>
		/// <returns></returns>
		public static IWizardNavigator CreateHomePageWizard(SubreportDesigner designer)
		{
			// The item's Site serves as the service provider for the wizard group. Steps appear in
			// the order they are added, each with a page title, step title and 16-pixel icon.
			IServiceProvider provider = designer.ReportItem.Site;

			WizardGroup wg = new WizardGroup(null, null, provider);
			wg.Steps.Add(new WizardStep(wg, new GeneralPage(designer),
				SubreportSmartPanel.SubreportSmartPanelGeneralPageTitle, SubreportSmartPanel.SubreportSmartPanelGeneralTitle, SubreportSmartPanel.General_16));
			wg.Steps.Add(new WizardStep(wg, new VisibilityPage(designer),
				SubreportSmartPanel.SubreportSmartPanelVisibilityPageTitle, SubreportSmartPanel.SubreportSmartPanelVisibilityTitle, SubreportSmartPanel.Visibility_16));
			wg.Steps.Add(new WizardStep(wg, new NavigationPage(designer),
				SubreportSmartPanel.SubreportSmartPanelNavigationPageTitle, SubreportSmartPanel.SubreportSmartPanelNavigationTitle, SubreportSmartPanel.Navigation_16));
			wg.Steps.Add(new WizardStep(wg, new ParametersPage(designer),
				SubreportSmartPanel.SubreportSmartPanelParametersPageTitle, SubreportSmartPanel.SubreportSmartPanelParametersTitle, SubreportSmartPanel.Parameters_16));
			wg.Steps.Add(new WizardStep(wg, new DataOutputPage(designer),
				SubreportSmartPanel.SubreportSmartPanelDataOutputPageTitle, SubreportSmartPanel.SubreportSmartPanelDataOutputTitle, SubreportSmartPanel.DataOutput_16));
			return wg;
		}

		public static WizardGroup BuildParametersSmartPanel(SubreportDesigner designer)
		{
			// Builds a one-step group that shows only the parameters page, with the same titles
			// and icon as in the full wizard.
			IServiceProvider provider = designer.ReportItem.Site;

			WizardGroup wg = new WizardGroup(null, null, provider);
			wg.Steps.Add(new WizardStep(wg, new ParametersPage(designer),
				SubreportSmartPanel.SubreportSmartPanelParametersPageTitle, SubreportSmartPanel.SubreportSmartPanelParametersTitle, SubreportSmartPanel.Parameters_16));
			return wg;
		}
		#endregion
	}
}
