/*
 * Maintains the tree model behind a report explorer for a section report. The tree has a structure
 * root (sections and their controls), a fields root (bound and calculated fields), a parameters
 * root and a settings root. Assigning ReportDesigner or Report detaches the old event handlers,
 * rebuilds the roots and subscribes to report, selection, rename and transaction events. Report
 * events rebuild the affected children. While a designer transaction is open, those rebuilds are
 * queued and then flushed when the transaction closes. Bound fields load asynchronously:
 * OnBoundedFieldsModified shows a loading label and starts a task chosen by data source type, and
 * OnFieldsReady fills the children under a lock on the bound fields root. Insertions and deletions
 * run through ExecuteInTransaction, which raises component change notifications inside a designer
 * transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.CredentialsHelper;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.ReportExplorer.ARFields;
using GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using FieldInfo = GrapeCity.ActiveReports.Design.ReportExplorer.ARFields.FieldInfo;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    using ParameterWrapper = GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper.ParameterWrapper;
	/// <summary>
	/// The six root items are created once in the constructor and reused. Roots only decides which
	/// of them are shown and in what order, while their Children are replaced as the report
	/// changes.
	/// </summary>
	internal class ArExplorerModel : ExplorerModelBase
	{
		/// <summary>
		/// Derived classes can override these image properties to substitute icons. The defaults
		/// are the bitmaps loaded by InitImages at the DPI-scaled size. Fields, bound fields and
		/// single bound fields all share one image.
		/// </summary>
		protected virtual Image CmdReportImage => cmdReportImage;
		protected virtual Image CmdDetailImage => cmdSectionDetail;
		protected virtual Image CmdPageHeaderImage => cmdSectionHeader;
		protected virtual Image CmdPageFooterImage => cmdSectionFooter;
		protected virtual Image CmdControlImage => cmdControl;
		protected virtual Image CmdFieldsImage => cmdFields;
		protected virtual Image CmdBoundFieldsImage => cmdFields;
		protected virtual Image CmdCalculatedFieldsImage => cmdCalculatedFields;
		protected virtual Image CmdBoundFieldImage => cmdFields;
		protected virtual Image CmdCalculatedFieldImage => cmdCalculatedFields;
		protected virtual Image CmdParametersImage => cmdParameters;
		protected virtual Image CmdPropertiesImage => cmdProperties;
		protected virtual Image CmdXmlAttributeImage => cmdXmlAttribute;
		protected virtual Image CmdXmlNodeImage => cmdXmlNode;
		protected virtual Image CmdXmlArrowImage => cmdXmlArrow;
		private Image cmdReportImage;
		private Image cmdSectionDetail;
		private Image cmdSectionFooter;
		private Image cmdSectionHeader;
		private Image cmdControl;
		private Image cmdFields;
		private Image cmdCalculatedFields;
		private Image cmdParameters;
		private Image cmdProperties;
		private Image cmdXmlAttribute;
		private Image cmdXmlNode;
		private Image cmdXmlArrow;
		/// <summary>
		/// Holds 16 at 96 DPI and is rescaled in the constructor before any image is loaded.
		/// </summary>
		private int _iconSize = 16;
		/// <summary>
		/// Runs each field loading task handed over by OnBoundedFieldsModified.
		/// </summary>
		private readonly AsyncFieldGrabber _asyncFieldGrabber = new AsyncFieldGrabber();
		/// <summary>
		/// Besides being a root, this item is the lock object that guards its own Label and
		/// Children between the UI thread and the async field completion in OnFieldsReady.
		/// </summary>
		private readonly ExplorerItemBase _boundFieldsRoot;
		private readonly ExplorerItemBase _calculatedFieldsRoot;
		private readonly ExplorerItemBase _structureRoot;
		private readonly ExplorerItemBase _fieldsRoot;
		private readonly ExplorerItemBase _settingsRoot;
		private readonly ExplorerItemBase _parametersRoot;
		/// <summary>
		/// Holds the current bound field task, which is replaced on every data source change.
		/// OnFieldsReady checks it for abortion and errors before using its fields.
		/// </summary>
		private AsyncFieldsTask _asyncFieldInfo;
		/// <summary>
		/// Kept so the rename handler can be detached in UnsubscribeFromReportChanges.
		/// </summary>
		private System.ComponentModel.Design.IComponentChangeService _componentChangeService;
		private SectionReportWrapper _report;
		private Designer _reportDesigner;
		private readonly Control _owner;
		private ICredentialsService _credentialsService;
		private IUIThreadInvokerFactory _factory;

		/// <summary>
		/// Incremented on each call of OnBoundedFieldsModified, so each restart of bound field
		/// loading can be counted.
		/// </summary>
		public int FOR_TESTS_ONLY_DataSetWrappingCount;

		private bool _isDisposed;
		/// <summary>
		/// Set in the finally block of OnFieldsReady once that handler gets past its report and
		/// disposal check, whatever the outcome of the load.
		/// </summary>
		internal System.Threading.ManualResetEvent FOR_TEST_ONLY_AsyncDbFieldsReadySignal = new System.Threading.ManualResetEvent(false);

		/// <summary>
		/// Compared with toolbox item assembly versions in GetTypeImageResolver, so only items
		/// built with the same major and minor version as this assembly supply control icons.
		/// </summary>
		private static int MajorVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;
		private static int MinorVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor;

		/// <summary>
		/// The order matters here. The icon size must be known before InitImages picks bitmaps, and
		/// the images must exist before the roots are created with them. The initial Roots array is
		/// shown until a report is assigned.
		/// </summary>
		public ArExplorerModel(Control owner, ICredentialsService credentialsService, IUIThreadInvokerFactory factory)
		{
			_owner = owner;
			// For example, at 120 DPI this gives 16 * 120 / 96 = 20, and at 144 DPI it gives 24.
			_iconSize = (int) (16f * Scaling.GetDpiX(_owner) / 96f);
			InitImages();
			_credentialsService = credentialsService;
			_factory = factory;

			_boundFieldsRoot = CreateExplorerItem(CommonResources.BoundFields, NoItems, RootTag.BoundFields, false, CmdBoundFieldsImage);
			_calculatedFieldsRoot = CreateExplorerItem(CommonResources.CalculatedFields, NoItems, RootTag.CalculatedFields, false, CmdCalculatedFieldsImage);
			// The fields root always has exactly the bound and calculated roots as its children.
			_fieldsRoot = CreateExplorerItem(CommonResources.Fields, new ExplorerItemBase[] {_boundFieldsRoot, _calculatedFieldsRoot},
				RootTag.Fields, false, CmdFieldsImage);
			_structureRoot = CreateExplorerItem(CommonResources.ReportTitle, NoItems, RootTag.Structure, false, CmdReportImage);
			_structureRoot.AutoExpand = true;
			_settingsRoot = CreateExplorerItem(CommonResources.ReportSettings, NoItems, RootTag.Settings, false, CmdPropertiesImage);
			_parametersRoot = CreateExplorerItem(CommonResources.Parameters, NoItems, RootTag.Parameters, false, CmdParametersImage);
			// Default order is structure, fields, parameters, settings, which CreateRoots
			// reproduces when the report is set.
			Roots = new[] {_structureRoot, _fieldsRoot, _parametersRoot, _settingsRoot};
		}

		/// <summary>
		/// GetNearestImage chooses the available bitmap closest to _iconSize, so at 20 pixels a
		/// nearby stored size is used rather than an exact one.
		/// </summary>
		private void InitImages()
		{
			cmdReportImage = ExplorerIcons.CmdARReport.GetNearestImage(_iconSize);
			cmdSectionDetail = ExplorerIcons.CmdSectionDetail.GetNearestImage(_iconSize);
			cmdSectionFooter = ExplorerIcons.CmdSectionFooter.GetNearestImage(_iconSize);
			cmdSectionHeader = ExplorerIcons.CmdSectionHeader.GetNearestImage(_iconSize);
			cmdControl = ExplorerIcons.ArControlNode.GetNearestImage(_iconSize);
			cmdFields = ExplorerIcons.ArFieldsNode.GetNearestImage(_iconSize);
			cmdCalculatedFields = ExplorerIcons.CmdCalculatedFields.GetNearestImage(_iconSize);
			cmdParameters = ExplorerIcons.ArParametersNode.GetNearestImage(_iconSize);
			cmdProperties = ExplorerIcons.CmdARProperties.GetNearestImage(_iconSize);
			cmdXmlAttribute = ExplorerIcons.ArXmlAttributeFieldNode.GetNearestImage(_iconSize);
			cmdXmlNode = ExplorerIcons.ArXmlFieldNode.GetNearestImage(_iconSize);
			cmdXmlArrow = ExplorerIcons.ArXmlArrowNode.GetNearestImage(_iconSize);
		}

		/// <summary>
		/// Maps a tree item to the designer component to select. Root items and bound field items
		/// select nothing. Controls, sections, parameters and calculated fields select their tag.
		/// </summary>
		public override IExplorerItem SelectedItem
		{
			get => _selectedItem;
			set
			{
				if (_selectedItem == value)
					return;
				if (value != null && value.Parent == null)
					Roots.Contains(value);
				_selectedItem = value;
				object component = null;
				if (_selectedItem != null)
				{
					object itemTag = _selectedItem.Tag;
					if (itemTag != null && !(itemTag is RootTag))
					{
						// Bound field items carry Data.Field objects built in
						// CreateExplorerItemForField rather than report components. Because of
						// that, a field tag is passed on only when the item sits under the
						// calculated fields root.
						if (!Utils.InheritsFrom(itemTag?.GetType(), typeof(Data.Field)) || _calculatedFieldsRoot.Children.Contains(_selectedItem))
						{
							component = itemTag;
						}
					}
				}

				if (SelectionService != null)
				{
					// The handler is detached while pushing the selection, so
					// ComponentSelectionChanged does not react to the change this setter makes
					// itself. It is reattached afterwards.
					SelectionService.SelectionChanged -= ComponentSelectionChanged;
					// A SectionReport that is already disposed is not pushed to the selection
					// service, and the previous designer selection stays in place.
					if (!(component is SectionReport report) || !report.IsDisposed)
						SelectionService.SetSelectedComponents(component != null ? new[] {component} : null);
					SelectionService.SelectionChanged += ComponentSelectionChanged;
				}
				RaiseSelectionChangedEvent();
			}
		}

		/// <summary>
		/// Only the settings root reacts to a double click, by opening ReportSettingsDialog. When
		/// the report site offers an IUIService, the dialog is shown through it; otherwise it is
		/// shown modally over the owner control.
		/// </summary>
		public override void ProcessDoubleClick(IExplorerItem item)
		{
			if (_report == null || _report.Site == null)
				return;
			if (item != _settingsRoot)
				return;
			var uiService = _report.Site.GetService(typeof (IUIService)) as IUIService;
			var dialog = new ReportSettingsDialog((SectionReport)_report.Component);
			if (uiService == null)
				dialog.ShowDialog(_owner);
			else
				uiService.ShowDialog(dialog);
		}

		/// <summary>
		/// Single clicks take no action; selection reaches the designer through the SelectedItem
		/// setter.
		/// </summary>
		public override void ProcessMouseClick(IExplorerItem item)
		{
		}

		/// <summary>
		/// Nothing is shown when the report is unsited or the item has no actions. The menu uses
		/// the themed renderer and the application font.
		/// </summary>
		public override void ProcessContextMenu(IExplorerItem item, System.Drawing.Point screenMouseCoords)
		{
			if (_report == null || _report.Site == null)
				return;
			var menu = GetContextMenuItemsFor(item);
			if (menu == null)
				return;
			var contextMenu = new ContextMenuStrip
			{
				Renderer = ColorableToolStrip.Instance,
				Font = Viewer.Win.DefaultFontFactory.ApplicationDefaultFont,
			};
			contextMenu.Items.AddRange(menu);
			contextMenu.Show(screenMouseCoords);
		}

		/// <summary>
		/// Delete, Insert and Enter trigger the same actions as the context menu and double click,
		/// and only when an item is selected.
		/// </summary>
		public override void ProcessKeyDown(System.Windows.Forms.Keys key)
		{
			if (_report == null || _report.Site == null)
				return;
			if (_selectedItem == null)
				return;
			if (key == System.Windows.Forms.Keys.Delete)
				DeleteItem(_selectedItem);
			if (key == System.Windows.Forms.Keys.Insert)
				InsertItem(_selectedItem);
			if (key == System.Windows.Forms.Keys.Enter)
				ProcessDoubleClick(_selectedItem);
		}

		/// <summary>
		/// Returns one action per item kind, or null when the item supports none. Settings gets
		/// Show, the calculated fields root and an enabled parameters root get Add, and deletable
		/// items get Delete.
		/// </summary>
		private ToolStripMenuItem[] GetContextMenuItemsFor(IExplorerItem item)
		{
			if (item == _settingsRoot)
			{
				return new []
				{
					new ToolStripMenuItem(
						CommonResources.ExplorerTreeViewShow,
						CmdPropertiesImage,
						(a, b) => ProcessDoubleClick(item))
				};
			}

			if (item == _calculatedFieldsRoot || (item == _parametersRoot && EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters)))
			{
				// Integer scaling: at 144 DPI the requested size is 16 * 144 / 96 = 24.
				var resizedIcon = Design.DesignerHost.CommandIcons.CmdCommonAdd.GetNearestImage(16 * _owner.DeviceDpi / 96);
				return new []
				{
					new ToolStripMenuItem(
						CommonResources.ExplorerTreeViewAdd,
                        resizedIcon,
						(a, b) => InsertItem(item))
				};
			}

			// Delete is offered for controls, for parameters when the parameters node is enabled,
			// and for fields under the calculated fields root. Bound fields never get it.
			if (Utils.InheritsFrom(item.Tag?.GetType(), typeof(ARControl)) ||
				(Utils.InheritsFrom(item.Tag?.GetType(), typeof(Parameter)) && EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters)) ||
				(Utils.InheritsFrom(item.Tag?.GetType(), typeof(Data.Field)) && _calculatedFieldsRoot.Children.Contains(item)))
			{
				var resizedIcon = Design.DesignerHost.CommandIcons.CmdCommonDelete.GetNearestImage(16 * _owner.DeviceDpi / 96);
				return new []
				{
					new ToolStripMenuItem(
						CommonResources.ExplorerTreeViewDelete,
                        resizedIcon,
						(a, b) => DeleteItem(item))
				};
			}
			return null;
		}

		/// <summary>
		/// Builds the drag payload as a one-element ArrayList: the field name for Data.Field tags,
		/// or "param:" followed by the item label for parameters. Any other tag throws
		/// ArgumentException.
		/// </summary>
		public override object GetItemDragnDropValue(IExplorerItem item)
		{
			var values = new ArrayList();
			if (Utils.InheritsFrom(item.Tag?.GetType(), typeof (Data.Field)))
			{
				Data.Field field = null;
				values.Add(Utils.GetPropertyValue<Data.Field, string>(item.Tag, _ => field.Name));
			}
			else
			if (Utils.InheritsFrom(item.Tag?.GetType(), typeof (Parameter)))
				values.Add($"param:{item.Label}");
			else
				throw new ArgumentException(item.Tag?.ToString() + " doesn't support drag'n'drop");
			// The list is stored under a fixed custom format name, so a drop target must ask for
			// that same format string to read it.
			return new DataObject("{FCED4213-77BB-42ec-8358-0482CEDDA500}", values);
		}

		public override IServiceProvider ServiceProvider { get; protected set; }

		/// <summary>
		/// Sections are ignored. Adding a parameter requires the parameters node to be enabled.
		/// Each addition runs in a transaction that reports a change of the named report property.
		/// </summary>
		protected void InsertItem(IExplorerItem item)
		{
			if (Utils.InheritsFrom(item.Tag?.GetType(), typeof (Section)))
				return;
			if (EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters) && item == _parametersRoot)
			{
				this.ExecuteInTransaction(host => { _report.CreateParameter(host); }, "Parameters", CommonResources.AddParameter);
			}
			if (item == _calculatedFieldsRoot)
			{
				this.ExecuteInTransaction(host => { _report.CreateCalculatedField(host); }, "CalculatedFields", CommonResources.AddFields);
			}
		}

		/// <summary>
		/// The guards run first: sections, root items, and parameters while the parameters node is
		/// disabled are never deleted. The user confirmation prompt comes only after those checks,
		/// and cancelling it stops here.
		/// </summary>
		protected void DeleteItem(IExplorerItem item)
		{
			if (Utils.InheritsFrom(item.Tag?.GetType(), typeof(Section)))
				return;
			if (Roots.Contains(item))
				return;
			if (Utils.InheritsFrom(item.Tag?.GetType(), typeof(Parameter)) && !EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters))
				return;
			if (DeletePromptDialog.CheckIfUserCancelledDeletion(_owner, new[] { item.Label }))
				return;
			if (EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters) && _parametersRoot.Children.Contains(item))
			{
				this.ExecuteInTransaction(host => { _report.RemoveParameter((IComponent) item.Tag, host); }, "Parameters", CommonResources.RemoveParameter);
			}
			else if (_calculatedFieldsRoot.Children.Contains(item))
			{
				this.ExecuteInTransaction(host => { _report.RemoveCalculatedField((IComponent) item.Tag, host); }, "CalculatedFields", CommonResources.DeleteFields);
			}
			else if (Utils.InheritsFrom(item.Tag?.GetType(), typeof(ARControl)))
			{
				// A control is removed in a transaction on its section component rather than the
				// report. If no section contains the control, nothing happens.
				var section = _report.FindSection((IComponent) item.Tag);
				if (section == null)
					return;
				ExecuteInTransaction(section.Component, host =>
				{
					var service = host.GetService(typeof(IARDesignerService)) as IARDesignerService;
					// Passed by reference to OnLayoutChanging, so the designer service can veto
					// the deletion by setting it to false. In that case nothing is removed and
					// OnLayoutChanged is not raised.
					var correct = true;
					if (service != null)
					{
						service.OnLayoutChanging(LayoutChangeType.ControlDelete, SelectionType.Control,
							new ControlWrapper((IComponent) item.Tag).Name, null, null, null, null, ref correct);
					}
					if (!correct)
						return;
					section.RemoveControl((IComponent)item.Tag, host);
					// Selection is replaced with the section object returned by FindSection, so it
					// no longer refers to the removed control.
					if (SelectionService != null)
						SelectionService.SetSelectedComponents(new object[] { section }, SelectionTypes.Replace);
					if (service != null)
					{
						service.OnLayoutChanged(LayoutChangeType.ControlDelete);
					}
				}, "Controls", CommonResources.DeleteControl);
			}
		}

		/// <summary>
		/// Returns true whenever the report is unsited or a host or inheritance service is missing,
		/// so everything is shown then. Otherwise only components with
		/// InheritanceLevel.NotInherited pass, which hides inherited sections and controls.
		/// </summary>
		private bool IsNotInherited(IComponent component)
		{
			if (_report == null || _report.Site == null)
				return true;
			var designerHost = _report.Site.GetService(typeof (IDesignerHost)) as IDesignerHost;
			if (designerHost == null)
				return true;
			var svc = designerHost.GetService(typeof (IInheritanceService)) as IInheritanceService;
			if (svc == null)
				return true;
			return (svc.GetInheritanceAttribute(component).InheritanceLevel == System.ComponentModel.InheritanceLevel.NotInherited);
		}

		/// <summary>
		/// A null image means the toolbox had no icon for the control type, so the generic control
		/// image is used.
		/// </summary>
		private IExplorerItem WrapControl(ControlWrapper control, Image image = null)
		{
			if (image == null)
				image = CmdControlImage;
			return CreateExplorerItem(control.Name, NoItems, control.Component, false, image);
		}

		/// <summary>
		/// The image resolver is built once per call and shared across all controls of one section.
		/// </summary>
		private IEnumerable<IExplorerItem> WrapControls(IList<ControlWrapper> controls)
		{
			if (controls.Count == 0)
				return Enumerable.Empty<IExplorerItem>();
			var imageFor = GetTypeImageResolver();
			return controls
				.Where(c => IsNotInherited(c.Component))
				.Select(control => WrapControl(control, imageFor(control.Component.GetType())));
		}

		/// <summary>
		/// Returns null when there is no toolbox service or when the service throws
		/// NotImplementedException; callers treat null as having no icons. The tab name is
		/// formatted with the major version when a package service exists, and a fixed resource
		/// name is used otherwise.
		/// </summary>
		private static IEnumerable<ToolboxItem> TryGetToolboxItems(IDesignerHost designerHost)
		{
			if (!((designerHost?.GetService(typeof(IToolboxService))) is IToolboxService toolboxService))
				return null;

			var packageService = ((designerHost?.GetService(typeof(IPackageService))) as IPackageService)
				?? ((designerHost?.GetService(typeof(ICodeDomPackageService))) as ICodeDomPackageService);
			var tabName = packageService != null
				? string.Format(CommonResources.ActiveReportsTabName, AssemblyInfo.MajorVersion)
				: CommonResources.ActiveReportsTabNameEud;

			try
			{
				return toolboxService.GetToolboxItems(tabName)?.Cast<ToolboxItem>();
			}
			catch (NotImplementedException)
			{
				return null;
			}
		}

		/// <summary>
		/// Keeps toolbox items from the section report model namespace whose assembly major and
		/// minor versions match this assembly. Ordering by descending version means that when two
		/// items share a type name, the newer one is seen first and kept, and ContainsKey skips the
		/// other.
		/// </summary>
		private Func<Type, Image> GetTypeImageResolver()
		{
			var tbItems = TryGetToolboxItems(DesignerHost);
			// A resolver that always returns null makes WrapControl fall back to CmdControlImage
			// for every control.
			if (tbItems == null)
				return type => null;

			var actualToolBoxItems = tbItems
				.Where(item => item.TypeName.StartsWith("GrapeCity.ActiveReports.SectionReportModel")
					&& item.AssemblyName?.Version?.Major == MajorVersion
					&& item.AssemblyName?.Version.Minor == MinorVersion)
				.OrderByDescending(item => item.AssemblyName.Version);

			var typeImages = new Dictionary<string, Bitmap>();
			foreach (var item in actualToolBoxItems)
			{
				if (!typeImages.ContainsKey(item.TypeName))				
					typeImages.Add(item.TypeName, ToolboxItemInfo.GetBitmapFromTypeName(item.TypeName));				
			}
			// Lookup uses Type.FullName, so it only hits when that equals the toolbox item
			// TypeName exactly.
			return type => typeImages.TryGetValue(type.FullName, out Bitmap bitmap) ? bitmap : null;
		}

		/// <summary>
		/// Header-type sections (report, page, group) get the header image and footer-type sections
		/// get the footer image. Any other type, such as the detail section, gets the detail image.
		/// Controls are wrapped eagerly through ToArray.
		/// </summary>
		private IExplorerItem WrapSection(SectionWrapper section)
		{
			if (section.Type == SectionType.ReportHeader || section.Type == SectionType.PageHeader || section.Type == SectionType.GroupHeader)
			{
				return CreateExplorerItem(section.Name, WrapControls(section.Controls).ToArray(), section.Component, false, CmdPageHeaderImage);
			}
			if (section.Type == SectionType.ReportFooter || section.Type == SectionType.PageFooter || section.Type == SectionType.GroupFooter)
			{
				return CreateExplorerItem(section.Name, WrapControls(section.Controls).ToArray(), section.Component, false, CmdPageFooterImage);
			}

			return CreateExplorerItem(section.Name, WrapControls(section.Controls).ToArray(), section.Component, false, CmdDetailImage);
		}

		/// <summary>
		/// A null section list yields an empty array. Inherited sections are filtered out before
		/// wrapping.
		/// </summary>
		private IEnumerable<IExplorerItem> WrapSections(IList<SectionWrapper> sections)
		{
			if (sections == null)
				return new IExplorerItem[0];
			return sections.Where(s => IsNotInherited(s.Component)).Select(section => WrapSection(section));
		}

		/// <summary>
		/// Field and parameter items pass true for the flag that CreateExplorerItemForField
		/// computes as enabled; roots pass false.
		/// </summary>
		private IExplorerItem WrapField(FieldWrapper field, bool isCalculated)
		{
			return CreateExplorerItem(field.Name, NoItems, field.Component, true, isCalculated ? CmdCalculatedFieldImage : CmdBoundFieldImage);
		}

		private IEnumerable<IExplorerItem> WrapFields(IList<FieldWrapper> fields, bool isCalculated)
		{
			if (fields == null)
				return new IExplorerItem[0];
			return fields.Select(field => WrapField(field, isCalculated));
		}

		private IExplorerItem WrapParameter(ParameterWrapper parameter)
		{
			return CreateExplorerItem(parameter.Key, NoItems, parameter.Component, true, CmdParametersImage);
		}

		/// <summary>
		/// Parameters whose QueryCreated flag is set are left out of the tree.
		/// </summary>
		private IEnumerable<IExplorerItem> WrapParameters(IList<ParameterWrapper> parameters)
		{
			return parameters.Where(p => !p.QueryCreated).Select(parameter => WrapParameter(parameter));
		}

		/// <summary>
		/// The setter first detaches from the old report and host, so stale events stop. It then
		/// clears queued updates that refer to the old tree, swaps the report, rebuilds the roots
		/// and subscribes again. The selected item is resynced by writing the field directly, so
		/// the designer selection is not pushed back.
		/// </summary>
		public SectionReportWrapper Report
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
				_structureRoot.Tag = value?.Component;
				if (_report == null)
					Roots = NoItems;
				else
				{
					Roots = CreateRoots().ToArray();
					SubscribeToReportChanges(_report);
					SubscribeToDesignerHostEvents();
					if (SelectionService != null)
						_selectedItem = FindElementByTag(SelectionService.PrimarySelection);
				}
				Refresh();
			}
		}

		/// <summary>
		/// Creates a root items list depending on contents and nodes visibility
		/// </summary>
		/// <returns></returns>
		private IEnumerable<IExplorerItem> CreateRoots()
		{
			if (!ContentsVisible)
				yield break;
			_structureRoot.Children = WrapSections(_report.Sections).ToArray();
			yield return _structureRoot;
			if (VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields))
			{
				_fieldsRoot.Children = new[]{_boundFieldsRoot, _calculatedFieldsRoot};
				OnBoundedFieldsModified(); // to force wrapping again in case of addition/removing source
				_calculatedFieldsRoot.Children = WrapFields(_report.CalculatedFields, true).ToArray();
				yield return _fieldsRoot;
			}
			if (VisibleNodes.HasFlag(ReportExplorerNodes.Parameters))
			{
				_parametersRoot.Children = WrapParameters(_report.Parameters).ToArray();
				yield return _parametersRoot;
			}
			// The settings root is offered only for a real SectionReport component, because its
			// dialog casts the component to that type.
			if (VisibleNodes.HasFlag(ReportExplorerNodes.Settings) && _report.Component is SectionReport)
				yield return _settingsRoot;
		}

		private void OnComponentChangeServiceComponentRename(object sender, ComponentRenameEventArgs e)
		{
			// Renames the label of the first item found whose tag is the renamed component; if
			// none matches, nothing changes.
			var wrap = BreadthFirstFind(Roots, e.Component);
			if (wrap != null)
			{
				wrap.Label = e.NewName;
			}
		}

		/// <summary>
		/// The guard checks _report rather than the parameter, because the Report setter assigns
		/// _report before calling this. The immediate ComponentSelectionChanged call syncs the tree
		/// with the current designer selection.
		/// </summary>
		private void SubscribeToReportChanges(SectionReportWrapper report)
		{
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
				SelectionService = report.Site.GetService(typeof (ISelectionService)) as ISelectionService;
				if (SelectionService != null)
				{
					SelectionService.SelectionChanged += ComponentSelectionChanged;
					ComponentSelectionChanged(this, EventArgs.Empty);
				}

				_componentChangeService = report.Site.GetService(typeof (System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;
				if (_componentChangeService != null)
					_componentChangeService.ComponentRename += OnComponentChangeServiceComponentRename;
			}
		}

		/// <summary>
		/// The services are nulled as well as detached, so the next report resolves them again from
		/// its own site.
		/// </summary>
		private void UnsubscribeFromReportChanges(SectionReportWrapper report)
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
				SelectionService.SelectionChanged -= ComponentSelectionChanged;
				SelectionService = null;
			}
		}

		/// <summary>
		/// Rewraps all calculated fields and then, if the fields node is visible, selects the last
		/// one in the designer.
		/// </summary>
		private void OnCalculatedFieldsModified(object sender, EventArgs e)
		{
			_calculatedFieldsRoot.Children = WrapFields(_report.CalculatedFields, true).ToList().AsReadOnly();
			var last = _calculatedFieldsRoot.Children.LastOrDefault();
			if (last != null && ContentsVisible && SelectionService != null && VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields))
				SelectionService.SetSelectedComponents(new[] {last.Tag});
		}

		private void OnReportDataSourceChanged(object sender, EventArgs e)
		{
			OnBoundedFieldsModified();
		}

		/// <summary>
		/// Detaches itself from the finished task first, so it runs at most once per task. The work
		/// is split in two: state checks and error labels run under the lock, the child items are
		/// built outside it, and a second lock assigns them only if the task was not aborted
		/// meanwhile.
		/// </summary>
		private void OnFieldsReady(object sender, EventArgs e)
		{
			((AsyncTask)sender).ResultReady -= OnFieldsReady;

			if (_report == null || _isDisposed)
				return;
			try
			{
				List<FieldInfo> fields;
				lock (_boundFieldsRoot)
				{
					_boundFieldsRoot.Label = CommonResources.BoundFields;
					// The label is reset to its normal text before this check, so an aborted or
					// missing task still clears the loading text while leaving the children
					// unchanged.
					if (_asyncFieldInfo == null || _asyncFieldInfo.IsAborted)
						return;
					if (_asyncFieldInfo.HasException())
					{
						_boundFieldsRoot.Children = NoItems;
						var exception = _asyncFieldInfo.GetException();
						// Field, XML and JSON data source exceptions show their own message as the
						// label. Any other exception is wrapped in the BoundFieldsError format.
						_boundFieldsRoot.Label = exception is FieldsException
							? exception.Message
							: exception is Data.XmlDataSourceException
							? exception.Message
							: exception is Data.JsonDataSourceException
							? exception.Message
							: string.Format(CommonResources.BoundFieldsError, exception.Message);                    
						return;
					}
					var asyncFieldInfo = _asyncFieldInfo;
					if (asyncFieldInfo == null || _report == null)
					{
						_boundFieldsRoot.Children = NoItems;
						return;
					}
					fields = asyncFieldInfo.Fields;
					if (fields == null)
					{
						_boundFieldsRoot.Children = NoItems;
						return;
					}
				}
				// The child items are built once here, outside the lock that guards the label and
				// state.
				var newChildren = fields.Select(CreateExplorerItemForField).ToArray();
				lock (_boundFieldsRoot)
				{
					if (!_asyncFieldInfo.IsAborted)
						_boundFieldsRoot.Children = newChildren;
				}
			}
			finally
			{
				// Runs on every path inside the try, including the early returns for errors and
				// missing fields.
				FOR_TEST_ONLY_AsyncDbFieldsReadySignal.Set();
			}
		}

		/// <summary>
		/// Builds the item tree recursively. Each tag is a new Data.Field named after DataField,
		/// not the display name, so the drag payload carries the data field. Document-type entries
		/// get the flag set to false but still get their children; for example, an XML node with
		/// two attributes becomes a node item with two attribute children.
		/// </summary>
		private ExplorerItemBase CreateExplorerItemForField(FieldInfo field)
		{
			ExplorerItemBase item;
			string label = field.Name;
			// Starts as a mutable List so that child items can be appended through IList after the
			// item is created.
			IEnumerable<IExplorerItem> children = new List<IExplorerItem>();
			object tag = new Data.Field { Name = field.DataField };
			bool enabled = field.Type != FieldInfoType.Document;
			Image nodeIcon;
			switch (field.Type)
			{
				case FieldInfoType.Attribute:
					nodeIcon = CmdXmlAttributeImage;
					break;
				case FieldInfoType.Node:
					nodeIcon = CmdXmlNodeImage;
					break;
				case FieldInfoType.Iterator:
					nodeIcon = CmdXmlArrowImage;
					break;
				case FieldInfoType.Document:
					nodeIcon = CmdFieldsImage;
					break;
				default:
					nodeIcon = CmdBoundFieldImage;
					break;
			}
			item = CreateExplorerItem(label, children, tag, enabled, nodeIcon);
			foreach (var childField in field.Children)
			{
				var childItem = CreateExplorerItemForField(childField);
				((IList)item.Children).Add(childItem);
			}
			return item;
		}

		/// <summary>
		/// During a transaction, a rebuild of this section's controls is queued under the section
		/// name and run when the transaction closes. Otherwise only the child at e.Index is
		/// dropped, without rewrapping; for example, children a, b, c with index 1 become a, c.
		/// </summary>
		private void OnSectionControlRemoved(object sender, IndexedEventArgs e)
		{
			var section = (SectionWrapper) sender;
			if (IsTransactionRunning)
			{
				EnqueueUpdateAction(section.Name, () =>
				{
					var wrap = BreadthFirstFind(_structureRoot.Children, section.Component);
					if (wrap != null)
					{
						wrap.Children = WrapControls(section.Controls).ToList().AsReadOnly();
					}
				});
			}
			else
			{
				var containingSectionItem = BreadthFirstFind(_structureRoot.Children, section.Component);
				var children = new List<IExplorerItem>(containingSectionItem.Children);
				containingSectionItem.Children = children.Where(child => children.IndexOf(child) != e.Index).ToList().AsReadOnly();
			}
		}

		/// <summary>
		/// Unlike removal, an addition always rewraps the section's whole control list, since the
		/// new control needs its own item and icon. Outside a transaction, a section missing from
		/// the tree is skipped.
		/// </summary>
		private void OnSectionControlAdded(object sender, IndexedEventArgs e)
		{
			var section = (SectionWrapper) sender;
			if (IsTransactionRunning)
			{
				EnqueueUpdateAction(section.Name, () =>
				{
					var wrap = BreadthFirstFind(_structureRoot.Children, section.Component);
					if (wrap != null)
					{
						wrap.Children = WrapControls(section.Controls).ToList().AsReadOnly();
					}
				});
			}
			else
			{
				var containingSectionItem = BreadthFirstFind(_structureRoot.Children, section.Component);
				if (containingSectionItem != null)
				{
					containingSectionItem.Children = WrapControls(section.Controls).ToList().AsReadOnly();
				}
			}
		}

		/// <summary>
		/// During a transaction, a rebuild of all sections is queued under an empty key.
		/// </summary>
		private void OnReportSectionRemoved(object sender, IndexedEventArgs e)
		{
			if (IsTransactionRunning)
			{
				EnqueueUpdateAction(string.Empty, () =>
				{
					_structureRoot.Children = WrapSections(_report.Sections).ToList().AsReadOnly();
				});
			}
			else
			{
				// The wrapper raises the event before the removal, so the section at the removed index
				// is still the one removed.
				var removedSection = _report.Sections[e.Index];
				var removedSectionItem = BreadthFirstFind(_structureRoot.Children, removedSection.Component);
				_structureRoot.Children = _structureRoot.Children.Where(i => i != removedSectionItem).ToList().AsReadOnly();
			}
		}

		/// <summary>
		/// The same full section rebuild either runs now or is queued until the current transaction
		/// closes.
		/// </summary>
		private void OnReportSectionAdded(object sender, IndexedEventArgs e)
		{
			Action action = () =>
			{
				_structureRoot.Children = WrapSections(_report.Sections).ToList().AsReadOnly();
			};
			if (IsTransactionRunning)
				EnqueueUpdateAction(string.Empty, action);
			else
				action();
		}

		/// <summary>
		/// Mirrors OnCalculatedFieldsModified: rewraps the parameters and selects the last one when
		/// the parameters node is visible.
		/// </summary>
		private void OnParametersModified(object sender, EventArgs e)
		{
			_parametersRoot.Children = WrapParameters(_report.Parameters).ToArray();
			var last = _parametersRoot.Children.LastOrDefault();
			if (last != null && ContentsVisible && SelectionService != null && VisibleNodes.HasFlag(ReportExplorerNodes.Parameters))
				SelectionService.SetSelectedComponents(new[] {last.Tag});
		}

		/// <summary>
		/// Clears the bound fields and shows the loading label under the lock. The task is then
		/// created through the UI thread invoker, chosen by the data source type name; a null data
		/// source or any other type falls to the database variant. Finally the ready handler is
		/// attached and the grabber starts the task.
		/// </summary>
		private void OnBoundedFieldsModified()
		{
			FOR_TESTS_ONLY_DataSetWrappingCount++;

			lock (_boundFieldsRoot)
			{
				_boundFieldsRoot.Children = NoItems;
				_boundFieldsRoot.Label = CommonResources.BoundFieldsLoading;
			}
			_factory.Create(_owner).Invoke(() =>
			{
				_asyncFieldInfo = _report.DataSource?.GetTypeName() switch
				{
					"CsvDataSource" => AsyncCsvFieldInfo.Create(_report.DataSource, _report.ResourceLocator, _owner),
					"XMLDataSource" => Data.AsyncXmlFieldInfo.Create(_report.DataSource, _report.ResourceLocator, _owner),
					"JsonDataSource" => AsyncJsonFieldInfo.Create(_report.DataSource, _report.ResourceLocator, _owner),
					_ => AsyncDbFieldInfo.CreateInstance(_report, _owner, _credentialsService),
				};
			});
			_asyncFieldInfo.ResultReady += OnFieldsReady;
			_asyncFieldGrabber.GrabFields(_asyncFieldInfo);
		}

		/// <summary>
		/// The visibility event is raised before the roots are rebuilt, and CreateRoots returns
		/// nothing while contents are hidden.
		/// </summary>
		protected override void OnContentsVisibilityChanged()
		{
			RaiseContentsVisibleChangedEvent();
			Roots = CreateRoots().ToArray();
			Refresh();
		}

		/// <summary>
		/// Removes the three optional roots and reinserts each visible one at index 2 or at the
		/// end, leaving the structure root in front. Children are not rewrapped here, unlike in
		/// CreateRoots, and nothing happens while contents are hidden.
		/// </summary>
		protected override void OnNodesVisibilityChanged()
		{
			if (!ContentsVisible)
				return;
			Roots = Roots.Where(el => !RootTag.Parameters.Equals(el.Tag)).ToArray();
			Roots = Roots.Where(el => !RootTag.Fields.Equals(el.Tag)).ToArray();
			Roots = Roots.Where(el => !RootTag.Settings.Equals(el.Tag)).ToArray();
			if (VisibleNodes.HasFlag(ReportExplorerNodes.Parameters))
				Roots = Roots.InsertOrAppend(_parametersRoot, 2).ToArray();
			if (VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields))
				Roots = Roots.InsertOrAppend(_fieldsRoot, 2).ToArray();
			if (VisibleNodes.HasFlag(ReportExplorerNodes.Settings))
				Roots = Roots.InsertOrAppend(_settingsRoot, 2).ToArray();
			Refresh();
		}

		/// <summary>
		/// The host handler is detached before the swap, while DesignerHost still resolves through
		/// the old report. Assigning Report resubscribes once, and the final call is harmless
		/// because subscribing removes the handler before adding it.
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
				Report = _reportDesigner?.ARReport != null ? new SectionReportWrapper(_reportDesigner.ARReport) : null;
				SubscribeToDesignerHostEvents();
			}
		}

		private void UnsubscribeFromDesignerHostEvents()
		{
			if (DesignerHost != null)
				DesignerHost.TransactionClosed -= OnTransactionClosed;
		}

		/// <summary>
		/// Removing before adding keeps at most one OnTransactionClosed handler attached, however
		/// often this runs.
		/// </summary>
		private void SubscribeToDesignerHostEvents()
		{
			if (DesignerHost != null)
			{
				DesignerHost.TransactionClosed -= OnTransactionClosed;
				DesignerHost.TransactionClosed += OnTransactionClosed;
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
			_ = (ArDesigner.ReportDesigner.ReportDesigner)_reportDesigner.DesignerHost.GetDesigner(_reportDesigner.ARReport);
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
			if (_reportDesigner.ARReport is SectionReport model)
				_ = (ArDesigner.ReportDesigner.ReportDesigner)host.GetDesigner(model);
		}

		/// <summary>
		/// Runs the tree updates that report events queued while the transaction was open.
		/// </summary>
		private void OnTransactionClosed(object sender, DesignerTransactionCloseEventArgs e)
		{
			FlushActions();
		}

		/// <summary>
		/// Unloading the host clears the report, which empties Roots and detaches all report
		/// handlers.
		/// </summary>
		private void OnDesignerHostUnload(object sender, EventArgs e)
		{
			Report = null;
		}

		/// <summary>
		/// A model reset or an undo/redo rewraps the designer's current report from scratch; other
		/// layout changes are ignored here. Designer handlers are detached around the reassignment.
		/// </summary>
		private void OnReportDesignerLayoutChanged(object sender, LayoutChangedArgs e)
		{
			switch (e.Type)
			{
				case LayoutChangeType.ModelReset:
				case LayoutChangeType.UndoRedo:
					UnsubscribeFromDesignerEvents();
					Report = ReportDesigner?.ARReport != null ? new SectionReportWrapper(ReportDesigner.ARReport) : null;
					SubscribeToDesignerEvents();
					break;
			}
		}

		/// <summary>
		/// Uses the container of the report component's site when it is sited, and otherwise the
		/// base class host.
		/// </summary>
		protected override IDesignerHost DesignerHost => _report?.Component == null || _report.Component.Site == null
			? base.DesignerHost
			: (IDesignerHost) _report.Component.Site.Container;

		/// <summary>
		/// Repeated calls do nothing. The flag it sets also makes late OnFieldsReady calls return
		/// without touching the tree.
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

		/// <summary>
		/// Runs the action against the report component, so change notifications name a property of
		/// the report.
		/// </summary>
		private void ExecuteInTransaction(Action<IDesignerHost> action, string propertyDescriptorName, string transactionName)
		{
			ExecuteInTransaction(_report.Component, action, propertyDescriptorName, transactionName);
		}

		/// <summary>
		/// Silently does nothing when the component is null or the site lacks a host or change
		/// service. The order changing, action, changed, commit lets the designer record the edit
		/// as one undoable step. If the action throws, the transaction is disposed without commit,
		/// which cancels it.
		/// </summary>
		private static void ExecuteInTransaction(IComponent component, Action<IDesignerHost> action, string propertyDescriptorName, string transactionName)
		{
			if (component == null)
				return;
			var designerHost = component.Site.GetService(typeof (IDesignerHost)) as IDesignerHost;
			if (designerHost == null)
				return;
			var changeService = designerHost.GetService(typeof (System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;
			if (changeService == null)
				return;
			using (var transaction = designerHost.CreateTransaction(transactionName))
			{
				// The property descriptor is looked up by name on the component and is null when
				// the component has no such property.
				var property = TypeDescriptor.GetProperties(component)[propertyDescriptorName];
				changeService.OnComponentChanging(component, property);
				action(designerHost);
				changeService.OnComponentChanged(component, property, null, null);
				transaction.Commit();
			}
		}

		internal IExplorerItem FOR_TEST_ONLY_BoundFieldsRoot => _boundFieldsRoot;

		internal IExplorerItem FOR_TEST_ONLY_CalculatedFieldsRoot => _calculatedFieldsRoot;

		internal IExplorerItem FOR_TEST_ONLY_StructureRoot => _structureRoot;

		internal IExplorerItem FOR_TEST_ONLY_FieldsRoot => _fieldsRoot;

		internal IExplorerItem FOR_TEST_ONLY_ParameterRoot => _parametersRoot;

		internal IExplorerItem FOR_TEST_ONLY_SettingsRoot => _settingsRoot;

		/// <summary>
		/// Tags that mark the fixed root items. The SelectedItem setter never passes a RootTag to
		/// the designer selection.
		/// </summary>
		protected enum RootTag
		{
			Structure,
			Fields,
			Parameters,
			Settings,
			BoundFields,
			CalculatedFields
		}
	}
}
