/*
 * Builds the smart-panel pages of the subreport wizard (general, visibility, navigation,
 * parameters and data output). Each page adds one editor control for the designer's report item
 * while layout is suspended. Most pages also register a StackLayoutManager for disposal, while the
 * parameters page docks its editor to fill instead. The parameters editor pairs a
 * CollectionToolbar with a ParametersGrid. The grid wraps a ParameterCollection in a binding list
 * and shows it as a name column plus a value combo column with expression hints. The grid's move
 * and delete commands act on its current row, and list changes are relayed upward as
 * ParametersChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal partial class SubreportWizard
	{
		private class SubreportPageBase : ReportItemPageBase
		{
			/// <summary>
			/// The two-argument form turns validation on; the navigation, parameters and
			/// data-output pages skip this base and pass false directly.
			/// </summary>
			protected SubreportPageBase(SubreportDesigner designer, string name)
				: this(designer, true, name)
			{
			}

			protected SubreportPageBase(SubreportDesigner designer, bool needValidation, string name)
				: base(designer, needValidation, name)
			{
			}
		}

		private class GeneralPage : SubreportPageBase
		{
			public override Guid UserContext => Win.Internal.SmartPanelContexts.SubreportSPGeneralContext;

			/// <summary>
			/// Re-exposes the protected base provider so that SubreportGeneralLayout, hosted inside
			/// this page, can write properties by name.
			/// </summary>
			internal PropertyItemProvider Properties => base.Properties;

			public GeneralPage(SubreportDesigner designer)
				: base(designer, "General_Panel")
			{
				using (SuspendLayoutTransaction.Create(this))
				{
					base.Controls.Add(new SubreportGeneralLayout(ServiceProvider, ReportItem));
					ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
				}
			}
		}

		private partial class VisibilityPage : SubreportPageBase
		{
			public override Guid UserContext => Win.Internal.SmartPanelContexts.SubreportSPVisibilityContext;

			public VisibilityPage(SubreportDesigner designer)
				: base(designer, "Visibility_Panel")
			{
				_visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(ReportItem.Visibility, ReportItem));
				using (SuspendLayoutTransaction.Create(this))
				{
					base.Controls.Add(_visibilityEditor);
					ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
				}
			}
		}

		private partial class NavigationPage : ReportItemPageBase
		{
			public override Guid UserContext => Win.Internal.SmartPanelContexts.SubreportSPNavigationContext;

			public NavigationPage(ReportItemDesigner designer)
				: base(designer, false, "Navigation_Panel")
			{
				_documentMapLabelAndBookmarkId = new DocumentMapLabelAndBookmarkId(ServiceProvider, ReportItem);
				using (SuspendLayoutTransaction.Create(this))
				{
					base.Controls.Add(_documentMapLabelAndBookmarkId);
					ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
				}
			}
		}

		private partial class ParametersPage : ReportItemPageBase
		{
			public override Guid UserContext => Win.Internal.SmartPanelContexts.SubreportSPParametersContext;

			public ParametersPage(ReportItemDesigner designer)
				: base(designer, false, "Parameters_Panel")
			{
				_subreportParameterEditor = new SubreportParameterEditor(ServiceProvider, ((Subreport)(object)ReportItem).Parameters, ReportItem);
				using (new SuspendLayoutTransaction(this, performLayout: true))
				{
					_subreportParameterEditor.Dock = DockStyle.Fill;
					base.Controls.Add(_subreportParameterEditor);
				}
			}
		}

		private class DataOutputPage : ReportItemPageBase
		{
			public override Guid UserContext => Win.Internal.SmartPanelContexts.SubreportSPDataOutputContext;

			public DataOutputPage(ReportItemDesigner designer)
				: base(designer, false, "DataOutput_Panel")
			{
				using (SuspendLayoutTransaction.Create(this))
				{
					base.Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, ReportItem));
					ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
				}
			}
		}

		private sealed partial class SubreportGeneralLayout : ReportItemNameAndToolTipEditor
		{
			public SubreportGeneralLayout(IServiceProvider serviceProvider, ReportItem reportItem)
				: base(serviceProvider, reportItem)
			{
			}

			/// <summary>
			/// Relies on the layout's direct parent being a GeneralPage; under any other parent the
			/// as-cast yields null and the assignment throws.
			/// </summary>
			private void checkBoxSubstTheme_CheckedChanged(object sender, EventArgs e)
			{
				(base.Parent as GeneralPage).Properties["SubstituteThemeOnSubreport"] = _checkBoxSubstTheme.Checked;
			}

			private void checkBoxInheritStyleSheet_CheckedChanged(object sender, EventArgs e)
			{
				(base.Parent as GeneralPage).Properties["InheritStyleSheet"] = _checkBoxInheritStyleSheet.Checked;
			}
		}

		internal partial class SubreportParameterEditor : DesignerActionContainer
		{
			private sealed partial class ParametersGrid : UserControl, INonSortableCollectionEditor
			{
				public event EventHandler ParametersChanged;

				private void InitializeComponent()
				{
					this.SuspendLayout();

					this.dataGrid = DataGridEx.SmartPanelGrid(_serviceProvider);

					// 
					// dataGrid
					// 
					this.dataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
					this.dataGrid.Location = new System.Drawing.Point(0, 0);
					this.dataGrid.Name = "dataGrid";
					this.dataGrid.RowHeadersWidth = 20;
					this.dataGrid.Size = new System.Drawing.Size(224, 152);
					this.dataGrid.TabIndex = 0;
					// 
					// ParametersGrid
					// 
					this.Controls.Add(this.dataGrid);
					this.Name = "ParametersGrid";
					this.Size = new System.Drawing.Size(224, 152);
					this.ResumeLayout(false);

					HookGridEvents();
				}

				/// <summary>
				/// Binds the grid while designParameters is still unset, so it starts with columns
				/// but no rows until SetParameters supplies a list.
				/// </summary>
				public ParametersGrid(IServiceProvider serviceProvider, ReportItem owner)
				{
					_serviceProvider = serviceProvider;
					_owner = owner;
					InitializeComponent();
					RebindGrid();
				}

				public ParametersGrid(ParameterCollection parameters, IServiceProvider serviceProvider, ReportItem owner)
					: this(serviceProvider, owner)
				{
					if (parameters == null)
					{
						throw new ArgumentNullException("parameters");
					}

					designParameters = new ParameterCollectionBindingList(parameters, owner);
					AttachedSortingEvents();
				}

				/// <summary>
				/// The ListChanged subscription is what feeds ParametersChanged, so every
				/// replacement of designParameters must be bracketed by detach and attach.
				/// </summary>
				private void AttachedSortingEvents()
				{
					if (designParameters != null)
					{
						designParameters.ListChanged += OnParameterChanged;
					}
				}

				private void DetachSortingEvents()
				{
					if (designParameters != null)
					{
						designParameters.ListChanged -= OnParameterChanged;
					}
				}

				private void OnParameterChanged(object sender, ListChangedEventArgs e)
				{
					if (ParametersChanged != null)
					{
						ParametersChanged(sender, e);
					}
				}

				/// <summary>
				/// isDisposed makes repeated calls no-ops apart from the first; the grid handler is
				/// removed only on explicit disposal, and base.Dispose runs even if unhooking
				/// throws.
				/// </summary>
				protected override void Dispose(bool disposing)
				{
					if (isDisposed)
					{
						return;
					}

					try
					{
						if (disposing)
						{
							UnhookGridEvents();
						}
						if (designParameters != null)
						{
							DetachSortingEvents();
						}
						isDisposed = true;
					}
					finally
					{
						base.Dispose(disposing);
					}
				}

				/// <summary>
				/// Unsubscribes from the old list before replacing it, so the discarded list no
				/// longer raises events into this grid. The second argument is not read: the field
				/// is assigned through this.
				/// </summary>
				public void SetParameters(ParameterCollection parameters, ISortableCollectionEditor designParameters)
				{
					DetachSortingEvents();
					this.designParameters = new ParameterCollectionBindingList(parameters, _owner);
					AttachedSortingEvents();
					RebindGrid();
				}

				private void OnItemChanged()
				{
					EventHandler itemChanged = ItemChanged;
					if (itemChanged != null)
					{
						itemChanged(this, EventArgs.Empty);
					}
				}

				private void CurrentCellChangedHandler(object sender, EventArgs e)
				{
					OnItemChanged();
				}

				private void HookGridEvents()
				{
					dataGrid.CurrentCellChanged += CurrentCellChangedHandler;
				}

				private void UnhookGridEvents()
				{
					if (dataGrid == null)
					{
						return;
					}

					dataGrid.CurrentCellChanged -= CurrentCellChangedHandler;
				}

				/// <summary>
				/// Yields one "=" expression per field of every data set in the report, in data-set
				/// order. A field name present in two data sets appears twice. Without a report the
				/// collection is empty.
				/// </summary>
				private static StringCollection GetFieldsForAllDataSets(IServiceProvider serviceProvider)
				{
					StringCollection stringCollection = new StringCollection();
					Report reportFromServiceProvider = DesignerHelper.GetReportFromServiceProvider(serviceProvider);
					if (reportFromServiceProvider == null)
					{
						return stringCollection;
					}

					foreach (IDataSet dataSet in reportFromServiceProvider.DataSets)
					{
						foreach (Field field in ((DataSet)(object)dataSet).Fields)
						{
							stringCollection.Add(string.Format("={0}", DesignerHelper.GenerateFieldValueExpression(field.Name)));
						}
					}

					return stringCollection;
				}
				/// <summary>
				/// The grid stays hidden while columns are rebuilt, and the finally block shows it
				/// again even if binding throws. Columns are cleared before rebinding and then
				/// added by hand, so only Name and Value appear.
				/// </summary>
				private void RebindGrid()
				{
					dataGrid.Hide();
					try
					{
						dataGrid.Columns.Clear();
						dataGrid.DataSource = designParameters;
						// Overrides the width of 20 set in InitializeComponent.
						dataGrid.RowHeadersWidth = 16;

						var textBoxColumn = new DataGridViewTextBoxColumn();
						textBoxColumn.DataPropertyName = "Name";
						textBoxColumn.HeaderText = ParameterWrapper.NameColumnHeaderText;
						textBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
						// Matches row height to a default TextBox plus one pixel, so the editing
						// controls fit the row.
						dataGrid.RowTemplate.Height = new TextBox().Height + 1;

						dataGrid.Columns.Add(textBoxColumn);

						var textBoxColumn1 = new DataGridViewComboboxColumnEx(_serviceProvider);
						textBoxColumn1.DropDownStyle = ComboBoxStyle.DropDown;
						textBoxColumn1.DataPropertyName = "Value";
						textBoxColumn1.HeaderText = ParameterWrapper.ValueColumnHeaderText;
						textBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
						textBoxColumn1.DropDownItems = PopulateExpressionHints().ToArray();
						dataGrid.Columns.Add(textBoxColumn1);
					}
					finally
					{
						dataGrid.Show();
					}
				}

				/// <summary>
				/// The generic value-expression entry always comes first, followed by the field
				/// expressions.
				/// </summary>
				private IEnumerable<string> PopulateExpressionHints()
				{
					yield return CommonResources.ValueExpression;
					StringCollection fieldsForAllDataSets = GetFieldsForAllDataSets(_serviceProvider);
					if (fieldsForAllDataSets == null)
					{
						yield break;
					}
					foreach (string field in fieldsForAllDataSets)
					{
						yield return field;
					}
				}

				/// <summary>
				/// Casts each wrapper back to a Parameter; with no list bound the result is an
				/// empty array.
				/// </summary>
				private Parameter[] GetParameter()
				{
					List<Parameter> parameterList = new List<Parameter>();

					if (designParameters != null)
					{
						foreach (ParameterWrapper designParameter in designParameters)
						{
							parameterList.Add((Parameter)designParameter);
						}
					}

					return parameterList.ToArray();
				}

				public event EventHandler ItemChanged;

				/// <summary>
				/// After the list swaps the item with its predecessor, selection moves to row - 1
				/// in the same column so the moved parameter stays selected.
				/// </summary>
				public void MoveUp()
				{
					if (designParameters == null)
					{
						return;
					}

					if (!CanMoveUp)
					{
						return;
					}

					int rowIndex = dataGrid.CurrentCell.RowIndex;
					int columnIndex = dataGrid.CurrentCell.ColumnIndex;

					designParameters.MoveUp(rowIndex);
					dataGrid.CurrentCell = dataGrid[columnIndex, rowIndex - 1];
				}

				public void MoveDown()
				{
					if (designParameters == null)
					{
						return;
					}

					if (!CanMoveDown)
					{
						return;
					}

					int rowIndex = dataGrid.CurrentCell.RowIndex;
					int columnIndex = dataGrid.CurrentCell.ColumnIndex;

					designParameters.MoveDown(rowIndex);
					dataGrid.CurrentCell = dataGrid[columnIndex, rowIndex + 1];
				}

				public void Delete()
				{
					if (designParameters == null)
					{
						return;
					}

					if (!CanDelete)
					{
						return;
					}

					// Example with three parameters: deleting row 2 leaves Count 2, so 2 >= 2 and
					// the previous row, 1, is selected. Deleting row 0 or 1 selects cell [0, 0].
					// Setting CurrentCell fires CurrentCellChanged, which raises ItemChanged
					// through the grid hook; the explicit call follows only the second branch.
					int rowIndex = dataGrid.CurrentCell.RowIndex;
					int columnIndex = dataGrid.CurrentCell.ColumnIndex;

					designParameters.RemoveAt(rowIndex);
					if (rowIndex >= designParameters.Count && rowIndex > 0)
					{
						dataGrid.CurrentCell = dataGrid[columnIndex, rowIndex - 1];
						return;
					}

					dataGrid.CurrentCell = dataGrid[0, 0];

					OnItemChanged();
				}

				public bool CanMoveUp
				{
					get
					{
						if (designParameters == null)
						{
							return false;
						}

						// Row 0 cannot move up, and an index at or beyond Count (such as a
						// placeholder new row) is rejected before the list is indexed.
						if (dataGrid?.CurrentCell == null || dataGrid.CurrentCell.RowIndex <= 0 || dataGrid.CurrentCell.RowIndex >= designParameters.Count)
						{
							return false;
						}

						return !designParameters[dataGrid.CurrentCell.RowIndex].IsNew;
					}
				}

				public bool CanMoveDown
				{
					get
					{
						if (designParameters == null)
						{
							return false;
						}

						// The bound excludes the last item. With three parameters, only rows 0 and
						// 1 can move down. Unlike CanMoveUp, this does not check IsNew.
						if (dataGrid?.CurrentCell == null || dataGrid.CurrentCell.RowIndex < 0 || dataGrid.CurrentCell.RowIndex >= designParameters.Count - 1)
						{
							return false;
						}

						return true;
					}
				}

				public bool CanDelete
				{
					get
					{
						if (designParameters == null)
						{
							return false;
						}

						// Uses the same bounds as CanMoveUp minus the row-0 restriction, so the
						// first item can be deleted but an uncommitted new row cannot.
						if (dataGrid?.CurrentCell == null || dataGrid.CurrentCell.RowIndex < 0 || dataGrid.CurrentCell.RowIndex >= designParameters.Count)
						{
							return false;
						}

						return !designParameters[dataGrid.CurrentCell.RowIndex].IsNew;
					}
				}

				public ICollection GetEntries()
				{
					return GetParameter();
				}
			}

			public event EventHandler ParametersChanged;

			/// <summary>
			/// Passes null parameters, which SetParameters then forwards to the grid.
			/// </summary>
			public SubreportParameterEditor(IServiceProvider serviceProvider, ReportItem reportItem) : this(serviceProvider, null, reportItem)
			{
			}

			public SubreportParameterEditor(IServiceProvider serviceProvider, ParameterCollection parameters, ReportItem reportItem) : base(serviceProvider)
			{
				InitializeComponent(reportItem);
				SetParameters(parameters);
			}

			/// <summary>
			/// BringToFront puts the fill-docked grid first in z-order, so it is docked last and
			/// takes only the space below the top-docked toolbar.
			/// </summary>
			private void InitializeComponent(ReportItem reportItem)
			{
				_parametersGrid = new ParametersGrid(ServiceProvider, reportItem);

				_collectionToolbar = new CollectionToolbar(_parametersGrid, CommonSmartPanel.ParametersLabel, ServiceProvider);
				using (new SuspendLayoutTransaction(this, performLayout: true))
				{
					base.Controls.Clear();
					_collectionToolbar.Dock = DockStyle.Top;
					_parametersGrid.ParametersChanged += OnParametersChanged;
					_parametersGrid.Dock = DockStyle.Fill;
					base.Controls.Add(_collectionToolbar);
					base.Controls.Add(_parametersGrid);
					_parametersGrid.BringToFront();
				}
			}

			/// <summary>
			/// Relays the grid's ParametersChanged, which originates in the binding list's
			/// ListChanged, keeping the original sender and event args.
			/// </summary>
			private void OnParametersChanged(object sender, EventArgs e)
			{
				if (ParametersChanged != null)
				{
					ParametersChanged(sender, e);
				}
			}

			public void SetParameters(ParameterCollection parameters)
			{
				_parametersGrid.SetParameters(parameters, null);
			}
		}
	}
}
