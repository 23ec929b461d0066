/*
 * Builds and maintains the tree model behind a section report designer's explorer pane, which
 * shows sections and their controls, bound and calculated fields, parameters and a settings node.
 * Setting Report or ReportDesigner rebuilds the root nodes and subscribes to report events and
 * designer services. After that, the report's change events rebuild only the affected subtree.
 * While a designer transaction is running, those rebuilds are queued and then flushed when the
 * host's TransactionClosed fires. Bound fields are loaded in the background by a loader chosen
 * from the data source type, and the loader's completion handler publishes the result under a lock
 * on _boundFieldsRoot. Inserts and deletes go through ExecuteInTransaction, and tree selection is
 * mirrored into ISelectionService in both directions.
 */
using GrapeCity.ActiveReports.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Members used here without being declared, such as Roots, _selectedItem, SelectionService,
	/// EnabledNodes, VisibleNodes, NoItems and the update-action queue, come from
	/// ExplorerModelBase.
	/// </summary>
	internal class ReportExplorer2 : ExplorerModelBase
	{
		/// <summary>
		/// The six root nodes are created once in the constructor and reused for every report; only
		/// their Children, Label and Tag change afterwards. _boundFieldsRoot also serves as the
		/// lock object shared by the background-load handlers.
		/// </summary>
		private readonly ExplorerNode _boundFieldsRoot;
		private readonly ExplorerNode _calculatedFieldsRoot;
		private readonly ExplorerNode _structureRoot;
		private readonly ExplorerNode _fieldsRoot;
		private readonly ExplorerNode _settingsRoot;
		private readonly ExplorerNode _parametersRoot;
		/// <summary>
		/// Holds the loader most recently started by OnBoundedFieldsModified. The ready handlers
		/// read this field, including its IsAborted flag, rather than the sender, except for the
		/// duplicate check in OnDbFieldsReady.
		/// </summary>
		private BackgroundTaskBase _asyncFieldInfo;
		private IComponentChangeService _componentChangeService;
		/// <summary>
		/// When null, Roots is NoItems and most user actions return early.
		/// </summary>
		private SectionReportComponent _report;
		/// <summary>
		/// Passed to every background field loader.
		/// </summary>
		private readonly Control _owner;
		/// <summary>
		/// Set by Dispose and checked by OnDbFieldsReady so that a late load result is ignored.
		/// </summary>
		private bool _isDisposed;

		/// <summary>
		/// The image properties are virtual so a subclass can swap icons; several of them share one
		/// static bitmap, for example every section type uses cmdSection.
		/// </summary>
		protected virtual Bitmap CmdReportImage => ReportExplorer2.cmdReportImage;

		protected virtual Bitmap CmdDetailImage => ReportExplorer2.cmdSection;

		protected virtual Bitmap CmdPageHeaderImage => ReportExplorer2.cmdSection;

		protected virtual Bitmap CmdPageFooterImage => ReportExplorer2.cmdSection;

		protected virtual Bitmap CmdControlImage => ReportExplorer2.cmdControl;

		protected virtual Bitmap CmdFieldsImage => ReportExplorer2.cmdFields;

		protected virtual Bitmap CmdBoundFieldsImage => ReportExplorer2.cmdBoundFields;

		protected virtual Bitmap CmdCalculatedFieldsImage => ReportExplorer2.cmdFields;

		protected virtual Bitmap CmdBoundFieldImage => ReportExplorer2.cmdFields;

		protected virtual Bitmap CmdCalculatedFieldImage => ReportExplorer2.cmdFields;

		protected virtual Bitmap CmdParametersImage => ReportExplorer2.cmdParameters;

		protected virtual Bitmap CmdParameterImage => ReportExplorer2.cmdParameter;

		protected virtual Bitmap CmdPropertiesImage => ReportExplorer2.cmdProperties;

		protected virtual Bitmap CmdXmlDocumentImage => ReportExplorer2.cmdXmlDocument;

		protected virtual Bitmap CmdXmlAttributeImage => ReportExplorer2.cmdXmlAttribute;

		protected virtual Bitmap CmdXmlNodeImage => ReportExplorer2.cmdXmlNode;

		protected virtual Bitmap CmdXmlArrowImage => ReportExplorer2.cmdXmlArrow;
		private readonly Dictionary<RootTag, int> RootElementsIndex;

		#region Xml

		/// <summary>
		/// Runs whichever BackgroundTaskBase OnBoundedFieldsModified hands it.
		/// </summary>
		private readonly AsyncFieldGrabber _asyncFieldGrabber = new AsyncFieldGrabber();

		#endregion

		#region Fixing SkipStatesPanel freezing

		/// <summary>
		/// Starts unset and is set only at the end of OnDbFieldsReady, after the bound field nodes
		/// have been published; the early returns in that handler leave it unset.
		/// </summary>
		internal ManualResetEvent FOR_TEST_ONLY_AsyncDbFieldsReadySignal = new ManualResetEvent(false);

		public ReportExplorer2(Control control)
		{
			RootElementsIndex = new Dictionary<RootTag, int>
			{
				{RootTag.Structure, 0},
				{RootTag.Parameters, 1},
				{RootTag.Fields, 2},
				{RootTag.Settings, 3}
			};

			_owner = control;
			// The bound and calculated roots must exist before _fieldsRoot, which takes them as
			// its fixed pair of children.
			_boundFieldsRoot = CreateExplorerItem(CommonResources.BoundFields, NoItems, RootTag.BoundFields, false, CmdBoundFieldsImage, true);
			_calculatedFieldsRoot = CreateExplorerItem(CommonResources.CalculatedFields, NoItems, RootTag.CalculatedFields, false, CmdCalculatedFieldsImage, true);
			_fieldsRoot = CreateExplorerItem(CommonResources.Fields, new[] { _boundFieldsRoot, _calculatedFieldsRoot }, RootTag.Fields, false, CmdFieldsImage, true);
			_structureRoot = CreateExplorerItem(CommonResources.ReportTitle, NoItems, RootTag.Structure, false, CmdReportImage, true);
			_structureRoot.AutoExpand = true;
			_settingsRoot = CreateExplorerItem(CommonResources.ReportSettings, NoItems, RootTag.Settings, false, CmdPropertiesImage, true);
			_parametersRoot = CreateExplorerItem(CommonResources.Parameters, NoItems, RootTag.Parameters, false, CmdParametersImage, true);
			// This initial list holds all four roots whatever the visibility flags; the Report
			// setter replaces it using CreateRoots.
			Roots = new[] { _structureRoot, _fieldsRoot, _parametersRoot, _settingsRoot };
		}
		#endregion

		/// <summary>
		/// Setting the item pushes the matching component into the designer selection, so the
		/// designer's property grid follows the tree.
		/// </summary>
		public override ITreeViewItem SelectedItem
		{
			get => _selectedItem;
			set
			{
				if (ReferenceEquals(_selectedItem, value)) { return; }
				_selectedItem = value;
				object errorProviderItem = null;
				if (_selectedItem != null)
				{
					var selectedObject = _selectedItem.Tag;
					// Root nodes carry a RootTag rather than a component, so they are never pushed
					// to the designer.
					if (selectedObject != null && !(selectedObject is RootTag))
					{
						// A bound field node carries a new Field object that is not a site
						// component, so it is kept out of the selection; a calculated field is
						// allowed. For example, a bound node "CustomerID" leaves errorProviderItem
						// null and SetSelectedComponents receives null, while a calculated field
						// node passes its own tag.
						if (!ReflectionUtils.InheritsFrom(selectedObject?.GetType(), typeof(GrapeCity.ActiveReports.Data.Field)) || _calculatedFieldsRoot.Children.Contains(_selectedItem))
						{
							errorProviderItem = selectedObject;
						}
					}
				}
				if (SelectionService != null)
				{
					// The handler is detached while pushing the selection so that
					// ComponentSelectionChanged does not react to this change and feed it back
					// into the tree; it is reattached afterwards.
					SelectionService.SelectionChanged -= new EventHandler(ComponentSelectionChanged);
					// A disposed SectionReport is not pushed, and the designer selection is left
					// unchanged in that case.
					if (!(errorProviderItem is GrapeCity.ActiveReports.SectionReport report && report.IsDisposed))
					{
						SelectionService.SetSelectedComponents(errorProviderItem != null
							? new[] { errorProviderItem }
							: null);
					}
					SelectionService.SelectionChanged += new EventHandler(ComponentSelectionChanged);
				}
				RaiseSelectionChangedEvent();
			}
		}

		/// <summary>
		/// Only the settings root reacts to a double click. It opens the report settings dialog
		/// through IUIService when the site provides one, and otherwise shows it directly.
		/// </summary>
		public override void ProcessDoubleClick(ITreeViewItem item)
		{
			if (_report == null || _report.Site == null)
			{
				return;
			}
			if (item != _settingsRoot)
			{
				return;
			}
			var uIService = _report.Site.GetService(typeof(IUIService)) as IUIService;
			var reportSettingsDlg = new GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.ReportSettingsDlg((GrapeCity.ActiveReports.SectionReport)_report.Component);
			if (uIService == null)
			{
				reportSettingsDlg.ShowDialog();
				return;
			}
			uIService.ShowDialog(reportSettingsDlg);
		}

		public override void ProcessMouseClick(ITreeViewItem item)
		{
		}

		/// <summary>
		/// GetContextMenuItemsFor returns null for nodes that have no actions, and in that case no
		/// menu is shown.
		/// </summary>
		public override void ProcessContextMenu(ITreeViewItem item, Point menuScreenLocation)
		{
			if (_report == null || _report.Site == null)
			{
				return;
			}
			var items = GetContextMenuItemsFor(item);
			if (items == null)
				return;

			var contextMenu = new ContextMenuStrip();
			contextMenu.Items.AddRange(items);
			contextMenu.Show(menuScreenLocation);
		}

		/// <summary>
		/// Keys are compared for equality, so a combination such as Shift+Delete does not match.
		/// Return is routed through ProcessDoubleClick, so it only does something on the settings
		/// root.
		/// </summary>
		public override void ProcessKeyDown(Keys keys)
		{
			if (_report == null || _report.Site == null)
			{
				return;
			}
			if (_selectedItem == null)
			{
				return;
			}
			if (keys == Keys.Delete)
			{
				DeleteItem(_selectedItem);
			}
			if (keys == Keys.Insert)
			{
				InsertItem(_selectedItem);
			}
			if (keys == Keys.Return)
			{
				ProcessDoubleClick(_selectedItem);
			}
		}

		/// <summary>
		/// Offers one menu entry per node kind. The settings root gets Show; the calculated-fields
		/// root, and the parameters root when parameters are enabled, get Add. Controls, parameters
		/// when enabled, and calculated fields get Delete. Every other node, including bound fields
		/// and sections, gets null.
		/// </summary>
		private ToolStripMenuItem[] GetContextMenuItemsFor(ITreeViewItem item)
		{
			if (item == _settingsRoot)
			{
				return new[]
				{
					new ToolStripMenuItem(
						CommonResources.ExplorerTreeViewShow,
						CmdPropertiesImage, (sender, e) => ProcessDoubleClick(item))
				};
			}
			// The && binds tighter than ||, so the Parameters flag only gates the parameters root,
			// not the calculated-fields root.
			if (item == _calculatedFieldsRoot || (item == _parametersRoot && EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters)))
			{
				return new[]
				{
					new ToolStripMenuItem(
						CommonResources.ExplorerTreeViewAdd,
						Images.bAdd_Image,
						(sender, e) => InsertItem(item))
				};
			}
			// Grouped as control OR (parameter AND flag) OR (field AND under the calculated root),
			// so bound fields never get Delete.
			if (ReflectionUtils.InheritsFrom(item.Tag?.GetType(), typeof(GrapeCity.ActiveReports.SectionReportModel.ARControl))
				|| (ReflectionUtils.InheritsFrom(item.Tag?.GetType(), typeof(GrapeCity.ActiveReports.SectionReportModel.Parameter)) && EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters)
				|| ReflectionUtils.InheritsFrom(item.Tag?.GetType(), typeof(GrapeCity.ActiveReports.Data.Field)) && _calculatedFieldsRoot.Children.Contains(item)))
			{
				return new[]
				{
					new ToolStripMenuItem(
						CommonResources.ExplorerTreeViewDelete,
						Images.RemoveItem,
						(sender, e) => DeleteItem(item))
				};
			}

			return null;
		}

		/// <summary>
		/// Produces the payload dropped onto the design surface. A field contributes its Name, read
		/// through ReflectionUtils. A parameter contributes "param:" plus its label, so a parameter
		/// node labelled Year gives "param:Year". Any other tag throws ArgumentException.
		/// </summary>
		public override object GetItemDragnDropValue(ITreeViewItem item)
		{
			var paramNames = new ArrayList();
			if (ReflectionUtils.InheritsFrom(item.Tag?.GetType(), typeof(GrapeCity.ActiveReports.Data.Field)))
			{
				GrapeCity.ActiveReports.Data.Field f = null;
				paramNames.Add(ReflectionUtils.GetPropertyValue<GrapeCity.ActiveReports.Data.Field, string>(item.Tag, _ => f.Name));
			}
			else if (ReflectionUtils.InheritsFrom(item.Tag?.GetType(), typeof(GrapeCity.ActiveReports.SectionReportModel.Parameter)))
			{
				paramNames.Add($"param:{item.Label}");
			}
			else
			{
				throw new ArgumentException(item.Tag?.ToString() + " doesn't support drag'n'drop");
			}

			// The ArrayList of names is wrapped under a fixed custom format string that the drop
			// target must use to read it back.
			return new DataObject("{FCED4213-77BB-42ec-8358-0482CEDDA500}", paramNames);
		}

		public override IServiceProvider ServiceProvider { get; protected set; }

		/// <summary>
		/// Sections are skipped first. The report is changed inside a transaction, and the tree
		/// itself is updated by the ParametersChanged or CalculatedFieldsChanged handler when the
		/// report raises it.
		/// </summary>
		protected void InsertItem(ITreeViewItem parentItem)
		{
			if (ReflectionUtils.InheritsFrom(parentItem.Tag?.GetType(), typeof(GrapeCity.ActiveReports.SectionReportModel.Section)))
				return;
			if (EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters) && parentItem == _parametersRoot)
			{
				// The new parameter is created only when parameters are enabled and the given item
				// is the parameters root itself.
				ExecuteInTransaction(host => _report.CreateParameter(host), "Parameters", CommonResources.AddParameter);
			}

			if (parentItem == _calculatedFieldsRoot)
			{
				ExecuteInTransaction(host => _report.CreateCalculatedField(host), "CalculatedFields", CommonResources.AddFields);
			}
		}

		/// <summary>
		/// The cheap guards come before DeletePrompt, so the user is only asked about items that
		/// can actually be removed. Sections, roots, and parameters while parameters are disabled
		/// are ignored without a prompt.
		/// </summary>
		protected void DeleteItem(ITreeViewItem itemToBeRemoved)
		{
			if (ReflectionUtils.InheritsFrom(itemToBeRemoved.Tag?.GetType(), typeof(GrapeCity.ActiveReports.SectionReportModel.Section)))
				return;
			if (Roots.Contains(itemToBeRemoved))
				return;
			if (ReflectionUtils.InheritsFrom(itemToBeRemoved.Tag?.GetType(), typeof(GrapeCity.ActiveReports.SectionReportModel.Parameter)) &&
				!EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters))
				return;

			if (DeletePrompt.CheckIfUserCancelledDeletion(new[] { itemToBeRemoved.Label }))
				return;

			// Each branch returns after its transaction, so one call removes at most one kind of
			// item.
			if (EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters) && _parametersRoot.Children.Contains(itemToBeRemoved))
			{
				ExecuteInTransaction(
					host => _report.RemoveParameter((IComponent)itemToBeRemoved.Tag, host),
					"Parameters", CommonResources.RemoveParameter);
				return;
			}
			if (_calculatedFieldsRoot.Children.Contains(itemToBeRemoved))
			{
				ExecuteInTransaction(
					host => _report.RemoveCalculatedField((IComponent)itemToBeRemoved.Tag, host),
					"CalculatedFields", CommonResources.DeleteFields);
				return;
			}

			if (ReflectionUtils.InheritsFrom(itemToBeRemoved.Tag?.GetType(), typeof(GrapeCity.ActiveReports.SectionReportModel.ARControl)))
			{
				// A control is removed through the section that owns it; when no section is found,
				// nothing is deleted.
				var section = _report.FindSection((IComponent)itemToBeRemoved.Tag);
				if (section == null)
					return;

				// This transaction is recorded against the section component's Controls property,
				// not against the report.
				ExecuteInTransaction(
					section.Component,
					host =>
					{
						var service =
							host.GetService(typeof(IARDesignerService)) as IARDesignerService;
						// OnLayoutChanging can clear this flag through ref to veto the delete.
						// When it is cleared, the control stays and OnLayoutChanged is not raised.
						var layoutChanging = true;
						service?.OnLayoutChanging(LayoutChangeType.ControlDelete, SelectionType.Control,
							new ArControlWrapper((IComponent)itemToBeRemoved.Tag).Name, null, null, null, null, ref layoutChanging);
						if (!layoutChanging)
							return;
						section.RemoveControl((IComponent)itemToBeRemoved.Tag, host);
						if (SelectionService != null)
							SelectionService.SetSelectedComponents(new object[] { section.Component }, SelectionTypes.Replace);
						service?.OnLayoutChanged(LayoutChangeType.ControlDelete);
					},
					"Controls", CommonResources.DeleteControl);
			}
		}

		/// <summary>
		/// When the report, host or inheritance service is missing, the component counts as not
		/// inherited and stays visible. Otherwise only components whose InheritanceLevel is
		/// NotInherited pass, so inherited sections and controls are left out of the tree.
		/// </summary>
		private bool IsNotInherited(IComponent component)
		{
			if (_report == null || _report.Site == null)
				return true;
			var designerHost = this._report.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (designerHost == null)
				return true;
			var service = designerHost.GetService(typeof(IInheritanceService)) as IInheritanceService;
			if (service == null)
				return true;
			InheritanceAttribute inheritanceAttribute = service.GetInheritanceAttribute(component);
			return inheritanceAttribute.InheritanceLevel == InheritanceLevel.NotInherited;
		}

		private ITreeViewItem WrapControl(ArControlWrapper c, Image controlImage = null)
		{
			// Falls back to the generic control icon when the toolbox resolver has no image for
			// the type.
			if (controlImage == null)
				controlImage = CmdControlImage;
			return CreateExplorerItem(c.Name, NoItems, c.Component, false, controlImage, true);
		}

		private IEnumerable<ITreeViewItem> WrapControls(IList<ArControlWrapper> controls)
		{
			// Returning early for an empty list avoids querying the toolbox service for sections
			// that have no controls.
			if (controls.Count == 0)
			{
				return Enumerable.Empty<ITreeViewItem>();
			}
			var imageFor = GetTypeImageResolver();
			// The result is lazy; callers materialise it with ToArray or ToList so that the nodes
			// are built once.
			return controls.Where(c => IsNotInherited(c.Component)).Select(c => WrapControl(c, imageFor(c.Component.GetType())));
		}

		/// <summary>
		/// Returns null when there is no host or toolbox service, or when GetToolboxItems throws
		/// NotImplementedException; the caller then uses a resolver that always yields null.
		/// </summary>
		private static IEnumerable<ToolboxItem> TryGetToolboxItems(IDesignerHost host)
		{
			var toolboxService = host?.GetService(typeof(IToolboxService)) as IToolboxService;
			if (toolboxService == null)
				return null;
			try
			{
				return toolboxService.GetToolboxItems().Cast<ToolboxItem>();
			}
			catch (NotImplementedException)
			{
				return null;
			}
		}

		/// <summary>
		/// Builds a map from type full name to toolbox bitmap. Only items whose type name starts
		/// with the SectionReportModel namespace and whose assembly major and minor numbers equal
		/// this assembly's are kept. They are ordered by descending version, and the first bitmap
		/// seen for a type name wins.
		/// </summary>
		private Func<Type, Image> GetTypeImageResolver()
		{
			var toolboxItems = TryGetToolboxItems(DesignerHost);

			if (toolboxItems == null)
				return _ => null;

			var item = toolboxItems
				.Where(candidate => candidate.TypeName.StartsWith("GrapeCity.ActiveReports.SectionReportModel")
					&& candidate.AssemblyName?.Version?.Major == MajorVersion
					&& candidate.AssemblyName?.Version.Minor == MinorVersion)
				.OrderByDescending(candidate => candidate.AssemblyName.Version);

			var typeImages = new Dictionary<string, Bitmap>();

			// For example, if the same control type appears at builds x.y.1 and x.y.3, the x.y.3
			// item comes first, so its bitmap is stored and the later one is skipped by
			// ContainsKey.
			foreach (var toolboxItem in item)
			{
				if (!typeImages.ContainsKey(toolboxItem.TypeName))
					typeImages.Add(toolboxItem.TypeName, toolboxItem.Bitmap?.MakeTransparentCopy(Color.Magenta));
			}
			return (type) => typeImages.TryGetValue(type.FullName, out var img) ? img : null;
		}

		/// <summary>
		/// Page header and page footer sections get their own icons; every other section type uses
		/// the detail icon.
		/// </summary>
		private ITreeViewItem WrapSection(SectionAdapter section)
		{
			if (section.Type == GrapeCity.ActiveReports.Document.Section.SectionType.PageHeader)
			{
				return CreateExplorerItem(section.Name, WrapControls(section.Controls).ToArray(), section.Component, false, CmdPageHeaderImage, true);
			}

			if (section.Type == GrapeCity.ActiveReports.Document.Section.SectionType.PageFooter)
			{
				return CreateExplorerItem(section.Name, WrapControls(section.Controls).ToArray(), section.Component, false, CmdPageFooterImage, true);
			}

			return CreateExplorerItem(section.Name, WrapControls(section.Controls).ToArray(), section.Component, false, CmdDetailImage, true);
		}

		/// <summary>
		/// A null section list gives an empty array, and inherited sections are filtered out by
		/// IsNotInherited.
		/// </summary>
		private IEnumerable<ITreeViewItem> WrapSections(IList<SectionAdapter> sections)
		{
			if (sections == null)
			{
				return new ITreeViewItem[] { };
			}

			return sections.Where(s => IsNotInherited(s.Component)).Select(section => WrapSection(section));
		}

		private ITreeViewItem WrapField(FieldWrapper field, bool isCalculated)
		{
			return CreateExplorerItem(field.Name, NoItems, field.Component, true, isCalculated ? CmdCalculatedFieldImage : CmdBoundFieldImage, true);
		}

		private IEnumerable<ITreeViewItem> WrapFields(IList<FieldWrapper> fields, bool isCalculated)
		{
			if (fields == null)
			{
				return new ITreeViewItem[] { };
			}

			return fields.Select(field => WrapField(field, isCalculated));
		}

		private ITreeViewItem WrapParameter(ParameterWrapper2 parameter)
		{
			return CreateExplorerItem(parameter.Key, NoItems, parameter.Component, true, CmdParameterImage, true);
		}

		/// <summary>
		/// Parameters whose QueryCreated flag is true are not shown as nodes.
		/// </summary>
		private IEnumerable<ITreeViewItem> WrapParameters(IList<ParameterWrapper2> parameters)
		{
			return parameters.Where(p => p.QueryCreated == false).Select(parameter => WrapParameter(parameter));
		}

		/// <summary>
		/// The order matters here. The old report's handlers are detached before _report changes,
		/// and queued update actions are dropped so that none of them runs against the new report.
		/// </summary>
		public SectionReportComponent Report
		{
			get => _report;
			set
			{
				if (_report != null)
				{
					UnsubscribeFromReportChanges(_report);
					UnsubscribeFromDesignerHostEvents();
				}
				ClearUpdateActionsQueue();
				_report = value;
				// The structure root's tag is the report component itself, so selecting that node
				// pushes the report into the designer selection.
				_structureRoot.Tag = (value != null) ? value.Component : null;
				if (_report == null)
				{
					Roots = NoItems;
				}
				else
				{
					Roots = CreateRoots().ToArray();
					// Subscribing after Roots is built lets the immediate
					// ComponentSelectionChanged call find nodes in the new tree.
					SubscribeToReportChanges(_report);
					SubscribeToDesignerHostEvents();
					if (SelectionService != null)
					{
						// The field is assigned directly rather than through SelectedItem, so this
						// restore does not push the selection back to the designer.
						_selectedItem = FindElementByTag(SelectionService.PrimarySelection);
					}
				}
				Refresh();
			}
		}

		/// <summary>
		/// This is an iterator, so the children are rebuilt only when the caller enumerates it.
		/// With contents hidden it yields nothing. Otherwise structure comes first, then fields,
		/// parameters and settings, each gated by VisibleNodes, and settings additionally requires
		/// the component to be a SectionReport.
		/// </summary>
		private IEnumerable<ITreeViewItem> CreateRoots()
		{
			if (!ContentsVisible)
				yield break;

			_structureRoot.Children = WrapSections(_report.Sections).ToArray();
			yield return _structureRoot;

			if (VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields))
			{
				_fieldsRoot.Children = new[] { _boundFieldsRoot, _calculatedFieldsRoot };
				// Each enumeration starts a fresh background load of bound fields.
				OnBoundedFieldsModified();
				_calculatedFieldsRoot.Children = WrapFields(_report.CalculatedFields, true).ToArray();
				yield return _fieldsRoot;
			}

			if (VisibleNodes.HasFlag(ReportExplorerNodes.Parameters))
			{
				_parametersRoot.Children = WrapParameters(_report.Parameters).ToArray();
				yield return _parametersRoot;
			}
			if (VisibleNodes.HasFlag(ReportExplorerNodes.Settings) && _report.Component is GrapeCity.ActiveReports.SectionReport)
				yield return _settingsRoot;
		}

		/// <summary>
		/// Finds the node whose tag is the renamed component anywhere in the tree and relabels it;
		/// renames of components that have no node are ignored.
		/// </summary>
		private void OnComponentChangeServiceComponentRename(object sender, ComponentRenameEventArgs e)
		{
			var item = BreadthFirstFind(Roots, e.Component);
			if (item != null)
				item.Label = e.NewName;
		}

		private void SubscribeToReportChanges(SectionReportComponent report)
		{
			// This checks _report rather than the parameter; the Report setter assigns _report
			// before calling here.
			if (_report == null)
				return;
			report.DataSourceChanged += OnReportDataSourceChanged;
			report.CalculatedFieldsChanged += OnCalculatedFieldsModified;
			report.ParametersChanged += OnParametersModified;
			report.SectionAdded += OnReportSectionAdded;
			report.SectionRemoved += OnReportSectionRemoved;
			report.ControlAdded += OnSectionControlAdded;
			report.ControlRemoved += OnSectionControlRemoved;
			if (report.Site != null)
			{
				SelectionService = report.Site.GetService(typeof(ISelectionService)) as ISelectionService;
				if (SelectionService != null)
				{
					SelectionService.SelectionChanged += new EventHandler(ComponentSelectionChanged);
					// Invoked once immediately so the tree's selection matches whatever the
					// designer already has selected.
					ComponentSelectionChanged(this, EventArgs.Empty);
				}
				_componentChangeService = (report.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService);
				if (_componentChangeService != null)
					_componentChangeService.ComponentRename += new ComponentRenameEventHandler(OnComponentChangeServiceComponentRename);
			}
		}

		/// <summary>
		/// Also releases the change and selection services, so SelectionService is null until the
		/// next subscription.
		/// </summary>
		private void UnsubscribeFromReportChanges(SectionReportComponent report)
		{
			if (report == null)
				return;
			report.DataSourceChanged -= OnReportDataSourceChanged;
			report.CalculatedFieldsChanged -= OnCalculatedFieldsModified;
			report.ParametersChanged -= OnParametersModified;
			report.SectionAdded -= OnReportSectionAdded;
			report.SectionRemoved -= OnReportSectionRemoved;
			report.ControlAdded -= OnSectionControlAdded;
			report.ControlRemoved -= OnSectionControlRemoved;
			if (_componentChangeService != null)
			{
				_componentChangeService.ComponentRename -= OnComponentChangeServiceComponentRename;
				_componentChangeService = null;
			}
			if (SelectionService != null)
			{
				SelectionService.SelectionChanged -= new EventHandler(ComponentSelectionChanged);
				SelectionService = null;
			}
		}

		/// <summary>
		/// After rebuilding the children, the last calculated field is selected, so a field that
		/// was just added at the end becomes the designer selection.
		/// </summary>
		private void OnCalculatedFieldsModified(object sender, EventArgs e)
		{
			_calculatedFieldsRoot.Children = WrapFields(_report.CalculatedFields, true).ToList().AsReadOnly();
			ITreeViewItem item = _calculatedFieldsRoot.Children.LastOrDefault();
			if (item != null && ContentsVisible && SelectionService != null && VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields))
				SelectionService.SetSelectedComponents(new[] { item.Tag });
		}

		private void OnReportDataSourceChanged(object sender, EventArgs e)
		{
			OnBoundedFieldsModified();
		}

		/// <summary>
		/// Runs in three phases. Under the lock, it validates the current loader and reports an
		/// exception in the label. Outside the lock, it builds the XML node tree. Under the lock
		/// again, it publishes the tree only if the loader was not aborted meanwhile.
		/// </summary>
		private void OnXmlFieldsReady(object sender, EventArgs e)
		{
			XmlFieldTree headers = null;
			List<ITreeViewItem> fieldItems;
			ExplorerNode xmlRoot;
			Dictionary<string, ExplorerNode> lookup;

			lock (_boundFieldsRoot)
			{

				// The loading label is reset before any early return, so an aborted or failed load
				// no longer shows as loading.
				_boundFieldsRoot.Label = CommonResources.BoundFields;
				if (_asyncFieldInfo == null || _asyncFieldInfo.IsAborted)
					return;
				if (_asyncFieldInfo.HasException())
				{
					_boundFieldsRoot.Children = NoItems;

					var ex = _asyncFieldInfo.GetException();
					_boundFieldsRoot.Label = string.Format(CommonResources.BoundFieldsError, ex.Message);
					return;
				}
				var resultInfo = _asyncFieldInfo as XmlDataSetLoader;
				if (resultInfo == null || _report == null)
				{
					_boundFieldsRoot.Children = NoItems;
					return;
				}
				headers = resultInfo.XmlTreeBuilder;
				if (headers == null)
				{
					_boundFieldsRoot.Children = NoItems;
					return;
				}
			}

			fieldItems = new List<ITreeViewItem>();
			xmlRoot = CreateExplorerItem(CommonResources.ReportExplorerXmlDocument, fieldItems, null, false, CmdXmlDocumentImage, true);
			lookup = new Dictionary<string, ExplorerNode>();
			// Nodes are attached through a lookup keyed by each item's full path. A child is
			// nested only if its parent appeared earlier in Items; otherwise the child is added at
			// the top level and shown with the node icon.
			foreach (var item in headers.Items)
			{
				// Each node's tag is a new Field named by the item's path relative to the tree,
				// and that name is what drag and drop emits.
				var field = CreateExplorerItem(item.Name, new List<ITreeViewItem>(), new GrapeCity.ActiveReports.Data.Field() { Name = headers.GetRelativePath(item) },
					true, item.IsAttribute && !item.IsIterator ? CmdXmlAttributeImage : CmdXmlNodeImage, true);
				var parentKey = item.Parent?.GetFullPath();
				if (parentKey != null && lookup.ContainsKey(parentKey))
				{
					((IList)lookup[parentKey].Children).Add(field);
				}
				else
				{
					fieldItems.Add(field);
					field.Image = CmdXmlNodeImage;
				}

				// Iterator items always get the arrow icon, overriding the attribute or node icon
				// chosen above.
				if (item.IsIterator)
				{
					field.Image = CmdXmlArrowImage;
				}

				lookup[item.GetFullPath()] = field;
			}

			lock (_boundFieldsRoot)
			{
				if (!_asyncFieldInfo.IsAborted)
					_boundFieldsRoot.Children = new[] { xmlRoot };
			}
		}

		/// <summary>
		/// Same locking pattern as the XML handler, but the headers become a flat list of field
		/// nodes directly under _boundFieldsRoot.
		/// </summary>
		private void OnJsonFieldsReady(object sender, EventArgs e)
		{
			List<string> headers = null;

			lock (_boundFieldsRoot)
			{
				_boundFieldsRoot.Label = CommonResources.BoundFields;
				if (_asyncFieldInfo == null || _asyncFieldInfo.IsAborted)
					return;
				if (_asyncFieldInfo.HasException())
				{
					_boundFieldsRoot.Children = NoItems;

					var ex = _asyncFieldInfo.GetException();
					_boundFieldsRoot.Label = string.Format(CommonResources.BoundFieldsError, ex.Message);
					return;
				}
				var resultInfo = _asyncFieldInfo as JsonSchemaLoader;
				if (resultInfo == null || _report == null)
				{
					_boundFieldsRoot.Children = NoItems;
					return;
				}
				headers = resultInfo.Header;
				if (headers == null)
				{
					_boundFieldsRoot.Children = NoItems;
					return;
				}
			}

			var fieldItems = new List<ITreeViewItem>();
			foreach (var item in headers)
			{
				var field = CreateExplorerItem(item, new List<ITreeViewItem>(), new GrapeCity.ActiveReports.Data.Field() { Name = item },
					true, CmdBoundFieldImage, true);
				fieldItems.Add(field);
			}

			lock (_boundFieldsRoot)
			{
				if (!_asyncFieldInfo.IsAborted)
					_boundFieldsRoot.Children = fieldItems;
			}
		}

		/// <summary>
		/// Same locking pattern again; the CSV header names are placed under a single parent node,
		/// which is then the only child of _boundFieldsRoot.
		/// </summary>
		private void OnCsvFieldsReady(object sender, EventArgs e)
		{
			List<string> headers = null;

			lock (_boundFieldsRoot)
			{
				_boundFieldsRoot.Label = CommonResources.BoundFields;
				if (_asyncFieldInfo == null || _asyncFieldInfo.IsAborted)
					return;
				if (_asyncFieldInfo.HasException())
				{
					_boundFieldsRoot.Children = NoItems;

					var ex = _asyncFieldInfo.GetException();
					_boundFieldsRoot.Label = string.Format(CommonResources.BoundFieldsError, ex.Message);
					return;
				}
				var resultInfo = _asyncFieldInfo as CsvSchemaLoader;
				if (resultInfo == null || _report == null)
				{
					_boundFieldsRoot.Children = NoItems;
					return;
				}
				headers = resultInfo.Header;
				if (headers == null)
				{
					_boundFieldsRoot.Children = NoItems;
					return;
				}
			}

			var fieldItems = new List<ITreeViewItem>();
			var parent = CreateExplorerItem(CommonResources.ReportExplorerXmlDocument, fieldItems, null, false, CmdFieldsImage, true);
			foreach (var item in headers)
			{
				var field = CreateExplorerItem(item, new List<ITreeViewItem>(), new GrapeCity.ActiveReports.Data.Field() { Name = item },
					true, CmdBoundFieldImage, true);
				fieldItems.Add(field);
			}

			lock (_boundFieldsRoot)
			{
				if (!_asyncFieldInfo.IsAborted)
					_boundFieldsRoot.Children = new[] { parent };
			}
		}

		/// <summary>
		/// While a transaction is running, the change is queued as a full rebuild of that section's
		/// controls, keyed by the section name, and it runs when the transaction closes.
		/// </summary>
		private void OnSectionControlRemoved(object sender, IndexEventArgs e)
		{
			var section = (SectionAdapter)sender;

			if (IsTransactionRunning)
			{
				EnqueueUpdateAction(section.Name, () =>
				{
					var element = BreadthFirstFind(_structureRoot.Children, section.Component);
					if (element != null)
						element.Children = WrapControls(section.Controls).ToList().AsReadOnly();
				});
				return;
			}
			var item = BreadthFirstFind(_structureRoot.Children, section.Component);
			if (item == null)
				return;
			// Outside a transaction, only the child at the event index is dropped; for example,
			// children [A, B, C] with Index 1 become [A, C].
			var children = new List<ITreeViewItem>(item.Children);
			item.Children = children.Where(child => children.IndexOf(child) != e.Index).ToList().AsReadOnly();
		}

		/// <summary>
		/// Unlike removal, an added control always rebuilds the section's whole child list from
		/// section.Controls.
		/// </summary>
		private void OnSectionControlAdded(object sender, IndexEventArgs e)
		{
			var section = (SectionAdapter)sender;

			if (IsTransactionRunning)
			{
				EnqueueUpdateAction(section.Name, () =>
				{
					var element = BreadthFirstFind(_structureRoot.Children, section.Component);
					if (element != null)
						element.Children = WrapControls(section.Controls).ToList().AsReadOnly();
				});
				return;
			}
			var item = BreadthFirstFind(_structureRoot.Children, section.Component);
			if (item != null)
				item.Children = WrapControls(section.Controls).ToList().AsReadOnly();
		}

		/// <summary>
		/// Outside a transaction, the node whose tag is the section component at the event index is
		/// filtered out by reference; during a transaction, all section nodes are rebuilt later
		/// instead.
		/// </summary>
		private void OnReportSectionRemoved(object sender, IndexEventArgs e)
		{
			if (IsTransactionRunning)
			{
				EnqueueUpdateAction(string.Empty, () =>
				{
					_structureRoot.Children = WrapSections(_report.Sections).ToList().AsReadOnly();
				});
				return;
			}
			var section = _report.Sections[e.Index];
			var removedSectionItem = BreadthFirstFind(_structureRoot.Children, section.Component);
			_structureRoot.Children = _structureRoot.Children.Where(child => !ReferenceEquals(child, removedSectionItem)).ToList().AsReadOnly();
		}

		private void OnReportSectionAdded(object sender, IndexEventArgs e)
		{
			// The same rebuild serves both the immediate path and the queued path.
			void action()
			{
				_structureRoot.Children = WrapSections(_report.Sections).ToList().AsReadOnly();
			}

			if (IsTransactionRunning)
			{
				EnqueueUpdateAction(string.Empty, action);
				return;
			}

			action();
		}

		/// <summary>
		/// Like the calculated-field handler, this selects the last parameter node after
		/// rebuilding, so a parameter that was just added becomes the designer selection.
		/// </summary>
		private void OnParametersModified(object sender, EventArgs e)
		{
			_parametersRoot.Children = WrapParameters(_report.Parameters).ToArray();
			ITreeViewItem item = _parametersRoot.Children.LastOrDefault();
			if (item != null && ContentsVisible && SelectionService != null && VisibleNodes.HasFlag(ReportExplorerNodes.Parameters)) // Parameters
				SelectionService.SetSelectedComponents(new[] { item.Tag });
		}

		/// <summary>
		/// Clears the bound-field nodes, shows the loading label, and starts a loader chosen by the
		/// data source's type Name (a simple-name comparison). CSV, XML and JSON sources get their
		/// own schema loaders; anything else, including a null DataSource, uses DbFieldInfo.
		/// </summary>
		private void OnBoundedFieldsModified()
		{
			FOR_TESTS_ONLY_DataSetWrappingCount++;
			lock (_boundFieldsRoot)
			{
				_boundFieldsRoot.Children = NoItems;
				_boundFieldsRoot.Label = CommonResources.BoundFieldsLoading;
			}
			if (_report.DataSource?.GetType().Name == typeof(CsvDataSource).Name)
			{
				// Replacing _asyncFieldInfo means the ready handlers, which read this field, see
				// the newest loader's abort state and result.
				_asyncFieldInfo = new CsvSchemaLoader(_report.DataSource, _report.ResourceLocator, _owner);
				_asyncFieldInfo.ResultReady += OnCsvFieldsReady;
			}
			else if (_report.DataSource?.GetType().Name == typeof(XMLDataSource).Name)
			{
				_asyncFieldInfo = new XmlDataSetLoader(_report.DataSource, _report.ResourceLocator, _owner);
				_asyncFieldInfo.ResultReady += OnXmlFieldsReady;
			}
			else if (_report.DataSource?.GetType().Name == typeof(JsonDataSource).Name)
			{
				_asyncFieldInfo = new JsonSchemaLoader(_report.DataSource, _report.ResourceLocator, _owner);
				_asyncFieldInfo.ResultReady += OnJsonFieldsReady;
			}
			else
			{
				_asyncFieldInfo = new DbFieldInfo(_report, _owner);
				_asyncFieldInfo.ResultReady += OnDbFieldsReady;
			}
			// The ResultReady handler is attached before GrabFields so that it cannot miss the
			// result.
			_asyncFieldGrabber.GrabFields(_asyncFieldInfo);
		}

		/// <summary>
		/// Detaches itself from the sender first, so each DbFieldInfo delivers to this handler only
		/// once.
		/// </summary>
		private void OnDbFieldsReady(object sender, EventArgs e)
		{
			((BackgroundTaskBase)sender).ResultReady -= OnDbFieldsReady;
			if (_report == null || _isDisposed)
				return;

			IList<FieldWrapper> fields = null;

			lock (_boundFieldsRoot)
			{
				// Duplicate names, whether reported by the report or found among the loaded
				// fields, only change the label; the children stay as OnBoundedFieldsModified
				// cleared them. For example, fields ID, Name, ID produce the duplicates text "ID".
				if (_report.DuplicateFieldNames.Count > 0)
				{
					var duplicates = string.Join(", ", _report.DuplicateFieldNames);
					_boundFieldsRoot.Label = string.Format(CommonResources.DuplicatedFieldsError, duplicates);
					return;
				}
				else if (sender is DbFieldInfo result && result.Fields != null && result.Fields.Count > 0)
				{
					var _duplicateFields = result.Fields.GroupBy(f => f.Name).Where(g => g.Count() > 1).Select(d => d.Key).ToList();
					if (_duplicateFields.Count > 0)
					{
						var duplicates = string.Join(", ", _duplicateFields);
						_boundFieldsRoot.Label = string.Format(CommonResources.DuplicatedFieldsError, duplicates);
						return;
					}
				}

				_boundFieldsRoot.Label = CommonResources.BoundFields;
				if (_asyncFieldInfo == null || _asyncFieldInfo.IsAborted)
					return;
				if (_asyncFieldInfo.HasException())
				{
					_boundFieldsRoot.Children = NoItems;

					var ex = _asyncFieldInfo.GetException();
					_boundFieldsRoot.Label = string.Format(CommonResources.BoundFieldsError, ex.Message);
					return;
				}

				// When the current loader is not a DbFieldInfo, because a newer loader of another
				// kind replaced it, the bound fields stay empty.
				if (!(_asyncFieldInfo is DbFieldInfo resultInfo) || _report == null)
				{
					_boundFieldsRoot.Children = NoItems;
					return;
				}
				fields = resultInfo.Fields;
				if (fields == null)
				{
					_boundFieldsRoot.Children = NoItems;
					return;
				}
			}

			IEnumerable<ITreeViewItem> boundFields = NoItems;

			try
			{
				// Wrapping is materialised here so that data errors surface inside this try.
				// Report data and invalid operation errors leave the list as NoItems with no
				// message; argument and database errors put their message into the label.
				boundFields = this.WrapFields(fields, false).ToList().AsReadOnly();
			}
			catch (GrapeCity.ActiveReports.ReportDataException)
			{
			}
			catch (InvalidOperationException)
			{
			}
			catch (ArgumentException exception)
			{
				lock (_boundFieldsRoot)
				{
					_boundFieldsRoot.Label = string.Format(CommonResources.BoundFieldsError, exception.Message);
				}
			}
			catch (DbException exception)
			{
				lock (_boundFieldsRoot)
				{
					_boundFieldsRoot.Label = string.Format(CommonResources.BoundFieldsError, exception.Message);
				}
			}
			lock (_boundFieldsRoot)
			{
				// The nodes are published only if the current loader was not aborted while
				// wrapping ran outside the lock.
				if (!_asyncFieldInfo.IsAborted)
					_boundFieldsRoot.Children = boundFields ?? NoItems;
			}

			FOR_TEST_ONLY_AsyncDbFieldsReadySignal.Set();
		}

		/// <summary>
		/// Raises the event first and then rebuilds every root, which also restarts the bound-field
		/// load through CreateRoots.
		/// </summary>
		protected override void OnContentsVisibilityChanged()
		{
			RaiseContentsVisibleChangedEvent();
			if (_report == null)
				Roots = NoItems;
			else
				Roots = CreateRoots().ToArray();
			Refresh();
		}

		protected override void OnNodesVisibilityChanged()
		{
			if (!ContentsVisible)
				return;

			// The three optional roots are removed by tag and then reinserted according to
			// VisibleNodes. Their existing children are reused without being rebuilt.
			Roots = Roots.Where(root => !RootTag.Parameters.Equals(root.Tag)).ToArray();
			Roots = Roots.Where(root => !RootTag.Fields.Equals(root.Tag)).ToArray();
			Roots = Roots.Where(root => !RootTag.Settings.Equals(root.Tag)).ToArray();

			if ((VisibleNodes.HasFlag(ReportExplorerNodes.Parameters)))
				Roots = Roots.InsertOrAppend(_parametersRoot, 2).ToArray();
			if ((VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields)))
				Roots = Roots.InsertOrAppend(_fieldsRoot, 2).ToArray();
			if ((VisibleNodes.HasFlag(ReportExplorerNodes.Settings)))
				Roots = Roots.InsertOrAppend(_settingsRoot, 2).ToArray();

			Refresh();
		}

		private GrapeCity.ActiveReports.Design.Designer _reportDesigner;

		/// <summary>
		/// The old designer's events and old host's events are dropped before switching. The host
		/// subscription is attached again last, because DesignerHost is derived from the new
		/// report's site.
		/// </summary>
		public override Designer ReportDesigner
		{
			get => _reportDesigner;

			set
			{
				if (_reportDesigner == value)
					return;

				UnsubscribeFromDesignerEvents();
				UnsubscribeFromDesignerHostEvents();

				_reportDesigner = value;

				SubscribeToDesignerEvents();

				// A new SectionReportComponent wrapper is created around the designer's report,
				// and the Report setter then rebuilds the tree.
				Report = _reportDesigner?.ARReport != null ? new SectionReportComponent(_reportDesigner.ARReport) : null;

				SubscribeToDesignerHostEvents();
			}
		}

		private void UnsubscribeFromDesignerHostEvents()
		{
			if (DesignerHost != null)
			{
				DesignerHost.TransactionClosed -= new DesignerTransactionCloseEventHandler(OnTransactionClosed);
			}
		}

		/// <summary>
		/// Removing the handler before adding it keeps it attached once, even though both the
		/// Report setter and the ReportDesigner setter call this.
		/// </summary>
		private void SubscribeToDesignerHostEvents()
		{
			if (DesignerHost != null)
			{
				DesignerHost.TransactionClosed -= new DesignerTransactionCloseEventHandler(OnTransactionClosed);
				DesignerHost.TransactionClosed += new DesignerTransactionCloseEventHandler(OnTransactionClosed);
			}
		}

		private void SubscribeToDesignerEvents()
		{
			if (_reportDesigner == null)
				return;

			_reportDesigner.DesignerHostUnload += OnDesignerHostUnload;
			_reportDesigner.LayoutChanged += OnReportDesignerLayoutChanged;

			if (_reportDesigner.DesignerHost == null || _reportDesigner.ARReport == null)
				return;

			_ = (GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner)_reportDesigner.DesignerHost.GetDesigner(_reportDesigner.ARReport);
		}

		private void UnsubscribeFromDesignerEvents()
		{
			if (_reportDesigner == null)
				return;

			_reportDesigner.LayoutChanged -= OnReportDesignerLayoutChanged;

			_reportDesigner.DesignerHostUnload -= OnDesignerHostUnload;

			var host = _reportDesigner.DesignerHost;
			if (host == null)
				return;

			var report = _reportDesigner.ARReport;
			if (report != null)
			{
				_ = (GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner)host.GetDesigner(report);
			}
		}

		/// <summary>
		/// Runs the update actions queued by the section and control handlers while the transaction
		/// was open.
		/// </summary>
		private void OnTransactionClosed(object sender, DesignerTransactionCloseEventArgs e)
		{
			FlushActions();
		}

		/// <summary>
		/// Clearing Report detaches every report handler and empties the roots.
		/// </summary>
		private void OnDesignerHostUnload(object sender, EventArgs e)
		{
			this.Report = null;
		}

		/// <summary>
		/// Inserting or deleting a section replaces the report wrapper, so the whole tree is
		/// rebuilt, and the designer events are detached around that rebuild.
		/// </summary>
		private void OnReportDesignerLayoutChanged(object sender, LayoutChangedArgs e)
		{
			switch (e.Type)
			{
				case LayoutChangeType.SectionInsert:
				case LayoutChangeType.SectionDelete:
					{
						UnsubscribeFromDesignerEvents();

						Report = ReportDesigner?.ARReport != null ? new SectionReportComponent(ReportDesigner.ARReport) : null;

						SubscribeToDesignerEvents();

						break;
					}
			}
		}

		/// <summary>
		/// Uses the report component's site container as the host, and falls back to the base host
		/// when there is no report or the report has no site.
		/// </summary>
		protected override IDesignerHost DesignerHost
		{
			get
			{
				var component = _report?.Component;
				if (component == null || component.Site == null)
					return base.DesignerHost;
				return (IDesignerHost)component.Site.Container;
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Calling it again does nothing; after the first call, late database field results are
		/// ignored.
		/// </summary>
		public override void Dispose()
		{
			if (_isDisposed)
				return;

			UnsubscribeFromDesignerEvents();
			if (_report != null)
				UnsubscribeFromReportChanges(_report);
			_isDisposed = true;
		}
		#endregion

		#region Data Changing
		/// <summary>
		/// Records the change against the report component itself.
		/// </summary>
		private void ExecuteInTransaction(Action<IDesignerHost> action, string propertyName, string actionDescription)
		{
			ExecuteInTransaction(_report.Component, action, propertyName, actionDescription);
		}

		/// <summary>
		/// Does nothing when the component is null or its site lacks a designer host or change
		/// service. Otherwise it raises OnComponentChanging for the named property, runs the action
		/// with the host, raises OnComponentChanged and commits, so the change is a single undoable
		/// unit.
		/// </summary>
		private static void ExecuteInTransaction(IComponent component, Action<IDesignerHost> action, string propertyName, string actionDescription)
		{
			if (component == null)
				return;
			if (!(component.Site.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost))
				return;
			IComponentChangeService service = designerHost.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (service == null)
				return;
			// If the action throws, Commit is skipped and disposing the transaction cancels it.
			using (DesignerTransaction designerTransaction
				   = designerHost.CreateTransaction(actionDescription))
			{
				// The property name picks the descriptor reported with the change; an unknown name
				// gives a null descriptor.
				var property = TypeDescriptor.GetProperties(component)[propertyName];
				service.OnComponentChanging(component, property);
				action(designerHost);
				service.OnComponentChanged(component, property, null, null);
				designerTransaction.Commit();
			}
		}
		#endregion

		#region Private data

		/// <summary>
		/// Tags stored on the fixed root nodes. SelectedItem relies on them being a RootTag to keep
		/// roots out of the designer selection, and OnNodesVisibilityChanged uses them to find the
		/// optional roots.
		/// </summary>
		protected enum RootTag
		{
			Structure,
			Fields,
			Parameters,
			Settings,
			BoundFields,
			CalculatedFields,
		}


		private static Bitmap cmdReportImage = Images.CmdReport;

		private static Bitmap cmdSection = Images.CmdSection;

		private static Bitmap cmdControl = Images.CmdControl;

		private static Bitmap cmdFields = Images.CmdFields;

		private static Bitmap cmdBoundFields = Images.CmdBoundFields;

		private static Bitmap cmdParameters = Images.CmdParameters;

		private static Bitmap cmdParameter = Images.CmdParameter;

		private static Bitmap cmdProperties = Images.CmdProperties;

		private static Bitmap cmdXmlDocument = Images.CmdXmlDocument;

		private static Bitmap cmdXmlAttribute = Images.CmdXmlAttribute;

		private static Bitmap cmdXmlNode = Images.CmdXmlNode;

		private static Bitmap cmdXmlArrow = Images.CmdXmlArrow;


		/// <summary>
		/// Together with MinorVersion, used by GetTypeImageResolver to keep only toolbox items
		/// whose major and minor version match this assembly.
		/// </summary>
		private static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;

		private static int MinorVersion = Assembly.GetExecutingAssembly().GetName().Version.Minor;

		#endregion

		#region For tests

		internal ITreeViewItem FOR_TEST_ONLY_BoundFieldsRoot => _boundFieldsRoot;

		internal ITreeViewItem FOR_TEST_ONLY_CalculatedFieldsRoot => _calculatedFieldsRoot;

		internal ITreeViewItem FOR_TEST_ONLY_StructureRoot => _structureRoot;

		internal ITreeViewItem FOR_TEST_ONLY_FieldsRoot => _fieldsRoot;

		internal ITreeViewItem FOR_TEST_ONLY_ParameterRoot => _parametersRoot;

		internal ITreeViewItem FOR_TEST_ONLY_SettingsRoot => _settingsRoot;

		/// <summary>
		/// Incremented on every OnBoundedFieldsModified call, that is, once per bound-field load
		/// started.
		/// </summary>
		public int FOR_TESTS_ONLY_DataSetWrappingCount;

		#endregion
	}
}
