/*
 * Hosts a report explorer tree (the explorer field) and binds it to a swappable model chosen from
 * the attached designer's report type. Section reports get the model from CreateARModel; RDL,
 * RDLX, Rpx and RPT reports get the one from CreateDDRModel. Setting ReportDesigner or Report, or
 * a report type change in the designer, goes through CurrentModel. CurrentModel unbinds the tree,
 * carries the visibility settings over, disposes the old model, binds the new one and raises
 * SelectionChanged. Subclasses supply the toolbar, the add menus and both model factories, and
 * toolbar command updates are marshalled onto the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    /// <summary>
    /// An alternative "Structure View" control.
    /// </summary>
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class ReportExplorerInternal : UserControl, IObservableColorableControl
    {
        #region internal state

        /// <summary>
        /// The tree the current model is bound to. BindToModel, UnbindFromModel, GetChildControls
        /// and the RightToLeft handler use it without a null check, so a subclass must assign it
        /// before any model is bound.
        /// </summary>
        internal GenericExplorer explorer;

        #endregion

        #region public members

        /// <summary>
        /// Retrieves a collection of ColorableElements contained by this Control
        /// </summary>
        /// <returns>A collection of ColorableElements</returns>
        [Browsable(false)][EditorBrowsable(EditorBrowsableState.Never)] public abstract IEnumerable<ColorableElement> GetElements();
        [Browsable(false)][EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<IColorableControl> GetChildControls()
        {
            // The explorer tree is the only child handed out for recoloring.
            return new[] { explorer };
        }
        /// <summary>
        /// Hooks for the subclass's toolbar and add menus. The VisibleNodes setter and CurrentModel
        /// drive the visibility hooks.
        /// </summary>
        internal abstract void InitializeToolbar();
        internal abstract void SetToolbarVisibility(bool value);
        internal abstract void SetAddDataSourceMenuVisibility(bool value);
        internal abstract void SetAddParameterMenuVisibility(bool value);
        internal abstract void SetAddSlicerMenuVisibility(bool value);
        [Browsable(false)][EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action<IColorableControl> ReApplyColors { get; set; }
        [Browsable(false)][EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action ColorsChanged { get; set; }
        #endregion

        #region constructors

        internal ReportExplorerInternal()
        {
            this.AutoScaleMode = AutoScaleMode.Font;
            RightToLeftChanged += OnReportExplorerRightToLeftChanged;
            // Any color change repaints this control and its children.
            ColorsChanged += () => Invalidate(true);
            // Detaches ContentsVisibleChanged on disposal, so the model stops calling
            // SetToolbarVisibility on a disposed control.
            Disposed += (sender, args) =>
            {
                if (_model != null)
                {
                    _model.ContentsVisibleChanged -= ContentsVisibleChanged;
                }
            };
        }
        #endregion

        #region overrides

        /// <summary>
        /// CreateModel picks between these two factories by report type, and both must return a
        /// model of the matching kind. ARModel only sees a ReportExplorer2.
        /// </summary>
        internal abstract ReportExplorer2 CreateARModel();
        internal abstract ReportExplorerTree CreateDDRModel();
        /// <summary>
        /// Runs only through UpdateToolbarCommandsAvailability, which invokes it on the UI thread.
        /// </summary>
        internal abstract void UpdateToolbarCommandsAction();

        /// <summary>
        /// Overriden.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Passes true so the tree knows the unbind comes from disposal, unlike the false
                // that CurrentModel passes.
                UnbindFromModel(disposing);
            }
            base.Dispose(disposing);
        }
        #endregion

        #region private state

        /// <summary>
        /// Starts as a null model owned by this control, so _model is never null through this
        /// class's own setters.
        /// </summary>
        private ExplorerModelBase _model = new NullExplorerModel();

        internal ExplorerModelBase Model => _model;

        #endregion

        #region private members

        /// <summary>
        /// Non-null only while the current model is the ReportExplorer2 from CreateARModel. Null
        /// for the DDR model and for NullExplorerModel.
        /// </summary>
        private ReportExplorer2 ARModel => _model as ReportExplorer2;

        /// <summary>
        /// Rejects null: an empty model is represented by a NullExplorerModel. The order
        /// matters. The tree is unbound first, settings are copied from the outgoing model before
        /// it is disposed, and then the new one is bound and listeners are told the selection
        /// changed. Assigning the same instance skips the copy and the dispose.
        /// </summary>
        private ExplorerModelBase CurrentModel
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                // Unbinds even when the same instance is assigned again, so the BindToModel below
                // never adds a second ContentsVisibleChanged handler.
                UnbindFromModel(false);
                if (!ReferenceEquals(_model, value))
                {
                    // The outgoing model's settings win over whatever the new model was created
                    // with. The old model is disposed only after they are read.
                    value.ContentsVisible = _model.ContentsVisible;
                    value.VisibleNodes = _model.VisibleNodes;
                    value.EnabledNodes = _model.EnabledNodes;
                    _model.Dispose();
                }
                _model = value;
                // Recomputed here because ToolbarVisible depends on the model's type, which may
                // have just changed.
                SetToolbarVisibility(ToolbarVisible);
                BindToModel();
                RaiseSelectionChanged();
            }
        }

        private void UnbindFromModel(bool fromDispose)
        {
            if (_model == null)
            {
                return;
            }
            explorer.UnbindFromModel(fromDispose);
            _model.ContentsVisibleChanged -= ContentsVisibleChanged;
        }

        /// <summary>
        /// Binds the tree to the current model.
        /// </summary>
        protected void BindToModel()
        {
            if (_model == null)
            {
                return;
            }

            explorer.BindToModel(_model);
            // Subscribes after binding the tree. UnbindFromModel removes this handler again before
            // the next swap.
            _model.ContentsVisibleChanged += ContentsVisibleChanged;
        }

        private void ContentsVisibleChanged(object sender, EventArgs e)
        {
            // Keeps the toolbar in step with the model's ContentsVisible, filtered through
            // ToolbarVisible.
            SetToolbarVisibility(ToolbarVisible);
        }

        /// <summary>
        /// Toolbar visibility.
        /// </summary>
        protected bool ToolbarVisible
        {
            get
            {
                // Hidden for a section (ReportExplorer2) model and for the null model. For any
                // other model the toolbar follows ContentsVisible, which may be a value still
                // waiting to be restored after a report type change.
                if (ARModel == null)
                {
                    if (!(_model is NullExplorerModel))
                    {
                        return ContentsVisible;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Raised when the selection changes.
        /// </summary>
        public event Action SelectionChanged;
        #endregion

        #region reportexplorer members

        /// <summary>
        /// Gets or sets value indicated whether "Report Explorer" displays contents (i.e. report layout).
        /// </summary>
        [ComVisible(false)]
        [Category("Appearance")]
        [LocalizedDescriptionAttribute2("Desc_ReportExplorer_ContentsVisible")]
        [DefaultValue(true)]
        public bool ContentsVisible
        {
            get
            {
                // While a report type change is pending, the model's ContentsVisible has been
                // forced to false. This getter reports the value saved before the swap instead.
                if (_reportTypeChangingContext.UpdateRequested)
                    return _reportTypeChangingContext.ContentsVisible;

                return _model.ContentsVisible;
            }
            set
            {
                // An explicit set cancels the pending restore, so a later reset or layout event
                // cannot overwrite the caller's value.
                _reportTypeChangingContext.UpdateRequested = false;
                _model.ContentsVisible = value;
            }
        }

        /// <summary>
        /// For backward compatibility.
        /// </summary>
        [Obsolete("This properties is obsolete, use VisibleNodes")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ComVisible(false)]
        [DefaultValue(true)]
        public bool FieldsVisible { get; set; }

        /// <summary>
        /// Nodes to show in tree.
        /// </summary>
        [ComVisible(false)]
        [Category("Appearance")]
        [LocalizedDescriptionAttribute2("Desc_ReportExplorer_VisibleNodes")]
        [DefaultValue(ReportExplorerNodes.All)]
        [Editor(typeof(FlagEnumUiEditor), typeof(UITypeEditor))]
        public ReportExplorerNodes VisibleNodes
        {
            get { return _model.VisibleNodes; }
            set
            {
                _model.VisibleNodes = value;
                // The add menus follow the flags. For example, VisibleNodes = Parameters hides Add
                // Data Source and shows Add Parameter. The slicer menu is hidden whatever the
                // flags are.
                SetAddDataSourceMenuVisibility(VisibleNodes.HasFlag(ReportExplorerNodes.DataSourceAndFields));
                SetAddParameterMenuVisibility(VisibleNodes.HasFlag(ReportExplorerNodes.Parameters));
                SetAddSlicerMenuVisibility(false);
            }
        }

        /// <summary>
        /// For backwards compatibility.
        /// </summary>
        [Obsolete("This properties is obsolete, use VisibleNodes")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ComVisible(false)]
        [DefaultValue(true)]
        public bool ParametersVisible { get; set; }

        /// <summary>
        /// For backward compatibility.
        /// </summary>
        [Obsolete("This properties is obsolete, use VisibleNodes")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ComVisible(false)]
        [DefaultValue(true)]
        public bool ReportSettingsVisible { get; set; }

        /// <summary>
        /// For backward compatibility.
        /// </summary>
        [Obsolete("This property is obsolete, use EnabledNodes instead")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Behavior")]
        [ComVisible(false)]
        [DefaultValue(true)]
        public bool ParametersModifiable
        {
            get { return _model.ParametersModifiable; }
            set
            {
                _model.ParametersModifiable = value;
                UpdateToolbarCommandsAvailability();
            }
        }

        /// <summary>
        /// Gets the nodes that are allowed to be edited/modified.
        /// </summary>
        [Category("Behavior")]
        [LocalizedDescriptionAttribute2("Desc_ReportExplorer_EnabledNodes")]
        [DefaultValue(ReportExplorerEnabledNodes.All)]
        [Editor(typeof(FlagEnumUiEditor), typeof(UITypeEditor))]
        [ComVisible(false)]
        public ReportExplorerEnabledNodes EnabledNodes
        {
            get { return _model.EnabledNodes; }
            set
            {
                _model.EnabledNodes = value;
                UpdateToolbarCommandsAvailability();
            }
        }

        /// <summary>
        /// Report designer.
        /// </summary>
        [ComVisible(false)]
        [Category("Designer")]
        [LocalizedDescriptionAttribute2("Desc_ReportExplorer_ReportDesigner")]
        public Designer ReportDesigner
        {
            get { return _model.ReportDesigner; }
            // The old model and designer are unsubscribed before the swap so that handlers never
            // stay attached to the replaced objects. A null designer falls back to a null model
            // owned by this control, with no subscriptions.
            set
            {
                UnsubscribeFromModelEvents(_model);
                if (_model.ReportDesigner != null)
                {
                    UnsubscribeFromDesignerEvents(_model.ReportDesigner);
                }
                if (value == null)
                {
                    CurrentModel = new NullExplorerModel();
                }
                else
                {
                    // CreateModel gives the new model the current ContentsVisible, VisibleNodes
                    // and EnabledNodes, and CurrentModel copies them again from the outgoing
                    // model. Subscriptions go on the swapped-in model, so they must come after the
                    // assignment.
                    CurrentModel = CreateModel(value, ContentsVisible);
                    SubscribeToModelEvents(_model);
                    SubscribeToDesignerEvents(_model.ReportDesigner);
                    // Refresh runs after the handlers are attached, so any selection or reset
                    // events it raises reach this control.
                    _model.Refresh();
                }
                UpdateToolbarCommandsAvailability();
            }
        }

        private ExplorerModelBase CreateModel(Designer designer, bool contentsVisible)
        {
            ExplorerModelBase model;
            // A null designer counts as Section. This is how the Report setter always gets a
            // ReportExplorer2.
            switch (designer?.ReportType ?? DesignerReportType.Section)
            {
                case DesignerReportType.Section:
                    {
                        model = CreateARModel();
                        break;
                    }
                case DesignerReportType.RDL:
                case DesignerReportType.RDLX:
                case DesignerReportType.Rpx:
                case DesignerReportType.RPT:
                    {
                        model = CreateDDRModel();
                        break;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException(designer.ReportType.ToString());
                    }
            }
            // These settings are read from the current model, before the swap, through this
            // control's properties. The designer is assigned last.
            model.ContentsVisible = contentsVisible;
            model.VisibleNodes = VisibleNodes;
            model.EnabledNodes = EnabledNodes;
            model.ReportDesigner = designer;
            return model;
        }

        private void SubscribeToDesignerEvents(Designer designer)
        {
            designer.ReportTypeChanged += OnReportTypeChanged;
            designer.LayoutChanged += OnLayoutChanged;
        }
        private void UnsubscribeFromDesignerEvents(Designer designer)
        {
            designer.ReportTypeChanged -= OnReportTypeChanged;
            designer.LayoutChanged -= OnLayoutChanged;
        }

        private void SubscribeToModelEvents(ExplorerModelBase model)
        {
            model.SelectionChanged += OnExplorerSelectionChanged;
            model.Reset += OnModelReset;
            model.ItemChildrenChanged += OnItemChildrenChanged;
        }

        private void OnItemChildrenChanged(ITreeViewItem item)
        {
            // Only changes under the DataSources or SharedDataSets root nodes refresh the toolbar
            // commands. Changes to other nodes are ignored.
            if (item.Tag is ReportExplorerTree.RootTag)
            {
                var section = (ReportExplorerTree.RootTag)item.Tag;
                if (section == ReportExplorerTree.RootTag.DataSources || section == ReportExplorerTree.RootTag.SharedDataSets)
                {
                    UpdateToolbarCommandsAvailability();
                }
            }
        }

        private void UnsubscribeFromModelEvents(ExplorerModelBase model)
        {
            model.SelectionChanged -= OnExplorerSelectionChanged;
            model.Reset -= OnModelReset;
            model.ItemChildrenChanged -= OnItemChildrenChanged;
        }

        private void OnLayoutChanged(object sender, LayoutChangedArgs e)
        {
            // Only clearing or loading a report takes part in restoring ContentsVisible after a
            // report type change. OnReportTypeChanged describes the sequence.
            if (e.Type == LayoutChangeType.ReportClear || e.Type == LayoutChangeType.ReportLoad)
            {
                // Events raised while OnReportTypeChanged is still swapping models are ignored.
                if (_reportTypeChangingContext.ReportTypeChangingInProgress)
                    return;

                if (_reportTypeChangingContext.Enabled && _reportTypeChangingContext.UpdateRequested)
                {
                    _reportTypeChangingContext.UpdateRequested = false;
                    PostUpdateReportExplorerContentVisibility();
                }
                else
                {
                    _reportTypeChangingContext.Enabled = true;
                }
            }
        }

        private void OnModelReset(object sender, EventArgs e)
        {
            // Reset takes part in the same sequence as OnLayoutChanged, and either event can
            // advance it.
            if (_reportTypeChangingContext.ReportTypeChangingInProgress)
                return;

            if (_reportTypeChangingContext.Enabled && _reportTypeChangingContext.UpdateRequested)
            {
                _reportTypeChangingContext.UpdateRequested = false;
                PostUpdateReportExplorerContentVisibility();
            }
            else
            {
                _reportTypeChangingContext.Enabled = true;
            }
        }

        private void PostUpdateReportExplorerContentVisibility()
        {
            // The value is captured before posting. The lambda then applies it to whatever _model
            // is current when it runs.
            var contentsVisible = _reportTypeChangingContext.ContentsVisible;
            ThreadSafeUpdateUI(() => _model.ContentsVisible = contentsVisible);
        }

        private void ThreadSafeUpdateUI(Action a)
        {
            // Forces a handle when none exists, so InvokeRequired and BeginInvoke have a window to
            // work with. A disposed control gets no new handle.
            if (!IsHandleCreated && !IsDisposed)
            {
                CreateHandle();
            }

            if (InvokeRequired)
            {
                // BeginInvoke only queues the work, so the caller does not wait for it. Otherwise
                // the action runs inline.
                BeginInvoke(a);
            }
            else
            {
                a();
            }
        }

        /// <summary>
        /// State of a report type change. InProgress marks the swap itself. UpdateRequested means
        /// ContentsVisible still has to be restored. Enabled becomes true on the first clear, load
        /// or reset after the swap. ContentsVisible holds the value to restore.
        /// </summary>
        private struct ReportTypeChangingState
        {
            public bool ReportTypeChangingInProgress;
            public bool UpdateRequested;
            public bool Enabled;
            public bool ContentsVisible;
        }

        private ReportTypeChangingState _reportTypeChangingContext;

        /// <summary>
        /// Trace for a switch to RDLX while ContentsVisible is true. True is saved, UpdateRequested
        /// is set, Enabled is cleared, and the new model starts hidden. The first clear, load or
        /// reset afterwards only sets Enabled. The second clears UpdateRequested and posts
        /// ContentsVisible = true to the new model.
        /// </summary>
        private void OnReportTypeChanged(object sender, EventArgs e)
        {
            var contentsVisible = _model.ContentsVisible;
            // When two type changes come in a row, the value still waiting from the first is
            // carried forward, not the false forced onto the model.
            if (_reportTypeChangingContext.UpdateRequested)
                contentsVisible = _reportTypeChangingContext.ContentsVisible;

            _reportTypeChangingContext.ReportTypeChangingInProgress = true;
            _reportTypeChangingContext.UpdateRequested = true;
            _reportTypeChangingContext.Enabled = false;
            _reportTypeChangingContext.ContentsVisible = contentsVisible;

            // The outgoing model is hidden, detached from the designer and cleared of its
            // selection. Its handlers are removed before CurrentModel disposes it.
            _model.ContentsVisible = false;
            _model.ReportDesigner = null;
            _model.SelectedItem = null;
            UnsubscribeFromModelEvents(_model);
            // The sender is cast to Designer. The new model starts hidden and waits for the
            // delayed restore.
            CurrentModel = CreateModel((Designer)sender, false);
            SubscribeToModelEvents(_model);
            UpdateToolbarCommandsAvailability();

            _reportTypeChangingContext.ReportTypeChangingInProgress = false;
        }

        private IMenuCommandService MenuCommandService
        {
            get
            {
                // Returns null when there is no designer, no host or no registered service.
                // Callers treat null as "no command".
                if (ReportDesigner == null)
                {
                    return null;
                }
                var host = ReportDesigner.DesignerHost;
                if (host == null)
                {
                    return null;
                }
                return (IMenuCommandService)host.GetService(typeof(IMenuCommandService));
            }
        }
        /// <summary>
        /// Executes the given menu command through the designer's menu command service.
        /// </summary>
        protected void ExecuteCommand(CommandID id)
        {
            if (id != null)
            {
                var service = MenuCommandService;
                if (service != null)
                {
                    // Null ids and a missing service are ignored without error.
                    service.GlobalInvoke(id);
                }
            }
        }

        private void OnExplorerSelectionChanged(object sender, EventArgs e)
        {
            UpdateToolbarCommandsAvailability();
            RaiseSelectionChanged();
        }
        private void RaiseSelectionChanged()
        {
            // Raised with no arguments. Listeners read the selection from the model.
            if (SelectionChanged != null)
            {
                SelectionChanged();
            }
        }
        private void OnReportExplorerRightToLeftChanged(object sender, EventArgs e)
        {
            explorer.RightToLeft = RightToLeft;
        }
        /// <summary>
        /// Updates the toolbar commands on the UI thread.
        /// </summary>
        protected void UpdateToolbarCommandsAvailability()
        {
            ThreadSafeUpdateUI(UpdateToolbarCommandsAction);
        }
        /// <summary>
        /// The placeholder model for "no report". It has no selection, ignores all input, has no
        /// service provider and does nothing on Dispose, so CurrentModel can dispose it on the next
        /// swap. ToolbarVisible keeps the toolbar hidden for it.
        /// </summary>
        internal sealed class NullExplorerModel : ExplorerModelBase
        {
            internal static readonly NullExplorerModel Instance = new NullExplorerModel();
            public override ITreeViewItem SelectedItem { get { return null; } set { } }
            public override void ProcessDoubleClick(ITreeViewItem item) { }
            public override void ProcessMouseClick(ITreeViewItem item) { }
            public override void ProcessContextMenu(ITreeViewItem item, Point location) { }
            public override void ProcessKeyDown(Keys keyData) { }
            public override object GetItemDragnDropValue(ITreeViewItem item) { return null; }
            public override IServiceProvider ServiceProvider { get { return null; } protected set { } }
            public override void Dispose() { }
        }

        /// <summary>
        /// Gets whether the command is available for the current selection.
        /// </summary>
        protected bool IsCommandButtonEnabled(CommandID commandId)
        {
            // True only when the selection has a Tag and the command is found, visible and
            // enabled. With no designer host the result is false.
            var selected = _model.SelectedItem != null && _model.SelectedItem.Tag != null;
            var command = (MenuCommandService == null ? null : MenuCommandService.FindCommand(commandId));
            return selected && command != null && command.Visible && command.Enabled;

        }
        /// <summary>
        /// Gets whether the command is visible for the current selection.
        /// </summary>
        protected bool IsCommandButtonVisible(CommandID commandId)
        {
            var selected = _model.SelectedItem != null && _model.SelectedItem.Tag != null;
            // The same check as IsCommandButtonEnabled, except that a visible but disabled command
            // still counts.
            var command = MenuCommandService == null ? null : MenuCommandService.FindCommand(commandId);
            return selected && command != null && command.Visible;
        }

        #endregion

        #region mono members

        /// <summary>
        /// Gets or sets an object of the report which is displayed by the control.
        /// </summary>
        /// <remarks>
        /// This is a static report. It does not listen events of the report it displays. So if the report is modified, the control content is not updated. 
        /// </remarks>
        [ComVisible(false)]
        [Category("Designer")]
        [LocalizedDescriptionAttribute2("Desc_ReportExplorer_Report")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IComponent Report
        {
            get
            {
                return ARModel != null ? ARModel.Report : null;
            }
            set
            {
                // A fresh section model replaces the current one even if the current one is
                // already a section model. The report is then set on that new model and wrapped in
                // a SectionReportComponent, or cleared when value is null.
                UnsubscribeFromModelEvents(_model);
                CurrentModel = CreateModel(null, ContentsVisible);
                SubscribeToModelEvents(_model);
                if (ARModel != null)
                {
                    if (ARModel.Report != null)
                    {
                        ARModel.Report.Dispose();
                    }
                    ARModel.Report = value != null ? new SectionReportComponent(value) : null;
                }
            }
        }
        #endregion
    }
}
