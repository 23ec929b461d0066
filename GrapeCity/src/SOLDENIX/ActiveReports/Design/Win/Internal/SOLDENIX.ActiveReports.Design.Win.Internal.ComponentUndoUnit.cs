/*
 * Records the creation or deletion of one report component so that it can be undone and redone.
 * ComponentUndoUnit, at construction, resolves the container and its site name, captures a
 * composite glyph index, and keeps either the live instance or a UTF-8 serialized copy. Each Swap
 * removes the component if it is currently created or rebuilds it otherwise, then flips that
 * state. TransactedChange supplies the shared base: the designer host, the component's site name,
 * the fixed page and page shown at construction, and lookup of components by site name. Both
 * constructors read the component's Site, so they must run while the component is still sited.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Undo unit for creating or deleting a report component; Swap alternates between removing and
    /// re-adding it.
    /// </summary>
    internal sealed class ComponentUndoUnit : TransactedChange
    {
        /// <summary>
        /// Current created/deleted state that Swap picks its action from and toggles;
        /// WasComponentCreated keeps the value given at construction.
        /// </summary>
        private bool _componentCreated;
        private IReportComponentContainer _container;
        /// <summary>
        /// Site name of the container at construction, used by Swap to find the container again;
        /// stays null when the container had no site.
        /// </summary>
        private readonly string _containerName;
        private readonly ICoreSelectionTrackService _selectionService;
        private readonly IComponentSerializationService _serializer;
        /// <summary>
        /// Set only for components whose designer is not a DirectReferenceDesigner and whose site
        /// offers a serialization provider; AddItem turns it back into bytes to rebuild the
        /// component.
        /// </summary>
        private readonly string _serializedComponent;
        private readonly IComponent _componentInstance;
        /// <summary>
        /// Has a value only when the container's designer was a CompositeReportItemDesignerBase at
        /// construction.
        /// </summary>
        private int? _defaultGlyphIndex;
        public bool WasComponentCreated
        {
            get;
            private set;
        }
        public ComponentUndoUnit(UndoService undoService, ReportComponent component, bool componentCreated) : base(undoService, component)
        {
            _container = component.Parent;
            // Designer of the component itself, used below both to resolve the container and to
            // choose between keeping the instance and serializing it.
            ReportComponentDesigner reportComponentDesigner = (object)DesignerHost.GetDesigner(component) as ReportComponentDesigner;
            // When the parent has no designer, the container is taken from the designer's parent,
            // or a page inside a fixed page is lifted to that fixed page.
            IDesigner designer = ((_container == null) ? null : DesignerHost.GetDesigner((IComponent)_container));
            if (designer == null)
            {
                if (reportComponentDesigner != null && reportComponentDesigner.Parent != null)
                {
                    _container = reportComponentDesigner.Parent.Component as IReportComponentContainer;
                }
                else if (_container is Page && _container.Parent is FixedPage)
                {
                    _container = _container.Parent;
                }
            }
            // A unit with no resolvable container cannot re-add the component, so construction
            // fails.
            if (_container == null)
            {
                throw new InvalidOperationException("ComponentUndoUnit ctor");
            }
            if ((object)designer is CompositeReportItemDesignerBase compositeReportItemDesignerBase)
            {
                _defaultGlyphIndex = compositeReportItemDesignerBase.DefaultGlyphIndex;
            }
            if (_container.Site != null)
            {
                _containerName = _container.Site.Name;
            }
            // Both start equal; afterwards only the private field changes, so ActionName keeps
            // describing the original action.
            WasComponentCreated = (_componentCreated = componentCreated);
            // For a deletion the component is already gone, so no instance is held until AddItem
            // recreates it.
            if (!componentCreated)
            {
                SetComponent(null);
            }
            // Read while the component is still sited; AddItem uses it to select the rebuilt
            // component.
            _selectionService = component.Site.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
            // Direct reference designers keep the live instance; all others store a UTF-8
            // serialized copy used to rebuild the component.
            if (reportComponentDesigner is DirectReferenceDesigner)
            {
                _componentInstance = component;
                return;
            }
            if (component.Site.GetService(typeof(IComponentSerializationProvider)) is IComponentSerializationProvider componentSerializationProvider)
            {
                _serializer = componentSerializationProvider.GetSerializer(component.GetType()) as IComponentSerializationService;
                MemoryStream memoryStream = new MemoryStream();
                _serializer.Serialize(component, memoryStream);
                _serializedComponent = Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// This unit always reports the whole component as affected.
        /// </summary>
        public override bool CompleteComponent => true;

        public override void Swap()
        {
            NavigateToComponentPage();
            // Components are looked up again by name because earlier undo steps may have replaced
            // the instances.
            IComponent containerComponent = GetComponentFromDesigner(_containerName);
            if (containerComponent != null)
            {
                _container = containerComponent as IReportComponentContainer;
            }
            // ComponentName is the component's site name taken in the base constructor; if a
            // component with that name exists it becomes Component, which makes AddItem refuse and
            // RemoveItem act on it.
            IComponent component = GetComponentFromDesigner(ComponentName);
            if (component != null)
            {
                SetComponent(component);
            }
            // The created/deleted state flips only when the remove or add actually succeeded.
            if ((_componentCreated ? RemoveItem() : AddItem()))
            {
                _componentCreated = !_componentCreated;
            }
        }

        /// <summary>
        /// Deletes the held report item through its designer and, on success, clears Component so a
        /// later AddItem can rebuild it; returns false when nothing is held.
        /// </summary>
        private bool RemoveItem()
        {
            if (Component == null)
            {
                return false;
            }
            bool flag = false;
            // Only report items can be deleted; anything else leaves the state unchanged.
            if (Component is ReportItem)
            {
                flag = ReportDesignHelpers.DeleteReportItem((object)DesignerHost.GetDesigner(Component) as ReportComponentDesigner);
            }
            if (flag)
            {
                SetComponent(null);
            }
            return flag;
        }

        /// <summary>
        /// Example: a deletion unit starts with Component null and _componentCreated false, so the
        /// first Swap calls AddItem, the item is rebuilt and the state becomes created; the next
        /// Swap then calls RemoveItem.
        /// </summary>
        private bool AddItem()
        {
            if (Component != null)
            {
                return false;
            }
            // Restores the composite container's glyph index captured at construction before the
            // item is re-added.
            if (_defaultGlyphIndex.HasValue && DesignerHost.GetDesigner((IComponent)_container) is CompositeReportItemDesignerBase compositeReportItemDesignerBase)
            {
                compositeReportItemDesignerBase.DefaultGlyphIndex = _defaultGlyphIndex.Value;
            }
            // The live-instance path hands the kept object to RestoreComponent; otherwise the
            // stored text is re-encoded as UTF-8 and deserialized under this unit's Name into the
            // resolved container.
            ReportComponent component = ((_componentInstance != null) ? UndoService.RestoreComponent(_componentInstance, Component, _container) : UndoService.DeserializeFromString(_serializer, new MemoryStream(Encoding.UTF8.GetBytes(_serializedComponent)), Component, Name, _container));
            SetComponent(component);
            // The restored component becomes the sole selection.
            _selectionService.SetSelectedComponents(new object[1] { component }, SelectionTypes.Replace);
            return true;
        }

        /// <summary>
        /// Uses WasComponentCreated rather than the toggled state, so the label stays the same
        /// however many times the unit is swapped.
        /// </summary>
        public override string ActionName => $"{(WasComponentCreated ? ActionsName.Create.ToString() : ActionsName.Delete.ToString())} '{ComponentDisplayName}'";
    }
    /// <summary>
    /// Base undo unit that tracks a component by site name and, in fixed page reports, the page it
    /// was on.
    /// </summary>
    internal abstract class TransactedChange : IUndoableChange, IDisposable
    {
        private readonly IDesignerHost _host;

        /// <summary>
        /// True for fixed page reports, where the fixed page and page names below are also captured
        /// for later tab navigation.
        /// </summary>
        private readonly bool _isFplReport;

        private readonly string _fixedPageName;

        /// <summary>
        /// Site name of the page that was active in the fixed page designer at construction, not
        /// found from the component's own parent chain.
        /// </summary>
        private readonly string _pageName;

        private IComponent _component;

        private bool _isDisposed;

        /// <summary>
        /// Null while the component is deleted; subclasses refresh it through SetComponent.
        /// </summary>
        public virtual IComponent Component => _component;

        protected IDesignerHost DesignerHost => _host;

        public abstract bool CompleteComponent { get; }

        protected UndoService UndoService { get; private set; }

        public abstract string ActionName { get; }

        /// <summary>
        /// Site name at construction, the key used to look the component up again after instances
        /// may have been replaced.
        /// </summary>
        internal string ComponentName { get; set; }

        protected string ComponentDisplayName { get; set; }

        /// <summary>
        /// Fresh default name from the undo service; ComponentUndoUnit passes it when deserializing
        /// a component.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The designer host is read from the component's site before the null checks, so a
        /// component without a site fails there first.
        /// </summary>
        protected TransactedChange(UndoService undoService, IComponent component)
        {
            _host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (_host == null)
            {
                throw new InvalidOperationException("TransactedChange ctor");
            }
            // The fixed page and active page are recorded here so that NavigateToComponentPage can
            // return to that tab before a swap.
            _isFplReport = ReportDesignHelpers.IsFplReport(component);
            if (_isFplReport)
            {
                FixedPage fixedPage = GetFixedPage(component as IReportComponent);
                _fixedPageName = ((fixedPage == null) ? null : fixedPage.Name);
                _pageName = GetPageName(fixedPage);
            }
            if (undoService == null)
            {
                throw new ArgumentNullException("undoService");
            }
            if (component.Site == null)
            {
                throw new ArgumentNullException("component");
            }
            UndoService = undoService;
            _component = component;
            Name = UndoService.GetNewDefaultName();
            ComponentName = component.Site.Name;
            ComponentDisplayName = UndoService.GetDisplayNameForComponent(component);
        }

        public abstract void Swap();

        public virtual void OnChangeComplete()
        {
        }

        /// <summary>
        /// A rolled-back change is undone by running the same Swap used for undo and redo.
        /// </summary>
        public virtual void OnChangeRollback()
        {
            Swap();
        }

        protected void SetComponent(IComponent component)
        {
            _component = component;
        }

        /// <summary>
        /// Walks the Parent chain upward until it reaches a FixedPage, returning null when the
        /// chain ends first.
        /// </summary>
        private FixedPage GetFixedPage(IReportComponent reportComponent)
        {
            if (reportComponent == null)
            {
                return null;
            }
            if (reportComponent is FixedPage)
            {
                return reportComponent as FixedPage;
            }
            return GetFixedPage(reportComponent.Parent);
        }

        /// <summary>
        /// Returns the site name of the designer's active page descriptor, or null when the fixed
        /// page, its designer or the descriptor's site is missing.
        /// </summary>
        private string GetPageName(FixedPage fixedPage)
        {
            if (fixedPage == null)
            {
                return null;
            }
            if (!(_host.GetDesigner(fixedPage) is FixedPageDesigner fixedPageDesigner))
            {
                return null;
            }
            PageDescriptor activePageDescriptor = fixedPageDesigner.ActivePageDescriptor;
            if (activePageDescriptor.Site == null)
            {
                return null;
            }
            return activePageDescriptor.Site.Name;
        }

        /// <summary>
        /// Switches to the recorded page tab before swapping; any step that cannot be resolved
        /// leaves the tab unchanged.
        /// </summary>
        protected void NavigateToComponentPage()
        {
            if (!_isFplReport || string.IsNullOrEmpty(_pageName))
            {
                return;
            }
            if (!(GetComponentFromDesigner(_fixedPageName) is FixedPage fixedPage) || fixedPage.Site == null)
            {
                return;
            }
            if (!(fixedPage.Site.GetService(typeof(ITabPagesService)) is ITabPagesService tabPagesService))
            {
                return;
            }
            if (!(_host.GetDesigner(fixedPage) is FixedPageDesigner fixedPageDesigner))
            {
                return;
            }
            // The page is matched by the descriptor site name recorded at construction.
            PageDescriptor pageDescriptor = fixedPageDesigner.PageDescriptors.FirstOrDefault((PageDescriptor descriptor) => descriptor.Site.Name == _pageName);
            if (pageDescriptor == null || pageDescriptor.Page == null)
            {
                return;
            }
            // The tab index is the page's position in the fixed page's Pages list; the tab is
            // switched only when found and not already selected.
            int num = fixedPage.Pages.IndexOf(pageDescriptor.Page);
            if (num >= 0 && num != tabPagesService.SelectedTabIndex)
            {
                tabPagesService.SelectTab(num);
            }
        }

        /// <summary>
        /// Dispose(true) runs at most once.
        /// </summary>
        public void Dispose()
        {
            if (!_isDisposed)
            {
                Dispose(disposing: true);
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Hook for subclasses; the base class holds nothing to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// True when both are the same instance or the parent's designer is an ancestor of the
        /// child's designer; any missing site, host or designer gives false.
        /// </summary>
        protected static bool IsContained(IComponent child, IComponent parent)
        {
            if (child == null || parent == null || child.Site == null || parent.Site == null)
            {
                return false;
            }
            if (!(child.Site.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost))
            {
                return false;
            }
            // A component counts as contained in itself.
            if ((object)child == (object)parent)
            {
                return true;
            }
            if (designerHost.GetDesigner(child) is ReportComponentDesigner { } reportComponentDesigner && designerHost.GetDesigner(parent) is ReportComponentDesigner { } entityDesigner)
            {
                return ReportDesignHelpers.IsParentOf(entityDesigner, reportComponentDesigner);
            }
            return false;
        }

        /// <summary>
        /// Searches the container of the undo service's designer host, returning the first
        /// component whose site name matches, or null when none does.
        /// </summary>
        internal IComponent GetComponentFromDesigner(string componentName)
        {
            string name = componentName;
            return UndoService.DesignerHost.Container.Components.Cast<IComponent>().FirstOrDefault((IComponent component) => component.Site.Name == name);
        }
    }
}
