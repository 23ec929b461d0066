/*
 * An abstract WinForms control base for editors that show the row and column group hierarchy of
 * whichever tablix the report designer's selection belongs to. Assigning ReportDesigner subscribes
 * to the designer host's transaction, selection, component-change and undo notifications. Those
 * handlers find the tablix behind the current selection and swap in its designer's view model.
 * Component changes only set flags; the item rebuild is posted with BeginInvoke once the outermost
 * transaction closes or an undo completes. Subclasses build items and hold the selection through
 * UpdateItems and SelectedItem, and this base keeps that selection and the designer selection
 * aligned in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.GroupEditor
{
    using Action = System.Action;
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class GenericGroupEditor : UserControl, IObservableColorableControl, IColorableControl, IIconicControl
    {
        /// <summary>
        /// These are static and mutable, so a change applies to every editor instance at once.
        /// </summary>
        internal static int ItemHeight = 20;
        internal static int ItemPadding = 5;

        private Designer _designer;
        private TxViewModel _viewModel;
        /// <summary>
        /// Set only when a Tablix component itself changes. Only OnUndone reads it and clears it.
        /// </summary>
        private bool _tablixChanged;
        /// <summary>
        /// Set by OnComponentChanged and consumed by OnTransactionClosed or OnUndone, which then
        /// post a rebuild of the items.
        /// </summary>
        private bool _updateRequired;
        /// <summary>
        /// These three service fields are resolved lazily by the properties below and nulled in
        /// ResetBinding, so a new designer gets its own services.
        /// </summary>
        private CoreNotificationService _notificationService;
        private ICoreSelectionTrackService _selectionService;
        private UndoService _undoService;

        /// <summary>
        /// HierarchyItems is created here, so SelectableComponents and UpdateSelection never see a
        /// null list.
        /// </summary>
        internal GenericGroupEditor()
        {
            HierarchyItems = new List<HierarchyItem>();
            AutoScaleMode = AutoScaleMode.Dpi;
        }
        
        /// <summary>
        /// Written by the base in UpdateSelection and SetSelectedItem when syncing from the
        /// designer into the editor. RaiseSelectionChanged reads it.
        /// </summary>
        internal abstract HierarchyItem SelectedItem { get; set; }

        protected abstract void UpdateItems();

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract IEnumerable<ColorableElement> GetElements();

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract IEnumerable<IColorableControl> GetChildControls();

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public abstract Action<IColorableControl> ReApplyColors { get; set; }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public abstract Action ColorsChanged { get; set; }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public abstract Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

        protected abstract void InvertImages();

        [ComVisible(false)]
        [Category("Designer")]
        [LocalizedDescriptionAttribute2("Desc_ReportExplorer_ReportDesigner")]
        public Designer ReportDesigner 
        { 
            get
            { 
                return _designer;
            }
            set
            { 
                _designer = value;
                ResetBinding();
                InitBinding();
            }
        }

        internal TxViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            // UpdateItems runs only when a different model instance is assigned. UpdateSelection
            // always runs, so reassigning the same model still re-syncs the selected item.
            set
            {
                if (_viewModel != value)
                {
                    _viewModel = value;
                    UpdateItems();
                }
                UpdateSelection();
            }
        }

        internal List<HierarchyItem> HierarchyItems {get; private set;}
        private CoreNotificationService NotificationService
        {
            get
            {
                // Returns null while no designer is set. A null lookup result is not cached, so
                // the lookup is retried on the next access.
                return _notificationService ?? (_notificationService = _designer?.DesignerHost
                           .GetService(typeof(CoreNotificationService)) as
                           CoreNotificationService);
            }
        }
        internal ICoreSelectionTrackService SelectionService
        {
            get
            {
                return _selectionService ?? 
                       (_selectionService = _designer?.DesignerHost.GetService(typeof(ICoreSelectionTrackService)) as
                           ICoreSelectionTrackService);
            }
        }
        internal UndoService UndoService
        {
            get
            {
                return _undoService ?? 
                       (_undoService = _designer?.DesignerHost.GetService(typeof(UndoService)) as UndoService);
            }
        }
        /// <summary>
        /// It returns early without a window handle or after disposal, because BeginInvoke needs a
        /// handle. It reads the field rather than the property, so nothing is re-derived if the
        /// selection service was never resolved.
        /// </summary>
        private void OnUndone(object sender, EventArgs e)
        {
            if (!IsHandleCreated || IsDisposed)
                return;
            if (_selectionService != null)
            {
                ViewModel = GetCurrentViewModel(_selectionService.GetSelectedComponents());
            }
            if (_updateRequired)
            {
                // The rebuild is queued to run after this handler returns. The flag is cleared
                // right away, so later notifications don't queue a second rebuild for the same
                // change.
                BeginInvoke((MethodInvoker)(() =>
                {
                    UpdateItems();
                    UpdateSelection(true);
                }));
                _updateRequired = false;
            }
            // Re-applying the current selection unchanged makes selection listeners refresh after
            // the tablix itself was undone.
            if (_tablixChanged && _selectionService != null) 
                _selectionService.SetSelectedComponents(_selectionService.GetSelectedComponents());
            _tablixChanged = false;
        }
        /// <summary>
        /// Only the outermost transaction (LastTransaction) triggers a refresh, so nested
        /// transactions produce a single rebuild. _tablixChanged is left set here.
        /// </summary>
        private void OnTransactionClosed(object sender, DesignerTransactionCloseEventArgs e)
        { 
            if (!IsHandleCreated || IsDisposed)
                return;
            if (!e.LastTransaction)
                return;
            if (_selectionService != null)
            {
                ViewModel = GetCurrentViewModel(_selectionService.GetSelectedComponents());
            }
            if (_updateRequired)
            {
                BeginInvoke((MethodInvoker)(() =>
                {
                    UpdateItems();
                    UpdateSelection(true);
                }));
                _updateRequired = false;
            }
        }
        /// <summary>
        /// Move and resize members (location, size, width, height) are filtered out, so dragging or
        /// resizing never triggers a rebuild. For example, editing a GroupDesigner property sets
        /// _updateRequired. A change on the Tablix sets both flags.
        /// </summary>
        private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (IsDisposed)
                return;
            if (ViewModel == null)
                return;
            if (e.Member != null)
            {
                if (e.Member.Name.Equals("ComponentLocation")
                    || e.Member.Name.Equals("ComponentSize")
                    || e.Member.Name.Equals("Size")
                    || e.Member.Name.Equals("Width")
                    || e.Member.Name.Equals("Height"))
                    return;
            }
            if (e.Component is TxMemberDesigner
                || e.Component is GroupDesigner
                || e.Component is TxMemberCollection) 
                _updateRequired = true;

            if (e.Component is Tablix)
                _updateRequired = _tablixChanged = true;
        }
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            if (IsDisposed)
                return;
            ViewModel = GetCurrentViewModel(_selectionService.GetSelectedComponents());
        }
        /// <summary>
        /// The first selected component that maps to a tablix wins: unrelated entries hit continue,
        /// and any matched case breaks out of the loop. For example, with {unrelated item, column
        /// descriptor}, the first is skipped and the descriptor's parent is used. A
        /// TxMemberDesigner whose FindParent gives null also stops the loop, so later entries are
        /// not tried.
        /// </summary>
        private TxViewModel GetCurrentViewModel(System.Collections.IEnumerable selection)
        {
            Tablix tablix = null;
            foreach (var sc in selection)
            {
                switch (sc)
                {
                    case Tablix tablixComponent:
                        tablix = tablixComponent;
                        break;
                    case ReportItem reportItem when reportItem.Parent is Tablix:
                        tablix = reportItem.Parent as Tablix;
                        break;
                    case TablixColumnDescriptor tablixColumn:
                        tablix = (Tablix)(object)tablixColumn.Parent;
                        break;
                    case TablixRowDescriptor tablixRow:
                        tablix = (Tablix)(object)tablixRow.Parent;
                        break;
                    case TxMemberDesigner txMemberDesigner:
                        tablix = FindParent(txMemberDesigner.Component);
                        break;
                    default:
                        continue;
                }
                break;
            }
            if (tablix == null)
                return null;
            // The result is null when no tablix was found or its designer is not a TablixDesigner.
            var designer = _designer.DesignerHost.GetDesigner(tablix) as TablixDesigner;
            return designer?.ViewModel;
        }

        /// <summary>
        /// It climbs Parent links through nested TablixMember objects until it reaches a
        /// TablixHierarchy, whose parent is taken as the tablix. Any other parent, including null,
        /// yields null. For example, member → member → hierarchy → tablix named "Tablix1" resolves
        /// to the container component sited as "Tablix1".
        /// </summary>
        private Tablix FindParent(IReportComponent repItem)
        {
            if (repItem == null)
                return null;

            Tablix result = null;

            while (repItem != null)
            {
                if (repItem.Parent is TablixMember || repItem.Parent is TablixHierarchy)
                {
                    if (repItem.Parent is TablixMember)
                    {
                        repItem = repItem.Parent;
                    }
                    else if (repItem.Parent is TablixHierarchy)
                    {
                        result = (repItem.Parent as TablixHierarchy).Parent as Tablix;
                        break;
                    }
                }
                else return null;
            }
            // The match is the container component whose site name equals the tablix name, cast to
            // Tablix. It is null when there is no match or the match is not a Tablix.
            return result == null
                ? null
                : _designer.DesignerHost.Container.Components.Cast<IComponent>()
                .FirstOrDefault(by => by.Site?.Name == result.Name) as Tablix;
        }
        /// <summary>
        /// Clearing ViewModel first runs UpdateSelection with no model, so SelectedItem is set to
        /// null before the subscriptions are dropped. The cached services are nulled so the next
        /// access resolves them from the current designer.
        /// </summary>
        protected void ResetBinding()
        {
            ViewModel = null;

            if (_designer != null)
            {
                _designer.LayoutChanged -= DesignerOnLayoutChanged;
                _designer.Disposed -= DesignerOnDisposed;
                if (_designer.DesignerHost != null)
                {
                    _designer.DesignerHost.TransactionClosed -= OnTransactionClosed;
                }
            }
            if (_selectionService != null)
            {
                _selectionService.SelectionChanged -= OnSelectionChanged;
                _selectionService = null;
            }
            if (_notificationService != null)
            {
                _notificationService.ComponentChanged -= OnComponentChanged;
                _notificationService = null;
            }
            if (_undoService != null)
            {
                UndoService.Undone -= OnUndone;
                _undoService = null;
            }
        }
        /// <summary>
        /// Designer events are hooked even without a host. The service subscriptions are made only
        /// when the root component's designer is a ReportDefinitionDesigner; otherwise selection
        /// and change tracking stay off. Reading the service properties here also fills their
        /// caches, which ResetBinding later unhooks.
        /// </summary>
        private void InitBinding()
        {
            if (_designer == null) return;

            _designer.LayoutChanged += DesignerOnLayoutChanged;
            _designer.Disposed += DesignerOnDisposed;
            if (_designer.DesignerHost == null) return;
            _designer.DesignerHost.TransactionClosed += OnTransactionClosed;

            if (!(_designer.DesignerHost.GetDesigner(_designer.DesignerHost.RootComponent) is
                ReportDefinitionDesigner)) return;
            if (NotificationService != null)
            {
                NotificationService.ComponentChanged += OnComponentChanged;
            }
            if (SelectionService != null)
            {
                SelectionService.SelectionChanged += OnSelectionChanged;
            }
            if (UndoService != null)
            {
                UndoService.Undone += OnUndone;
            }
        }

        /// <summary>
        /// When the designer is disposed, every subscription is dropped and the view model is
        /// cleared.
        /// </summary>
        private void DesignerOnDisposed(object sender, EventArgs e)
        {
            ResetBinding();
        }

        /// <summary>
        /// Other layout changes are ignored. A report load or clear unhooks everything, re-resolves
        /// the services and subscribes again.
        /// </summary>
        private void DesignerOnLayoutChanged(object sender, LayoutChangedArgs e)
        {
            if (e.Type != LayoutChangeType.ReportLoad && e.Type != LayoutChangeType.ReportClear)
                return;

            ResetBinding();
            InitBinding();
        }
        public IComponent[] SelectableComponents
        {
            get
            {
                if (!HierarchyItems.Any())
                    return new IComponent[] { };
                // The result holds one designer per hierarchy item, in list order.
                return HierarchyItems.Select(a => (IComponent)a.Designer).ToArray();
          }
        }
        #region Events

        /// <summary>
        /// SelectedMember is null when no item is selected.
        /// </summary>
        public sealed class GroupSelectionChangedEventArgs : EventArgs
        {
            public IComponent SelectedMember { get; private set; }
            public GroupSelectionChangedEventArgs(IComponent selectedMember)
            {
                SelectedMember = selectedMember;
            }
        }
        public event Action<GroupSelectionChangedEventArgs> SelectionChanged;

        #endregion //Events

        #region Helpers

        protected void RaiseSelectionChanged()
        {
            SelectionChanged?.Invoke(new GroupSelectionChangedEventArgs(
                SelectedItem == null ? null : SelectedItem.Designer));
        }

        /// <summary>
        /// With reverse false, the designer selection is pushed into the editor through
        /// SelectedItem. With reverse true, the editor's item is pushed out to the selection
        /// service. A selected TxMemberDesigner takes priority, then the member of the view model's
        /// first selected cell.
        /// </summary>
        private void UpdateSelection(bool reverse = false)
        {
            if (ViewModel == null)
            {
                SetSelectedItem(null, reverse);
                return;
            }
            var selectedMember = SelectionService.GetSelectedComponents().OfType<TxMemberDesigner>().FirstOrDefault();

            HierarchyItem memberPanel;

            if (selectedMember != null)
            {
                memberPanel = HierarchyItems.FirstOrDefault(by => by.Designer.Component == selectedMember.Component);
                if (memberPanel != null)
                {
                    SetSelectedItem(memberPanel, reverse);
                    // On a member match this adds the item's designer to the service selection in
                    // both modes.
                    SelectionService.SetSelectedComponents(new[] {memberPanel.Designer}, SelectionTypes.Add);
                    return;
                }
            }

            var selectedCell = ViewModel.SelectedCells.Cells.FirstOrDefault();
            if (selectedCell != null && selectedCell.Member != null)
            {
                memberPanel =
                    HierarchyItems.FirstOrDefault(cc => cc.Designer.Component == selectedCell.Member.Component);
                if (memberPanel != null)
                {
                    SetSelectedItem(memberPanel, reverse);
                    return;
                }
            }
            // When nothing matches, the forward direction clears the editor selection, while
            // reverse leaves the designer selection as it is.
            if (!reverse)
            {
                SelectedItem = null;
            }
        }

        private void SetSelectedItem(HierarchyItem item, bool reverse)
        {
            if (!reverse)
            {
                SelectedItem = item;
            }
            else
            {
                // Reverse mode replaces the whole designer selection with the item's designer.
                // When item is null, it passes an array holding a single null entry.
                var singleSelected = item != null? item.Designer : null;
                SelectionService.SetSelectedComponents(
                    new[] { singleSelected },
                    SelectionTypes.Replace);
            }
        }
        #endregion // Helpers
    }
}
