/*
 * Connects the report explorer's data menu commands to DdrExplorerModel actions, and decides from
 * the current selection whether each command is available. It also registers those commands with
 * the designer's menu command service, picks the smart panel to open for the selected node, and
 * supplies equality comparers for parameters, data sources, data sets and embedded images. The
 * command processor and the wizard provider both hold the owning model and read its selection
 * flags (such as IsDataSourceNodeSelected, IsSelectedItemFromMasterReport and EnabledNodes) at the
 * moment they are asked. The dispatcher sends each registered command ID to a single callback
 * supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.Enterprise.Data.Expressions;
using ReportDataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
using ReportDataSourcesCollection = System.Collections.Generic.IList<GrapeCity.ActiveReports.PageReportModel.DataSource>;
using ReportDataSetsCollection = System.Collections.Generic.IList<GrapeCity.ActiveReports.PageReportModel.DataSet>;
using ReportParametersCollection = System.Collections.Generic.IList<GrapeCity.ActiveReports.PageReportModel.ReportParameter>;
using static GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors.StandardCommandProcessor;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    using ReportDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner;
	internal partial class DdrExplorerModel : ExplorerModelBase
	{
		/// <summary>
		/// Maps each explorer command ID to a model method, and to the predicates that decide its
		/// state. The lambdas read _model each time they run, so every decision reflects the
		/// selection at that moment.
		/// </summary>
		private sealed class ReportExplorerCommandProcessor : StandardCommandProcessor
		{
			private readonly DdrExplorerModel _model;

			public ReportExplorerCommandProcessor(DdrExplorerModel ddrExplorerModel)
			{
				_model = ddrExplorerModel;
				InitializeHandlersMap();
			}

			private void InitializeHandlersMap()
			{
				// Each menu handler ignores its argument and calls one model method; Add Data Set
				// passes null to AddDataSet.
				AddMenuCommandHandler(DdrCommands.DataExplorerAddDataSource,
				  obj => { _model.AddDataSource(); });
				AddMenuCommandHandler(DdrCommands.DataExplorerAddDataSet,
				  obj => { _model.AddDataSet(null); });
				AddMenuCommandHandler(DdrCommands.DataExplorerAddDataDisplayControl,
				  obj => { _model.AddDataDisplayControl(); });
				AddMenuCommandHandler(DdrCommands.DataExplorerAddParameter,
				  obj => { _model.AddParameter(); });
				AddMenuCommandHandler(DdrCommands.DataExplorerAddSlicer,
				  obj => { _model.AddSlicer(); });
				AddMenuCommandHandler(DdrCommands.DataExplorerAddEmbeddedImage,
				  obj => { _model.AddEmbeddedImage(); });
				AddMenuCommandHandler(DdrCommands.DataExplorerAddEmbeddedStyleSheet,
				  obj => { _model.AddEmbeddedStyleSheet(); });
				AddMenuCommandHandler(DdrCommands.DataExplorerEdit,
				  obj => { _model.EditExplorerItem(); });
				AddMenuCommandHandler(DdrCommands.DataExplorerRemove,
				  obj => { _model.RemoveExplorerItem(); });
				AddMenuCommandHandler(DdrCommands.DataExplorerShareDataSource,
				  obj => { _model.ShareSelectedDataSource(); });
				AddMenuCommandHandler(DdrCommands.DataExplorerEditSharedDataSource,
				  obj => { _model.EditSharedDataSource(); });

				// The first predicate of each state handler combines the kind of node selected
				// with the EnabledNodes flag for that section; adding a data source needs the
				// DataSources root to be selected.
				AddStateHandler(DdrCommands.DataExplorerAddDataSource,
				  () => _model.IsDataSourcesRootNodeSelected && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources),
				  () => _model.CanUseLocalDataSources && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources),
				  Fn(false));
				// Adding a data set needs a data source node to be selected and DataSets to be
				// enabled; the second predicate also requires CanUseLocalDataSources and IsValid.
				AddStateHandler(DdrCommands.DataExplorerAddDataSet,
				  () => _model.IsDataSourceNodeSelected && _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSets),
				  () => _model.CanUseLocalDataSources && _model.IsValid,
				  Fn(false));

				// Adding a data display control needs four things: a data set node that does not
				// come from the master report, DataSets enabled, and a selected data set that
				// IsValidDataRegionDataSetNodeSelected accepts.
				AddStateHandler(DdrCommands.DataExplorerAddDataDisplayControl,
				  () =>
					_model.IsDataSetNodeSelected
					&& !_model.IsSelectedItemFromMasterReport
					&& _model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSets) &&
					_model.IsValidDataRegionDataSetNodeSelected,
				  () =>
					_model.IsValid && _model.IsValidDataRegionDataSetNodeSelected,
				  Fn(false));
				AddStateHandler(DdrCommands.DataExplorerAddParameter,
				  () => (_model.IsReportParametersRootNodeSelected || _model.IsReportParameterNodeSelected) &&
						_model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters), Fn(true), Fn(false));
				AddStateHandler(DdrCommands.DataExplorerAddSlicer,
				  () => (_model.IsReportSlicersRootNodeSelected || _model.IsReportSlicerNodeSelected) &&
					 _model.SlicersNodeEnabled, Fn(true), Fn(false));
				AddStateHandler(DdrCommands.DataExplorerAddEmbeddedImage,
				  () => _model.IsEmbeddedImageNodeSelected || _model.IsEmbeddedImagesRootNodeSelected, Fn(true), Fn(false));
				AddStateHandler(DdrCommands.DataExplorerAddEmbeddedStyleSheet,
				  () => _model.IsEmbeddedStyleSheetNodeSelected || _model.IsEmbeddedStyleSheetsRootNodeSelected,
				  Fn(true), Fn(false));
				// By De Morgan this is true when at least one clause holds. The clauses are a
				// selected image, parameter, slicer, data source, data set or style sheet node
				// that is not from the master report, with the matching section enabled where one
				// is checked. For example, a parameter node from the master report makes its
				// clause false and leaves no other node selected, so Edit is disabled.
				AddStateHandler(DdrCommands.DataExplorerEdit,
				  () =>
					!((!_model.IsEmbeddedImageNodeSelected || _model.IsSelectedItemFromMasterReport)
					&& (!_model.IsReportParameterNodeSelected || _model.IsSelectedItemFromMasterReport ||
						!_model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters))
					&& (!_model.IsReportSlicerNodeSelected || _model.IsSelectedItemFromMasterReport ||
						!_model.SlicersNodeEnabled)
					&& (!_model.IsDataSourceNodeSelected || _model.IsSelectedItemFromMasterReport ||
						!_model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
					&& (!_model.IsDataSetNodeSelected || _model.IsSelectedItemFromMasterReport ||
						!_model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSets))
					&& (!_model.IsEmbeddedStyleSheetNodeSelected || _model.IsSelectedItemFromMasterReport)), Fn(true), Fn(false)
				);
				// Remove uses exactly the same enabling rule as Edit, so the two commands are
				// enabled or disabled together.
				AddStateHandler(DdrCommands.DataExplorerRemove,
				  () =>
					!((!_model.IsEmbeddedImageNodeSelected || _model.IsSelectedItemFromMasterReport)
					&& (!_model.IsReportParameterNodeSelected || _model.IsSelectedItemFromMasterReport ||
						!_model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters))
					&& (!_model.IsReportSlicerNodeSelected || _model.IsSelectedItemFromMasterReport ||
						!_model.SlicersNodeEnabled)
					&& (!_model.IsDataSourceNodeSelected || _model.IsSelectedItemFromMasterReport ||
						!_model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources))
					&& (!_model.IsDataSetNodeSelected || _model.IsSelectedItemFromMasterReport ||
						!_model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSets))
					&& (!_model.IsEmbeddedStyleSheetNodeSelected || _model.IsSelectedItemFromMasterReport)), Fn(true), Fn(false)
				);
				// Sharing is offered only for a data source that has no DataSourceReference,
				// meaning one that is not already shared. The && short-circuit ensures the Tag is
				// cast to ReportDataSource only after a data source node is known to be selected.
				AddStateHandler(DdrCommands.DataExplorerShareDataSource,
				  () => _model.IsDataSourceNodeSelected && !_model.IsSelectedItemFromMasterReport
						&& string.IsNullOrEmpty(((ReportDataSource)_model.SelectedItem.Tag).DataSourceReference) &&
						_model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources), Fn(true), Fn(false));
				// This is the opposite of the share rule: it requires a non-empty
				// DataSourceReference. It does not check whether the item comes from the master
				// report.
				AddStateHandler(DdrCommands.DataExplorerEditSharedDataSource,
				  () => _model.IsDataSourceNodeSelected
						&& !string.IsNullOrEmpty(((ReportDataSource)_model.SelectedItem.Tag).DataSourceReference) &&
						_model.EnabledNodes.HasFlag(ReportExplorerEnabledNodes.DataSources), Fn(true), Fn(false));
			}
		}

		/// <summary>
		/// Registers the explorer's command IDs with an IMenuCommandService so that each one
		/// invokes the supplied action with its CommandID.
		/// </summary>
		private sealed class ReportExplorerCommandDispatcher : MenuCommandDispatcherBase
		{
			public ReportExplorerCommandDispatcher(IMenuCommandService menuCommandService, Action<CommandID> action)
			  : base(menuCommandService)
			{
				InitializeMenuCommandService(action);
			}

			/// <summary>
			/// With no menu command service this does nothing. Otherwise it builds twelve commands
			/// and registers each of them.
			/// </summary>
			public override void InitializeMenuCommandService(Action<CommandID> action)
			{
				if (_mcs == null)
				{
					return;
				}

				RemoveCommands();

				_menuCommands.Add(CreateMenuCommand(DdrCommands.DataExplorerAddDataSource, action));
				_menuCommands.Add(CreateMenuCommand(DdrCommands.DataExplorerAddDataSet, action));
				_menuCommands.Add(CreateMenuCommand(DdrCommands.DataExplorerAddDataDisplayControl, action));
				_menuCommands.Add(CreateMenuCommand(DdrCommands.DataExplorerAddParameter, action));
				_menuCommands.Add(CreateMenuCommand(DdrCommands.DataExplorerAddSlicer, action));
				_menuCommands.Add(CreateMenuCommand(DdrCommands.DataExplorerAddEmbeddedImage, action));
				_menuCommands.Add(CreateMenuCommand(DdrCommands.DataExplorerAddEmbeddedStyleSheet, action));
				_menuCommands.Add(CreateMenuCommand(DdrCommands.DataExplorerEdit, action));
				_menuCommands.Add(CreateMenuCommand(DdrCommands.DataExplorerRemove, action));
				_menuCommands.Add(CreateMenuCommand(DdrCommands.DataExplorerShareDataSource, action));
				_menuCommands.Add(CreateMenuCommand(DdrCommands.DataExplorerEditSharedDataSource, action));
				_menuCommands.Add(CreateMenuCommand(DdrCommands.DataExplorerAddSharedDataSet, action));

				// Any command already registered under the same CommandID is removed first,
				// because the standard MenuCommandService refuses to add a duplicate ID. This lets
				// the commands be registered again over an earlier registration.
				foreach (var cmd in _menuCommands)
				{
					var exCmd = _mcs.FindCommand(cmd.CommandID);
					if (exCmd != null)
					{
						_mcs.RemoveCommand(exCmd);
					}

					_mcs.AddCommand(cmd);
				}
			}
		}

		/// <summary>
		/// The report the model explores; the wizard provider uses it to look up the report's
		/// designer.
		/// </summary>
		internal Report Report { get; }
		/// <summary>
		/// Tags placed on the explorer's section root nodes, so that code can tell a root apart
		/// from an item inside it.
		/// </summary>
		internal enum RootTag
		{
			Structure,
			Outline,
			DataSources,
			SharedDataSets,
			Parameters,
			Slicers,
			Images,
			StyleSheets,
			CommonValues

		}
		/// <summary>
		/// Tag types grouped as unselectable: the explorer's item types, the RootTag of section
		/// roots and SchemaFieldImp for fields.
		/// </summary>
		private static readonly Type[] UnselectableTypes = { typeof(ExpressionInfo), typeof(ReportParameter), typeof(ReportSlicer), typeof(EmbeddedImage), typeof(ReportDataSource), typeof(DataSet), typeof(SchemaFieldImp), typeof(Image), typeof(RootTag), typeof(StyleSheet), typeof(EmbeddedStyleSheet) };
		private static readonly string SharedDataSourceFileDialogTitle = Resources.CommonResources.SharedDataSourceFileDialogTitle;
		/// <summary>
		/// Looked up once through TypeDescriptor; it is null if Report exposes no property named
		/// ReportSlicers.
		/// </summary>
		private static readonly PropertyDescriptor ReportSlicersDescriptor = TypeDescriptor.GetProperties(typeof(Report))["ReportSlicers"];

		/// <summary>
		/// An immutable ISchemaField that stores a field's name, its CLR type and the data set that
		/// owns it, exactly as they were passed to the constructor.
		/// </summary>
		[Obfuscation(Feature = "renaming", Exclude = true)]
		internal sealed class SchemaFieldImp : ISchemaField
		{
			private readonly string _name;
			private readonly Type _dataType;
			private readonly IDataSet _dataSet;

			public SchemaFieldImp(IDataSet dataSet, string name, Type dataType)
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
		/// Treats two parameters as equal when their Name, Hidden, Multiline, MultiValue, Nullable
		/// and DataType all match. The hash uses only Name and DataType, and equal parameters share
		/// both, so it stays consistent with Equals. For example, two "Year" parameters that differ
		/// only in Hidden are unequal but hash alike.
		/// </summary>
		private class ReportParameterComparer : System.Collections.Generic.IEqualityComparer<ReportParameter> 
		{
			public static readonly System.Collections.Generic.IEqualityComparer<ReportParameter> Instance = new ReportParameterComparer();

			public bool Equals(ReportParameter x, ReportParameter y)
			{
				if (ReferenceEquals(x, y))
					return true;

				if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
					return false;

				return 
					x.Name == y.Name
					&& x.Hidden == y.Hidden
					&& x.Multiline == y.Multiline
					&& x.MultiValue == y.MultiValue
					&& x.Nullable == y.Nullable
					&& x.DataType == y.DataType;
			}

			public int GetHashCode(ReportParameter d)
			{
				if (ReferenceEquals(d, null))
					return 0;

				var hashName = d.Name == null ? 0 : d.Name.GetHashCode();
				var hashBet = d.DataType.GetHashCode();
				return hashName ^ hashBet;
			}
		}

		private sealed class ReportExplorerWizardProvider : IWizardProvider
		{
			private readonly DdrExplorerModel _model;

			public ReportExplorerWizardProvider(DdrExplorerModel ddrExplorerModel)
			{
				_model = ddrExplorerModel;
			}

			/// <summary>
			/// Evaluated on every access. It is null when the host has no designer for the report,
			/// or when that designer is not a ReportDesigner.
			/// </summary>
			private ReportDesigner ReportDesigner => _model.DesignerHost.GetDesigner(_model.Report) as ReportDesigner;

			/// <summary>
			/// Checks the selection in a fixed order and returns the first panel that fits: image,
			/// then parameter, data source, data set and slicer. It returns null when nothing fits.
			/// A parameter or slicer branch whose designer lookup yields null falls through to the
			/// later checks.
			/// </summary>
			IWizardNavigator IWizardProvider.CreateWizard()
			{
				if (_model.IsEmbeddedImageNodeSelected && ReportDesigner != null)
				{
					return ReportSmartPanelBuilder.BuildReportResourcesSmartPanel(ReportDesigner);
				}

				// This branch also applies when the parameters root is selected, but it opens a
				// panel only if the selected tag is a ReportParameter; any other tag returns null
				// immediately.
				if ((_model.IsReportParameterNodeSelected || _model.IsReportParametersRootNodeSelected))
				{

					if (!(_model.SelectedItem.Tag is ReportParameter reportParameter))
					{
						return null;
					}

					if (ReportDesigner != null)
					{
						return ReportSmartPanelBuilder.BuildReportParametersSmartPanel(ReportDesigner, reportParameter);
					}
				}

				// A SharedDataSource on the model takes priority and opens in ExistingDataSource
				// mode. Otherwise the selected node's own data source opens in NewDataSource mode.
				if (_model.IsDataSourceNodeSelected)
				{
					return DataSourceSmartPanelBuilder.BuildMainSmartPanel(
					  _model.ServiceProvider,
					  _model.SharedDataSource ?? (ReportDataSource)_model.SelectedItem.Tag,
					  _model.SharedDataSource == null ? DataSourceSmartPanelMode.NewDataSource : DataSourceSmartPanelMode.ExistingDataSource
					);
				}
				// For a data set that is not shared, the search walks up the parent nodes until
				// one has a ReportDataSource tag, or until it runs out of parents, leaving the
				// source null. A shared data set uses only the immediate parent's tag.
				if (_model.IsDataSetNodeSelected)
				{
					var dataSet = (DataSet)_model.SelectedItem.Tag;
					var itemAbove = _model.SelectedItem.Parent;
					var dataSource = itemAbove.Tag as ReportDataSource;
					if (dataSet.SharedDataSet == null)
					{
						while (itemAbove != null && dataSource == null)
						{
							itemAbove = itemAbove.Parent;
							dataSource = itemAbove?.Tag as ReportDataSource;
						}
					}

					return DataSetSmartPanelBuilder.BuildDataSetWizard(_model.ServiceProvider, dataSet, dataSource, _model.Report);
				}

				// Follows the same pattern as parameters: a non-slicer tag returns null, and a
				// missing designer falls through to the final null.
				if (_model.IsReportSlicerNodeSelected)
				{
					if (!(_model.SelectedItem.Tag is ReportSlicer reportSlicer))
					{
						return null;
					}

					if (ReportDesigner != null)
					{
						return ReportSmartPanelBuilder.BuildReportSlicersSmartPanel(ReportDesigner, reportSlicer);
					}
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

	/// <summary>
	/// Data sources are equal when their DataSourceReference, Name and connection string match. A
	/// null name or reference adds 0 to the XOR hash. For example, a local source with no reference
	/// hashes as hash(Name) ^ hash(ConnectString).
	/// </summary>
	internal class DataSourceComparer : System.Collections.Generic.IEqualityComparer<ReportDataSource>
	{
		public static readonly System.Collections.Generic.IEqualityComparer<ReportDataSource> Instance = new DataSourceComparer();

		public bool Equals(ReportDataSource x, ReportDataSource y)
		{
			if (ReferenceEquals(x, y))
				return true;

			if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
				return false;

			// The connection string is read through ConnectionProperties on both sides, so both
			// objects need a non-null ConnectionProperties.
			return
				x.DataSourceReference == y.DataSourceReference
				&& x.Name == y.Name
				&& x.ConnectionProperties.ConnectString == y.ConnectionProperties.ConnectString;
		}

		public int GetHashCode(ReportDataSource d)
		{
			if (ReferenceEquals(d, null))
				return 0;

			var hashName = d.Name == null ? 0 : d.Name.GetHashCode();
			var hashRef = d.DataSourceReference == null ? 0 : d.DataSourceReference.GetHashCode();
			var hashCS = d.ConnectionProperties.ConnectString.GetHashCode();
			return hashName ^ hashRef ^ hashCS;
		}
	}

	/// <summary>
	/// Data sets are equal when their name, query command text and query data source name match.
	/// Two sets with the same name but different queries are unequal.
	/// </summary>
	internal class DataSetComparer : System.Collections.Generic.IEqualityComparer<IDataSet>
	{
		public static readonly System.Collections.Generic.IEqualityComparer<IDataSet> Instance = new DataSetComparer();

		public bool Equals(IDataSet x, IDataSet y)
		{
			if (ReferenceEquals(x, y))
				return true;

			if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
				return false;

			return
				x.Name == y.Name
				&& x.Query.CommandText == y.Query.CommandText
				&& x.Query.DataSourceName == y.Query.DataSourceName;
		}

		public int GetHashCode(IDataSet d)
		{
			if (ReferenceEquals(d, null))
				return 0;

			// Only the name is null-guarded here. CommandText and DataSourceName are hashed
			// directly and combined with XOR.
			var hashName = d.Name == null ? 0 : d.Name.GetHashCode();
			var hashCommandText = d.Query.CommandText.GetHashCode();
			var hashDSName = d.Query.DataSourceName.GetHashCode();
			return hashName ^ hashCommandText ^ hashDSName;
		}
	}

	/// <summary>
	/// Images are compared by name and MIME type only, not by their content. Two images named
	/// "Logo" with type image/png compare equal even if their bytes differ.
	/// </summary>
	internal class EmbeddedImageComparer : System.Collections.Generic.IEqualityComparer<EmbeddedImage>
	{
		public static readonly System.Collections.Generic.IEqualityComparer<EmbeddedImage> Instance = new EmbeddedImageComparer();

		public bool Equals(EmbeddedImage x, EmbeddedImage y)
		{
			if (ReferenceEquals(x, y))
				return true;

			if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
				return false;

			return
				x.Name == y.Name
				&& x.MIMEType == y.MIMEType;
		}

		public int GetHashCode(EmbeddedImage d)
		{
			if (ReferenceEquals(d, null))
				return 0;

			var hashName = d.Name == null ? 0 : d.Name.GetHashCode();
			// MIMEType is hashed without a null guard, unlike the name above it.
			var hashRef = d.MIMEType.GetHashCode();
			return hashName ^ hashRef;
		}
	}
}
