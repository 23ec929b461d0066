/*
 * Connects the explorer's menu commands to tree actions and implements adding, removing and
 * reselecting report parameters, slicers and embedded style sheets. ExplorerCommandProcessor maps
 * each command to a method on the owning tree and supplies selection-dependent state predicates,
 * while CommandRouter registers the same command IDs with the designer's IMenuCommandService.
 * Parameter and slicer additions run inside a ComponentUpdate or designer transaction around
 * OpenSmartPanel, then commit or roll back according to LastTransactionCommitted.
 * Component-changed handlers rebuild the affected subtree from the new collection and choose the
 * node to select by comparing old and new counts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class ReportExplorerTree : ExplorerTreeBase
	{
		/// <summary>
		/// Command processor bound to one ReportExplorerTree; every handler and predicate reads the
		/// tree through _model when it runs.
		/// </summary>
		private sealed class ExplorerCommandProcessor : StandardCommandProcessor
		{
			private readonly ReportExplorerTree _model;

			public ExplorerCommandProcessor(ReportExplorerTree ddrExplorerModel)
			{
				_model = ddrExplorerModel;
				// Registration happens once, here in the constructor.
				InitializeHandlersMap();
			}

			private void InitializeHandlersMap()
			{
				// Handlers ignore the command argument x; AddDataSet is always called with null.
				AddMenuCommandHandler(ExplorerCommands.DataExplorerAddDataSource, x => _model.AddDataSource());
				AddMenuCommandHandler(ExplorerCommands.DataExplorerAddDataSet, x => _model.AddDataSet(null));
				AddMenuCommandHandler(ExplorerCommands.DataExplorerAddDataDisplayControl, x => _model.AddDataDisplayControl());
				AddMenuCommandHandler(ExplorerCommands.DataExplorerAddParameter, x => _model.AddParameter());
				AddMenuCommandHandler(ExplorerCommands.DataExplorerAddSlicer, x => _model.AddSlicer());
				AddMenuCommandHandler(ExplorerCommands.DataExplorerAddEmbeddedImage, x => _model.AddEmbeddedImage());
				AddMenuCommandHandler(ExplorerCommands.DataExplorerAddEmbeddedStyleSheet, x => _model.AddEmbeddedStyleSheet());
				AddMenuCommandHandler(ExplorerCommands.DataExplorerEdit, x => _model.EditExplorerItem());
				AddMenuCommandHandler(ExplorerCommands.DataExplorerRemove, x => _model.RemoveExplorerItem());
				AddMenuCommandHandler(ExplorerCommands.DataExplorerShareDataSource, x => _model.ShareSelectedDataSource());
				AddMenuCommandHandler(ExplorerCommands.DataExplorerEditSharedDataSource, x => _model.EditSharedDataSource());

				// Each state handler gets three delegates. The first combines the kind of selected
				// node with the EnabledNodes flags, and the third is Fn(false) for every command.
				AddStateHandler(
					ExplorerCommands.DataExplorerAddDataSource,
					() => _model.IsDataSourcesRootNodeSelected && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources),
					() => _model.CanUseLocalDataSources && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources),
					Fn(false));
				AddStateHandler(
					ExplorerCommands.DataExplorerAddDataSet,
					() => _model.IsDataSourceNodeSelected && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSets),
					() => _model.CanUseLocalDataSources && _model.IsValid,
					Fn(false));
				// Adding a data display control needs a data set node that is not from the master
				// report and passes IsValidDataRegionDataSetNodeSelected; that last check appears
				// in both of the first two predicates.
				AddStateHandler(
					ExplorerCommands.DataExplorerAddDataDisplayControl,
					() => _model.IsDataSetNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSets) && _model.IsValidDataRegionDataSetNodeSelected,
					() => _model.IsValid && _model.IsValidDataRegionDataSetNodeSelected,
					Fn(false));

				AddStateHandler(
					ExplorerCommands.DataExplorerAddParameter,
					() => (_model.IsReportParametersRootNodeSelected || _model.IsReportParameterNodeSelected) && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters),
					() => true,
					Fn(false));

				// Slicers are gated by SlicersNodeEnabled, not by an EnabledNodes flag.
				AddStateHandler(
					ExplorerCommands.DataExplorerAddSlicer,
					() => (_model.IsReportSlicersRootNodeSelected || _model.IsReportSlicerNodeSelected) && _model.SlicersNodeEnabled,
					() => true,
					Fn(false));

				// Embedded images and style sheets depend only on the selection, with no
				// EnabledNodes flag check.
				AddStateHandler(
					ExplorerCommands.DataExplorerAddEmbeddedImage,
					() => _model.IsEmbeddedImageNodeSelected || _model.IsEmbeddedImagesRootNodeSelected,
					() => true,
					Fn(false));

				AddStateHandler(
					ExplorerCommands.DataExplorerAddEmbeddedStyleSheet,
					() => _model.IsEmbeddedStyleSheetNodeSelected || _model.IsEmbeddedStyleSheetsRootNodeSelected,
					() => true,
					Fn(false));

				// Edit and Remove use the same predicate. A node is editable only if it is not
				// from the master report, and parameters, slicers, data sources and data sets also
				// need their enable flag.
				AddStateHandler(
					ExplorerCommands.DataExplorerEdit,
					() => _model.IsEmbeddedImageNodeSelected && !_model.IsSelectedItemFromMasterReport ||
						_model.IsReportParameterNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters) ||
						_model.IsReportSlicerNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.SlicersNodeEnabled ||
						_model.IsDataSourceNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources) ||
						_model.IsDataSetNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSets) ||
						_model.IsEmbeddedStyleSheetNodeSelected && !_model.IsSelectedItemFromMasterReport,
					() => true,
					Fn(false));
				AddStateHandler(
					ExplorerCommands.DataExplorerRemove,
					() => _model.IsEmbeddedImageNodeSelected && !_model.IsSelectedItemFromMasterReport ||
						_model.IsReportParameterNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters) ||
						_model.IsReportSlicerNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.SlicersNodeEnabled ||
						_model.IsDataSourceNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources) ||
						_model.IsDataSetNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSets) ||
						_model.IsEmbeddedStyleSheetNodeSelected && !_model.IsSelectedItemFromMasterReport,
					() => true,
					Fn(false));

				// Sharing is offered only for a local data source, one whose DataSourceReference
				// is null or empty. Because && short-circuits, the cast of SelectedItem.Tag to
				// DataSource runs only after IsDataSourceNodeSelected is true.
				AddStateHandler(
					ExplorerCommands.DataExplorerShareDataSource,
					() => _model.IsDataSourceNodeSelected && !_model.IsSelectedItemFromMasterReport && string.IsNullOrEmpty(((DataSource)_model.SelectedItem.Tag).DataSourceReference) && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources),
					() => true,
					Fn(false));

				// The reverse case: the data source already has a reference. This predicate does
				// not check IsSelectedItemFromMasterReport.
				AddStateHandler(
					ExplorerCommands.DataExplorerEditSharedDataSource,
					() => _model.IsDataSourceNodeSelected && !string.IsNullOrEmpty(((DataSource)_model.SelectedItem.Tag).DataSourceReference)  && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources),
					() => true,
					Fn(false));
			}
		}

		private static readonly Type[] UnselectableTypes = { typeof(ExpressionInfo), typeof(ReportParameter), typeof(ReportSlicer), typeof(EmbeddedImage), typeof(DataSource),
			typeof(DataSet), typeof(SchemaFieldImp), typeof(GrapeCity.ActiveReports.Rdl.Themes.Image), typeof(ReportExplorerTree.RootTag), typeof(StyleSheet), typeof(EmbeddedStyleSheet) };

		private static readonly string SharedDataSourceFileDialogTitle = CommonResources.SharedDataSourceFileDialogTitle;
		/// <summary>
		/// Resolved once by property name, unlike the descriptors below, which are looked up again
		/// on every access.
		/// </summary>
		private static readonly PropertyDescriptor ReportSlicersDescriptor = TypeDescriptor.GetProperties(typeof(Report))["ReportSlicers"];

		/// <summary>
		/// Opens the style sheet editor on the report for the selected embedded sheet, found by its
		/// Name. The report is then passed to StyleSheetDesigner.UpdateReport after the modal
		/// dialog closes, whatever the dialog result.
		/// </summary>
		private void EditEmbeddedStyleSheet()
		{
			var styleSheet = SelectedItem.Tag as EmbeddedStyleSheet;
			var uiService = GetService<IUIService>("Unable to retrieve UIService");
			var report = PageReport.Report;
			var dialog = new StyleSheetEditorForm(report, StyleSheetSource.Embedded, styleSheet.Name);
			uiService.ShowDialog(dialog);
			StyleSheetDesigner.UpdateReport(report);
		}

		/// <summary>
		/// Does nothing if the selection is not an embedded style sheet or the sheet is no longer
		/// in the report's collection.
		/// </summary>
		private void RemoveEmbeddedStyleSheet()
		{
			var styleSheet = SelectedItem.Tag as EmbeddedStyleSheet;
			if(styleSheet == null)
				return;

			var itemIndex = Report.EmbeddedStyleSheets.IndexOf(styleSheet);
			if(itemIndex == -1)
				return;

			// The removal is wrapped in a ComponentUpdate on the EmbeddedStyleSheets descriptor so
			// the change is reported against that property.
			using(new ComponentUpdate(Report, EmbeddedStyleSheetDescriptor))
				Report.EmbeddedStyleSheets.RemoveAt(itemIndex);

			// Selects the sheet that moved into the removed index, or the new last sheet. For
			// example, with 3 sheets and index 2 removed, Min(2, 1)=1 selects the second. Removing
			// the only sheet gives Min(0, -1)=-1, which selects the style sheets root.
			var nextItemIndex = Math.Min(itemIndex, Report.EmbeddedStyleSheets.Count - 1);
			var node = nextItemIndex == -1 ? _styleSheetsRoot : FindElementByTag(Report.EmbeddedStyleSheets[nextItemIndex]);
			SelectedItem = node;
			StyleSheetDesigner.UpdateReport(Report);
		}

		private static PropertyDescriptor EmbeddedStyleSheetDescriptor => TypeDescriptor.GetProperties(typeof(Report))["EmbeddedStyleSheets"];
		internal static PropertyDescriptor ReportParametersDescriptor => TypeDescriptor.GetProperties(typeof(Report))["ReportParameters"];

		/// <summary>
		/// Adds a parameter with the first free default name, uses that name as its prompt, selects
		/// it and opens the smart panel. The panel's outcome decides whether the collection change
		/// is kept.
		/// </summary>
		public void AddParameter()
		{
			var newParameter = new ReportParameter { Name = GetDefaultParameterName(Report) };
			newParameter.Prompt = newParameter.Name;
			// The ComponentUpdate is created without a using block so the finally can choose
			// Commit or Rollback before disposing it.
			var cu = new ComponentUpdate(Report, ReportParametersDescriptor);
			// The previously selected tag is captured before the add, so a rollback can restore
			// the selection.
			var selectedItem = SelectedItem == null ? null : SelectedItem.Tag;
			try
			{
				Report.ReportParameters.Add(newParameter);
				_parametersRoot.Children = CreateParametersSubtree(Report.ReportParameters);
				var parameter = BreadthFirstFind(_parametersRoot.Children, newParameter);
				SelectedItem = parameter;
				// Report-changed notifications are suppressed only while the smart panel is open.
				_reportDesigner.SupressReportChanged = true;
				OpenSmartPanel();
				_reportDesigner.SupressReportChanged = false;
			}
			finally
			{
				if (LastTransactionCommitted)
					cu.Commit();
				else
				{
					// After a rollback the subtree is rebuilt from the restored collection. The
					// earlier tag is searched across all roots, falling back to the parameters
					// root.
					cu.Rollback();
					_parametersRoot.Children = CreateParametersSubtree(Report.ReportParameters);
					var o = BreadthFirstFind(Roots, selectedItem) ?? _parametersRoot;
					SelectedItem = o;
				}
				cu.Dispose();
			}
		}

		/// <summary>
		/// Tries indexes from 1 upward and returns the first formatted name not already used, so
		/// gaps are filled. If only the name for index 2 exists, the name for index 1 is returned;
		/// if 1 and 2 exist, the one for 3.
		/// </summary>
		private static string GetDefaultParameterName(Report report)
		{
			var index = 0;
			string name;
			do
			{
				index++;
				name = string.Format(CommonResources.DefaultReportParameterName, index);
			}
			while (ParameterExists(report, name));
			return name;
		}

		private static bool ParameterExists(Report report, string name)
		{
			// string.Equals on two strings is an ordinal, case-sensitive comparison.
			return report.ReportParameters.Cast<ReportParameter>().Any(param => string.Equals(param.Name, name));
		}

		public void FOR_TESTS_ONLY_RemoveSelectedParameter()
		{
			// Reads the _selectedItem field directly and throws unless its tag is a
			// ReportParameter.
			if (_selectedItem == null || !(_selectedItem.Tag is ReportParameter))
				throw new InvalidOperationException("no parameter is selected");

			RemoveReportParameter();
		}

		/// <summary>
		/// Same removal pattern as style sheets: skip if not found, remove under a ComponentUpdate,
		/// then select the neighbour at Min(index, Count - 1), or _parametersRoot when the list
		/// becomes empty.
		/// </summary>
		private void RemoveReportParameter()
		{
			var parameter = SelectedItem.Tag as ReportParameter;
			if(parameter == null)
				return;

			var itemIndex = Report.ReportParameters.IndexOf(parameter);
			if(itemIndex == -1)
				return;

			using(new ComponentUpdate(Report, ReportParametersDescriptor))
				Report.ReportParameters.RemoveAt(itemIndex);

			var nextItemIndex = Math.Min(itemIndex, Report.ReportParameters.Count - 1);
			var node = nextItemIndex == -1 ? _parametersRoot : FindElementByTag(Report.ReportParameters[nextItemIndex]);
			SelectedItem = node;
		}

		/// <summary>
		/// Checks every child against the label; when several match, the last one stays selected,
		/// and with no match the selection is unchanged.
		/// </summary>
		private void SelectParameterItem(string selectedItemLabel)
		{
			foreach (var item in _parametersRoot.Children.ToArray())
			{
				if (item.Label == selectedItemLabel)
					SelectedItem = item;
			}
		}

		/// <summary>
		/// Rebuilds the parameter nodes from e.NewValue, then sets _selectedItem directly and
		/// raises the selection event without going through SelectedItem.
		/// </summary>
		private void HandleReportParameters(ComponentChangedEventArgs e)
		{
			var newCollection = e.NewValue as Collection<ReportParameter>;
			var oldCollection = e.OldValue as Collection<ReportParameter>;

			_parametersRoot.Children = CreateParametersSubtree(newCollection);
			// A shrinking collection always selects the parameters root.
			if (oldCollection != null && newCollection != null && newCollection.Count < oldCollection.Count)
			{
				_selectedItem = _parametersRoot;
				RaiseSelectionChangedEvent();
				return;
			}

			// Runs when the collection grew, or kept a non-zero count, for example after a rename.
			// When the old value is not a parameter collection, the selection is left alone.
			if (oldCollection != null && (newCollection.Count > oldCollection.Count || newCollection.Count > 0 && newCollection.Count == oldCollection.Count))
			{
				// Several parameters added at once (old 2, new 4) select the root, since no single
				// new item can be picked.
				if ((newCollection.Count - oldCollection.Count) > 1)
				{
					_selectedItem = _parametersRoot;
					RaiseSelectionChangedEvent();
					return;
				}

				// Takes the first parameter in the new collection with no equal in the old one
				// under ReportParameterEqualityComparer, and selects the node labelled with its
				// name. If every item has a match, the current _selectedItem is kept.
				var newParameter = newCollection.Except(oldCollection, ReportParameterEqualityComparer.Instance).FirstOrDefault();
				_selectedItem = newParameter != null ? _parametersRoot.Children.FirstOrDefault(x => x.Label == newParameter.Name) : _selectedItem;
				RaiseSelectionChangedEvent();
			}
		}

		internal IEnumerable<ExplorerItem> FOR_TESTS_ONLY_CreateParmetersSubtee()
		{
			return CreateParametersSubtree();
		}

		private IEnumerable<ExplorerItem> CreateParametersSubtree()
		{
			return CreateParametersSubtree(Report.ReportParameters);
		}

		/// <summary>
		/// Each parameter becomes a draggable node labelled with its Name and shown with
		/// ParametersNodeImage, in collection order; the list is pre-sized to the collection count.
		/// </summary>
		private IList<ExplorerItem> CreateParametersSubtree(Collection<ReportParameter> reportParameterCollection)
		{
			var result = new List<ExplorerItem>(reportParameterCollection.Count);
			result.AddRange(reportParameterCollection.Cast<ReportParameter>()
				.Select(parameter => CreateDraggableTreeNode(parameter, parameter.Name, ParametersNodeImage)));
			return result;
		}

		private void RefreshSlicersNode()
		{
			_slicersRoot.Children = CreateSlicersSubtree(Report.ReportSlicers);
		}

		private IList<ExplorerItem> CreateSlicersSubtree()
		{
			return CreateSlicersSubtree(Report.ReportSlicers);
		}

		private IList<ExplorerItem> CreateSlicersSubtree(IEnumerable<ReportSlicer> slicers)
		{
			return slicers.Select(CreateSlicerNode).ToList();
		}

		private ExplorerItem CreateSlicerNode(ReportSlicer slicer)
		{
			return CreateDraggableTreeNode(slicer, slicer.Name, SlicersNodeImage);
		}

		/// <summary>
		/// Direct cast, so it throws InvalidCastException if the designer for Report is not a
		/// ReportDesigner.
		/// </summary>
		private ReportDesigner GetReportDesigner()
		{
			return (ReportDesigner)DesignerHost.GetDesigner(Report);
		}

		/// <summary>
		/// Adds through the designer's slicer collection with AddWithNotify rather than
		/// Report.ReportSlicers. The change runs in a designer transaction named with a fresh GUID
		/// and is committed or cancelled the same way AddParameter commits or rolls back.
		/// </summary>
		private void AddSlicer()
		{
			var reportSlicersCollection = GetReportDesigner().DesignerProperties.ReportSlicers;
			var dt = (ServiceProvider.GetService(typeof(DesignerTransactionService)) as DesignerTransactionService).CreateTransaction(Guid.NewGuid().ToString());

			var selectedItem = SelectedItem?.Tag;
			try
			{
				reportSlicersCollection.AddWithNotify();
				_reportDesigner.SupressReportChanged = true;
				OpenSmartPanel();
				_reportDesigner.SupressReportChanged = false;
			}
			finally
			{
				if (LastTransactionCommitted)
					dt.Commit();
				else
				{
					dt.Cancel();
					// After a cancel the slicer nodes are rebuilt from the report, and the earlier
					// tag, or the slicers root, is selected again.
					RefreshSlicersNode();
					var o = BreadthFirstFind(Roots, selectedItem) ?? _slicersRoot;
					SelectedItem = o;
				}
			}
		}

		private void RemoveSlicer()
		{
			if (!(SelectedItem.Tag is ReportSlicer slicer))
				return;

			// The index found in Report.ReportSlicers is used on the designer collection, which
			// relies on both holding the slicers in the same order.
			var slicerIndex = Report.ReportSlicers.IndexOf(slicer);
			var collection = GetReportDesigner().DesignerProperties.ReportSlicers;
			collection.RemoveWithNotify(collection[slicerIndex]);

			var nextItemIndex = Math.Min(slicerIndex, Report.ReportSlicers.Count - 1);
			// SelectItem also refreshes command states, so Edit and Remove reflect the new
			// selection.
			SelectItem(nextItemIndex == -1 ? _slicersRoot : FindElementByTag(Report.ReportSlicers[nextItemIndex]));
		}

		/// <summary>
		/// The old and new values arrive as object arrays; only their ReportSlicer elements become
		/// nodes.
		/// </summary>
		private void HandleReportSlicersCollectionChanged(ComponentChangedEventArgs e)
		{
			var newCollection = (object[])e.NewValue;
			var oldCollection = (object[])e.OldValue;

			_slicersRoot.Children = CreateSlicersSubtree(newCollection.OfType<ReportSlicer>());

			// On shrink the root is selected through the field, without UpdateCommandsState.
			if (newCollection.Length < oldCollection.Length)
			{
				_selectedItem = _slicersRoot;
				RaiseSelectionChangedEvent();
				return;
			}

			// Old 2, new 3 selects the added slicer; old 2, new 4 selects the root. With equal
			// non-zero counts, the first element not found in the old array is selected.
			if (newCollection.Length > oldCollection.Length || (newCollection.Length > 0 && newCollection.Length == oldCollection.Length))
			{
				if ((newCollection.Length - oldCollection.Length) > 1)
				{
					SelectItem(_slicersRoot);
					return;
				}

				var slicer = newCollection.Except(oldCollection).FirstOrDefault();
				// Nodes are matched by reference on Tag. If no slicer differs, FirstOrDefault
				// yields null and SelectItem clears the selection.
				SelectItem(_slicersRoot.Children.FirstOrDefault(x => x.Tag == slicer));
			}
		}

		/// <summary>
		/// After one slicer changes, the whole slicer subtree is rebuilt and the node whose Tag is
		/// that component is reselected, or null if none matches.
		/// </summary>
		private void HandleReportSlicerChanged(ComponentChangedEventArgs e)
		{
			RefreshSlicersNode();
			SelectItem(_slicersRoot.Children.FirstOrDefault(x => x.Tag == e.Component));
		}

		/// <summary>
		/// Sets the backing field rather than SelectedItem, then updates command states before
		/// raising SelectionChangedEvent.
		/// </summary>
		private void SelectItem(ExplorerItem item)
		{
			_selectedItem = item;
			UpdateCommandsState();
			RaiseSelectionChangedEvent();
		}

		internal sealed partial class SchemaFieldImp: ISchemaField
		{
			private readonly string _name;
			private readonly Type _dataType;
			private readonly IDataSet _dataSet;

			/// <summary>
			/// Stores the owning data set, field name and data type as given; Name returns the
			/// stored name unchanged.
			/// </summary>
			public SchemaFieldImp(IDataSet dataSet, string name, Type dataType)
			{
				_name = name;
				_dataType = dataType;
				_dataSet = dataSet;
			}

			public string Name => _name;
		}

		/// <summary>
		/// Registers the explorer's command IDs with the menu command service, all routed to one
		/// action delegate.
		/// </summary>
		private sealed class CommandRouter : MenuCommandDispatcherBase
		{
			public CommandRouter(IMenuCommandService menuCommandService, System.Action<CommandID> action)
				: base(menuCommandService)
			{
				InitializeMenuCommandService(action);
			}

			/// <summary>
			/// Does nothing when no menu command service is available. RemoveCommands runs first,
			/// before the command list is rebuilt.
			/// </summary>
			public override void InitializeMenuCommandService(System.Action<CommandID> action)
			{
				if (_mcs == null)
					return;
				RemoveCommands();

				_menuCommands.Add(CreateMenuCommand(ExplorerCommands.DataExplorerAddDataSource, action));
				_menuCommands.Add(CreateMenuCommand(ExplorerCommands.DataExplorerAddDataSet, action));
				_menuCommands.Add(CreateMenuCommand(ExplorerCommands.DataExplorerAddDataDisplayControl, action));
				_menuCommands.Add(CreateMenuCommand(ExplorerCommands.DataExplorerAddParameter, action));
				_menuCommands.Add(CreateMenuCommand(ExplorerCommands.DataExplorerAddSlicer, action));
				_menuCommands.Add(CreateMenuCommand(ExplorerCommands.DataExplorerAddEmbeddedImage, action));
				_menuCommands.Add(CreateMenuCommand(ExplorerCommands.DataExplorerAddEmbeddedStyleSheet, action));
				_menuCommands.Add(CreateMenuCommand(ExplorerCommands.DataExplorerEdit, action));
				_menuCommands.Add(CreateMenuCommand(ExplorerCommands.DataExplorerRemove, action));
				_menuCommands.Add(CreateMenuCommand(ExplorerCommands.DataExplorerShareDataSource, action));
				_menuCommands.Add(CreateMenuCommand(ExplorerCommands.DataExplorerEditSharedDataSource, action));
				// The list includes DataExplorerAddSharedDataSet on top of the eleven commands
				// mapped in ExplorerCommandProcessor.
				_menuCommands.Add(CreateMenuCommand(ExplorerCommands.DataExplorerAddSharedDataSet, action));

				foreach (var menuCommand in _menuCommands)
				{
					// Any command already registered under the same CommandID is removed first, so
					// this router's command replaces it.
					var oldMenuCommand = _mcs.FindCommand(menuCommand.CommandID);
					if (oldMenuCommand != null)
						_mcs.RemoveCommand(oldMenuCommand);
					_mcs.AddCommand(menuCommand);
				}
			}
		}
	}
}
