/*
 * Acts as the design-time designer for a Report component. It publishes a set of shadow property
 * descriptors to the property grid in place of the report's own properties. It listens to the core
 * notification service so that several things stay in step when the report changes: themes, data
 * set siting, the active layer, layout approval and undo entries. It adds, deletes, duplicates and
 * reorders report sections through the ReportDefinitionDesigner that designs the host's root
 * component. Menu and smart-panel commands go through the nested ReportActionList. The constructor
 * builds the shadow properties, and Initialize must then run to bind the report and its services,
 * because most members read those services. The nested helper types keep designer-only state, such
 * as layers, report parts and slicers. Static margin and size helpers keep fixed-page items inside
 * the printable area.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using Actions = GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using BehaviorService = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService;
using ComponentUpdate = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using FixedPageDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.FixedPageDesigner;
using IARDesignerService = GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService;
using IPackageService = GrapeCity.ActiveReports.Design.ArDesigner.IPackageService;
using ITheme = GrapeCity.ActiveReports.Rdl.Themes.ITheme;
using IWizardNavigator = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator;
using IWizardProvider = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider;
using IWizardProviderEx = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProviderEx;
using PropertyItemProvider = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.PropertyItemProvider;
using ReportSlicersUiTypeEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors.ReportSlicersUiTypeEditor;
using ReportThemesUiTypeEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors.ReportThemesUiTypeEditor;
using SerializedReportItem = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.SerializedReportItem;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Hidden from the toolbox. The designer is also its own IComponent, with a null Site, so the
	/// action list and the property items can use it as the owner of the designer-side properties.
	/// </summary>
	[global::System.ComponentModel.ToolboxItemAttribute(false)]
	public sealed class ReportDesigner : global::System.ComponentModel.Design.IDesigner, global::System.IDisposable, global::System.ComponentModel.Design.IDesignerFilter, global::System.ComponentModel.IComponent, global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider, global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProviderEx
	{
		/// <summary>
		/// Key of the hidden shadow descriptor that reads and writes
		/// ReportDesignerProperties.ActiveLayer. It is registered in AddShadowProxies and used by
		/// ActiveLayer and UpdateActiveLayer.
		/// </summary>
		internal const string ActiveLayerShadowProperty = "ActiveLayerShadowProperty";

		/// <summary>
		/// Assigned in Initialize. The DesignerProperties getter also creates one on demand if
		/// something asks before that.
		/// </summary>
		private ReportDesignerProperties _reportDesignerProperties;
		/// <summary>
		/// Built once, on first access to Verbs, and never rebuilt, so the fixed-layout verb
		/// reflects whether the report was FPL at that moment.
		/// </summary>
		private DesignerVerbCollection _verbs;
		private CoreNotificationService _notificationService;
		private UndoService _undoService;
		private IMasterContentService _masterContentService;
		private ITheme _themeService;
		private ISelectionService _selectionService;
		private BehaviorService _behaviorService;
		private ConversionService _conversionService;
		private readonly DesignerCultureService _cultureService;
		private IARDesignerService _eudService;
		private ITabPagesService _tabPagesService;
		/// <summary>
		/// Static cache of the Report.ThemeUri descriptor, shared by every designer instance and
		/// filled on first use.
		/// </summary>
		private static PropertyDescriptor _themeDescriptor;
		/// <summary>
		/// Every descriptor offered to the property grid and to the action list. It is filled in
		/// three steps: from attributes in the constructor, by the proxies in AddShadowProxies, and
		/// by the ReportDesignerProperties descriptors in Initialize. A later step overwrites an
		/// earlier entry with the same key.
		/// </summary>
		private readonly ShadowPropertyCollection shadowProperties;
		private Actions.DesignerActionListCollection _actionLists;
		private Report _report;
		private bool isDisposed;
		/// <summary>
		/// Read once, by the ReportDesignerProperties constructor, to show or hide the
		/// ReportSlicers property, so it has to be set before that object is created.
		/// </summary>
		internal bool SlicersEnabled;

		/// <summary>
		/// Document from the site's ITextDocument service. Its Saving event is used to rewrite the
		/// MasterReport path just before the file is written.
		/// </summary>
		internal ITextDocument DocData { get; set; }

		/// <summary>
		/// Runs once per application domain, before any designer exists, so the resource classes
		/// used for names and messages are ready for the constructor.
		/// </summary>
		static ReportDesigner()
		{
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(new Type[] { typeof(CommonResources), typeof(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources) });
		}

		/// <summary>
		/// The collection has to exist before InferShadowProperties and AddShadowProxies write into
		/// it. The culture service comes from the global services rather than from a site, so the
		/// section defaults can be read before Initialize.
		/// </summary>
		public ReportDesigner()
		{
			shadowProperties = new ShadowPropertyCollection();
			InitializeShadowProperties();
			AddShadowProxies();
			_cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
		}

		/// <summary>
		/// True when the master content service reports that this report sits inside a master
		/// report. LayerDesigner reads this to make every layer property read-only.
		/// </summary>
		internal bool IsContentReport
		{
			get { return DesignerHelpers.IsInMasterReport(_masterContentService); }
		}

		/// <summary>
		/// The getters below resolve their service lazily from Component.Site, so they need
		/// Initialize to have bound a sited report. A null lookup is not cached and is tried again
		/// on the next access.
		/// </summary>
		internal ISelectionService SelectionService
		{
			get
			{
				if (_selectionService == null)
					_selectionService = Component.Site.GetService(typeof(ISelectionService)) as ISelectionService;
				return _selectionService;
			}
		}

		private BehaviorService BehaviorService
		{
			get
			{
				if (_behaviorService == null)
					_behaviorService = Component.Site.GetService(typeof(BehaviorService)) as BehaviorService;
				return _behaviorService;
			}
		}

		private ConversionService ConversionService
		{
			get
			{
				if (_conversionService == null)
					_conversionService = Component.Site.GetService(typeof(ConversionService)) as ConversionService;
				return _conversionService;
			}
		}

		internal Report Report
		{
			get { return _report; }
		}

		/// <summary>
		/// Returns null while there is no component or site. Several callers dereference the result
		/// directly and so assume a sited report.
		/// </summary>
		private IDesignerHost GetDesignerHost()
		{
			IDesignerHost host = null;
			if (Component?.Site != null)
				host = Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			return host;
		}

		/// <summary>
		/// Forces a full redraw. Cached rendering is dropped for the body, page header and page
		/// footer of the current section and for all their child designers, and then the behavior
		/// service overlay is invalidated. Any NullReferenceException raised along the way is
		/// swallowed, so a partly built designer tree ends the refresh silently.
		/// </summary>
		private void InvalidateAllDesigners()
		{
			try
			{
				IDesignerHost host = GetDesignerHost();
				IComponent root = host != null ? host.RootComponent : null;
				if (root == null)
					return;

				var definitionDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
				if (definitionDesigner?.CurrentReportSection?.Body != null)
					InvalidateSectionDesigner(host, definitionDesigner.CurrentReportSection.Body);
				if (definitionDesigner?.CurrentReportSection?.Page.PageHeader != null)
					InvalidateSectionDesigner(host, definitionDesigner.CurrentReportSection.Page.PageHeader);
				if (definitionDesigner?.CurrentReportSection?.Page.PageFooter != null)
					InvalidateSectionDesigner(host, definitionDesigner.CurrentReportSection.Page.PageFooter);

				if (Component?.Site != null && BehaviorService != null)
					BehaviorService.Invalidate();
			}
			catch (NullReferenceException)
			{
			}
		}

		/// <summary>
		/// Clears the section's own rendering cache, refreshes its visuals, then walks its child
		/// controls.
		/// </summary>
		private static void InvalidateSectionDesigner(IDesignerHost host, IComponent section)
		{
			var sectionDesigner = host.GetDesigner(section) as SectionDesigner;
			if (sectionDesigner != null)
			{
				sectionDesigner.DeleteRenderingObjects();
				sectionDesigner.UpdateVisuals();
				InvalidateChildDesigners(sectionDesigner.Controls);
			}
		}

		/// <summary>
		/// Recurses through the whole WinForms control tree. Only controls that are
		/// ReportComponentDesigners drop their cache, but the children of every control are
		/// visited.
		/// </summary>
		private static void InvalidateChildDesigners(Control.ControlCollection controls)
		{
			foreach (Control control in controls)
			{
				var componentDesigner = control as ReportComponentDesigner;
				if (componentDesigner != null)
					componentDesigner.DeleteRenderingObjects();
				if (control.Controls.Count > 0)
					InvalidateChildDesigners(control.Controls);
			}
		}

		/// <summary>
		/// Resolved through the designer host, not the component site, and cached with ?? once it
		/// is found.
		/// </summary>
		private IARDesignerService EudService
		{
			get { return _eudService ?? (_eudService = GetDesignerHost().GetService(typeof(IARDesignerService)) as IARDesignerService); }
		}

		internal ITabPagesService TabPagesService
		{
			get
			{
				if (_tabPagesService == null)
					_tabPagesService = GetDesignerHost().GetService(typeof(ITabPagesService)) as ITabPagesService;
				return _tabPagesService;
			}
		}

		/// <summary>
		/// The answer starts as "allow", and the service may veto through the ref argument. Without
		/// a service every layout change is allowed.
		/// </summary>
		private bool RaiseLayoutChanging(LayoutChangeType changeType, string name, object newValue, object oldValue)
		{
			bool allow = true;
			if (EudService != null)
				EudService.OnLayoutChanging(changeType, SelectionType.Control, name, newValue, oldValue, string.Empty, string.Empty, ref allow);
			return allow;
		}

		private void RaiseLayoutChanged(LayoutChangeType changeType)
		{
			if (EudService != null)
				EudService.OnLayoutChanged(changeType);
		}

		/// <summary>
		/// With no section given, a new one is built from culture defaults. Dashboard sections get
		/// only a width, a name and a body height, while other sections also get page margins and a
		/// page size. The collection edit runs inside a ComponentUpdate for ReportSections, so
		/// listeners see one change. The body designer is requested first, then the page is sited,
		/// then the section designer is requested. Afterwards the new section becomes active, gets
		/// a tab and becomes the only selection.
		/// </summary>
		internal void AddReportSection(ReportSection section = null, int? index = null)
		{
			IDesignerHost host = GetDesignerHost();
			if (host == null)
				return;
			var definitionDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
			if (definitionDesigner == null)
				return;

			if (section == null)
			{
				bool isDashboard = definitionDesigner.Mode == DesignMode.Dashboard;
				string name = GetNextSectionName(isDashboard);
				section = new ReportSection();
				section.Width = (Length)_cultureService.DefaultReportWidth;
				section.Name = name;
				section.Body.Height = (Length)_cultureService.DefaultReportHeight;
				if (!isDashboard)
				{
					section.Page.LeftMargin = _cultureService.FplMarginDefault;
					section.Page.RightMargin = _cultureService.FplMarginDefault;
					section.Page.TopMargin = _cultureService.FplMarginDefault;
					section.Page.BottomMargin = _cultureService.FplMarginDefault;
					section.Page.PageWidth = (Length)_cultureService.DefaultFplReportWidth;
					section.Page.PageHeight = (Length)_cultureService.DefaultFplReportHeight;
				}
			}

			// The parent is set before the section enters the collection and before any of its
			// designers are requested.
			section.Parent = Report;
			using (new ComponentUpdate(Report, TypeDescriptor.GetProperties(typeof(Report))["ReportSections"]))
			{
				if (index.HasValue)
					Report.ReportSections.Insert(index.Value, section);
				else
					Report.ReportSections.Add(section);
				((IReportDesignerFactory)definitionDesigner).GetDesigner(section.Body);
				DesignerHelpers.SiteReportComponent(host, section.Page);
				((IReportDesignerFactory)definitionDesigner).GetDesigner(section);
			}

			definitionDesigner.ActiveSectionIndex = Report.ReportSections.IndexOf(section);
			TabPagesService.AddNewTab();
			SelectionService.SetSelectedComponents(new object[] { section }, SelectionTypes.Replace);
		}

		/// <summary>
		/// The index is captured before removal because the tab is removed at that same position
		/// afterwards. The section must belong to ReportSections, since IndexOf returns -1
		/// otherwise and RemoveAt then throws. After removal the last section becomes active.
		/// Contained items are then destroyed recursively, followed by the page and the section
		/// components, and the selection moves to the new current section.
		/// </summary>
		internal void DeleteReportSection(ReportSection section)
		{
			IDesignerHost host = GetDesignerHost();
			if (host == null)
				return;
			var definitionDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
			if (definitionDesigner == null)
				return;

			int index = Report.ReportSections.IndexOf(section);
			using (new ComponentUpdate(Report, TypeDescriptor.GetProperties(typeof(Report))["ReportSections"]))
			{
				Report.ReportSections.RemoveAt(index);
			}
			definitionDesigner.ActiveSectionIndex = Report.ReportSections.Count - 1;

			DesignerHelpers.DestroyRecursively(host, (IRdlContainer)section.Body, (FixedPageDesigner)null, true);
			if (section.Page.PageHeader != null)
				DesignerHelpers.DestroyRecursively(host, (IRdlContainer)section.Page.PageHeader, (FixedPageDesigner)null, true);
			if (section.Page.PageFooter != null)
				DesignerHelpers.DestroyRecursively(host, (IRdlContainer)section.Page.PageFooter, (FixedPageDesigner)null, true);
			host.DestroyComponent(section.Page);
			host.DestroyComponent(section);

			TabPagesService.RemoveTab(index);
			SelectionService.SetSelectedComponents(new object[] { definitionDesigner.CurrentReportSection }, SelectionTypes.Replace);
		}

		/// <summary>
		/// Delegates to LibraryChecker with the current host, which may be null before siting.
		/// ReportDesignerProperties uses the result to show or hide ReportParts.
		/// </summary>
		internal bool CanBeLibrary()
		{
			return LibraryChecker.CanReportBeLibrary(GetDesignerHost());
		}

		/// <summary>
		/// Returns null when there are no sections yet, so the first section keeps whatever name
		/// the model gives it. Otherwise the culture base name is followed by the count plus one.
		/// For example, with 2 sections the result is the base name followed by "3".
		/// </summary>
		private string GetNextSectionName(bool isDashboard)
		{
			string name = null;
			if (Report.ReportSections.Count > 0)
			{
				name = isDashboard ? _cultureService.DefaultDashboardSectionName : _cultureService.DefaultMultiSectionSectionName;
				name += (Report.ReportSections.Count + 1).ToString();
			}
			return name;
		}

		/// <summary>
		/// Accepts any index from 0 to Count inclusive. Index == Count means "after the last", so
		/// the last section is copied. For example, with 3 sections, index 3 copies section 2 and
		/// inserts the copy at 3, while index 1 copies section 1 and inserts it at 2. Layer name
		/// changes are blocked while the copy is built, and repainting is suspended while it is
		/// added. Both flags are restored in finally, and repainting goes back to its previous
		/// value rather than to false.
		/// </summary>
		internal void DuplicateSection(int index)
		{
			if (index < 0 || index > Report.ReportSections.Count)
				return;

			int sourceIndex = index == Report.ReportSections.Count ? index - 1 : index;
			ReportSection source = Report.ReportSections[sourceIndex];
			var duplicate = new ReportSection();
			// The host must be a DefaultServiceProvider, because the cast is unchecked and
			// PreventLayerNameChanges lives on that type.
			var serviceProvider = (DefaultServiceProvider)GetDesignerHost();
			serviceProvider.PreventLayerNameChanges = true;
			CreateDuplicate(serviceProvider, source, duplicate);

			bool repaintingDisabled = BehaviorService.RepaintingDisabled;
			try
			{
				BehaviorService.RepaintingDisabled = true;
				// The outer ComponentUpdate on the whole report wraps the inner ReportSections
				// update that AddReportSection opens.
				using (new ComponentUpdate(Component))
				{
					AddReportSection(duplicate, sourceIndex + 1);
				}
			}
			finally
			{
				BehaviorService.RepaintingDisabled = repaintingDisabled;
				serviceProvider.PreventLayerNameChanges = false;
			}
		}

		/// <summary>
		/// Copies run through SerializedReportItem and DeserializeWithoutSiting. The copies are
		/// only added to the target's collections here, and no designers are created for them.
		/// Settings are copied before the target is attached, so GetNextSectionName still counts
		/// only the existing sections: with 3 sections the copy gets the suffix 4. A page header or
		/// footer is created on the target only when the source has one.
		/// </summary>
		private void CreateDuplicate(DefaultServiceProvider host, ReportSection source, ReportSection target)
		{
			var definitionDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
			if (definitionDesigner == null)
				return;

			bool isDashboard = definitionDesigner.Mode == DesignMode.Dashboard;
			DuplicateReportSectionSettings(source, target, isDashboard);
			target.Parent = Report;
			foreach (ReportItem item in source.Body.ReportItems)
			{
				ReportItem copy = new SerializedReportItem(item, (IComponentSerializationProvider)null).DeserializeWithoutSiting(host);
				target.Body.ReportItems.Add(copy);
			}
			target.Body.Style = source.Body.Style.Clone();

			if (source.Page.PageHeader != null)
			{
				target.Page.PageHeader = new PageHeaderFooter();
				DuplicatePageHeaderFooter(host, source.Page.PageHeader, target.Page.PageHeader);
			}
			if (source.Page.PageFooter != null)
			{
				target.Page.PageFooter = new PageHeaderFooter();
				DuplicatePageHeaderFooter(host, source.Page.PageFooter, target.Page.PageFooter);
			}
		}

		/// <summary>
		/// Dashboard sections copy only the width, the name, the body height and the hidden flag.
		/// Other sections also copy orientation, margins, page size and column settings.
		/// </summary>
		private void DuplicateReportSectionSettings(ReportSection source, ReportSection target, bool isDashboard)
		{
			if (source == null || target == null)
				return;

			string name = GetNextSectionName(isDashboard);
			target.Width = source.Width;
			target.Name = name;
			target.Body.Height = source.Body.Height;
			target.Visibility.Hidden = source.Visibility.Hidden;
			if (!isDashboard)
			{
				target.Page.PaperOrientation = source.Page.PaperOrientation;
				target.Page.LeftMargin = source.Page.LeftMargin;
				target.Page.RightMargin = source.Page.RightMargin;
				target.Page.TopMargin = source.Page.TopMargin;
				target.Page.BottomMargin = source.Page.BottomMargin;
				target.Page.PageWidth = source.Page.PageWidth;
				target.Page.PageHeight = source.Page.PageHeight;
				target.Page.Columns = source.Page.Columns;
				target.Page.ColumnSpacing = source.Page.ColumnSpacing;
			}
		}

		/// <summary>
		/// Styles are cloned and items are re-deserialized, so the copy's header or footer can be
		/// edited without touching the source.
		/// </summary>
		private void DuplicatePageHeaderFooter(DefaultServiceProvider host, PageHeaderFooter source, PageHeaderFooter target)
		{
			target.Style = source.Style.Clone();
			target.Height = source.Height;
			target.PrintOnFirstPage = source.PrintOnFirstPage;
			target.PrintOnLastPage = source.PrintOnLastPage;
			foreach (ReportItem item in source.ReportItems)
			{
				ReportItem copy = new SerializedReportItem(item, (IComponentSerializationProvider)null).DeserializeWithoutSiting(host);
				target.ReportItems.Add(copy);
			}
		}

		/// <summary>
		/// Needs at least two sections and a valid source index, but toIndex is passed to Move
		/// unchecked. Inside one ReportSections update, the section is moved, its component is
		/// destroyed from the host, its designer is requested again from the definition designer's
		/// factory, and the destination becomes the active section.
		/// </summary>
		internal void DoDragDropReportSection(int fromIndex, int toIndex)
		{
			if (fromIndex < 0 || fromIndex >= Report.ReportSections.Count || Report.ReportSections.Count < 2)
				return;

			ReportSection section = Report.ReportSections[fromIndex];
			IDesignerHost host = GetDesignerHost();
			var definitionDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
			if (definitionDesigner == null)
				return;

			using (new ComponentUpdate(Report, TypeDescriptor.GetProperties(typeof(Report))["ReportSections"]))
			{
				Report.ReportSections.Move(fromIndex, toIndex);
				host.DestroyComponent(section);
				((IReportDesignerFactory)definitionDesigner).GetDesigner(section);
				definitionDesigner.ActiveSectionIndex = toIndex;
			}
			SelectionService.SetSelectedComponents(new object[] { section }, SelectionTypes.Replace);
		}

		private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e == null || e.Member == null)
				return;

			// A change to the layer collection or to ActiveLayer can leave the active layer naming
			// a layer that no longer exists, so it is checked again.
			if ((e.Member.Name == "Layers" && ReferenceEquals(e.Component, DesignerProperties.Layers)) || (e.Member.Name == "ActiveLayer" && ReferenceEquals(e.Component, DesignerProperties)))
				UpdateActiveLayer();

			// Layer visibility and transparency only change how existing items are drawn. A full
			// redraw follows and nothing else in this handler applies.
			var layer = e.Component as LayerDesigner;
			if (layer != null && (e.Member.Name == layer.DesignerVisibleProperty.Name || e.Member.Name == layer.DesignerTransparencyProperty.Name))
			{
				InvalidateAllDesigners();
				return;
			}

			// Every later branch reacts only to changes on the report itself.
			if (!ReferenceEquals(e.Component, Report))
				return;

			var property = e.Member as PropertyDescriptor;

			// When there is no theme service, the whole handler returns here, which also skips
			// undo recording for the theme change.
			if (e.Member.Name == "Themes")
			{
				if (_themeService == null)
					return;
				_themeService.CreateTheme((string)Report.ThemeUri);
				InvalidateAllDesigners();
			}

			// Style sheets are reapplied to the report only while an undo or redo is running, and
			// only when the old and new collections are different references.
			if (e.Member.Name == "EmbeddedStyleSheets" && e.OldValue != e.NewValue && _undoService != null && _undoService.UndoInProgress)
				StyleSheetDesigner.UpdateReport(Report);

			// After the DataSets collection is swapped, the data set components are re-sited.
			// First, the site name of each new data set is recorded by data set name. Each sited
			// data set in the union of the old and new collections that has a Control designer is
			// then taken out of the container while keeping that control's site. New data sets
			// with a recorded name are added back under the same name. Finally, each new data set
			// gets either its designer control's site or a fresh container entry.
			if (e.Member.Name == "DataSets")
			{
				var oldDataSets = e.OldValue as DataSetCollection;
				var newDataSets = e.NewValue as DataSetCollection;
				if (oldDataSets != null && newDataSets != null)
				{
					var siteNames = new Dictionary<string, string>();
					foreach (IDataSet dataSet in newDataSets)
					{
						if (dataSet.Site != null)
							siteNames[dataSet.Name] = dataSet.Site.Name;
					}

					foreach (IDataSet dataSet in oldDataSets.Cast<IDataSet>().Union(newDataSets.Cast<IDataSet>()))
					{
						if (dataSet.Site == null)
							continue;
						IComponent component = GetDesignerHost().Container.Components[dataSet.Site.Name];
						if (component == null)
							continue;
						var designerControl = GetDesignerHost().GetDesigner(component) as Control;
						if (designerControl != null)
						{
							// The component gets the designer control's site, the container
							// removes it, and the site is put back, so the component leaves the
							// container but keeps its designer's site.
							ISite site = component.Site = designerControl.Site;
							GetDesignerHost().Container.Remove(component);
							component.Site = site;
						}
					}

					foreach (IDataSet dataSet in newDataSets)
					{
						string siteName;
						if (siteNames.TryGetValue(dataSet.Name, out siteName))
						{
							dataSet.Site = null;
							GetDesignerHost().Container.Add((IComponent)dataSet, siteName);
						}
					}

					foreach (IDataSet dataSet in newDataSets)
					{
						var designerControl = GetDesignerHost().GetDesigner((IComponent)dataSet) as Control;
						if (designerControl == null)
						{
							dataSet.Site = null;
							GetDesignerHost().Container.Add((IComponent)dataSet);
						}
						else
						{
							dataSet.Site = designerControl.Site;
						}
					}
				}
			}

			// Members that are not properties stop here. The == comparison on object is reference
			// equality, so two boxed but equal values still count as a change.
			if (property == null || e.OldValue == e.NewValue)
				return;

			// If the EUD service rejects a new page size, the old value is written back through
			// the same descriptor and the fixed-page UI is refreshed. The handler then returns, so
			// no undo unit is recorded for the rejected change.
			if (e.Member.Name == "PageSize")
			{
				if (!RaiseLayoutChanging(LayoutChangeType.ReportSize, "Report", e.NewValue, e.OldValue))
				{
					property.SetValue(Component, e.OldValue);
					UpdateFplUI();
					return;
				}
				RaiseLayoutChanged(LayoutChangeType.ReportSize);
			}

			// Undo units are skipped during undo or redo, during loading, and for properties whose
			// type is a ReportComponent or a collection. Only plain values of the report produce a
			// PropertyUndoUnit here.
			if (_undoService == null || _undoService.UndoInProgress || GetDesignerHost().Loading)
				return;
			if (typeof(ReportComponent).IsAssignableFrom(property.PropertyType) || typeof(ICollection).IsAssignableFrom(property.PropertyType))
				return;
			_undoService.AddUndoUnit(new PropertyUndoUnit(e.Component as IComponent, e.Member, e.OldValue, e.NewValue));
		}

		/// <summary>
		/// Only FPL reports refresh the definition designer's UI.
		/// </summary>
		private void UpdateFplUI()
		{
			if (!DesignerHelpers.IsFplReport(Report))
				return;
			IDesignerHost host = GetDesignerHost();
			var definitionDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
			if (definitionDesigner != null)
				definitionDesigner.UpdateUI();
		}

		private void OnScaleChanged(object sender, EventArgs e)
		{
			InvalidateAllDesigners();
		}

		/// <summary>
		/// Just before the document is saved, a rooted MasterReport path is rewritten relative to
		/// the document's folder. The rewritten value is the relative folder combined with the
		/// master's file name. Nothing changes when the document has no path, or when the master
		/// path is empty or already relative.
		/// </summary>
		private void DocDataSaving(object sender, EventArgs e)
		{
			if (DocData == null || string.IsNullOrEmpty(DocData.Path) || string.IsNullOrEmpty(MasterReport) || !System.IO.Path.IsPathRooted(MasterReport))
				return;

			string relativeDirectory = DesignerHelpers.GetPathRelativeTo(System.IO.Path.GetDirectoryName(MasterReport), System.IO.Path.GetDirectoryName(DocData.Path));
			if (MasterReportPropertyDescriptor != null)
				MasterReportPropertyDescriptor.SetValue(Component, System.IO.Path.Combine(relativeDirectory, System.IO.Path.GetFileName(MasterReport)));
		}

		/// <summary>
		/// Wrapper around the report's document map, created and sited in Initialize.
		/// </summary>
		[ShadowPropertyAttribute("PropertyDocumentMap", "PropertyDocumentMapDescription")]
		[Category("Data")]
		internal DocumentMapDesigner DocumentMap { get; private set; }

		/// <summary>
		/// The design properties below read and write the shared DesignSettings. Each setter
		/// returns early when the value is unchanged and otherwise redraws all designers.
		/// </summary>
		[ShadowPropertyAttribute("PropertyGridMode", "PropertyGridModeDescription")]
		[Category("Design")]
		internal GridMode GridMode
		{
			get { return DesignSettings.GridMode; }
			set
			{
				if (DesignSettings.GridMode == value)
					return;
				DesignSettings.GridMode = value;
				InvalidateAllDesigners();
			}
		}

		[ShadowPropertyAttribute("PropertyDimensionLines", "PropertyDimensionLinesDescription")]
		[Category("Design")]
		internal bool DimensionLines
		{
			get { return DesignSettings.ShowDimensionLines; }
			set
			{
				if (DesignSettings.ShowDimensionLines == value)
					return;
				// Stored as a flag inside LayoutMode, while the getter reads ShowDimensionLines.
				// Setting true ORs the flag in, and false masks it out with ~, leaving the other
				// layout flags untouched.
				DesignSettings.LayoutMode = value ? DesignSettings.LayoutMode | LayoutMode.DimensionLines : DesignSettings.LayoutMode & ~LayoutMode.DimensionLines;
				InvalidateAllDesigners();
			}
		}

		[ShadowPropertyAttribute("PropertyDrawGrid", "PropertyDrawGridDescription")]
		[Category("Design")]
		internal bool DrawGrid
		{
			get { return DesignSettings.DrawGrid; }
			set
			{
				if (DesignSettings.DrawGrid == value)
					return;
				DesignSettings.DrawGrid = value;
				InvalidateAllDesigners();
			}
		}

		[ShadowPropertyAttribute("PropertyGridSpacing", "PropertyGridSpacingDescription")]
		[Category("Design")]
		[TypeConverter(typeof(LengthConverter))]
		internal Length GridSpacing
		{
			// Reads clamp a stored value into the ConversionService range, for example a stored
			// spacing below the minimum reads as the minimum. Writes outside the range throw
			// instead of clamping.
			get
			{
				if (DesignSettings.GridSpacing < ConversionService.MinGridSpacing)
					return ConversionService.MinGridSpacing;
				if (DesignSettings.GridSpacing > ConversionService.MaxGridSpacing)
					return ConversionService.MaxGridSpacing;
				return DesignSettings.GridSpacing;
			}
			set
			{
				if (value < ConversionService.MinGridSpacing || value > ConversionService.MaxGridSpacing)
				{
					string message = string.Format(CommonResources.ErrorInvalidGridSpacingFormat, ConversionService.MinGridSpacing, ConversionService.MaxGridSpacing);
					throw new ArgumentOutOfRangeException("value", message);
				}
				if (value == DesignSettings.GridSpacing)
					return;
				DesignSettings.GridSpacing = value;
				InvalidateAllDesigners();
			}
		}

		/// <summary>
		/// Grid spacing when snapping to the grid, otherwise Length.Empty, which means no fixed
		/// step.
		/// </summary>
		internal Length MinimalSizingIncrement
		{
			get { return SnapToGrid ? GridSpacing : Length.Empty; }
		}

		[ShadowPropertyAttribute("PropertySnapToGrid", "PropertySnapToGridDescription")]
		[Category("Design")]
		internal bool SnapToGrid
		{
			get { return DesignSettings.SnapGrid; }
			// Unlike the other design setters, this one neither compares with the old value nor
			// redraws.
			set { DesignSettings.LayoutMode = value ? DesignSettings.LayoutMode | LayoutMode.SnapGrid : DesignSettings.LayoutMode & ~LayoutMode.SnapGrid; }
		}

		[ShadowPropertyAttribute("PropertySnapToLines", "PropertySnapToLinesDescription")]
		[Category("Design")]
		internal bool SnapToLines
		{
			get { return DesignSettings.SnapLines; }
			set { DesignSettings.LayoutMode = value ? DesignSettings.LayoutMode | LayoutMode.SnapLines : DesignSettings.LayoutMode & ~LayoutMode.SnapLines; }
		}

		[ShadowPropertyAttribute("PropertyPreviewPages", "PropertyPreviewPagesDescription")]
		[Category("Design")]
		internal int PreviewPages
		{
			// The bounds come from resources and are inclusive. A value outside them throws with
			// both limits in the message.
			get { return DesignSettings.PreviewPages; }
			set
			{
				int minValue = CommonResources.PropertyPreviewPagesMinValue;
				int maxValue = CommonResources.PropertyPreviewPagesMaxValue;
				if (value < minValue || value > maxValue)
				{
					string message = string.Format(CommonResources.ErrorInvalidPreviewPagesValue, minValue, maxValue);
					throw new ArgumentOutOfRangeException("value", message);
				}
				DesignSettings.PreviewPages = value;
			}
		}

		[ShadowPropertyAttribute("PropertyRulerUnits", "PropertyRulerUnitsDescription")]
		[Category("Design")]
		[TypeConverter(typeof(RulerUnitsConverter))]
		internal MeasurementUnits RulerUnits
		{
			get { return DesignSettings.DesignUnits; }
			set
			{
				if (value == DesignSettings.DesignUnits)
					return;
				DesignSettings.DesignUnits = value;
				InvalidateAllDesigners();
			}
		}

		/// <summary>
		/// Hidden from the grid but still a shadow property, so it passes the report's custom code
		/// through.
		/// </summary>
		[ShadowPropertyAttribute("ReportCustomCode", "ReportCustomCodeDescription")]
		[Browsable(false)]
		private string Code
		{
			get { return Report.Code; }
			set { Report.Code = value; }
		}

		/// <summary>
		/// Passed through to the current section body's own "Columns" shadow property. Reads fall
		/// back to 1 when that designer or property is missing or the value is not an int, and
		/// writes are dropped in those cases.
		/// </summary>
		[ShadowPropertyAttribute("PropertyColumns", "PropertyColumnsDescription")]
		[Browsable(false)]
		private int Columns
		{
			get
			{
				PropertyDescriptor columnsProperty = BodyDesigner?.ShadowProperties["Columns"];
				if (columnsProperty == null)
					return 1;
				object value = columnsProperty.GetValue(BodyDesigner.Component);
				if (!(value is int))
					return 1;
				return (int)value;
			}
			set
			{
				PropertyDescriptor columnsProperty = BodyDesigner?.ShadowProperties["Columns"];
				if (columnsProperty == null)
					return;
				columnsProperty.SetValue(BodyDesigner.Component, value);
			}
		}

		[ShadowPropertyAttribute("PropertyColumnSpacing", "PropertyColumnSpacingDescription")]
		[Browsable(false)]
		[TypeConverter(typeof(LengthConverter))]
		private Length ColumnSpacing
		{
			// Falls back to the culture default when the body designer or its property is missing,
			// when the value is not a Length, or when the spacing is undefined.
			get
			{
				BodyDesigner bodyDesigner = BodyDesigner;
				if (bodyDesigner == null)
					return _cultureService.ColumnSpacingDefault;
				PropertyDescriptor spacingProperty = bodyDesigner.ShadowProperties["ColumnSpacing"];
				if (spacingProperty == null)
					return _cultureService.ColumnSpacingDefault;
				object value = spacingProperty.GetValue(BodyDesigner.Component);
				if (!(value is Length))
					return _cultureService.ColumnSpacingDefault;
				var spacing = (Length)value;
				if (spacing.IsUndefined)
					return _cultureService.ColumnSpacingDefault;
				return spacing;
			}
			set
			{
				if (BodyDesigner == null)
					return;
				BodyDesigner.ShadowProperties["ColumnSpacing"]?.SetValue(BodyDesigner.Component, value);
			}
		}

		/// <summary>
		/// Resolves the body designer of the current section. The host and the definition designer
		/// are dereferenced without checks, so both must exist.
		/// </summary>
		private BodyDesigner BodyDesigner
		{
			get
			{
				IDesignerHost host = GetDesignerHost();
				var definitionDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
				return host.GetDesigner(definitionDesigner.CurrentReportSection.Body) as BodyDesigner;
			}
		}

		/// <summary>
		/// Reads as an empty string when there is no master content service, and writes are ignored
		/// in that case.
		/// </summary>
		private string MasterReport
		{
			get { return _masterContentService == null ? string.Empty : _masterContentService.MasterReport; }
			set
			{
				if (_masterContentService == null)
					return;
				_masterContentService.MasterReport = value;
			}
		}

		/// <summary>
		/// Builds a new MasterReport descriptor on every access instead of caching one.
		/// </summary>
		private static PropertyDescriptor MasterReportPropertyDescriptor
		{
			get
			{
				return new ShadowProperty(TypeDescriptor.CreateProperty(typeof(Report), "MasterReport", typeof(string), new Attribute[] { Categories.Design, new DescriptionAttribute("MasterReport") }), "MasterReport", false);
			}
		}

		internal static PropertyDescriptor ThemePropertyDescriptor
		{
			get
			{
				if (_themeDescriptor == null)
					_themeDescriptor = TypeDescriptor.GetProperties(typeof(Report))["ThemeUri"];
				return _themeDescriptor;
			}
		}

		/// <summary>
		/// Read-only reference to the report's theme list. Edits go through
		/// ReportThemesUiTypeEditor, and the resulting "Themes" change event rebuilds the theme in
		/// OnComponentChanged.
		/// </summary>
		[ShadowPropertyAttribute("PropertyThemes", "PropertyThemesDescription")]
		[Editor(typeof(ReportThemesUiTypeEditor), typeof(UITypeEditor))]
		internal ExpressionInfoCollection Themes
		{
			get { return Report.Themes; }
		}

		[ShadowPropertyAttribute("PropertyStyleSheet", "PropertyStyleSheetDescription")]
		[TypeConverter(typeof(StyleSheetConverter))]
		internal StyleSheetDesigner StyleSheet { get; private set; }

		/// <summary>
		/// Creates a descriptor on the Report type with the given attributes and wraps it in a
		/// ShadowProperty under a localized display name, so the grid edits the report property
		/// directly.
		/// </summary>
		private static ShadowProperty CreateReportProxy(string propertyName, Type propertyType, string displayName, params Attribute[] attributes)
		{
			return new ShadowProperty(TypeDescriptor.CreateProperty(typeof(Report), propertyName, propertyType, attributes), displayName, false);
		}

		/// <summary>
		/// Adds or replaces entries by key. The "References" entry is backed by the report's
		/// CodeModules property, and EmbeddedStyleSheets gets an empty display name. The
		/// ActiveLayer entry targets ReportDesignerProperties and is not browsable. CollateBy and
		/// ConsumeContainerWhitespace carry the FplOnly and CplOnly markers.
		/// </summary>
		private void AddShadowProxies()
		{
			ShadowProperties["DataElementName"] = CreateReportProxy("DataElementName", typeof(string), CommonResources.PropertyDataElementName, Categories.Data, new DescriptionAttribute(CommonResources.PropertyDataElementNameDescription));
			ShadowProperties["DataElementStyle"] = CreateReportProxy("DataElementStyle", typeof(DataElementStyle), CommonResources.PropertyDataElementStyle, Categories.Data, new DescriptionAttribute(CommonResources.PropertyDataElementStyleDescription));
			ShadowProperties["DataSchema"] = CreateReportProxy("DataSchema", typeof(string), CommonResources.PropertyDataSchema, Categories.Data, new DescriptionAttribute(CommonResources.PropertyDataSchemaDescription));
			ShadowProperties["DataTransform"] = CreateReportProxy("DataTransform", typeof(string), CommonResources.PropertyDataTransform, Categories.Data, new DescriptionAttribute(CommonResources.PropertyDataTransformDescription));
			ShadowProperties["ReportParameters"] = CreateReportProxy("ReportParameters", typeof(ReportParameterCollection), CommonResources.PropertyReportParameters, Categories.Data, new DescriptionAttribute(CommonResources.PropertyReportParametersDescription));
			ShadowProperties["Author"] = CreateReportProxy("Author", typeof(string), CommonResources.PropertyAuthor, new DescriptionAttribute(CommonResources.PropertyAuthorDescription));
			ShadowProperties["AutoRefresh"] = CreateReportProxy("AutoRefresh", typeof(int), CommonResources.PropertyAutoRefresh, new DescriptionAttribute(CommonResources.PropertyAutoRefreshDescription));
			ShadowProperties["Classes"] = CreateReportProxy("Classes", typeof(CodeClassCollection), CommonResources.PropertyClasses, new DescriptionAttribute(CommonResources.PropertyClassesDescription));
			ShadowProperties["Description"] = CreateReportProxy("Description", typeof(string), CommonResources.PropertyDescription, new DescriptionAttribute(CommonResources.PropertyDescriptionDescription));
			ShadowProperties["EmbeddedImages"] = CreateReportProxy("EmbeddedImages", typeof(EmbeddedImageCollection), CommonResources.PropertyEmbeddedImages, new DescriptionAttribute(CommonResources.PropertyEmbeddedImagesDescription));
			ShadowProperties["EmbeddedStyleSheets"] = CreateReportProxy("EmbeddedStyleSheets", typeof(List<EmbeddedStyleSheet>), string.Empty, new DescriptionAttribute(CommonResources.PropertyEmbeddedStyleSheetsDescription));
			ShadowProperties["Language"] = CreateReportProxy("Language", typeof(ExpressionInfo), CommonResources.PropertyLanguage,
				new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
				new TypeConverterAttribute(typeof(LanguageExpressionInfoConverter)),
				new DefaultValueAttribute((string)DesignerDefaults.Language),
				new DescriptionAttribute(CommonResources.PropertyLanguageDescription));
			ShadowProperties["References"] = CreateReportProxy("CodeModules", typeof(System.Collections.Specialized.StringCollection), CommonResources.PropertyCodeModules, new DescriptionAttribute(CommonResources.PropertyCodeModulesDescription));
			ShadowProperties["CollateBy"] = CreateReportProxy("CollateBy", typeof(CollateBy), CommonResources.PropertyCollateBy, new DescriptionAttribute(CommonResources.PropertyCollateByDescription), new GrapeCity.ActiveReports.Internal.FplOnlyAttribute());
			ShadowProperties["StartPageNumber"] = CreateReportProxy("StartPageNumber", typeof(int), CommonResources.PropertyStartPageNumber, new DefaultValueAttribute(1), new DescriptionAttribute(CommonResources.PropertyStartPageNumberDescription));
			ShadowProperties[ActiveLayerShadowProperty] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(ReportDesignerProperties), "ActiveLayer", typeof(string), new Attribute[] { new BrowsableAttribute(false) }), (string)null, false);
			ShadowProperties["ConsumeContainerWhitespace"] = CreateReportProxy("ConsumeContainerWhitespace", typeof(bool), CommonResources.PropertyConsumeWhiteSpace, new DescriptionAttribute(CommonResources.PropertyConsumeWhiteSpaceDescription), new GrapeCity.ActiveReports.Internal.CplOnlyAttribute());
		}

		/// <summary>
		/// Changing the language redraws all designers.
		/// </summary>
		private ExpressionInfo Language
		{
			get { return Report.Language; }
			set
			{
				Report.Language = value;
				InvalidateAllDesigners();
			}
		}

		/// <summary>
		/// Exposes the report's custom property definitions under empty resource names. The setter
		/// ignores its value, so only the collection's contents can change.
		/// </summary>
		[ShadowPropertyAttribute("", "")]
		[Browsable(false)]
		private CustomPropertyDefinitionCollection CustomProperties
		{
			get { return _report.CustomProperties; }
			set { }
		}

		internal ShadowPropertyCollection ShadowProperties
		{
			get { return shadowProperties; }
		}

		/// <summary>
		/// Infers descriptors from ReportDesigner's own type, whose members carry
		/// ShadowPropertyAttribute.
		/// </summary>
		private void InitializeShadowProperties()
		{
			shadowProperties.InferShadowProperties(GetType());
		}

		public IComponent Component
		{
			get { return _report; }
		}

		/// <summary>
		/// Throws for anything that is not a Report. An unsited report stops right after being
		/// stored, and a missing DesignerActionService also stops setup early. In that case there
		/// are no services, no document map and no designer properties. Otherwise the steps run in
		/// order: action lists, event subscriptions, services, the document, document map and style
		/// sheet wrappers, the designer property descriptors, the read-only locks, the default
		/// layer, and the command executor.
		/// </summary>
		public void Initialize(IComponent component)
		{
			_report = component as Report;
			if (_report == null)
				throw new ArgumentException("Invalid component type", "component");
			if (component.Site == null)
				return;

			var actionService = component.Site.GetService(typeof(Actions.DesignerActionService)) as Actions.DesignerActionService;
			if (actionService == null)
				return;

			_actionLists = new Actions.DesignerActionListCollection(component, actionService);
			_actionLists.Add(new ReportActionList(this));

			_notificationService = component.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
			if (_notificationService != null)
			{
				_notificationService.ComponentChanged += OnComponentChanged;
				_notificationService.ScaleChanged += OnScaleChanged;
			}
			SelectionService.SelectionChanged += SelectionServiceOnSelectionChanged;

			_undoService = component.Site.GetService(typeof(UndoService)) as UndoService;
			_masterContentService = component.Site.GetService(typeof(IMasterContentService)) as IMasterContentService;
			_themeService = component.Site.GetService(typeof(ITheme)) as ITheme;
			DocData = component.Site.GetService(typeof(ITextDocument)) as ITextDocument;
			if (DocData != null)
				DocData.Saving += DocDataSaving;

			DocumentMap = new DocumentMapDesigner(_report.DocumentMap);
			DocumentMap.Site = new ItemSite(_report, DocumentMap, "DocumentMap");
			StyleSheet = new StyleSheetDesigner(_report);
			StyleSheet.Site = new ItemSite(_report, StyleSheet, "StyleSheet");

			// Replaces any instance that DesignerProperties may have created earlier. Its
			// descriptors are then merged into the shadow collection under their own names.
			_reportDesignerProperties = new ReportDesignerProperties(this);
			foreach (PropertyDescriptor descriptor in _reportDesignerProperties.GetProperties().OfType<PropertyDescriptor>())
				ShadowProperties[descriptor.Name] = descriptor;

			// Inside a master report, StartPageNumber and LayoutPagesOrder are locked read-only.
			if (DesignerHelpers.IsInMasterReport(_masterContentService))
			{
				MakePropertyReadOnly("StartPageNumber");
				MakePropertyReadOnly("LayoutPagesOrder");
			}
			// "default" is the name that LayerDesigner.IsDefaultLayer looks for, compared
			// case-insensitively.
			ActiveLayer = "default";

			// The existing ICommonCommandExecutor is removed first, so the report parts handler
			// takes its place instead of the add clashing with a registered service.
			var serviceContainer = (IServiceContainer)GetDesignerHost();
			serviceContainer.RemoveService(typeof(ICommonCommandExecutor));
			serviceContainer.AddService(typeof(ICommonCommandExecutor), new ReportPartsCommandHandler(this));
		}

		private void MakePropertyReadOnly(string propertyName)
		{
			(ShadowProperties[propertyName] as ShadowProperty)?.SetReadonly(true);
		}

		/// <summary>
		/// The active layer follows the LayerName of the primary selection when that is a report
		/// item. Other selections leave it as it is.
		/// </summary>
		private void SelectionServiceOnSelectionChanged(object sender, EventArgs e)
		{
			var item = SelectionService.PrimarySelection as ReportItem;
			if (item != null)
				ActiveLayer = item.LayerName;
		}

		/// <summary>
		/// Designer action methods flagged IncludeAsDesignerVerb become verbs in sorted order. The
		/// smart panel verb is always appended, and the fixed layout verb only for FPL reports. The
		/// list is cached after the first build.
		/// </summary>
		public DesignerVerbCollection Verbs
		{
			get
			{
				if (_verbs == null)
				{
					_verbs = new DesignerVerbCollection();
					Actions.DesignerActionListCollection actionLists = _actionLists;
					if (actionLists != null && actionLists.Count > 0)
					{
						foreach (Actions.DesignerActionList list in actionLists)
						{
							foreach (Actions.DesignerActionItem item in list.GetSortedActionItems())
							{
								var methodItem = item as Actions.DesignerActionMethodItem;
								if (methodItem != null && methodItem.IncludeAsDesignerVerb)
									_verbs.Add(new DesignerVerb(methodItem.DisplayName, new EventHandler(methodItem.Handler), methodItem.CommandID));
							}
						}
					}

					_verbs.Add(new DesignerVerb(CommonResources.OpenSmartPanelLinkText, (sender, e) => OpenSmartPanel()));
					if (DesignerHelpers.IsFplReport(Report))
						_verbs.Add(new DesignerVerb(CommonResources.ReportMenuFixedLayoutProperties, (sender, e) => OpenFixedPageSmartDialog()));
				}
				return _verbs;
			}
		}

		/// <summary>
		/// Resets the target page to HomePage, so IWizardProvider.CreateWizard builds the main
		/// panel. The panel is shown inside the package's DPI scope when that service exists.
		/// </summary>
		private void OpenSmartPanel()
		{
			if (Component == null || Component.Site == null)
				return;
			var actionUI = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
			if (actionUI == null)
				return;

			SmartPanelTarget = SmartPanelPage.HomePage;
			var packageService = Component.Site.GetService(typeof(IPackageService)) as IPackageService;
			if (packageService == null)
			{
				actionUI.ShowUI(Component);
				return;
			}
			packageService.RunInSystemAwareDpiScope(() => { actionUI.ShowUI(Component); });
		}

		/// <summary>
		/// Temporarily selects the fixed page definition, runs its Properties command, and then
		/// restores the previous selection. Without a selection track service the command still
		/// runs, but no selection changes.
		/// </summary>
		private void OpenFixedPageSmartDialog()
		{
			var fixedPage = DesignerHelpers.GetFixedPageDefinition(Component as Report);
			ICollection previousSelection = null;
			var selectionTrack = GetDesignerHost().GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
			if (selectionTrack != null)
			{
				previousSelection = selectionTrack.GetSelectedComponents();
				selectionTrack.SetSelectedComponents(new[] { fixedPage }, SelectionTypes.Replace);
			}

			ICollection result;
			PropertyItemProvider.Create(fixedPage).ExecuteCommand(ComponentCommand.Properties, new int[1], out result);

			if (selectionTrack != null)
				selectionTrack.SetSelectedComponents(previousSelection, SelectionTypes.Replace);
		}

		/// <summary>
		/// Returns false only when there is no IUIService. Missing parts, a missing editor, a
		/// cancelled edit and a non-applying call all return true. When applying, the designer
		/// parts are cleared and a designer is added for each edited part. Since the list was just
		/// cleared, the Any check only skips a part that appears more than once in the edited
		/// collection.
		/// </summary>
		internal bool OpenReportPartsEditor(IDesignCollectionInternal collection, bool applyChanges)
		{
			var uiService = Component.Site.GetService(typeof(IUIService)) as IUIService;
			if (uiService == null)
				return false;

			PropertyDescriptor partsProperty = DesignerProperties.GetProperties().OfType<PropertyDescriptor>().FirstOrDefault(p => p.Name == "ReportParts");
			if (partsProperty == null)
				return true;

			var services = new ServiceContainer(Component.Site);
			services.AddService(typeof(IWindowsFormsEditorService), EditorServiceAdapter.ToWindowsFormsEditorService(uiService));
			// The context instance is the report when applyChanges is false and null when it is
			// true.
			var context = new TypeDescriptorContext(Component.Site, applyChanges ? null : _report, partsProperty, GetDesignerHost() as IContainer);

			var editor = partsProperty.GetEditor(typeof(UITypeEditor)) as DesignCollectionEditor;
			if (editor == null)
				return true;

			var editedCollection = editor.EditValue(context, services, collection) as IDesignCollectionInternal;
			if (editor.IsCancelled || !applyChanges)
				return true;

			using (new ComponentUpdate(Component))
			{
				DesignerProperties.ReportParts.Clear();
				foreach (ReportPart part in editedCollection.Components)
				{
					if (!((IEnumerable<DesignReportPart>)DesignerProperties.ReportParts).Any(p => ReferenceEquals(p.Component, part)))
					{
						DesignReportPart partDesigner = DesignerProperties.ReportParts.CreateDesigner(part);
						DesignerProperties.ReportParts.AddWithNotify(partDesigner);
					}
				}
			}
			return true;
		}

		public void DoDefaultAction()
		{
		}

		/// <summary>
		/// Only PostFilterProperties does work. The other filter hooks leave the dictionaries
		/// unchanged.
		/// </summary>
		void IDesignerFilter.PreFilterAttributes(IDictionary attributes)
		{
		}

		void IDesignerFilter.PreFilterEvents(IDictionary events)
		{
		}

		void IDesignerFilter.PostFilterAttributes(IDictionary attributes)
		{
		}

		void IDesignerFilter.PreFilterProperties(IDictionary properties)
		{
		}

		void IDesignerFilter.PostFilterEvents(IDictionary events)
		{
		}

		/// <summary>
		/// Discards the reflected properties and fills the grid only from the shadow collection.
		/// IsApplicable accepts every name, so BrowsableProperties.Apply alone decides what
		/// appears.
		/// </summary>
		void IDesignerFilter.PostFilterProperties(IDictionary properties)
		{
			properties.Clear();
			IDesignerHost host = GetDesignerHost();
			IEnumerable<KeyValuePair<string, PropertyDescriptor>> shadow = ShadowProperties.Properties;
			BrowsableProperties.Apply(properties, shadow, IsApplicable, host);
		}

		private static bool IsApplicable(string propertyName)
		{
			return true;
		}

		public event EventHandler Disposed;

		/// <summary>
		/// The designer is never sited, and assignments are ignored.
		/// </summary>
		public ISite Site
		{
			get { return null; }
			set { }
		}

		/// <summary>
		/// A second call does nothing. The event handlers are detached in the reverse of the
		/// Initialize subscriptions. Disposed is raised before the flag is set. The
		/// SelectionService getter needs the report's site to still be reachable here.
		/// </summary>
		public void Dispose()
		{
			if (isDisposed)
				return;
			if (_notificationService != null)
			{
				_notificationService.ComponentChanged -= OnComponentChanged;
				_notificationService.ScaleChanged -= OnScaleChanged;
			}
			SelectionService.SelectionChanged -= SelectionServiceOnSelectionChanged;
			if (DocData != null)
				DocData.Saving -= DocDataSaving;
			Disposed?.Invoke(this, EventArgs.Empty);
			isDisposed = true;
		}

		/// <summary>
		/// Set to HomePage by OpenSmartPanel and read by IWizardProvider.CreateWizard to choose the
		/// panel.
		/// </summary>
		internal SmartPanelPage SmartPanelTarget { get; set; }

		IWizardNavigator IWizardProvider.CreateWizard()
		{
			return CreateWizard(SmartPanelTarget);
		}

		/// <summary>
		/// Maps each page to its smart panel builder. Slicers get a null second argument, and any
		/// other value falls back to the main panel.
		/// </summary>
		private IWizardNavigator CreateWizard(SmartPanelPage page)
		{
			switch (page)
			{
				case SmartPanelPage.ReportParametersPage:
					return ReportSmartPanelBuilder.BuildReportParametersSmartPanel(this);
				case SmartPanelPage.ResourcesPage:
					return ReportSmartPanelBuilder.BuildReportResourcesSmartPanel(this);
				case SmartPanelPage.ReferencesPage:
					return ReportSmartPanelBuilder.BuildReportReferencesSmartPanel(this);
				case SmartPanelPage.ThemesPage:
					return ReportSmartPanelBuilder.BuildReportThemesSmartPanel(this);
				case SmartPanelPage.SlicersPage:
					return ReportSmartPanelBuilder.BuildReportSlicersSmartPanel(this, null);
				default:
					return ReportSmartPanelBuilder.BuildMainSmartPanel(this);
			}
		}

		/// <summary>
		/// The first argument is unboxed to SmartPanelPage. A null or empty array opens the home
		/// page.
		/// </summary>
		IWizardNavigator IWizardProviderEx.CreateWizard(object[] args)
		{
			return CreateWizard(args != null && args.Length != 0 ? (SmartPanelPage)args[0] : SmartPanelPage.HomePage);
		}

		/// <summary>
		/// Goes through the shadow descriptor rather than the field, so reads and writes land on
		/// ReportDesignerProperties.ActiveLayer, which IsDesignTimeOnly marks as design-time only.
		/// </summary>
		public string ActiveLayer
		{
			get { return (string)shadowProperties[ActiveLayerShadowProperty].GetValue(DesignerProperties); }
			set { shadowProperties[ActiveLayerShadowProperty].SetValue(DesignerProperties, value); }
		}

		/// <summary>
		/// Keeps the active layer when it still matches a layer name, ignoring case. Otherwise it
		/// falls back to the default layer, or stays unchanged if there is no default layer.
		/// </summary>
		private void UpdateActiveLayer()
		{
			string currentActiveLayer = (string)shadowProperties[ActiveLayerShadowProperty].GetValue(DesignerProperties);
			var layers = (IEnumerable<LayerDesigner>)DesignerProperties.Layers;
			if (layers.Any(layer => string.Equals(layer.Name, currentActiveLayer, StringComparison.InvariantCultureIgnoreCase)))
				return;

			LayerDesigner defaultLayer = layers.FirstOrDefault(layer => layer.IsDefaultLayer);
			if (defaultLayer != null)
				shadowProperties[ActiveLayerShadowProperty].SetValue(DesignerProperties, defaultLayer.Name);
		}

		internal ReportDesignerProperties DesignerProperties
		{
			get { return _reportDesignerProperties ?? (_reportDesignerProperties = new ReportDesignerProperties(this)); }
		}

		/// <summary>
		/// Resolved through the report's definition designer on each access, so it follows tab
		/// switches.
		/// </summary>
		public ReportSection CurrentReportSection
		{
			get { return DesignerHelpers.GetReportDefinitionDesigner(Report).CurrentReportSection; }
		}

		/// <summary>
		/// Each undefined margin reads as the culture default, side by side.
		/// </summary>
		[Browsable(false)]
		internal DesignMargins Margins
		{
			get
			{
				ReportSectionPage page = CurrentReportSection.Page;
				Length left = page.LeftMargin;
				if (left.IsUndefined)
					left = _cultureService.MarginDefault;
				Length right = page.RightMargin;
				if (right.IsUndefined)
					right = _cultureService.MarginDefault;
				Length top = page.TopMargin;
				if (top.IsUndefined)
					top = _cultureService.MarginDefault;
				Length bottom = page.BottomMargin;
				if (bottom.IsUndefined)
					bottom = _cultureService.MarginDefault;
				return new DesignMargins(left, right, top, bottom);
			}
			// For FPL reports, the incoming margins are shrunk against every fixed page in turn,
			// so the items of all pages still fit. Child placement is refreshed before the margins
			// are stored on the current section's page.
			set
			{
				if (DesignerHelpers.IsFplReport(Report))
				{
					var fixedPage = DesignerHelpers.GetFixedPageDefinition(Component as Report);
					foreach (Page page in fixedPage.Pages)
						value = RestrictMargins(value, page);
					(GetDesignerHost().GetDesigner(fixedPage) as FixedPageDesigner)?.UpdateChildDesignersPlacement();
				}
				CurrentReportSection.Page.LeftMargin = value.Left;
				CurrentReportSection.Page.RightMargin = value.Right;
				CurrentReportSection.Page.TopMargin = value.Top;
				CurrentReportSection.Page.BottomMargin = value.Bottom;
			}
		}

		internal string DesignPaperSizeName { get; set; }

		/// <summary>
		/// The width and height fall back to the culture defaults when undefined, and are paired
		/// with the current DesignPaperSizeName.
		/// </summary>
		internal PageDesignSize PageSizeInternal
		{
			get
			{
				Length width = CurrentReportSection.Page.PageWidth;
				if (width.IsUndefined)
					width = _cultureService.PageDefaultWidth;
				Length height = CurrentReportSection.Page.PageHeight;
				if (height.IsUndefined)
					height = _cultureService.PageDefaultHeight;
				return new PageDesignSize(DesignPaperSizeName, width, height);
			}
		}

		/// <summary>
		/// Header and Footer are hidden shadow properties that follow whichever section is current.
		/// </summary>
		[ShadowPropertyAttribute("Header", "Header")]
		[Browsable(false)]
		private PageHeaderFooter Header
		{
			get { return CurrentReportSection.Page.PageHeader; }
		}

		[ShadowPropertyAttribute("Footer", "Footer")]
		[Browsable(false)]
		private PageHeaderFooter Footer
		{
			get { return CurrentReportSection.Page.PageFooter; }
		}

		/// <summary>
		/// The report's own fixed page definition takes priority over the argument. The active page
		/// size of its designer is pushed to the current section's body designer.
		/// </summary>
		internal void UpdateBodyDesignerSize(GrapeCity.ActiveReports.PageReportModel.FixedPage fixedPage)
		{
			fixedPage = DesignerHelpers.GetFixedPageDefinition(Component as Report) ?? fixedPage;
			var fixedPageDesigner = GetDesignerHost().GetDesigner(fixedPage) as FixedPageDesigner;
			if (fixedPageDesigner != null)
			{
				DesignSize pageSize = fixedPageDesigner.GetActivePageSize();
				ReportDefinitionDesigner definitionDesigner = DesignerHelpers.GetReportDefinitionDesigner(Component);
				var bodyDesigner = GetDesignerHost().GetDesigner(definitionDesigner.CurrentReportSection.Body) as BodyDesigner;
				if (bodyDesigner != null)
					bodyDesigner.SetFixedPageSize(pageSize.Width, pageSize.Height);
			}
		}

		/// <summary>
		/// Compares against the margins and page size as they are now, which the Margins setter has
		/// not yet changed.
		/// </summary>
		private DesignMargins RestrictMargins(DesignMargins margins, Page page)
		{
			return RestrictMargins(Margins, PageSizeInternal.Width, PageSizeInternal.Height, margins, page);
		}

		/// <summary>
		/// When the items do not fit, the margins shrink by the overflow. The shrink is taken from
		/// whichever side alone differs from the current margins, and is split evenly otherwise.
		/// For example, with width 8.5in, new margins of 1in each and items reaching 7in, the
		/// available width is 6.5in and the overflow is 0.5in. If only the left margin was edited,
		/// it becomes 0.5in. If both or neither were edited, each loses 0.25in.
		/// </summary>
		internal static DesignMargins RestrictMargins(DesignMargins currentMargins, Length pageWidth, Length pageHeight, DesignMargins newMargins, Page page)
		{
			Length left = newMargins.Left;
			Length right = newMargins.Right;
			Length top = newMargins.Top;
			Length bottom = newMargins.Bottom;
			DesignSize bottomRight = GetBottomRight(page);
			Length availableWidth = pageWidth - left - right;
			Length availableHeight = pageHeight - top - bottom;

			if (DesignerHelpers.ApproxLess(availableWidth, bottomRight.Width))
			{
				Length excess = bottomRight.Width - availableWidth;
				if (!DesignerHelpers.ApproxEquals(left, currentMargins.Left) && DesignerHelpers.ApproxEquals(right, currentMargins.Right))
				{
					left = SubtractLength(left, excess);
				}
				else if (DesignerHelpers.ApproxEquals(left, currentMargins.Left) && !DesignerHelpers.ApproxEquals(right, currentMargins.Right))
				{
					right = SubtractLength(right, excess);
				}
				else
				{
					Length half = Length.FromTwips(excess.ToTwips() / 2f, excess.OriginalUnit);
					left = SubtractLength(left, half);
					right = SubtractLength(right, half);
				}
			}

			// The same rule applies vertically, with top and bottom in place of left and right.
			if (DesignerHelpers.ApproxLess(availableHeight, bottomRight.Height))
			{
				Length excess = bottomRight.Height - availableHeight;
				if (!DesignerHelpers.ApproxEquals(top, currentMargins.Top) && DesignerHelpers.ApproxEquals(bottom, currentMargins.Bottom))
				{
					top = SubtractLength(top, excess);
				}
				else if (DesignerHelpers.ApproxEquals(top, currentMargins.Top) && !DesignerHelpers.ApproxEquals(bottom, currentMargins.Bottom))
				{
					bottom = SubtractLength(bottom, excess);
				}
				else
				{
					Length half = Length.FromTwips(excess.ToTwips() / 2f, excess.OriginalUnit);
					top = SubtractLength(top, half);
					bottom = SubtractLength(bottom, half);
				}
			}

			return new DesignMargins(left, right, top, bottom);
		}

		/// <summary>
		/// Works in twips, keeps the original unit of the value, and never goes below zero. For
		/// example, 720 twips minus 1000 twips gives 0, so the margins can still be too large
		/// afterwards.
		/// </summary>
		private static Length SubtractLength(Length value, Length amount)
		{
			return Length.FromTwips(Math.Max(value.ToTwips() - amount.ToTwips(), 0f), value.OriginalUnit);
		}

		/// <summary>
		/// Grows the page instead of shrinking the margins. For example, a width of 8in with 1in
		/// margins leaves 6in; items reaching 6.5in make the width 8.5in. An axis that already fits
		/// keeps its size.
		/// </summary>
		internal static DesignSize RestrictSize(DesignMargins margins, DesignSize size, Page page)
		{
			Length width = size.Width;
			Length height = size.Height;
			DesignSize bottomRight = GetBottomRight(page);
			Length availableWidth = width - margins.Left - margins.Right;
			Length availableHeight = height - margins.Top - margins.Bottom;
			if (DesignerHelpers.ApproxLess(availableWidth, bottomRight.Width))
				width += bottomRight.Width - availableWidth;
			if (DesignerHelpers.ApproxLess(availableHeight, bottomRight.Height))
				height += bottomRight.Height - availableHeight;
			return new DesignSize(width, height);
		}

		/// <summary>
		/// Finds the furthest right and bottom edges of the page's items. When an item's fixed size
		/// on an axis is negative, only its Left or Top position counts. Both values start at
		/// default and are treated as unset through IsUndefined.
		/// </summary>
		private static DesignSize GetBottomRight(Page page)
		{
			Length right = default(Length);
			Length bottom = default(Length);
			foreach (ReportItem item in page.ReportItems)
			{
				DesignSize size = DesignerHelpers.GetFixedSize(item, new DesignSize(item.Width, item.Height));
				if (size.Width.ToTwips() >= 0f)
				{
					if (right.IsUndefined || item.Left + size.Width > right)
						right = item.Left + size.Width;
				}
				else if (right.IsUndefined || item.Left > right)
				{
					right = item.Left;
				}

				if (size.Height.ToTwips() >= 0f)
				{
					if (bottom.IsUndefined || item.Top + size.Height > bottom)
						bottom = item.Top + size.Height;
				}
				else if (bottom.IsUndefined || item.Top > bottom)
				{
					bottom = item.Top;
				}
			}
			return new DesignSize(right, bottom);
		}

		/// <summary>
		/// The smart-panel and command surface for the report. Methods marked with UICommand become
		/// command items through InferCommandItems, and a named status method decides each
		/// command's visibility and enabled state.
		/// </summary>
		private sealed class ReportActionList : Actions.DesignerActionList
		{
			private const string DesignerCommandSet = "25E51843-4FFF-4D70-817C-ADE01A6864A0";
			private const string StandardCommandSet = "5efc7975-14bc-11cf-9b2b-00aa00573819";

			private readonly ReportDesigner _designer;
			private ICoreSelectionTrackService _selectionService;

			/// <summary>
			/// Resolved lazily from the report's site and cached once found.
			/// </summary>
			private ICoreSelectionTrackService SelectionService
			{
				get
				{
					if (_selectionService == null && _designer?.Report?.Site != null)
						_selectionService = _designer.Report.Site.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
					return _selectionService;
				}
			}

			/// <summary>
			/// The base gets the component or null before the designer is checked, so a null
			/// designer still throws ArgumentNullException from the body.
			/// </summary>
			public ReportActionList(ReportDesigner designer)
				: base(designer == null ? null : designer.Component)
			{
				if (designer == null)
					throw new ArgumentNullException("designer");
				_designer = designer;
			}

			public override Actions.DesignerActionItemCollection GetSortedActionItems()
			{
				var items = new Actions.DesignerActionItemCollection();
				items.Add(new ActionCategoryItem("Data"));
				items.Add(new ActionCategoryItem("Design"));
				items.Add(new ActionCategoryItem("Layout"));
				// Only descriptors whose component type is ReportDesigner or Report become
				// property items. The owner is the designer or the report to match, and any other
				// descriptor is skipped.
				foreach (PropertyDescriptor descriptor in _designer.ShadowProperties.PropertyDescriptors)
				{
					if (descriptor.ComponentType == typeof(ReportDesigner) || descriptor.ComponentType == typeof(Report))
					{
						IComponent owner = descriptor.ComponentType == typeof(ReportDesigner) ? _designer : _designer.Component;
						items.Add(new PropertyActionItem(descriptor, owner));
					}
				}
				InferCommandItems(this, items);
				return items;
			}

			/// <summary>
			/// FPL reports ignore this command. Otherwise it runs the current section's command
			/// 4610, which matches PageHeaderFooterStatusCheck mapping 259 to 4610.
			/// </summary>
			[UICommand(DesignerCommandSet, 259, "PageHeaderFooterStatusCheck")]
			private CommandStatus OnPageHeader(ICollection args, out ICollection result)
			{
				result = null;
				if (_designer == null)
					return CommandStatus.CreateExecutionError("Unknown error");
				if (DesignerHelpers.IsFplReport(_designer.Report))
					return CommandStatus.NoError;

				CommandID commandId;
				CommandItem commandItem = GetCommandItem(4610, out commandId);
				if (commandItem != null)
				{
					ICollection commandResult;
					commandItem.Execute(commandId, args, out commandResult);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Command 260 runs section command 4611 in the same way.
			/// </summary>
			[UICommand(DesignerCommandSet, 260, "PageHeaderFooterStatusCheck")]
			private CommandStatus OnPageFooter(ICollection args, out ICollection result)
			{
				result = null;
				if (_designer == null)
					return CommandStatus.CreateExecutionError("Unknown error");
				if (DesignerHelpers.IsFplReport(_designer.Report))
					return CommandStatus.NoError;

				CommandID commandId;
				CommandItem commandItem = GetCommandItem(4611, out commandId);
				if (commandItem != null)
				{
					ICollection commandResult;
					commandItem.Execute(commandId, args, out commandResult);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Mirrors the visibility, enabled and latched state of the matching section command.
			/// If that command is not found, it reports hidden and disabled.
			/// </summary>
			private Actions.CommandState PageHeaderFooterStatusCheck(int commandId)
			{
				int sectionCommandId = commandId == 259 ? 4610 : 4611;
				CommandID id;
				CommandItem commandItem = GetCommandItem(sectionCommandId, out id);
				if (commandItem != null)
					return new Actions.CommandState(commandItem.Visible, commandItem.Enabled, commandItem.Latched);
				return new Actions.CommandState(false, false, false);
			}

			/// <summary>
			/// Builds the id in the designer command set and asks ReportCommandHandler for the
			/// matching item on the current section.
			/// </summary>
			private CommandItem GetCommandItem(int id, out CommandID commandId)
			{
				IDesignerHost host = _designer.GetDesignerHost();
				var definitionDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
				commandId = new CommandID(new Guid(DesignerCommandSet), id);
				return ReportCommandHandler.GetCommandItemForComponent(host.GetService(typeof(Actions.DesignerActionService)) as Actions.DesignerActionService, definitionDesigner.CurrentReportSection, commandId);
			}

			/// <summary>
			/// FPL reports ignore this command. Otherwise it appends a new default section.
			/// </summary>
			[UICommand(DesignerCommandSet, 4608, "CanSectionAddStatusCheck")]
			private CommandStatus OnReportSectionAdd(ICollection args, out ICollection result)
			{
				result = null;
				if (_designer == null)
					return CommandStatus.CreateExecutionError("Unknown error");
				if (DesignerHelpers.IsFplReport(_designer.Report))
					return CommandStatus.NoError;
				_designer.AddReportSection(null, null);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Always visible. Because &amp;&amp; binds tighter than ||, Dashboard mode alone
			/// enables it. Otherwise the report must be non-FPL, outside a master report and in
			/// MultiSection mode.
			/// </summary>
			private Actions.CommandState CanSectionAddStatusCheck(int commandId)
			{
				IDesignerHost host = _designer.GetDesignerHost();
				var definitionDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
				bool enabled = !DesignerHelpers.IsFplReport(_designer.Report) && !DesignerHelpers.IsInMasterReport(_designer._masterContentService) && definitionDesigner.Mode == DesignMode.MultiSection || definitionDesigner.Mode == DesignMode.Dashboard;
				return new Actions.CommandState(true, enabled, false);
			}

			private static IEnumerable<ReportItem> ActiveItems(IEnumerable<ReportItem> items)
			{
				return items.Where(DesignerHelpers.IsActiveItem);
			}

			/// <summary>
			/// FPL reports select the active items of the active page. Other reports select the
			/// current section's header, body and footer items in that order. A report with a
			/// MasterReport keeps only the children of ContentPlaceHolder custom items. For
			/// example, a body holding a textbox and a placeholder with two items selects just
			/// those two.
			/// </summary>
			[UICommand(StandardCommandSet, 31)]
			private CommandStatus OnSelectAll(ICollection args, out ICollection result)
			{
				result = null;
				if (_designer == null || SelectionService == null)
					return CommandStatus.NoError;

				var items = new List<ReportItem>();
				if (DesignerHelpers.IsFplReport(_designer.Report))
				{
					IRdlContainer activePage = DesignerHelpers.GetFplDesigner(_designer.Report, _designer.GetDesignerHost()).ActivePage;
					items.AddRange(ActiveItems(activePage.ReportItems));
				}
				else
				{
					IDesignerHost host = _designer.GetDesignerHost();
					var definitionDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
					if (definitionDesigner?.CurrentReportSection != null)
					{
						ReportSection section = definitionDesigner.CurrentReportSection;
						if (section.Page.PageHeader != null)
							items.AddRange(ActiveItems(section.Page.PageHeader.ReportItems));
						items.AddRange(ActiveItems(section.Body.ReportItems));
						if (section.Page.PageFooter != null)
							items.AddRange(ActiveItems(section.Page.PageFooter.ReportItems));
					}
				}

				if (!string.IsNullOrEmpty(_designer.Report.MasterReport))
				{
					List<ReportItem> candidates = items;
					items = new List<ReportItem>();
					foreach (ReportItem candidate in candidates)
					{
						var placeholder = candidate as CustomReportItem;
						if (placeholder != null && placeholder.Type == "ContentPlaceHolder")
							items.AddRange(placeholder.ReportItems);
					}
				}

				SelectionService.SetSelectedComponents(items, SelectionTypes.Replace);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Maps the invoking command id to a smart panel page, and any id not listed opens the
			/// home page. The page travels as the first element of the argument array, matching how
			/// IWizardProviderEx.CreateWizard reads it.
			/// </summary>
			[UICommand(StandardCommandSet, 397)]
			[UICommand(DesignerCommandSet, 258)]
			[UICommand(DesignerCommandSet, 257)]
			[UICommand(DesignerCommandSet, 256)]
			[UICommand(DesignerCommandSet, 61464)]
			[UICommand(DesignerCommandSet, 61465)]
			[UICommand(DesignerCommandSet, 528)]
			[UICommand(DesignerCommandSet, 545)]
			private CommandStatus OnReportProperties(ICollection args, out ICollection result)
			{
				var commandId = PeekExecutionContext() as CommandID;
				result = null;

				SmartPanelPage page;
				switch (commandId.ID)
				{
					case 257:
						page = SmartPanelPage.ResourcesPage;
						break;
					case 256:
						page = SmartPanelPage.ReportParametersPage;
						break;
					case 61464:
					case 61465:
						page = SmartPanelPage.ReferencesPage;
						break;
					case 528:
						page = SmartPanelPage.ThemesPage;
						break;
					case 545:
						page = SmartPanelPage.SlicersPage;
						break;
					default:
						page = SmartPanelPage.HomePage;
						break;
				}

				if (Component != null && Component.Site != null)
				{
					var actionUI = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
					var packageService = Component.Site.GetService(typeof(IPackageService)) as IPackageService;
					if (packageService == null)
						actionUI.ShowUi(Component, new object[] { page });
					else
						packageService.RunInSystemAwareDpiScope(() => { actionUI.ShowUi(Component, new object[] { page }); });
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Needs a ResourceLocator service. The parts editor opens in its non-applying mode.
			/// </summary>
			[UICommand(DesignerCommandSet, 546)]
			private CommandStatus OnPropertyEditor(ICollection args, out ICollection result)
			{
				result = null;
				if (!(Component.Site.GetService(typeof(ResourceLocator)) is ResourceLocator))
					return CommandStatus.CreateExecutionError(CommonResources.InternalError);
				if (!_designer.OpenReportPartsEditor(_designer.DesignerProperties.ReportParts, false))
					return CommandStatus.CreateExecutionError(CommonResources.InternalError);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Needs a ResourceLocator and an IUIService. After the modal editor closes, the style
			/// sheets are reapplied to the report whatever the dialog returned.
			/// </summary>
			[UICommand(DesignerCommandSet, 527)]
			private CommandStatus OnStyleSheetEditor(ICollection args, out ICollection result)
			{
				result = null;
				if (!(Component.Site.GetService(typeof(ResourceLocator)) is ResourceLocator))
					return CommandStatus.CreateExecutionError(CommonResources.InternalError);
				var uiService = Component.Site.GetService(typeof(IUIService)) as IUIService;
				if (uiService == null)
					return CommandStatus.CreateExecutionError(CommonResources.InternalError);

				Report report = _designer.Report;
				var editorForm = new StyleSheetEditorForm(report, report.StyleSheetSource, report.StyleSheetValue);
				uiService.ShowDialog(editorForm);
				StyleSheetDesigner.UpdateReport(report);
				return CommandStatus.NoError;
			}

			[UICommand(DesignerCommandSet, 373, "FixedLayoutPropertiesStatusCheck")]
			private CommandStatus OnFixedLayoutProperties(ICollection args, out ICollection result)
			{
				result = null;
				_designer.OpenFixedPageSmartDialog();
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Each zoom step passes ±1 to IncrementScale. The status methods below enable zoom in
			/// while the factor is under 4, zoom out while it is above 0.5, and reset while it is
			/// not exactly 1.
			/// </summary>
			[UICommand(DesignerCommandSet, 384, "UpdateOnZoomIn")]
			private CommandStatus OnZoomIn(ICollection args, out ICollection result)
			{
				result = null;
				_designer.ConversionService.IncrementScale(1f);
				return CommandStatus.NoError;
			}

			[UICommand(DesignerCommandSet, 385, "UpdateOnZoomOut")]
			private CommandStatus OnZoomOut(ICollection args, out ICollection result)
			{
				result = null;
				_designer.ConversionService.IncrementScale(-1f);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// With arguments, the first string is parsed into a scale, and an unparsable string
			/// returns an error without changing the zoom. With no arguments, the current scale
			/// comes back as a percent in result.
			/// </summary>
			[UICommand(DesignerCommandSet, 386)]
			private CommandStatus OnZoomValue(ICollection args, out ICollection result)
			{
				result = null;
				float scale = _designer.ConversionService.ScalingFactor;
				if (args != null && args.Count > 0)
				{
					if (!ZoomLevels.SetScaleFactor(args.OfType<string>().First(), ref scale))
						return CommandStatus.CreateExecutionError(CommonResources.InvalidZoomValue);
					_designer.ConversionService.ScalingFactor = scale;
				}
				else
				{
					result = new[] { ZoomLevels.FloatToPercent(scale) };
				}
				return CommandStatus.NoError;
			}

			[UICommand(DesignerCommandSet, 388, "UpdateOnZoomReset")]
			private CommandStatus OnicmdZoomReset(ICollection args, out ICollection result)
			{
				result = null;
				_designer.ConversionService.ResetScale();
				return CommandStatus.NoError;
			}

			private Actions.CommandState UpdateOnZoomIn(int commandId)
			{
				bool enabled = _designer.ConversionService.ScalingFactor < 4f;
				return new Actions.CommandState(true, enabled, false);
			}

			private Actions.CommandState UpdateOnZoomOut(int commandId)
			{
				bool enabled = _designer.ConversionService.ScalingFactor > 0.5f;
				return new Actions.CommandState(true, enabled, false);
			}

			private Actions.CommandState UpdateOnZoomReset(int commandId)
			{
				bool enabled = _designer.ConversionService.ScalingFactor != 1f;
				return new Actions.CommandState(true, enabled, false);
			}

			/// <summary>
			/// Visible only for an FPL report whose primary selection is the report itself, and
			/// always enabled.
			/// </summary>
			private Actions.CommandState FixedLayoutPropertiesStatusCheck(int commandId)
			{
				return new Actions.CommandState(DesignerHelpers.IsFplReport(Component) && SelectionService.PrimarySelection is Report, true, false);
			}
		}

		/// <summary>
		/// Designer-only properties that are not stored on the report model. Each one is registered
		/// through AddProperty, and Initialize then merges those descriptors into the designer's
		/// shadow collection.
		/// </summary>
		internal sealed class ReportDesignerProperties : ItemDesignerBase<ReportDesigner>, IDesignTimeFilter
		{
			[ShadowPropertyAttribute("PropertyLayoutPagesOrder", "PropertyLayoutPagesOrderDescription")]
			[LocalizedCategory("Layout")]
			[DefaultValue(PagesLayoutOrder.ZOrder)]
			public PagesLayoutOrder LayoutPagesOrder
			{
				get { return Component.Report.LayoutOrder; }
				set { Component.Report.LayoutOrder = value; }
			}

			public LayersCollection Layers { get; private set; }

			public string ActiveLayer { get; set; }

			public DesignReportPartsCollection ReportParts { get; }

			public DesignReportSlicersCollection ReportSlicers { get; }

			public ShadowProperty ReportSlicersProperty { get; }

			public ReportDesignerProperties(ReportDesigner designer)
				: base(designer)
			{
				// Layers are hidden from the grid, and LayoutPagesOrder is written straight
				// through to the report.
				Layers = new LayersCollection(designer.Report);
				Site = designer.Report.Site;
				this.AddProperty<ReportDesignerProperties>(this, x => x.Layers, new Attribute[] { new BrowsableAttribute(false) });
				this.AddProperty<ReportDesignerProperties>(this, x => x.LayoutPagesOrder, Array.Empty<Attribute>());

				ReportSlicers = new DesignReportSlicersCollection(designer.Report.ReportSlicers);
				ReportSlicersProperty = this.AddProperty<ReportDesignerProperties>(this, x => x.ReportSlicers, new Attribute[] { CategoryAttribute.Data, new EditorAttribute(typeof(ReportSlicersUiTypeEditor), typeof(UITypeEditor)) });
				// Slicers are shown only when the designer enabled them before this object was
				// created.
				ReportSlicersProperty.SetVisibility(designer.SlicersEnabled);

				Report report = designer.Report;
				// A report with no parts collection gets an empty one here. The parts property is
				// shown only when the report can be a library.
				ReportParts = new DesignReportPartsCollection(report, report.ReportParts ?? (report.ReportParts = new ReportPartsCollection()));
				ShadowProperty partsProperty = this.AddProperty<ReportDesignerProperties>(this, x => x.ReportParts, new Attribute[] { CategoryAttribute.Default });
				bool canBeLibrary = designer.CanBeLibrary();
				partsProperty.SetVisibility(canBeLibrary);
			}

			/// <summary>
			/// Only ActiveLayer is design-time only.
			/// </summary>
			public bool IsDesignTimeOnly(MemberDescriptor member)
			{
				return member.Name == "ActiveLayer";
			}
		}

		/// <summary>
		/// Wraps report.Layers in LayerDesigners. A new layer takes the next free name among the
		/// existing layer names, and the default layer can never be removed.
		/// </summary>
		internal sealed class LayersCollection : DesignCollection<Layer, LayerDesigner>
		{
			private readonly Report _report;

			internal LayersCollection(Report report)
			{
				_report = report;
				Site = report.Site;
				Initialize((IList<Layer>)_report.Layers);
			}

			protected override Layer CreateItem(Type itemType)
			{
				return new Layer { Name = GetNextName(layer => layer.Component.Name) };
			}

			public override LayerDesigner CreateDesigner(Layer layer)
			{
				return new LayerDesigner(this, layer);
			}

			public override bool CanRemove(object item)
			{
				var layer = item as LayerDesigner;
				if (layer != null && layer.IsDefaultLayer)
					return false;
				return base.CanRemove(item);
			}
		}

		/// <summary>
		/// Claims it can convert from any type and uses Convert.ToSingle. Any conversion failure is
		/// rethrown as a plain Exception with the localized message, and the 0-to-1 range is
		/// checked by the LayerDesigner setter.
		/// </summary>
		internal class DesignerTransparencyConverter : TypeConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				return true;
			}

			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				try
				{
					return Convert.ToSingle(value);
				}
				catch (Exception)
				{
					throw new Exception(string.Format(CommonResources.ErrorInvalidTransparency, value));
				}
			}
		}

		/// <summary>
		/// Name and DesignerTransparency are routed through this designer so they can be validated,
		/// while the other properties go straight to the Layer. All of them are read-only inside a
		/// content report. DesignerDataFieldVisible exists only for Professional or trial licenses,
		/// so that property stays null otherwise.
		/// </summary>
		internal sealed class LayerDesigner : ItemDesignerBase, IItemDesigner<Layer>, IComponent, IDisposable, IComponentInternal
		{
			private readonly LayersCollection _parentCollection;

			[Browsable(false)]
			public Layer Component { get; private set; }

			public bool IsDefaultLayer
			{
				get { return string.Equals(Component.Name, "default", StringComparison.InvariantCultureIgnoreCase); }
			}

			public LayerDesigner(LayersCollection parentCollection, Layer layer)
			{
				_parentCollection = parentCollection;
				Component = layer;
				ReadOnlyAttribute readOnly = IsContentReport() ? ReadOnlyAttribute.Yes : ReadOnlyAttribute.Default;
				NameProperty = this.AddProperty<LayerDesigner>(this, l => l.Name, new Attribute[] { readOnly });
				TargetDeviceProperty = this.AddProperty<Layer>(layer, l => l.TargetDevice, new Attribute[] { new EditorAttribute(typeof(GrapeCity.ActiveReports.Design.Win.FlagEnumUiEditor), typeof(UITypeEditor)), readOnly });
				DesignerLockProperty = this.AddProperty<Layer>(layer, l => l.DesignerLock, new Attribute[] { readOnly });
				DesignerTransparencyProperty = this.AddProperty<LayerDesigner>(this, l => l.DesignerTransparency, new Attribute[] { readOnly });
				DesignerVisibleProperty = this.AddProperty<Layer>(layer, l => l.DesignerVisible, new Attribute[] { readOnly });
				if (DesignExtensions.IsProfessionalOrTrial(LicenseInfo.LicenseLevel))
					DesignerDataFieldVisibleProperty = this.AddProperty<Layer>(layer, l => l.DesignerDataFieldVisible, new Attribute[] { readOnly });
			}

			/// <summary>
			/// The collection's site may be the host itself or may provide one. It is false when
			/// either the report or the host cannot be found.
			/// </summary>
			private bool IsContentReport()
			{
				Report report = DesignerHelpers.GetReportFromServiceProvider(_parentCollection.Site);
				IDesignerHost host = _parentCollection.Site as IDesignerHost ?? _parentCollection.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (report != null && host != null)
				{
					var reportDesigner = host.GetDesigner(report) as ReportDesigner;
					return reportDesigner != null && reportDesigner.IsContentReport;
				}
				return false;
			}

			public ShadowProperty NameProperty { get; private set; }

			public ShadowProperty TargetDeviceProperty { get; private set; }

			public ShadowProperty DesignerLockProperty { get; private set; }

			public ShadowProperty DesignerTransparencyProperty { get; private set; }

			public ShadowProperty DesignerVisibleProperty { get; private set; }

			public ShadowProperty DesignerDataFieldVisibleProperty { get; private set; }

			/// <summary>
			/// Checks run in order: the default layer cannot be renamed, the name cannot be empty,
			/// it must be a valid identifier, and it must be unique ignoring case, not counting
			/// this layer. Items that matched the old name move first, then the layer is renamed,
			/// then the designer's active layer follows if it pointed to the old name.
			/// </summary>
			public string Name
			{
				get { return Component.Name; }
				set
				{
					if (IsDefaultLayer)
						throw new Exception(CommonResources.DefaultLayerCanNotBeRenamed);
					if (string.IsNullOrEmpty(value))
						throw new Exception(CommonResources.LayerNameCanNotBeEmpty);
					if (!DesignerHelpers.IsValidCLRIdentifier(value))
						throw new Exception(string.Format(CommonResources.ErrorInvalidReportItemName, value));
					if (((IEnumerable<LayerDesigner>)_parentCollection).Any(layer => string.Equals(layer.Component.Name, value, StringComparison.InvariantCultureIgnoreCase) && !ReferenceEquals(layer, this)))
						throw new Exception(string.Format(CommonResources.ErrorDuplicateName, value));

					Report report = DesignerHelpers.GetReportFromServiceProvider(_parentCollection.Site);
					foreach (ReportItem item in GetReportItems(report).Where(i => string.Equals(i.LayerName, Component.Name, StringComparison.InvariantCultureIgnoreCase)))
						item.LayerName = value;

					string oldName = Component.Name;
					Component.Name = value;
					ReportDefinitionDesigner definitionDesigner = DesignerHelpers.GetReportDefinitionDesigner(report);
					ReportDesigner reportDesigner = definitionDesigner != null ? definitionDesigner.ReportDesigner : null;
					if (reportDesigner != null && string.Equals(reportDesigner.ActiveLayer, oldName, StringComparison.InvariantCultureIgnoreCase))
						reportDesigner.ActiveLayer = value;
				}
			}

			/// <summary>
			/// The range 0 to 1 is inclusive. For example, 1.5 throws, while 0 and 1 are accepted.
			/// </summary>
			[TypeConverter(typeof(DesignerTransparencyConverter))]
			public float DesignerTransparency
			{
				get { return Component.DesignerTransparency; }
				set
				{
					if (value < 0f || value > 1f)
						throw new Exception(string.Format(CommonResources.ErrorInvalidTransparency, value));
					Component.DesignerTransparency = value;
				}
			}

			/// <summary>
			/// Depth-first walk. Each report item is yielded, then the contents of the component if
			/// it is a container, then the items held in a custom report item's data groupings. A
			/// null container yields nothing.
			/// </summary>
			private static IEnumerable<ReportItem> GetReportItems(IReportComponentContainer container)
			{
				if (container == null)
					yield break;

				foreach (object component in container.Components)
				{
					var reportItem = component as ReportItem;
					if (reportItem != null)
						yield return reportItem;

					foreach (ReportItem child in GetReportItems(component as IReportComponentContainer))
						yield return child;

					foreach (ReportItem child in GetCustodalteVikReportItems(component as CustomReportItem))
						yield return child;
				}
			}

			/// <summary>
			/// Union merges the column and row groupings, dropping duplicates by default equality,
			/// and then flattens their report items. These items are not searched any deeper.
			/// </summary>
			private static IEnumerable<ReportItem> GetCustodalteVikReportItems(CustomReportItem customReportItem)
			{
				CustomData customData = customReportItem == null ? null : customReportItem.CustomData;
				if (customData == null)
					yield break;

				IEnumerable<ReportItem> items = customData.DataColumnGroupings.Cast<DataGrouping>()
					.Union(customData.DataRowGroupings.Cast<DataGrouping>())
					.SelectMany<DataGrouping, ReportItem>(grouping => grouping.ReportItems);
				foreach (ReportItem item in items)
					yield return item;
			}
		}

		/// <summary>
		/// The numeric values matter because IWizardProviderEx.CreateWizard unboxes its first
		/// argument to this enum, and 0 is the fallback home page.
		/// </summary>
		internal enum SmartPanelPage
		{
			HomePage = 0,
			ReportParametersPage = 1,
			ResourcesPage = 2,
			ReferencesPage = 3,
			ThemesPage = 4,
			SlicersPage = 5,
		}
	}
}
