/*
 * Smart-panel page that shows a matrix's column groupings in a list box, with a collection toolbar
 * above the list and a wizard panel below it. It builds a DesignColumnGroupingCollection from the
 * matrix and binds it to the list box by Name. Add, delete and move run designer commands, rebuild
 * the collection where needed, and restore a selection. These operations run between BeginUpdate
 * and EndUpdate, so the selection notifications they cause collapse into one, raised when the
 * outermost EndUpdate runs. That notification raises ItemChanged and then the base notification.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;
    using ComponentModel;
    using GrapeCity.ActiveReports.Design.Controls;
    using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
    using GrapeCity.ActiveReports.Design.Win.Internal;

    internal sealed class MatrixColumnGroupsListPage : MatrixGroupsPageBase, ISortableCollectionWithAddEditor
    {
        #region Fields

        private SmartPanelControl _childPanel;
        private bool _isInitialized;

        private CollectionToolbar _collectionToolbar;
        private AssociatedControlGroup _controlGroup;
        private ListBoxEx _listGroups;

        private DesignColumnGroupingCollection _groupings;
        /// <summary>
        /// Index to select once the list box receives its binding context.
        /// </summary>
        private int _selectedGroupIndex;
        /// <summary>
        /// Size.Empty marks the layout as stale; DoLayout recomputes it only then.
        /// </summary>
        private Size _cachedSize = Size.Empty;
        /// <summary>
        /// Nesting depth of BeginUpdate calls; while above zero, selection notifications are
        /// deferred.
        /// </summary>
        private int _supressSelectedGroupingChanged;
        /// <summary>
        /// Set when a selection notification arrives during an update, so EndUpdate can raise it
        /// once.
        /// </summary>
        private bool _isSelectedGroupingChangePending;
        /// <summary>
        /// Backing delegate for ItemChanged.
        /// </summary>
        private EventHandler kel;
        #endregion

        #region Constructors

        public MatrixColumnGroupsListPage(MatrixDesigner matrixDesigner, int selectedGroupIndex)
            : base(matrixDesigner, "ColumnGroups_Panel")
        {
            _selectedGroupIndex = selectedGroupIndex;
            _supressSelectedGroupingChanged = 0;
            _isSelectedGroupingChangePending = false;

            // Its BindListBox call does nothing because the list box does not exist yet; the
            // BindListBox call after InitializeComponent binds it.
            SetInitialValues();
            InitializeComponent();
            BindListBox();
        }

        public MatrixColumnGroupsListPage(MatrixDesigner matrixDesigner)
            : this(matrixDesigner, 0)
        {
        }

        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// _isInitialized stays false while controls are built, so any layout pass in between
        /// leaves positions alone.
        /// </summary>
        private void InitializeComponent()
        {
            _isInitialized = false;
            _childPanel = new SmartPanelControl(ServiceProvider);
            _listGroups = new ListBoxEx(ServiceProvider, null);
            _collectionToolbar = new CollectionToolbar(this, ServiceProvider);
            _childPanel = new SmartPanelControl(ServiceProvider);

            SuspendLayout();

            Controls.Clear();

            _listGroups.BorderStyle = BorderStyle.None;
            _listGroups.IntegralHeight = false;
            _listGroups.TabIndex = 0;
            _listGroups.SelectedIndexChanged += new EventHandler(OnSelectedIndexChanged);

            _controlGroup = new AssociatedControlGroup(_collectionToolbar, _listGroups, ServiceProvider);
            _controlGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

            _childPanel.WizardGroup = MatrixSmartPanelBuilder.BuildColumnGroupsSmartPanel(this.MatrixDesigner, this);
            _childPanel.Style =  SmartPanelStyle.DocumentView;

            Controls.Add(_controlGroup);
            Controls.Add(_childPanel);

            ResumeLayout(false);

            _isInitialized = true;
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            OnSelectedGroupingChanged();
        }
        #endregion

        #region Private/Internal Methods

        public void SetInitialValues()
        {
            _groupings = new DesignColumnGroupingCollection(this.Matrix.ColumnGroupings, this.Matrix);

            BindListBox();
        }

        public void RefreshGroupingName()
        {
            _groupings.NotifyListItemChanged(ColumnGrouping);
        }

        /// <summary>
        /// Returns false as soon as a second grouping with the name is found. A name held by
        /// exactly one grouping, for example the one being edited, passes. With names [a, b, a],
        /// checking "a" gives false.
        /// </summary>
        public bool CheckForUniqueGroupingName(string name)
        {
            int cnt = 0;
            foreach (DesignColumnGrouping dc in _groupings)
            {
                if (dc.Name == name) cnt++;

                if (cnt > 1) return false;
            }
            return true;
        }

        public int ColumnGroupingIndex => _listGroups.SelectedIndex;

        public DesignColumnGrouping ColumnGrouping
        {
            get
            {
                int ind = _listGroups.SelectedIndex;
                // Returns null when there are no groupings. With no selection (-1) but some
                // groupings, the first grouping stands in.
                if ((ColumnGroupings == null) ||
                    (ColumnGroupings.Count == 0) ||
                    ind > ColumnGroupings.Count)
                {
                    return null;
                }
                else if (ind == -1 && ColumnGroupings.Count > 0)
                {
                    return ColumnGroupings[0];
                }

                return ColumnGroupings[ind];
            }
        }

        private void BeginUpdate()
        {
            _supressSelectedGroupingChanged++;
        }

        /// <summary>
        /// Only the outermost EndUpdate, when the depth returns to 0, raises a deferred
        /// notification. For example, MoveUp begins (depth 1), and its inner
        /// OnSelectedGroupingChanged only sets the pending flag; EndUpdate brings the depth to 0
        /// and fires once.
        /// </summary>
        private void EndUpdate()
        {
            _supressSelectedGroupingChanged--;

            if (_supressSelectedGroupingChanged==0)
            {
                if (_isSelectedGroupingChangePending)
                {
                    OnSelectedGroupingChanged();
                }
            }
        }

        /// <summary>
        /// Clears the pending flag only after both notifications run, so a deferred change is not
        /// lost if one is requested while suppressed.
        /// </summary>
        protected override void OnSelectedGroupingChanged()
        {
            if (_supressSelectedGroupingChanged > 0)
            {
                _isSelectedGroupingChangePending = true;
                return;
            }

            OnItemChanged();

            base.OnSelectedGroupingChanged();
            _isSelectedGroupingChangePending = false;
        }

        #endregion

        #region Overriden/Overloaded Methods
        /// <summary>
        /// The wizard group comes from MatrixSmartPanelBuilder in InitializeComponent and is
        /// disposed here before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_childPanel.WizardGroup != null)
                _childPanel.WizardGroup.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Name serves as both display and value, and the list box reads items from
        /// ColumnGroupings.
        /// </summary>
        private void BindListBox()
        {
            if (_listGroups != null)
            {
                this._listGroups.DisplayMember = "Name";
                this._listGroups.ValueMember = "Name";
                this._listGroups.DataSource = ColumnGroupings;
                this._listGroups.BindingContextChanged += new EventHandler(_listGroups_BindingContextChanged);
            }
        }

        #endregion

        #region ICollection implementation
        /// <summary>
        /// At least one grouping must remain, so deleting needs a selection and more than one item.
        /// </summary>
        public bool CanDelete => _listGroups.SelectedIndex >= 0 && _listGroups.Items.Count > 1;

        public ICollection GetEntries()
        {
            return ColumnGroupings;
        }

        public event EventHandler ItemChanged
        {
            add
            {
                EventHandler handler = kel;
                EventHandler initial;
                do
                {
                    initial = handler;
                    EventHandler added = (EventHandler)Delegate.Combine(initial, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref kel, added, initial);
                } while (handler != initial);
            }
            remove
            {
                EventHandler handler = kel;
                EventHandler initial;
                do
                {
                    initial = handler;
                    EventHandler removed = (EventHandler)Delegate.Remove(initial, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref kel, removed, initial);
                } while (handler != initial);
            }
        }

        private void OnItemChanged()
        {
            EventHandler handler = kel;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        #endregion

        #region ISortableCollectionEditor implementation
        public bool CanMoveDown => _listGroups.SelectedIndex < _listGroups.Items.Count - 1;
        public bool CanMoveUp => _listGroups.SelectedIndex > 0;

        /// <summary>
        /// The list box is frozen so that the reorder and the matrix refresh do not repaint or fire
        /// selection events piecemeal. The list box EndUpdate runs before this page's EndUpdate, so
        /// listeners run after the list box has been redrawn.
        /// </summary>
        public void MoveUp()
        {
            if (!CanMoveUp)
                return;

            ICollection ocel = null;
            int ind = _listGroups.SelectedIndex;

            BeginUpdate();
            _listGroups.BeginUpdate();
            try
            {
                ColumnGroupings.MoveUp(ind);
                Properties.ExecuteCommand(ExplorerCommands.UpdateMatrix, new int[] { 0 }, out ocel);
                OnSelectedGroupingChanged();
            }
            finally
            {
                _listGroups.EndUpdate();
                EndUpdate();
            }
        }

        public void MoveDown()
        {
            if (!CanMoveDown)
                return;

            ICollection ocel = null;
            int ind = _listGroups.SelectedIndex;

            BeginUpdate();
            _listGroups.BeginUpdate();
            try
            {
                ColumnGroupings.MoveDown(ind);
                Properties.ExecuteCommand(ExplorerCommands.UpdateMatrix, new int[] { 0 }, out ocel);
                OnSelectedGroupingChanged();
            }
            finally
            {
                _listGroups.EndUpdate();
                EndUpdate();
            }
        }
        #endregion

        #region ICollectionWithAddEditor implementation

        /// <summary>
        /// Resets the wizard to its first step. After the add command, the collection is rebuilt
        /// and the last entry is selected.
        /// </summary>
        public void AddItem()
        {
            _childPanel.WizardGroup.CurrentStepIndex = 0;
            ICollection ocel = null;
            BeginUpdate();
            _listGroups.BeginUpdate();
            try
            {
                Properties.ExecuteCommand(ExplorerCommands.AddColumnGroup, new int[] { 0 }, out ocel);
                SetInitialValues();
                _listGroups.SelectedIndex = _listGroups.Items.Count - 1;
                OnSelectedGroupingChanged();
            }
            finally
            {
                _listGroups.EndUpdate();
                EndUpdate();
            }
        }

        public void Delete()
        {
            if (!CanDelete)
                return;

            ICollection ocel = null;
            int ind = _listGroups.SelectedIndex;

            BeginUpdate();
            _listGroups.BeginUpdate();
            try
            {
                // The command receives the selected index. The collection is then rebuilt from the
                // matrix, so the list box shows the post-delete state.
                Properties.ExecuteCommand(ExplorerCommands.DeleteDynamicColumnGroup, new int[] { ind }, out ocel);
                SetInitialValues();
                // Keeps the same position when possible, otherwise the new last item. For example,
                // with 3 items and index 2 deleted, 2 items remain, 2 >= 2 holds, and index 1 is
                // selected.
                if (_listGroups.Items.Count > 0 && ind >= _listGroups.Items.Count)
                {
                    _listGroups.SelectedIndex = _listGroups.Items.Count - 1;
                }
                else
                {
                    _listGroups.SelectedIndex = _listGroups.Items.Count == 0 ? -1 : ind;
                }
                OnSelectedGroupingChanged();
            }
            finally
            {
                _listGroups.EndUpdate();
                EndUpdate();
            }
        }
        #endregion

        #region Properties

        public DesignColumnGroupingCollection ColumnGroupings
        {
            get { return _groupings; }
        }

        #endregion

        #region IMatrixSmartPanel implementation

        /// <summary>
        /// Any layout pass invalidates the cache before recomputing.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            _cachedSize = Size.Empty;
            DoLayout(); 
        }

        /// <summary>
        /// The child panel goes below the control group, indented, and fills the remaining client
        /// width and height. The cached size is the client width by the panel's bottom. Before
        /// initialization, the result is Size.Empty.
        /// </summary>
        private Size DoLayout()
        {
            if (_isInitialized)
            {
                if (_cachedSize == Size.Empty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        //Layout the controls from the top most      to bottom most order
                        int gap = LayoutUtils.GetGap(ControlRendering, _controlGroup, _childPanel);
                        int y = _controlGroup.Bottom + gap + 6;  //had to hardcode value 6 because the panel has border      when they dont the values gets disturbed.

                        int indention = LayoutUtils.GetIndention(ControlRendering, _childPanel);
                        _childPanel.SetBounds(indention, y, ClientSize.Width - indention, ClientSize.Height - y);
                    

                        y = _childPanel.Bottom;

                        _cachedSize = new Size(ClientSize.Width, y);
                    }
                }
            }
            return _cachedSize;
        }

        /// <summary>
        /// availableSize is ignored; the result is whatever DoLayout has cached or computes now.
        /// </summary>
        public Size GetDesiredSize(Size availableSize)
        {
            return DoLayout(); 
        }

        /// <summary>
        /// Taken from the page of the wizard's current step, so it changes as the user moves
        /// between steps.
        /// </summary>
        public override Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;

        #endregion

        #region Event Handlers
        /// <summary>
        /// Selection can only be applied once the binding context exists. An empty list keeps no
        /// selection.
        /// </summary>
        void _listGroups_BindingContextChanged(object sender, EventArgs e)
        {
            if (_listGroups.Items.Count > 0)
                _listGroups.SelectedIndex = _selectedGroupIndex;
        }

        #endregion

    }
}
