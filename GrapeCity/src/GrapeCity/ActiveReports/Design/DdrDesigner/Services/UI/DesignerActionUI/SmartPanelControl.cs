using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
#if !CE
using GrapeCity.ActiveReports.Viewer.Win;
#endif

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    internal class SmartPanelControl : Panel, IUserMessageProvider
    {
        private const int padding = 8;
        private readonly IServiceProvider _serviceProvider;

        private readonly List<(WizardStep, EventHandler)> _stepsHandlers = new List<(WizardStep, EventHandler)>();
        private Container _componentsToDispose;
        private ListBoxEx _navigationPanel;
        private DesignerActionPage _selectedPanel;
        private SmartPanelStyle _style;
        private CustomTabControl _tabNavigation;
        private WizardGroup _wizardGroup;
        private bool _hasUserMessage;
        private Design.Controls.ErrorTooltipForm _frm;
        private ErrorStateHandler ErrorStateChangedEvent;
        private EventHandler MessageClosedEvent;

        private SmartPanelCompletedEventHandler CompletedEvent;

        public SmartPanelControl(IServiceProvider serviceProvider)
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.DoubleBuffer, true);

            _componentsToDispose = null;
            _wizardGroup = null;
            _style = SmartPanelStyle.Default;

            Renderer = new SmartPanelControlDefaultRenderer(this, serviceProvider);
            _serviceProvider = serviceProvider;
            ControlRendering = new ControlRendering(_serviceProvider, null);
            InitializeComponent();
            _navigationPanel.Font = DefaultFontFactory.ApplicationDefaultFont;

            ReInitializeToolbar();
            ReInitializeSelectedPanel(null);
        }

        public WizardGroup WizardGroup
        {
            get => _wizardGroup;
            set
            {
                if (_wizardGroup != null)
                {
                    _wizardGroup.StepChanged -= OnSelectedStepChanged;
                    _wizardGroup.OnCollectionChanged -= OnWizardGroupCollectionChanged;
                    ClearMessages();
                }

                _wizardGroup = value;
                if (_wizardGroup != null)
                {
                    _wizardGroup.StepChanged += OnSelectedStepChanged;
                    _wizardGroup.OnCollectionChanged += OnWizardGroupCollectionChanged;
                }

                if (_wizardGroup != null)
                {
                    _wizardGroup.CurrentStep.IsActive = true;
                }

                ReInitializeToolbar();
                ReInitializeSelectedPanel(SelectedStep?.Page);
            }
        }

        private void OnWizardGroupCollectionChanged(WizardStepCollection sender, WizardStepCollection.WizardStepCollectionArgs args)
        {
            ReInitializeToolbar();
        }

        public WizardStep SelectedStep => WizardGroup?.CurrentStep;

        public ISmartPanelControlRenderer Renderer { get; set; }

        public ControlRendering ControlRendering { get; set; }

        public SmartPanelStyle Style
        {
            get => _style;
            set
            {
                if (_style == value)
                {
                    return;
                }

                _style = value;
                ReInitializeStyle();
            }
        }

        public ListBoxEx NavigationPanel => _navigationPanel;

        void IUserMessageProvider.SetMessage(UserMessage message)
        {
            if (message.Kind == MessageKind.None)
            {
                if (_hasUserMessage)
                {
                    RemoveMessage();

                    return;
                }
            }

            AddMessage(message);
        }

        private void AddMessage(UserMessage message)
        {
            UpdateMessageText(message);
        }

        private void RemoveMessage()
        {
            EnsureTooltipFormDestroyed();
            UpdateToolbarState(false);
            _hasUserMessage = false;
        }

        private void ClearMessages()
        {
            UpdateToolbarState(false);
            _hasUserMessage = false;
        }

        private void UpdateMessageText(UserMessage message)
        {
            if (message.Kind == MessageKind.Error || message.Kind == MessageKind.Warning)
            {
                ShowTooltip(message);
                if (message.Kind == MessageKind.Error)
                {
                    message.AffectedControl.Focus();
                }

                if (_hasUserMessage)
                {
                    UpdateToolbarState(message.Kind == MessageKind.Error);
                }
            }
            else if (!_hasUserMessage)
            {
                UpdateToolbarState(message.Kind == MessageKind.Error);
            }
        }

        private void ShowTooltip(UserMessage message)
        {
            if (_frm != null)
            {
                if (_frm.Visible)
                {
                    return;
                }
            }

            EnsureTooltipFormDestroyed();
            _frm = new Design.Controls.ErrorTooltipForm(_serviceProvider, message.Message, message.AffectedControl);
            _frm.TooltipClosed += OnTooltipClosed;
            _frm.Owner = GetOwnerForm();

            //Активировать фокус находясь на другой вкладке в визарде - нельзя. Поэтому показываем тултип если визард активен.
            if (_frm.Owner.Visible)
            {
                _frm.ShowWithoutFocus();
                _hasUserMessage = true;
            }
        }

        private void OnTooltipClosed(object sender, EventArgs e)
        {
            ClearMessages();
            MessageClosedEvent?.Invoke(sender, e);
        }

        private void EnsureTooltipFormDestroyed()
        {
            if (_frm != null)
            {
                _frm.TooltipClosed -= OnTooltipClosed;
                _frm.Close();
                _frm.Dispose();
                _frm = null;
            }
        }

        private Form GetOwnerForm()
        {
            Control currentControl = this;
            do
            {
                currentControl = currentControl.Parent;
            } while (!(currentControl is Form) && currentControl != null);

            return currentControl as Form;
        }

        internal void UpdateToolbarState(bool hasErrorMessage)
        {
            ErrorStateChangedEvent?.Invoke(this, new ErrorStateEventArgs(hasErrorMessage));
        }

        public event ErrorStateHandler ErrorStateChanged
        {
            add => ErrorStateChangedEvent += value;
            remove => ErrorStateChangedEvent -= value;
        }


        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            LayoutToolbar();
            LayoutCurrentPanel();
        }

        private void LayoutToolbar()
        {
            _navigationPanel.SetBounds(8, 8, ClientSize.Width / 4, ClientSize.Height - padding * 2);
        }

        private void LayoutCurrentPanel()
        {
            if (_selectedPanel == null)
            {
                return;
            }

            Size parentSize = GetParentClientSize(_selectedPanel);
            if (Style == SmartPanelStyle.Default)
            {
                if (NavigationPanel.Visible)
                {
                    _selectedPanel.SetBounds(
                        16 + parentSize.Width / 4,
                        8,
                        parentSize.Width / 4 * 3 - 24,
                        parentSize.Height - 16
                    );
                }
                else
                {
                    _selectedPanel.SetBounds(
                        8,
                        8,
                        parentSize.Width - 16,
                        parentSize.Height - 16
                    );
                }
            }
            else
            {
                _selectedPanel.SetBounds(
                    padding,
                    padding,
                    parentSize.Width - padding * 2,
                    parentSize.Height - padding * 2
                );
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            Renderer.RenderControlBackground(pe.Graphics, pe.ClipRectangle);
            Renderer.RenderTitle(pe.Graphics);
        }

        private void OnPanelPaintHandler(object sender, PaintEventArgs pe)
        {
            Renderer.RenderPanelBackground(pe);
        }

        private void OnSelectedStepChanged(object sender, StepChangedEventArgs args)
        {
            if (Style == SmartPanelStyle.DocumentView)
            {
                return;
            }

            DesignerActionPage page = null;
            if (WizardGroup?.CurrentStep != null)
            {
                page = WizardGroup.CurrentStep.Page;
            }

            ReInitializeSelectedPanel(page);
        }

        private void ReInitializeToolbar()
        {
            if (WizardGroup == null || WizardGroup.Steps.Count == 0)
            {
                return;
            }

            _navigationPanel.Items.Clear();
            foreach (var (item, eh) in _stepsHandlers)
            {
                item.OnVisibleChanged -= eh;
            }

            foreach (WizardStep step in WizardGroup.Steps)
            {
                var item = new ListItemEx(step.Image, step.Name, string.Empty, step);
                EventHandler eh = (a, e) =>
                {
                    var s = a as WizardStep;
                    if (s.Visible)
                    {
                        _navigationPanel.AddItem(item);
                    }
                    else
                    {
                        _navigationPanel.RemoveByItemValue(s);
                    }
                    _navigationPanel.Invalidate();
                };

                step.OnVisibleChanged += eh;
                _stepsHandlers.Add((step, eh));

                if (step.Visible)
                {
                    _navigationPanel.AddItem(item);
                }
            }

            _navigationPanel.SelectedIndex = 0;
        }

        private void ReInitializeSelectedPanel(DesignerActionPage panel)
        {
            Form form = GetOwnerForm();
            bool stayOnTop = form != null && form.TopMost;
            if (_selectedPanel != null)
            {
                _selectedPanel.Paint -= OnPanelPaintHandler;
                Controls.Remove(_selectedPanel);
            }

            _selectedPanel = panel;
            if (panel != null)
            {
                panel.Paint += OnPanelPaintHandler;
                Controls.Add(panel);
            }

            Invalidate(true);
            if (stayOnTop)
            {
                form.TopMost = true;
            }
        }

        private void ReInitializeStyle()
        {
            switch (Style)
            {
                case SmartPanelStyle.Default:
                    Renderer = new SmartPanelControlDefaultRenderer(this, _serviceProvider);

                    break;
                case SmartPanelStyle.DocumentView:
                    Renderer = new SmartPanelControlDocumentStyleRenderer(this);
                    break;
            }

            ReIntitalizeTabControl();
            LayoutToolbar();
            ReInitializeToolbar();
            LayoutCurrentPanel();
            Invalidate(true);
        }

        public event EventHandler MessageClosed
        {
            add => MessageClosedEvent += value;
            remove => MessageClosedEvent -= value;
        }

        private void ReIntitalizeTabControl()
        {
            if (WizardGroup == null || WizardGroup.Steps == null || WizardGroup.Steps.Count == 0)
            {
                return;
            }

            if (Style == SmartPanelStyle.Default)
            {
                return;
            }

            _tabNavigation.TabPages.Clear();

            foreach (WizardStep step in WizardGroup.Steps)
            {
                var tabPage = new TabPage(step.Title);
                var panel = new Panel() {Dock = DockStyle.Fill};
                panel.Controls.Add(step.Page);
                tabPage.Controls.Add(panel);
                _tabNavigation.TabPages.Add(tabPage);
            }

            ShowFirstTab();
            Controls.Remove(_navigationPanel);
            _tabNavigation.Dock = DockStyle.Fill;
            Controls.Add(_tabNavigation);
            Invalidate(true);
        }

        internal void SetStateOfNonactiveTabs(bool state)
        {
            foreach (TabPage page in _tabNavigation.TabPages)
            {
                if (page != _tabNavigation.SelectedTab)
                {
                    page.Enabled = state;
                }
            }

            _tabNavigation.Invalidate();
        }

        internal void ShowFirstTab()
        {
            if (_tabNavigation.TabPages.Count > 0)
            {
                _tabNavigation.SelectedIndex = 0;
                _tabNavigation.Refresh();
            }
        }

        private Size GetParentClientSize(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException(nameof(control));
            }

            if (control.Parent == null)
            {
                return ClientSize;
            }

            return control.Parent.ClientSize;
        }

        public void Validate(CancelEventArgs e)
        {
            for (int i = 0; i < WizardGroup.Steps.Count; i++)
            {
                DesignerActionPage ctl = WizardGroup.Steps[i].Page;
                if (ctl is BandedListGroupsGeneralPage page)
                {
                    page.ValidatePage(e);
                }
                else
                {
                    ctl?.ValidatePage(e);
                }

                if (e.Cancel)
                {
                    if (_tabNavigation.Created && _tabNavigation.SelectedIndex != i)
                    {
                        _tabNavigation.SelectedIndex = i;
                        _tabNavigation.Refresh();
                        UpdateToolbarState(true);
                    }
                    break;
                }
            }
        }

        private void InitializeComponent()
        {
            _componentsToDispose = new Container();
            _tabNavigation = new CustomTabControl();

            _tabNavigation.SelectedIndexChanged += OnTabNavigationOnSelectedIndexChanged;

            _navigationPanel = new ListBoxEx(_serviceProvider, null)
            {
                BorderStyle = BorderStyle.FixedSingle,
                Font = ControlRendering.Fonts.PageListItemTitle,
                SubtitleFont = ControlRendering.Fonts.PageListItemSubtitle,
                MinimumSize = new System.Drawing.Size(120, 0)
            };
            _navigationPanel.SelectedIndexChanged += NavigationPanelSelectedIndexChanged;

            AccessibleName = "MainPanel";
            Controls.Add(_navigationPanel);
        }

        private void OnTabNavigationOnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (WizardGroup == null || WizardGroup.Steps == null)
            {
                return;
            }

            var tabControl = (CustomTabControl) sender;
            if (tabControl.SelectedIndex < 0)
            {
                return;
            }
            var args = new CancelEventArgs();
            WizardGroup.CurrentStep?.Page?.ValidatePage(args);
            if (args.Cancel)
            {
                if (WizardGroup.CurrentStepIndex != tabControl.SelectedIndex)
                {
                    tabControl.SelectedIndex = WizardGroup.CurrentStepIndex;
                }

                return;
            }

            if (WizardGroup.CurrentStep != WizardGroup.Steps[tabControl.SelectedIndex])
            {
                WizardGroup.CurrentStep = WizardGroup.Steps[tabControl.SelectedIndex];
            }

            _selectedPanel = WizardGroup.Steps[tabControl.SelectedIndex].Page;
            Size parentSize = GetParentClientSize(_selectedPanel);
            _selectedPanel.SetBounds(
                padding,
                padding,
                parentSize.Width - padding * 2,
                parentSize.Height - padding * 2
            );
        }

        private void NavigationPanelSelectedIndexChanged(object sender, EventArgs e)
        {
            if (WizardGroup == null || WizardGroup.Steps == null || WizardGroup.Steps.Count == 0)
            {
                return;
            }

            var navigationPanel = (ListBoxEx) sender;
            if (!(navigationPanel.SelectedItem is ListItemEx listItemEx))
            {
                return;
            }

            var args = new CancelEventArgs();
            WizardGroup.CurrentStep?.Page?.ValidatePage(args);
            if (args.Cancel)
            {
                if (WizardGroup.CurrentStepIndex != navigationPanel.SelectedIndex)
                {
                    navigationPanel.SelectedIndex = WizardGroup.CurrentStepIndex;
                }

                return;
            }

            var itemWizardStep = (WizardStep) listItemEx.Value;
            if (WizardGroup.CurrentStep != itemWizardStep)
            {
                WizardGroup.CurrentStep = itemWizardStep;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_componentsToDispose != null)
                {
                    EnsureTooltipFormDestroyed();
                    _componentsToDispose.Dispose();
                }
                WizardGroup?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Completed

        public event SmartPanelCompletedEventHandler Completed
        {
            add => CompletedEvent += value;
            remove => CompletedEvent -= value;
        }


        public void OnCompleted(SmartPanelResult result)
        {
            EnsureTooltipFormDestroyed();
            CompletedEvent?.Invoke(this, new SmartPanelCompletedEventArgs(result));
        }

        #endregion

        public class ErrorStateEventArgs : EventArgs
        {
            private readonly bool _errorState;

            public ErrorStateEventArgs(bool errorState)
            {
                _errorState = errorState;
            }

            public bool ErrorState => _errorState;
        }

        public delegate void ErrorStateHandler(object sender, ErrorStateEventArgs e);
    }

    internal class SmartPanelCompletedEventArgs
    {
        private readonly SmartPanelResult _result;

        public SmartPanelCompletedEventArgs(SmartPanelResult result)
        {
            _result = result;
        }

        /// <summary>
        /// Gets the result of the operation.
        /// </summary>
        public SmartPanelResult Result => _result;
    }
}
