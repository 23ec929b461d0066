/*
 * Hosts a multi-step designer action panel. A wizard group's steps appear either as a side list
 * (default style) or as tabs (document-view style), and the current step's page is shown beside
 * the list or in place of it. Setting WizardGroup subscribes to step and collection changes, which
 * rebuild the list and swap the hosted page. Leaving a step, by list or by tab, first runs the
 * current page's validation and puts the selection back if validation cancels. Error and warning
 * messages reach the panel through the message provider interface; they pop an owned tooltip form
 * and raise ErrorStateChanged so a host can update its toolbar, and closing that tooltip clears
 * the state and raises MessageClosed.
 */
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
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

internal partial class SmartPanelControl : Panel, IUserMessageProvider
{
    /// <summary>
    /// Unhooks the previous group and clears message state before hooking the new one, so a
    /// replaced group's events no longer drive this panel. The new group's current step is marked
    /// active, then the list and the hosted page are rebuilt. Assigning null leaves the list items
    /// as they were and removes the hosted page.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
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
            ReInitializeSelectedPanel(SelectedStep != null ? SelectedStep.Page : null);
        }
    }

    /// <summary>
    /// Any add or remove in the step collection rebuilds the navigation list.
    /// </summary>
    private void OnWizardGroupCollectionChanged(WizardStepCollection sender, WizardStepCollection.WizardStepCollectionArgs e) => ReInitializeToolbar();

    /// <summary>
    /// Null when no group is set; otherwise whatever step the group reports as current.
    /// </summary>
    public WizardStep SelectedStep => WizardGroup == null ? null : WizardGroup.CurrentStep;

    public SmartPanelStyle Style
    {
        get => _style;
        set
        {
            // Assigning the same style returns early, so the renderer and layout are rebuilt only
            // on an actual change.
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
        // A None message removes the tooltip and clears the error state when a user message is up.
        // Otherwise it goes through AddMessage, which updates the error state.
        if (message.Kind == MessageKind.None && _hasUserMessage)
        {
            RemoveMessage();
        }
        else
        {
            AddMessage(message);
        }
    }

    private void AddMessage(UserMessage message) => UpdateMessageText(message);

    /// <summary>
    /// Closes the tooltip as well as resetting the error state. ClearMessages below only resets the
    /// state; it is used when the tooltip has closed by itself or the group is being replaced.
    /// </summary>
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

    /// <summary>
    /// Errors and warnings both show the tooltip, and an error also moves focus to the affected
    /// control. The error state is raised only once a tooltip is actually up (_hasUserMessage is
    /// set by ShowTooltip): a warning then reports false and an error reports true. Other kinds
    /// report false, but only while no message is up, so an open tooltip's state is left untouched.
    /// </summary>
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

    /// <summary>
    /// While a tooltip is still visible it is kept, and the new message is not shown. The form is
    /// owned by the nearest ancestor Form and is shown without taking focus. The message only
    /// counts as up when that owner is visible.
    /// </summary>
    private void ShowTooltip(UserMessage message)
    {
        if (_frm != null && _frm.Visible)
        {
            return;
        }
        EnsureTooltipFormDestroyed();
        _frm = new ErrorTooltipForm(_serviceProvider, message.Message, message.AffectedControl);
        _frm.TooltipClosed += OnTooltipClosed;
        _frm.Owner = GetOwnerForm();
        if (_frm.Owner.Visible)
        {
            _frm.ShowWithoutFocus();
            _hasUserMessage = true;
        }
    }

    private void OnTooltipClosed(object sender, EventArgs e)
    {
        ClearMessages();
        MessageClosed?.Invoke(sender, e);
    }

    /// <summary>
    /// Unsubscribing before Close means closing the form here does not run OnTooltipClosed or raise
    /// MessageClosed.
    /// </summary>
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

    /// <summary>
    /// Walks up the parent chain and returns the first Form ancestor, or null when the panel is not
    /// placed on a form; the panel itself is never returned.
    /// </summary>
    private Form GetOwnerForm()
    {
        Control ctl = this;
        do
        {
            ctl = ctl.Parent;
        } while (ctl is not Form && ctl != null);
        return ctl as Form;
    }

    /// <summary>
    /// True means an error message is showing.
    /// </summary>
    internal void UpdateToolbarState(bool state) => ErrorStateChanged?.Invoke(this, new ErrorStateEventArgs(state));

    public event ErrorStateHandler ErrorStateChanged;

    protected override void OnLayout(LayoutEventArgs e)
    {
        base.OnLayout(e);
        LayoutToolbar();
        LayoutCurrentPanel();
    }

    /// <summary>
    /// The list takes a quarter of the width inside an 8-pixel margin; for example, a 400x300
    /// client area gives bounds (8, 8, 100, 284).
    /// </summary>
    private void LayoutToolbar() => _navigationPanel.SetBounds(8, 8, ClientSize.Width / 4, ClientSize.Height - 16);

    private void LayoutCurrentPanel()
    {
        if (_selectedPanel == null)
        {
            return;
        }
        Size size = GetParentClientSize(_selectedPanel);
        // In default style with the list visible, the page fills the remaining three quarters
        // after a 16-pixel left offset. With a 400-wide parent that is x = 116 and width 3*100-24
        // = 276. Otherwise the page gets the whole area less 8-pixel margins. Sizes come from the
        // page's parent, or from this panel when the page has none.
        if (Style == SmartPanelStyle.Default && NavigationPanel.Visible)
        {
            _selectedPanel.SetBounds(16 + size.Width / 4, 8, (3 * (size.Width / 4)) - 24, size.Height - 16);
        }
        else
        {
            _selectedPanel.SetBounds(8, 8, size.Width - 16, size.Height - 16);
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // Background and title are drawn by the renderer that Style selects, and the base paint is
        // not called.
        Renderer.RenderControlBackground(e.Graphics, e.ClipRectangle);
        Renderer.RenderTitle(e.Graphics);
    }

    private void OnPanelPaintHandler(object sender, PaintEventArgs e) => Renderer.RenderPanelBackground(e);

    /// <summary>
    /// Follows the group's current step, and shows no page when the group or its current step is
    /// null.
    /// </summary>
    private void OnSelectedStepChanged(object sender, StepChangedEventArgs args)
    {
        var page = (DesignerActionPage) null;
        if (WizardGroup != null && WizardGroup.CurrentStep != null)
        {
            page = WizardGroup.CurrentStep.Page;
        }
        ReInitializeSelectedPanel(page);
    }

    /// <summary>
    /// A missing or empty group returns at once, so the list keeps its old items. Otherwise the
    /// items are rebuilt and the visibility handlers from the previous build are detached. Each
    /// step gets a handler that adds or removes its item as its visibility changes, and hidden
    /// steps start out of the list; the first item is selected at the end.
    /// </summary>
    private void ReInitializeToolbar()
    {
        if (WizardGroup == null || WizardGroup.Steps.Count == 0)
        {
            return;
        }
        _navigationPanel.Items.Clear();
        foreach ((WizardStep, EventHandler) tuple in _stepsHandlers)
        {
            tuple.Item1.OnVisibleChanged -= tuple.Item2;
        }
        foreach (WizardStep step in WizardGroup.Steps)
        {
            var item = new ListItemEx(step.Image, step.Name, string.Empty, step);
            // The closure captures this step's item, so showing a step again re-adds that same
            // item; removal finds the item by its step value.
            EventHandler handler = (sender, e) =>
            {
                var step1 = sender as WizardStep;
                if (step1.Visible)
                {
                    _navigationPanel.AddItem(item);
                }
                else
                {
                    _navigationPanel.RemoveByItemValue(step1);
                }
                _navigationPanel.Invalidate();
            };
            step.OnVisibleChanged += handler;
            _stepsHandlers.Add((step, handler));
            if (step.Visible)
            {
                _navigationPanel.AddItem(item);
            }
        }
        _navigationPanel.SelectedIndex = 0;
    }

    /// <summary>
    /// Detaches the old page's paint hook and removes the page from the controls before hosting the
    /// new one, then repaints the whole control tree. The owner form's TopMost flag is read first
    /// and set again afterwards when it was on.
    /// </summary>
    private void ReInitializeSelectedPanel(DesignerActionPage page)
    {
        var ownerForm = GetOwnerForm();
        var ownerFormTopMost = ownerForm != null && ownerForm.TopMost;
        if (_selectedPanel != null)
        {
            _selectedPanel.Paint -= OnPanelPaintHandler;
            Controls.Remove(_selectedPanel);
        }
        _selectedPanel = page;
        if (page != null)
        {
            page.Paint += OnPanelPaintHandler;
            Controls.Add(page);
        }
        Invalidate(true);
        if (ownerFormTopMost)
        {
            ownerForm.TopMost = true;
        }
    }

    /// <summary>
    /// Swaps the renderer, then rebuilds the tabs, the list layout, the list items and the page
    /// layout in that order. A style value other than the two handled keeps the current renderer.
    /// </summary>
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

    public event EventHandler MessageClosed;

    /// <summary>
    /// User painting with double buffering and resize redraw makes OnPaint redraw the full
    /// background on every size change. The renderer and control rendering are created before
    /// InitializeComponent. The panel then starts with no group, default style and no hosted page.
    /// </summary>
    public SmartPanelControl(IServiceProvider serviceProvider)
    {
        _stepsHandlers = new List<(WizardStep, EventHandler)>();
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

    /// <summary>
    /// Only the document-view style uses tabs. Each step's page is placed in a fill-docked panel
    /// inside a tab titled by the step, the side list is removed, and the tab control fills this
    /// panel. A missing or empty group leaves the tabs untouched.
    /// </summary>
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
            var panel = new Panel { Dock = DockStyle.Fill };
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

    /// <summary>
    /// Enables or disables every tab except the selected one.
    /// </summary>
    internal void SetStateOfNonactiveTabs(bool state)
    {
        foreach (TabPage tabPage in _tabNavigation.TabPages)
        {
            if (tabPage != _tabNavigation.SelectedTab)
            {
                tabPage.Enabled = state;
            }
        }
        _tabNavigation.Invalidate();
    }

    /// <summary>
    /// Does nothing when there are no tabs.
    /// </summary>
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
            throw new ArgumentNullException(nameof (control));
        }
        return control.Parent != null ? control.Parent.ClientSize : ClientSize;
    }

    /// <summary>
    /// WizardGroup must be set. Each step's page is validated in order, and the loop stops at the
    /// first page that sets Cancel. If the tab control is created and shows a different tab, it
    /// switches to the failing step's tab and raises the error state. Steps with no page match
    /// neither case and are skipped.
    /// </summary>
    public void Validate(CancelEventArgs args)
    {
        for (var i = 0; i < WizardGroup.Steps.Count; i++)
        {
            var designerActionPage = WizardGroup.Steps[i].Page;
            switch (designerActionPage)
            {
                // Calls through the BandedListGroupsGeneralPage type, so that type's ValidatePage
                // is the one bound at compile time.
                case BandedListGroupsGeneralPage _:
                    (designerActionPage as BandedListGroupsGeneralPage).ValidatePage(args);
                    break;
                case { }:
                    designerActionPage.ValidatePage(args);
                    break;
            }
            if (args.Cancel)
            {
                if (_tabNavigation.Created && _tabNavigation.SelectedIndex != i)
                {
                    _tabNavigation.SelectedIndex = i;
                    _tabNavigation.Refresh();
                    UpdateToolbarState(true);
                    break;
                }
                break;
            }
        }
    }

    /// <summary>
    /// A tab switch is checked against the current page first; a negative index is ignored. When
    /// validation cancels, the tab goes back to the current step's index. Otherwise the chosen
    /// tab's page becomes the selected panel and fills its parent less 8-pixel margins, but the
    /// group's current step is not changed.
    /// </summary>
    private void OnTabNavigationOnSelectedIndexChanged(object sender, EventArgs e)
    {
        if (WizardGroup == null || WizardGroup.Steps == null)
        {
            return;
        }
        var tab = (CustomTabControl) sender;
        if (tab.SelectedIndex < 0)
        {
            return;
        }
        var e1 = new CancelEventArgs();
        WizardGroup.CurrentStep?.Page?.ValidatePage(e1);
        if (e1.Cancel)
        {
            if (WizardGroup.CurrentStepIndex != tab.SelectedIndex)
            {
                tab.SelectedIndex = WizardGroup.CurrentStepIndex;
            }
        }
        else
        {
            _selectedPanel = WizardGroup.Steps[tab.SelectedIndex].Page;
            Size size = GetParentClientSize(_selectedPanel);
            _selectedPanel.SetBounds(8, 8, size.Width - 16, size.Height - 16);
        }
    }

    /// <summary>
    /// Applies the same validate-then-move rule to the side list. A cancelled validation sets the
    /// list back to the current step's index. Otherwise the chosen item's step becomes the group's
    /// current step, and the assignment is skipped when it already is current.
    /// </summary>
    private void NavigationPanelSelectedIndexChanged(object sender, EventArgs e)
    {
        if (WizardGroup == null || WizardGroup.Steps == null ||
            WizardGroup.Steps.Count == 0)
        {
            return;
        }
        var listBoxEx = (ListBoxEx) sender;
        var selectedItem = listBoxEx.SelectedItem as ListItemEx;
        if (selectedItem == null)
        {
            return;
        }
        var e1 = new CancelEventArgs();
        WizardGroup.CurrentStep?.Page?.ValidatePage(e1);
        if (e1.Cancel)
        {
            if (WizardGroup.CurrentStepIndex != listBoxEx.SelectedIndex)
            {
                listBoxEx.SelectedIndex = WizardGroup.CurrentStepIndex;
            }
        }
        else
        {
            var newStep = (WizardStep) selectedItem.Value;
            if (WizardGroup.CurrentStep != newStep)
            {
                WizardGroup.CurrentStep = newStep;
            }
        }
    }

    /// <summary>
    /// Disposing the panel also disposes the wizard group it was given.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (_componentsToDispose != null)
            {
                EnsureTooltipFormDestroyed();
                _componentsToDispose.Dispose();
            }
            if (WizardGroup != null)
            {
                WizardGroup.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    public event SmartPanelCompletedEventHandler Completed;

    /// <summary>
    /// Closes any open tooltip before raising Completed with the result.
    /// </summary>
    public void OnCompleted(SmartPanelResult result)
    {
        EnsureTooltipFormDestroyed();
        Completed?.Invoke(this, new SmartPanelCompletedEventArgs(result));
    }

    public partial class ErrorStateEventArgs : EventArgs
    {
        /// <summary>
        /// The state is true when an error message is showing.
        /// </summary>
        public ErrorStateEventArgs(bool state) => _errorState = state;

        public bool ErrorState => _errorState;
    }
}
