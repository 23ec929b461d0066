/*
 * Manages the data-related nodes of a report explorer tree: report parameters and slicers, plus
 * the commands and smart panels for data sources, data sets, embedded images and style sheets. The
 * parameter and slicer subtrees are rebuilt from the report's collections when a component-change
 * notification arrives. The selection then moves to the added or edited item, or to the subtree
 * root. The remove methods delete the selected item and select the item now at its index, or the
 * root once the list is empty. ReportCommandProcessor binds command IDs to model methods and state
 * predicates, CommandDispatcher2 registers those IDs with the menu command service, and
 * SmartPanelActions builds the panel matching the selected node's type.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using PageDataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using PageDataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
using PageReport = GrapeCity.ActiveReports.PageReportModel.Report;
using PageSlicer = GrapeCity.ActiveReports.PageReportModel.ReportSlicer;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using System;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using ComponentCommand = GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommands;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using ReportDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner;
	internal partial class ReportExplorer2 : ReportExplorerBase
	{
		/// <summary>
		/// Title text for the shared data source file dialog, read from the resources once when the
		/// type is initialised.
		/// </summary>
		private static readonly string SharedDataSourceFileDialogTitle = CommonResources.SharedDataSourceFileDialogTitle;

		/// <summary>
		/// Deletes the selected parameter and then selects its neighbour. Removing index 2 of 3
		/// leaves Count 2, so Min(2, 1) = 1 selects the new last parameter. Removing the only
		/// parameter gives Min(0, -1) = -1, which selects the parameters root.
		/// </summary>
		private void RemoveReportParameter()
		{
			// SelectedItem is dereferenced here, so a node must be selected. The method does
			// nothing when that node's tag is not a ReportParameter.
			if (!(SelectedItem.Tag is ReportParameter parameter)) return;
			var index = Report.ReportParameters.IndexOf(parameter);
			// A tag that is no longer in the report's collection is ignored.
			if (index == -1) return;
			// The removal is wrapped in a ComponentUpdate over the report's parameters property
			// descriptor, and the scope closes before the selection is recomputed.
			using (new ComponentUpdate(Report, ReportParametersDescriptor))
			{
				Report.ReportParameters.RemoveAt(index);
			}
			// The index is clamped to the shortened list, so the selection moves to the following
			// parameter, or to the previous one when the last was removed.
			var newIndex = System.Math.Min(index, Report.ReportParameters.Count - 1);
			var selectedItem = newIndex == -1
				? _parametersRoot
				: FindElementByTag(Report.ReportParameters[newIndex]);
			SelectedItem = selectedItem;
		}

		/// <summary>
		/// Compares each child's label with the name and iterates over a snapshot array of the
		/// children. The loop does not break, so if several labels match, the last matching node
		/// stays selected.
		/// </summary>
		private void SelectParameterItem(string name)
		{
			foreach (var expliContext in _parametersRoot.Children.ToArray())
			{
				if (expliContext.Label == name)
				{
					SelectedItem = expliContext;
				}
			}
		}
		/// <summary>
		/// Rebuilds the parameter nodes from the new collection, then picks the selection by
		/// comparing the old and new counts. It writes _selectedItem directly and raises the event,
		/// so unlike SelectItem it does not refresh command state.
		/// </summary>
		private void HandleReportParameters(ComponentChangedEventArgs args)
		{
			// Both change values are read as parameter collections; a value of another type
			// becomes null through the as-cast.
			var newParameters = args.NewValue as System.Collections.ObjectModel.Collection<ReportParameter>;
			var oldParameters = args.OldValue as System.Collections.ObjectModel.Collection<ReportParameter>;
			_parametersRoot.Children = CreateParametersSubtree(newParameters);

			// removing, so select the parameters node
			if (oldParameters != null && newParameters != null && newParameters.Count < oldParameters.Count)
			{
				_selectedItem = _parametersRoot;
				RaiseSelectionChangedEvent();
			}
			else if (oldParameters != null)
			{
				// adding new item - possibly replacing a current item in the list
				if (newParameters.Count > oldParameters.Count || (newParameters.Count > 0 && newParameters.Count == oldParameters.Count))
				{
					// When more than one parameter arrived at once, for example going from 2 to 5,
					// no single item is chosen and the root is selected.
					if (newParameters.Count - oldParameters.Count > 1)
					{
						// select the root node if there are more than one inserted parameters
						_selectedItem = _parametersRoot;
						RaiseSelectionChangedEvent();
						return;
					}

					// Except with the field-based comparer yields the new parameters that have no
					// equal old one. With equal counts this finds the edited parameter. If nothing
					// differs, the current selection is kept but the event is still raised.
					var newItem = newParameters.Except(oldParameters, ReportParameterComparer.Instance).FirstOrDefault();
					// select the new item without collapsing the list
					_selectedItem = newItem == null ? _selectedItem : _parametersRoot.Children.FirstOrDefault(c => c.Label == newItem.Name);
					RaiseSelectionChangedEvent();
				}
			}
		}

		/// <summary>
		/// Hook for tests that returns the subtree built from the report's current parameters.
		/// </summary>
		internal System.Collections.Generic.IEnumerable<ITreeNode> FOR_TESTS_ONLY_CreateParmetersSubtee()
		{
			return CreateParametersSubtree();
		}

		IEnumerable<ITreeNode> CreateParametersSubtree() => CreateParametersSubtree(Report.ReportParameters);

		/// <summary>
		/// Creates one draggable node per parameter from the parameter, its name and the parameters
		/// image. The list is presized to the collection count.
		/// </summary>
		IList<ITreeNode> CreateParametersSubtree(System.Collections.ObjectModel.Collection<ReportParameter> parameters)
		{
			var nodes = new List<ITreeNode>(parameters.Count);
			nodes.AddRange(parameters.Cast<ReportParameter>().Select(p => CreateDraggableTreeNode(p, p.Name, ParametersNodeImage)));
			return nodes;
		}

		/// <summary>
		/// Treats two parameters as equal only when Name, Hidden, Multiline, MultiValue, Nullable
		/// and DataType all match. A parameter whose flags changed therefore shows up as new in the
		/// Except above.
		/// </summary>
		private class ReportParameterComparer : System.Collections.Generic.IEqualityComparer<ReportParameter>
		{
			public static readonly System.Collections.Generic.IEqualityComparer<ReportParameter> Instance = new ReportParameterComparer();
			public bool Equals(ReportParameter x, ReportParameter y)
			{
				if (ReferenceEquals(x, y))
					return true;
				if (x == null || y == null)
					return false;
				return x.Name == y.Name
				       && x.Hidden == y.Hidden
				       && x.Multiline == y.Multiline
				       && x.MultiValue == y.MultiValue
				       && x.Nullable == y.Nullable
				       && x.DataType == y.DataType;
			}

			/// <summary>
			/// Hashes only Name and DataType, a subset of the fields Equals compares, so equal
			/// parameters always hash alike. Parameters that differ only in flags share a hash and
			/// are told apart by Equals.
			/// </summary>
			public int GetHashCode(ReportParameter obj)
			{
				if (obj == null)
					return 0;
				var nameCode = obj.Name == null ? 0 : obj.Name.GetHashCode();
				var dataTypeCode = obj.DataType.GetHashCode();
				// A null name contributes 0 to the hash.
				return nameCode ^ dataTypeCode;
			}
		}

		/// <summary>
		/// Replaces the slicer children with nodes for the report's current slicers and leaves the
		/// selection untouched.
		/// </summary>
		void RefreshSlicersNode()
		{
			_slicersRoot.Children = CreateSlicersSubtree(Report.ReportSlicers);
		}

		private IList<ITreeNode> CreateSlicersSubtree() => CreateSlicersSubtree(Report.ReportSlicers);

		/// <summary>
		/// Materialised into a list so the children do not re-enumerate the source.
		/// </summary>
		IList<ITreeNode> CreateSlicersSubtree(IEnumerable<PageSlicer> slicers) => slicers.Select(CreateSlicerNode).ToList();

		private ITreeNode CreateSlicerNode(PageSlicer slicer)
		{
			return CreateDraggableTreeNode(slicer, slicer.Name, SlicersNodeImage);
		}

		/// <summary>
		/// Adds a slicer through the designer's collection and opens the smart panel. The finally
		/// block commits or cancels the designer transaction according to LastTransactionCommitted,
		/// and it runs even if adding or opening throws.
		/// </summary>
		private void AddSlicer()
		{
			var reportDesigner = GetReportDesigner();
			var slicers = reportDesigner.DesignerProperties.ReportSlicers;
			var serviceProvider = this.ServiceProvider;
			// The transaction gets a fresh GUID string as its description.
			var transactionService = serviceProvider.GetService(typeof(DesignerTransactionService)) as DesignerTransactionService;
			var transaction = transactionService.CreateTransaction(Guid.NewGuid().ToString());
			// The previously selected tag is captured before the add so a cancel can restore the
			// selection.
			var lastSelectedTag = SelectedItem?.Tag;
			var lastTransactionCommitted = false;
			try
			{
				slicers.AddWithNotify();
				// The designer's report-changed suppression flag is set only around
				// OpenSmartPanel. This uses the _reportDesigner field rather than the local
				// designer obtained above.
				_reportDesigner.SupressReportChanged = true;
				OpenSmartPanel();
				_reportDesigner.SupressReportChanged = false;

			}
			finally
			{
				// Read after the smart panel has closed, since that is when the outcome is known.
				lastTransactionCommitted = LastTransactionCommitted;
				if (lastTransactionCommitted)
				{
					transaction.Commit();
				}
				else
				{
					transaction.Cancel();
					// After a cancel, the slicer nodes are rebuilt so the tree matches the
					// rolled-back collection.
					RefreshSlicersNode();
					// BreadthFirstFind searches all roots for the remembered tag. With no previous
					// selection or no match, the slicers root is selected.
					var explContext = BreadthFirstFind(Roots, lastSelectedTag) ?? _slicersRoot;
					SelectedItem = explContext;
				}
			}
		}

		/// <summary>
		/// The index is looked up in Report.ReportSlicers but used to pick the item from the
		/// designer's slicer collection, so the code relies on both lists being in the same order.
		/// The neighbour selection then works as in RemoveReportParameter.
		/// </summary>
		private void RemoveSlicer()
		{
			if (!(SelectedItem.Tag is PageSlicer slicer)) return;
			var index = Report.ReportSlicers.IndexOf(slicer);
			var reportDesigner = GetReportDesigner();
			var slicers = reportDesigner.DesignerProperties.ReportSlicers;
			slicers.RemoveWithNotify(slicers[index]);

			// Example: removing the only slicer gives Min(0, -1) = -1, and the slicers root is
			// selected.
			int newIndex = System.Math.Min(index, Report.ReportSlicers.Count - 1);
			SelectItem(newIndex == -1 ? _slicersRoot : FindElementByTag(Report.ReportSlicers[newIndex]));
		}

		/// <summary>
		/// The explicit cast throws InvalidCastException if the host's designer for the report is
		/// not a ReportDesigner.
		/// </summary>
		private ReportDesigner GetReportDesigner()
		{
			return (ReportDesigner)DesignerHost.GetDesigner(Report);
		}

		/// <summary>
		/// Slicer collections arrive as object arrays, and only the PageSlicer elements become
		/// nodes. The add branches select through SelectItem, which also updates command state,
		/// while the removal branch only raises the event.
		/// </summary>
		private void HandleReportSlicersCollectionChanged(ComponentChangedEventArgs args)
		{
			var newSlicers = (object[])args.NewValue;
			var oldSlicers = (object[])args.OldValue;
			_slicersRoot.Children = CreateSlicersSubtree(newSlicers.OfType<PageSlicer>());
			if(newSlicers.Length < oldSlicers.Length)
			{
				_selectedItem = _slicersRoot;
				RaiseSelectionChangedEvent();
			}
			else if(newSlicers.Length > oldSlicers.Length || (newSlicers.Length > 0 && newSlicers.Length == oldSlicers.Length))
			{
				// Example: going from 1 to 4 slicers selects the slicers root rather than any
				// single new slicer.
				if(newSlicers.Length - oldSlicers.Length > 1)
				{
					SelectItem(_slicersRoot);
					return;
				}
				// Except here uses the elements' default equality, so it finds slicer objects that
				// were not present before.
				var slicer = newSlicers.Except(oldSlicers).FirstOrDefault();
				SelectItem(_slicersRoot.Children.FirstOrDefault(_=>_.Tag == slicer));
			}
		}

		/// <summary>
		/// Rebuilds the slicer nodes, then selects the node tagged with the changed component.
		/// </summary>
		private void HandleReportSlicerChanged(ComponentChangedEventArgs args)
		{
			var slicer = args.Component;
			RefreshSlicersNode();
			SelectItem(_slicersRoot.Children.FirstOrDefault(_ => _.Tag == slicer));
		}

		/// <summary>
		/// Sets the backing field, bypassing the SelectedItem property. Command states are
		/// refreshed before listeners are notified, so handlers see the updated enablement.
		/// </summary>
		private void SelectItem(ITreeNode item)
		{
			_selectedItem = item;
			UpdateCommandsState();
			RaiseSelectionChangedEvent();
		}

		/// <summary>
		/// Immutable ISchemaField that pairs a field name and type with the data set it belongs to.
		/// </summary>
		internal sealed class DataSetWrapper : ISchemaField
		{
			private readonly string _name;
			private readonly Type _dataType;
			private readonly IDataSet _dataSet;

			public DataSetWrapper(IDataSet dataSet, string name, Type dataType)
			{
			
				_name = name;
				_dataType = dataType;
				_dataSet = dataSet;
			}
			public string Name => _name;
			public Type DataType => _dataType;
			public IDataSet DataSet => _dataSet;
		}

		/// <summary>
		/// Fixed list of node tag types that form the unselectable set. It includes the data set
		/// wrapper above and RootTag.
		/// </summary>
		private static readonly Type[] UnselectableTypes = new[]
		{
			typeof(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo),
			typeof(ReportParameter),
			typeof(PageSlicer),
			typeof(EmbeddedImage),
			typeof(PageDataSource),
			typeof(PageDataSet),
			typeof(DataSetWrapper),
			typeof(GrapeCity.ActiveReports.Rdl.Themes.Image),
			typeof(RootTag),
			typeof(StyleSheet),
			typeof(EmbeddedStyleSheet)
		};
		/// <summary>
		/// Descriptor of the report's ReportSlicers property, looked up by name once per type; the
		/// indexer yields null if no such property exists.
		/// </summary>
		static readonly System.ComponentModel.PropertyDescriptor ReportSlicersDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(typeof(PageReport))["ReportSlicers"];

		/// <summary>
		/// Binds every data explorer command ID to a model method and registers a state handler
		/// with three delegates per command. The first delegate holds the selection-dependent
		/// condition, and the other two are a model condition or a constant.
		/// </summary>
		private sealed class ReportCommandProcessor : GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors.StandardCommandProcessor
		{
			private readonly ReportExplorer2 _model;

			public ReportCommandProcessor(ReportExplorer2 model)
			{
				_model = model;
				// Handlers are registered in the constructor, so the processor is usable as soon
				// as it is created.
				InitializeHandlersMap();
			}

			private void InitializeHandlersMap()
			{
				AddMenuCommandHandler(ComponentCommand.DataExplorerAddDataSource, (p) => _model.AddDataSource());
				AddMenuCommandHandler(ComponentCommand.DataExplorerAddDataSet, (p) => _model.AddDataSet(null));
				AddMenuCommandHandler(ComponentCommand.DataExplorerAddDataDisplayControl, (p) => _model.AddDataDisplayControl());
				AddMenuCommandHandler(ComponentCommand.DataExplorerAddParameter, (p) => _model.AddParameter());
				AddMenuCommandHandler(ComponentCommand.DataExplorerAddSlicer, (p) => _model.AddSlicer());
				AddMenuCommandHandler(ComponentCommand.DataExplorerAddEmbeddedImage, (p) => _model.AddEmbeddedImage());
				AddMenuCommandHandler(ComponentCommand.DataExplorerAddEmbeddedStyleSheet, (p) => _model.AddEmbeddedStyleSheet());
				AddMenuCommandHandler(ComponentCommand.DataExplorerEdit, (p) => _model.EditExplorerItem());
				AddMenuCommandHandler(ComponentCommand.DataExplorerRemove, (p) => _model.RemoveExplorerItem());
				AddMenuCommandHandler(ComponentCommand.DataExplorerShareDataSource, (p) => _model.ShareSelectedDataSource());
				AddMenuCommandHandler(ComponentCommand.DataExplorerEditSharedDataSource, (p) => _model.EditSharedDataSource());
				// Adding a data source needs the data sources root selected and the DataSources
				// flag present in EnabledNodes.
				AddStateHandler<bool>(ComponentCommand.DataExplorerAddDataSource,
					() => _model.IsDataSourcesRootNodeSelected && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources),
					() => _model.CanUseLocalDataSources && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources),
					ConstantFunc(false));
				AddStateHandler<bool>(ComponentCommand.DataExplorerAddDataSet,
					() => _model.IsDataSourceNodeSelected && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSets),
					() => _model.CanUseLocalDataSources && _model.IsValid,
					ConstantFunc(false));
				AddStateHandler<bool>(ComponentCommand.DataExplorerAddDataDisplayControl, 
					()=> _model.IsDataSetNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSets) && _model.IsValidDataRegionDataSetNodeSelected,
					()=> _model.IsValid && _model.IsValidDataRegionDataSetNodeSelected,
					ConstantFunc(false));
				AddStateHandler<bool>(ComponentCommand.DataExplorerAddParameter,
					() => (_model.IsReportParametersRootNodeSelected || _model.IsReportParameterNodeSelected) && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters),
					ConstantFunc(true),
					ConstantFunc(false));

				AddStateHandler<bool>(ComponentCommand.DataExplorerAddSlicer,
					() => (_model.IsReportSlicersRootNodeSelected || _model.IsReportSlicerNodeSelected) && _model.SlicersNodeEnabled,
					ConstantFunc(true),
					ConstantFunc(false));
				AddStateHandler<bool>(ComponentCommand.DataExplorerAddEmbeddedImage,
					   () => _model.IsEmbeddedImageNodeSelected || _model.IsEmbeddedImagesRootNodeSelected,
					ConstantFunc(true),
					ConstantFunc(false));
				AddStateHandler<bool>(ComponentCommand.DataExplorerAddEmbeddedStyleSheet,
					   () => _model.IsEmbeddedStyleSheetNodeSelected || _model.IsEmbeddedStyleSheetsRootNodeSelected,
					ConstantFunc(true),
					ConstantFunc(false));
				// Edit and Remove use identical conditions. Each node type must not come from the
				// master report, and parameters, slicers, data sources and data sets also need
				// their enabled flag. Images and style sheets need no flag.
				AddStateHandler<bool>(ComponentCommand.DataExplorerEdit,
					() =>
					{
						// only items of this report that are enabled can be edited
						if (_model.IsEmbeddedImageNodeSelected && !_model.IsSelectedItemFromMasterReport)
							return true;
						if (_model.IsReportParameterNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters))
							return true;
						if (_model.IsReportSlicerNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.SlicersNodeEnabled)
							return true;
						if (_model.IsDataSourceNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
							return true;
						if (_model.IsDataSetNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSets))
							return true;

						return _model.IsEmbeddedStyleSheetNodeSelected && !_model.IsSelectedItemFromMasterReport;
					},
					ConstantFunc(true),
					ConstantFunc(false));
				AddStateHandler<bool>(ComponentCommand.DataExplorerRemove,
					() =>
					{
						// only items of this report that are enabled can be removed
						if (_model.IsEmbeddedImageNodeSelected && !_model.IsSelectedItemFromMasterReport)
							return true;
						if (_model.IsReportParameterNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters))
							return true;
						if (_model.IsReportSlicerNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.SlicersNodeEnabled)
							return true;
						if (_model.IsDataSourceNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
							return true;
						if (_model.IsDataSetNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSets))
							return true;

						return _model.IsEmbeddedStyleSheetNodeSelected && !_model.IsSelectedItemFromMasterReport;
					},
					ConstantFunc(true),
					ConstantFunc(false));
				// The && short-circuit means the tag is cast to PageDataSource only after a data
				// source node is confirmed. Share needs an empty DataSourceReference and
				// edit-shared a non-empty one, so at most one of the two is enabled.
				AddStateHandler<bool>(ComponentCommand.DataExplorerShareDataSource,
					() => _model.IsDataSourceNodeSelected && !_model.IsSelectedItemFromMasterReport && string.IsNullOrEmpty(((PageDataSource)_model.SelectedItem.Tag).DataSourceReference) && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources),
					ConstantFunc(true),
					ConstantFunc(false));
				AddStateHandler<bool>(ComponentCommand.DataExplorerEditSharedDataSource,
					() => _model.IsDataSourceNodeSelected && !string.IsNullOrEmpty(((PageDataSource)_model.SelectedItem.Tag).DataSourceReference) && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources),
					ConstantFunc(true),
					ConstantFunc(false));
			}
		}

		/// <summary>
		/// Creates a menu command for each data explorer ID and registers it with the menu command
		/// service.
		/// </summary>
		private sealed class CommandDispatcher2 : MenuCommandDispatcherBase
		{
			public CommandDispatcher2(IMenuCommandService mcs, Action<CommandID> actionHandler) : base(mcs)
			{

				InitializeMenuCommandService(actionHandler);
			}

			public override void InitializeMenuCommandService(Action<CommandID> actionHandler)
			{
				// Without a menu command service, no command is created or registered.
				if (_mcs == null)
					return;
				RemoveCommands();

				_menuCommands.Add(CreateMenuCommand(ComponentCommand.DataExplorerAddDataSource, actionHandler));
				_menuCommands.Add(CreateMenuCommand(ComponentCommand.DataExplorerAddDataSet, actionHandler));
				_menuCommands.Add(CreateMenuCommand(ComponentCommand.DataExplorerAddDataDisplayControl, actionHandler));
				_menuCommands.Add(CreateMenuCommand(ComponentCommand.DataExplorerAddParameter, actionHandler));
				_menuCommands.Add(CreateMenuCommand(ComponentCommand.DataExplorerAddSlicer, actionHandler));
				_menuCommands.Add(CreateMenuCommand(ComponentCommand.DataExplorerAddEmbeddedImage, actionHandler));
				_menuCommands.Add(CreateMenuCommand(ComponentCommand.DataExplorerAddEmbeddedStyleSheet, actionHandler));
				_menuCommands.Add(CreateMenuCommand(ComponentCommand.DataExplorerEdit, actionHandler));
				_menuCommands.Add(CreateMenuCommand(ComponentCommand.DataExplorerRemove, actionHandler));
				_menuCommands.Add(CreateMenuCommand(ComponentCommand.DataExplorerShareDataSource, actionHandler));
				_menuCommands.Add(CreateMenuCommand(ComponentCommand.DataExplorerEditSharedDataSource, actionHandler));
				_menuCommands.Add(CreateMenuCommand(ComponentCommand.DataExplorerAddSharedDataSet, actionHandler));

				// Any command already registered under the same ID is removed first, because
				// MenuCommandService.AddCommand rejects a duplicate ID.
				foreach (var command in _menuCommands)
				{
					var cmd = _mcs.FindCommand(command.CommandID);
					if (cmd != null)
						_mcs.RemoveCommand(cmd);
					_mcs.AddCommand(command);
				}
			}
		}

		/// <summary>
		/// Wizard provider that returns the panel for the selected node type, checked in this
		/// order: images, parameters, data sources, data sets, slicers. It returns null when
		/// nothing matches.
		/// </summary>
		private sealed class SmartPanelActions : IWizardProvider, System.ComponentModel.IComponent
		{
			private readonly ReportExplorer2 _model;

			public SmartPanelActions(ReportExplorer2 model)
			{
				_model = model;
			}

			IWizardNavigator IWizardProvider.CreateWizard()
			{
				if (_model.IsEmbeddedImageNodeSelected && ReportDesigner is ReportDesigner reportDesigner)
				{
					return ReportSmartPanelBuilder.BuildReportResourcesSmartPanel(reportDesigner);
				}

				// Selecting the parameters root passes this check, but a panel is built only when
				// the selected tag is a ReportParameter.
				if ((_model.IsReportParameterNodeSelected || _model.IsReportParametersRootNodeSelected))
				{
					if (!(_model.SelectedItem.Tag is ReportParameter parameter))
						return null;
					if (ReportDesigner is ReportDesigner reportDesigner1)
					{
						return ReportSmartPanelBuilder.BuildReportParametersSmartPanel(reportDesigner1, parameter);
					}

				}
				if (_model.IsDataSourceNodeSelected)
				{
					// A set SharedDataSource takes precedence over the selected node's tag and
					// also switches the panel into shared mode.
					return DataSourceSmartPanelBuilder.BuildMainSmartPanel(_model.ServiceProvider, _model.SharedDataSource ?? (PageDataSource)_model.SelectedItem.Tag,
						_model.SharedDataSource != null ? DataSourceSmartPanelMode.SharedDataSource : DataSourceSmartPanelMode.DataSource);
				}

				if (_model.IsDataSetNodeSelected)
				{
					// The data source is taken from the parent node's tag. For a data set without
					// a SharedDataSet, the ancestors are walked until one is tagged with a
					// PageDataSource. If none is found, null is passed on to the wizard.
					var dataSet = (PageDataSet)_model.SelectedItem.Tag;
					var parent = _model.SelectedItem.Parent;
					var dataSource = parent.Tag as PageDataSource;

					if (dataSet.SharedDataSet == null)
					{
						while (parent != null && dataSource == null)
						{
							parent = parent.Parent;
							dataSource = parent?.Tag as PageDataSource;
						}
					}

					return DataSetWizard.BuildDataSetWizard(_model.ServiceProvider, dataSet, dataSource, _model.Report);
				}
				if ((_model.IsReportSlicerNodeSelected))
				{
					if (!(_model.SelectedItem.Tag is ReportSlicer slicer))
						return null;
					if (ReportDesigner is ReportDesigner reportDesigner1)
					{
						return ReportSmartPanelBuilder.BuildReportSlicersSmartPanel(reportDesigner1, slicer);
					}

				}
				return null;
			}

			public void Dispose()
			{
			}

			public ISite Site { get; set; }

			/// <summary>
			/// Looked up from the designer host on every access; it is null when the report's
			/// designer is not a ReportDesigner.
			/// </summary>
			ReportDesigner ReportDesigner => _model.DesignerHost.GetDesigner(_model.Report) as ReportDesigner;

			public event System.EventHandler Disposed;
		}

		private sealed partial class RemovalContext
		{
			public ExplorerNode explItem;
			public System.ComponentModel.IComponent component;
			public Func<ITreeNode, bool> MatchFilter;
		}
	}
}
