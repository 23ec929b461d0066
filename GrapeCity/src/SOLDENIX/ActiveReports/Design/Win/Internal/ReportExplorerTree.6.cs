using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows;
using EnvDTE;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
#if !SIMPLE_DESIGNERS
#endif
using IDataSet = GrapeCity.ActiveReports.PageReportModel.IDataSet;
using Image = System.Drawing.Image;
using DataSet = GrapeCity.ActiveReports.PageReportModel.DataSet;
using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
using IWizardProvider = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider;
using IWizardNavigator = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Resources;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE80;
using DataSetCollection = GrapeCity.ActiveReports.PageReportModel.DataSetCollection;
using Path = System.IO.Path;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using ReportDesigner = global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner;
	internal partial class ReportExplorerTree : ExplorerModelBase
	{
		private sealed class ExplorerCommandProcessor : StandardCommandProcessor
		{
			private readonly ReportExplorerTree _model;

			public ExplorerCommandProcessor(ReportExplorerTree model)
			{
				_model = model;
				InitializeHandlersMap();
			}

			private void InitializeHandlersMap()
			{
				AddMenuCommandHandler(ReportDesignerCommands.DataExplorerAddDataSource, args => _model.AddDataSource());
				AddMenuCommandHandler(ReportDesignerCommands.DataExplorerAddDataSet, args => _model.AddDataSet(null));
				AddMenuCommandHandler(ReportDesignerCommands.DataExplorerAddParameter, args => _model.AddParameter());
				AddMenuCommandHandler(ReportDesignerCommands.DataExplorerAddSlicer, args => _model.AddSlicer());
				AddMenuCommandHandler(ReportDesignerCommands.DataExplorerAddEmbeddedImage, args => _model.AddEmbeddedImage());
				AddMenuCommandHandler(ReportDesignerCommands.DataExplorerAddEmbeddedStyleSheet, args => _model.AddEmbeddedStyleSheet());
				AddMenuCommandHandler(ReportDesignerCommands.DataExplorerEdit, args => _model.EditExplorerItem());
				AddMenuCommandHandler(ReportDesignerCommands.DataExplorerRemove, args => _model.RemoveExplorerItem());
				AddMenuCommandHandler(ReportDesignerCommands.DataExplorerShareDataSource, args => _model.ShareSelectedDataSource());
				AddMenuCommandHandler(ReportDesignerCommands.DataExplorerEditSharedDataSource, args => _model.EditSharedDataSource());

				AddStateHandler(
					ReportDesignerCommands.DataExplorerAddDataSource,
					() => _model.IsDataSourcesRootNodeSelected && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources),
					() => _model.CanUseLocalDataSources && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources),
					ConstantFunc(false));

				AddStateHandler(
					ReportDesignerCommands.DataExplorerAddDataSet,
					() => _model.IsDataSourceNodeSelected && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSets),
					() => _model.CanUseLocalDataSources && _model.IsValid,
					ConstantFunc(false));

				AddStateHandler(
					ReportDesignerCommands.DataExplorerAddParameter,
					() => (_model.IsReportParametersRootNodeSelected || _model.IsReportParameterNodeSelected) && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters),
					ConstantFunc(true),
					ConstantFunc(false));

				AddStateHandler(
					ReportDesignerCommands.DataExplorerAddSlicer,
					() => (_model.IsReportSlicersRootNodeSelected || _model.IsReportSlicerNodeSelected) && _model.SlicersNodeEnabled,
					ConstantFunc(true),
					ConstantFunc(false));

				AddStateHandler(
					ReportDesignerCommands.DataExplorerAddEmbeddedImage,
					() => _model.IsEmbeddedImageNodeSelected || _model.IsEmbeddedImagesRootNodeSelected,
					ConstantFunc(true),
					ConstantFunc(false));

				AddStateHandler(
					ReportDesignerCommands.DataExplorerAddEmbeddedStyleSheet,
					() => _model.IsEmbeddedStyleSheetNodeSelected ||
						  _model.IsEmbeddedStyleSheetsRootNodeSelected,
					ConstantFunc(true),
					ConstantFunc(false));

				AddStateHandler(
					ReportDesignerCommands.DataExplorerEdit,
					() =>
						(_model.IsEmbeddedImageNodeSelected && !_model.IsSelectedItemFromMasterReport)
						|| (_model.IsReportParameterNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters))
						|| (_model.IsReportSlicerNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.SlicersNodeEnabled)
						|| (_model.IsDataSourceNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
						|| (_model.IsDataSetNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSets))
						|| (_model.IsEmbeddedStyleSheetNodeSelected && !_model.IsSelectedItemFromMasterReport),
					ConstantFunc(true), ConstantFunc(false));

				AddStateHandler(
					ReportDesignerCommands.DataExplorerRemove,
					() =>
						(_model.IsEmbeddedImageNodeSelected && !_model.IsSelectedItemFromMasterReport)
						|| (_model.IsReportParameterNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters))
						|| (_model.IsReportSlicerNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.SlicersNodeEnabled)
						|| (_model.IsDataSourceNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
						|| (_model.IsDataSetNodeSelected && !_model.IsSelectedItemFromMasterReport && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSets))
						|| (_model.IsEmbeddedStyleSheetNodeSelected && !_model.IsSelectedItemFromMasterReport),
					ConstantFunc(true), ConstantFunc(false));

				AddStateHandler(
					ReportDesignerCommands.DataExplorerShareDataSource,
					() =>
						_model.IsDataSourceNodeSelected
						&& !_model.IsSelectedItemFromMasterReport
						&& string.IsNullOrEmpty(((DataSource)_model.SelectedItem.Tag).DataSourceReference)
						&& _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources),
					ConstantFunc(true), ConstantFunc(false));
				
				AddStateHandler(
					ReportDesignerCommands.DataExplorerEditSharedDataSource,
					() =>
						_model.IsDataSourceNodeSelected
						&& !string.IsNullOrEmpty(((DataSource)_model.SelectedItem.Tag).DataSourceReference)
						&& _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources),
					ConstantFunc(true), ConstantFunc(false));
			}
		}

		private static readonly Type[] UnselectableTypes = {
			typeof(ExpressionInfo),
			typeof(ReportParameter),
			typeof(ReportSlicer),
			typeof(EmbeddedImage),
			typeof(DataSource),
			typeof(DataSet),
			typeof(DataFieldTag),
			typeof(GrapeCity.ActiveReports.Rdl.Themes.Image),
			typeof(RootTag),
			typeof(StyleSheet),
			typeof(EmbeddedStyleSheet)
		};

		private static readonly string SharedDataSourceFileDialogTitle = CommonResources.SharedDataSourceFileDialogTitle;

		private sealed class CommandDispatch : MenuCommandDispatcherBase
		{
			public CommandDispatch(IMenuCommandService menuCommandService, Action<CommandID> handler) : base(menuCommandService) => InitializeMenuCommandService(handler);

			public override void InitializeMenuCommandService(Action<CommandID> handler)
			{
				if (_mcs == null) return;
				RemoveCommands();
				_menuCommands.Add(CreateMenuCommand(ReportDesignerCommands.DataExplorerAddDataSource, handler));
				_menuCommands.Add(CreateMenuCommand(ReportDesignerCommands.DataExplorerAddDataSet, handler));
				_menuCommands.Add(CreateMenuCommand(ReportDesignerCommands.DataExplorerAddParameter, handler));
				_menuCommands.Add(CreateMenuCommand(ReportDesignerCommands.DataExplorerAddSlicer, handler));
				_menuCommands.Add(CreateMenuCommand(ReportDesignerCommands.DataExplorerAddEmbeddedImage, handler));
				_menuCommands.Add(CreateMenuCommand(ReportDesignerCommands.DataExplorerAddEmbeddedStyleSheet, handler));
				_menuCommands.Add(CreateMenuCommand(ReportDesignerCommands.DataExplorerEdit, handler));
				_menuCommands.Add(CreateMenuCommand(ReportDesignerCommands.DataExplorerRemove, handler));
				_menuCommands.Add(CreateMenuCommand(ReportDesignerCommands.DataExplorerShareDataSource, handler));
				_menuCommands.Add(CreateMenuCommand(ReportDesignerCommands.DataExplorerEditSharedDataSource, handler));
				_menuCommands.Add(CreateMenuCommand(ReportDesignerCommands.DataExplorerAddSharedDataSet, handler));
				foreach (MenuCommand menuCommand in _menuCommands)
				{
					MenuCommand cmd = _mcs.FindCommand(menuCommand.CommandID);
					if (cmd != null)
						_mcs.RemoveCommand(cmd);
					_mcs.AddCommand(menuCommand);
				}
			}
		}
		/// <summary>
		/// Tag for a field of a data set.
		/// </summary>
		private sealed class DataFieldTag : SchemaField
		{
			private readonly string _name;
			private readonly Type _dataType;
			private readonly IDataSet _dataSet;

			public DataFieldTag(IDataSet dataSet, string name, Type dataType)
			{
				_name = name;
				_dataType = dataType;
				_dataSet = dataSet;
			}

			public string Name => _name;

			public Type DataType => _dataType;

			public IDataSet DataSet => _dataSet;
		}

		private void RemoveReportParameter()
		{
			ReportParameter param = SelectedItem.Tag as ReportParameter;
			if (param == null)
				return;
			int i = Report.ReportParameters.IndexOf(param);
			if (i == -1)
				return;
			using (new ComponentUpdate(Report, ReportParametersDescriptor))
			{
				Report.ReportParameters.RemoveAt(i);
			}
			int newIndex = Math.Min(i, Report.ReportParameters.Count - 1);
			ExplorerNode newSelectedItem = newIndex == -1 ? _parametersRoot : FindElementByTag(Report.ReportParameters[newIndex]);
			SelectedItem = newSelectedItem;
		}

		private void SelectParameterItem(string name)
		{
			ITreeViewItem[] items = _parametersRoot.Children.ToArray();
			foreach (var item in items)
			{
				if (item.Label == name)
					SelectedItem = item;
			}
		}

		private void HandleReportParameters(ComponentChangedEventArgs e)
		{
			Collection<ReportParameter> newParameters = e.NewValue as Collection<ReportParameter>;
			Collection<ReportParameter> oldParameters = e.OldValue as Collection<ReportParameter>;
			_parametersRoot.Children = CreateParametersSubtree(newParameters);
			if (oldParameters != null && newParameters != null && newParameters.Count < oldParameters.Count )
			{
				_selectedItem = _parametersRoot;
				RaiseSelectionChangedEvent();
				return;
			}
			if (oldParameters != null && ( newParameters.Count > oldParameters.Count || newParameters.Count > 0 && newParameters.Count == oldParameters.Count))
			{
				if (newParameters.Count - oldParameters.Count > 1)
				{
					_selectedItem = _parametersRoot;
					RaiseSelectionChangedEvent();
					return;
				}
				var item = newParameters.Except(oldParameters, ReportParameterComparer.Instance).FirstOrDefault();
				_selectedItem = item == null ? _selectedItem : _parametersRoot.Children.FirstOrDefault(node => node.Label == item.Name);
				RaiseSelectionChangedEvent();
			}	
		}

		internal IEnumerable<ITreeViewItem> FOR_TESTS_ONLY_CreateParmetersSubtee()
		{
			return CreateParametersSubtree();
		}

		#region Parameters Node

		private IEnumerable<ITreeViewItem> CreateParametersSubtree()
		{
			return CreateParametersSubtree(Report.ReportParameters);
		}

		private class ReportParameterComparer : IEqualityComparer<ReportParameter>
		{
			public bool Equals(ReportParameter x, ReportParameter y)
			{
				if (ReferenceEquals(x, y))
				{
					return true;
				}

				if (x == null || y == null)
				{
					return false;
				}

				return x.Name == y.Name && x.Hidden == y.Hidden && x.Multiline == y.Multiline && x.MultiValue == y.MultiValue && x.Nullable == y.Nullable && x.DataType == y.DataType;
			}

			public int GetHashCode(ReportParameter parameter)
			{
				if (parameter == null)
				{
					return 0;
				}
				int nameHash = parameter.Name == null ? 0 : parameter.Name.GetHashCode();
				int typeHash = parameter.DataType.GetHashCode();

				return nameHash ^ typeHash;
			}

			public static readonly IEqualityComparer<ReportParameter> Instance = new ReportParameterComparer();
		}

		private IList<ITreeViewItem> CreateParametersSubtree(Collection<ReportParameter> parameters)
		{
			List<ITreeViewItem> parameterNodes = new List<ITreeViewItem>(parameters.Count);
			parameterNodes.AddRange(
				parameters.Cast<ReportParameter>().Select<ReportParameter, ITreeViewItem>(x => CreateDraggableTreeNode(x, x.Name, ParametersNodeImage)));
			return parameterNodes;
		}

		#endregion

		#region Slicers Node

		private void RefreshSlicersNode()
		{
			_slicersRoot.Children = CreateSlicersSubtree(Report.ReportSlicers);
		}

		private IList<ITreeViewItem> CreateSlicersSubtree()
		{
			return CreateSlicersSubtree(Report.ReportSlicers);
		}

		private IList<ITreeViewItem> CreateSlicersSubtree(IEnumerable<ReportSlicer> slicers)
		{
			return slicers.Select(CreateSlicerNode).ToList();
		}

		private ITreeViewItem CreateSlicerNode(ReportSlicer slicer)
		{
			return CreateDraggableTreeNode(slicer, slicer.Name, SlicersNodeImage);
		}

		private ReportDesigner GetReportDesigner() => (ReportDesigner)DesignerHost.GetDesigner(Report);

		private void AddSlicer()
		{
			DesignReportSlicersCollection col = GetReportDesigner().DesignerProperties.ReportSlicers;
			DesignerTransaction transaction = (ServiceProvider.GetService(typeof(DesignerTransactionService)) as DesignerTransactionService).CreateTransaction(Guid.NewGuid().ToString());
			var oldSelectedItemTag = SelectedItem?.Tag;
			try
			{
				col.AddWithNotify();
				_reportDesigner.SupressReportChanged = true;
				OpenSmartPanel();
				_reportDesigner.SupressReportChanged = false;
			}
			finally
			{
				if (LastTransactionCommitted)
				{
					transaction.Commit();
				}
				else
				{
					transaction.Cancel();
					RefreshSlicersNode();
					ExplorerNode newSelectedItem = BreadthFirstFind(Roots, oldSelectedItemTag) ?? _slicersRoot;
					SelectedItem = newSelectedItem;
				}
			}
		}

		private void RemoveSlicer()
		{
			ReportSlicer slicer = SelectedItem.Tag as ReportSlicer;
			if (slicer == null)
				return;
			int index = Report.ReportSlicers.IndexOf(slicer);
			DesignReportSlicersCollection col = GetReportDesigner().DesignerProperties.ReportSlicers;
			col.RemoveWithNotify(col[index]);
			int nextIndex = Math.Min(index, Report.ReportSlicers.Count - 1);
			ExplorerNode nextItem = nextIndex == -1 ? _slicersRoot : FindElementByTag(Report.ReportSlicers[nextIndex]);
			SelectItem(nextItem);
		}

		private void HandleReportSlicersCollectionChanged(ComponentChangedEventArgs e)
		{
			object[] newValue = (object[])e.NewValue;
			object[] oldValue = (object[])e.OldValue;
			_slicersRoot.Children = CreateSlicersSubtree(newValue.OfType<ReportSlicer>());
			if (newValue.Length < oldValue.Length)
			{
				_selectedItem = _slicersRoot;
				RaiseSelectionChangedEvent();
				return;
			}
			if (newValue.Length > oldValue.Length || newValue.Length != 0 && newValue.Length == oldValue.Length)
			{
				if (newValue.Length - oldValue.Length > 1)
				{
					SelectItem(_slicersRoot);
					return;
				}
				var slicer = newValue.Except(oldValue).FirstOrDefault();
				SelectItem(_slicersRoot.Children.FirstOrDefault(node => node.Tag == slicer));
			}
		}

		private void HandleReportSlicerChanged(ComponentChangedEventArgs e)
		{
			RefreshSlicersNode();
			SelectItem(_slicersRoot.Children.FirstOrDefault(node => node.Tag == e.Component));
		}

		private void SelectItem(ITreeViewItem item)
		{
			_selectedItem = item;
			UpdateCommandsState();
			RaiseSelectionChangedEvent();
		}

		#endregion

		private static readonly PropertyDescriptor ReportSlicersDescriptor =
			TypeDescriptor.GetProperties(typeof(Report))["ReportSlicers"];

		private sealed class ExplorerWizardProvider : IWizardProvider, IComponent
		{
			private readonly ReportExplorerTree _model;

			private ReportDesigner ReportDesigner => _model.DesignerHost.GetDesigner(_model.Report) as ReportDesigner;

			public ExplorerWizardProvider(ReportExplorerTree model)
			{
				_model = model;
			}

			IWizardNavigator IWizardProvider.CreateWizard()
			{
				if (_model.IsEmbeddedImageNodeSelected)
				{
					var rd = ReportDesigner;
					if (rd != null)
						return ReportSmartPanelBuilder.BuildReportResourcesSmartPanel(rd);
				}
				if (_model.IsReportParameterNodeSelected || (_model.IsReportParametersRootNodeSelected))
				{
					ReportParameter tag = _model.SelectedItem.Tag as ReportParameter;
					if (tag == null)
						return null;
					var rd = ReportDesigner;
					if (rd != null)
						return ReportSmartPanelBuilder.BuildReportParametersSmartPanel(rd, tag);
				}

				if (_model.IsDataSourceNodeSelected)
				{
					return
						DataSourceSmartPanelBuilder.BuildMainSmartPanel(_model.ServiceProvider,
							_model.SharedDataSource ?? (DataSource)_model.SelectedItem.Tag, _model.SharedDataSource != null ? DataSourceSmartPanelMode.EditShared : DataSourceSmartPanelMode.Edit);
				}

				if (_model.IsDataSetNodeSelected)
				{
					DataSet ds = (DataSet)_model.SelectedItem.Tag;
					ITreeViewItem parent = _model.SelectedItem.Parent;
					DataSource parentAsDataSource = parent.Tag as DataSource;
					if (ds.SharedDataSet == null)
					{
						while (parent != null && parentAsDataSource == null)
						{
							parent = parent.Parent;
							parentAsDataSource = parent?.Tag as DataSource;
						}
					}

					return DataSetWizard.BuildDataSetWizard(_model.ServiceProvider, ds, parentAsDataSource, _model.Report);
				}

				if (_model.IsReportSlicerNodeSelected)
				{
					ReportSlicer tag = _model.SelectedItem.Tag as ReportSlicer;
					if (tag == null)
						return null;
					var rd = ReportDesigner;
					if (rd != null)
						return ReportSmartPanelBuilder.BuildReportSlicersSmartPanel(rd, tag);
				}

				return null;
			}

			public void Dispose()
			{
			}

			public ISite Site { get; set; }
			public event EventHandler Disposed;
		}
	}
}
