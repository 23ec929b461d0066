/*
 * Hosts a wizard in a modal window that opens when the designer asks to show the action UI for a
 * component. OnDesignerActionUiStateChange gets a wizard from the component or its designer and
 * wraps it in a transaction. It places the window near the component, keeps it on screen and shows
 * it as a dialog. An OK result commits the transaction and any other result cancels it. The accept
 * and cancel buttons, the Escape key and a user close all end in Dismiss, which sets DialogResult,
 * accepts the wizard on OK and disposes it. Error state from the smart panel, or from callers of
 * IDesignerActionStateControl, turns the accept button on and off.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    /// <summary>
    /// Provides a surface on which <see cref="T:System.ComponentModel.Design.DesignerActionPanel" />s can be hosted in an
    /// Active Window.
    /// </summary>
    internal class DesignerActionPanelHost : Form, IDesignerActionStateControl
    {
        /// <summary>
        /// Set after the first full cleanup, so a second Dispose(true) does not detach events or
        /// remove services again.
        /// </summary>
        private bool _disposed;
        private readonly System.ComponentModel.Container _components;
        /// <summary>
        /// Every service this host reads comes from here, and the constructor registers two
        /// services back into its IServiceContainer.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        private ButtonEx _acceptButton;
        private ButtonEx _cancelButton;
        private FlowLayoutPanel _buttonsPanel;
        /// <summary>
        /// Fills the form and holds the current WizardGroup. Its Completed event is the single path
        /// that leads to Dismiss from the buttons and from a user close.
        /// </summary>
        private SmartPanelControl _smartPanelControl;
        /// <summary>
        /// Stays null until the ControlRendering property first reads it, then holds the one
        /// instance that is reused.
        /// </summary>
        private ControlRendering _controlRendering;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionPanelHost" /> class.
        /// </summary>
        /// <param name="serviceProvider">Provides designer services.</param>
        public DesignerActionPanelHost(IServiceProvider serviceProvider)
        {
            // Lets the form see key events before the focused child control does.
            KeyPreview = true;

            // The provider is required, because every service lookup and the service registration
            // below go through it.
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }

            _serviceProvider = serviceProvider;

            // Setup child controls, etc.
            InitializeComponent();

            // Hook services so any could locate us
            var services = serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer;

            // InitializeComponent must run first, because it creates the smart panel that is
            // registered here. Both registrations are skipped when the provider has no
            // IServiceContainer, and Dispose removes them by type.
            if (services != null)
            {
                services.AddService(typeof(IUserMessageProvider), _smartPanelControl);
            }

            if (services != null)
            {
                services.AddService(typeof(IDesignerActionStateControl), this);
            }

            // Runs after the controls exist. DetachEvents in Dispose removes the same four
            // handlers.
            AttachEvents();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the first managed dispose does this work. Later calls and finalizer-path calls
            // go straight to the base.
            if (disposing && !_disposed)
            {
                DetachEvents();

                // Removes the two services the constructor registered, so later lookups no longer
                // reach this disposed form or its panel.
                var services = _serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer;

                if (services != null)
                {
                    services.RemoveService(typeof(IUserMessageProvider));
                    services.RemoveService(typeof(IDesignerActionStateControl));
                }

                // Each field is set to null after it is disposed, so a stale reference cannot
                // reach a disposed control.
                _smartPanelControl.Dispose();
                _smartPanelControl = null;
                _acceptButton.Dispose();
                _acceptButton = null;
                _cancelButton.Dispose();
                _cancelButton = null;
                _buttonsPanel.Dispose();
                _buttonsPanel = null;

                if (_components != null)
                {
                    _components.Dispose();
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }

        #region Component designer generated code

        /// <summary>
        /// Creates the smart panel first, because its constructor needs the service provider. The
        /// panel fills the form, and a bottom-docked button strip sits under it. The form size is
        /// set in inches, with a 5-inch minimum and a 7-inch maximum.
        /// </summary>
        private void InitializeComponent()
        {
            _smartPanelControl = new SmartPanelControl(_serviceProvider) { Parent = this };
            SuspendLayout();

            _smartPanelControl.Dock = DockStyle.Fill;
            Controls.Add(_smartPanelControl);

            Size buttonsSize = new Size(ControlRendering.ScaleToCurrentDpiX(80), ControlRendering.ScaleToCurrentDpiY(24));
            _buttonsPanel = new FlowLayoutPanel
            {
                AutoSize = true,
                Dock = DockStyle.Bottom,
                FlowDirection = FlowDirection.RightToLeft,
                Padding = new Padding(8),
                AccessibleName = "buttonsPanel"
            };

            _cancelButton = new ButtonEx(ServiceProvider, null)
            {
                Text = CommonSmartPanel.CancelButtonCaption,
                Width = buttonsSize.Width,
                Height = buttonsSize.Height,
                Location = new Point(ClientSize.Width - buttonsSize.Width - 8, 8),
                DialogResult = DialogResult.Cancel,
                TabIndex = 1,
                Font = DefaultFontFactory.ApplicationDefaultFont
            };

            _acceptButton = new ButtonEx(ServiceProvider, null)
            {
                Text = CommonSmartPanel.OKButtonCaption,
                Width = buttonsSize.Width,
                Height = buttonsSize.Height,
                Location = new Point(_cancelButton.Left - 8 - buttonsSize.Width, 8),
                TabIndex = 0,
                Font = DefaultFontFactory.ApplicationDefaultFont
            };

            _buttonsPanel.Controls.Add(_cancelButton);
            _buttonsPanel.Controls.Add(_acceptButton);
            Controls.Add(_buttonsPanel);

            ClientSize = InchesToPixels(5f, 5f);
            DockPadding.All = 1;
            MinimizeBox = false;
            MinimumSize = InchesToPixels(5f, 5f);
            MaximizeBox = false;
            MaximumSize = InchesToPixels(7f, 7f);
            Font = ControlRendering.Fonts.Dialog;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;

            ResumeLayout(false);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Hooks the panel's completion and error-state events and both button clicks, which are
        /// the inputs that end or gate the dialog.
        /// </summary>
        private void AttachEvents()
        {
            _smartPanelControl.Completed += OnSmartPanelCompleted;
            _smartPanelControl.ErrorStateChanged += SmartPanelControlErrorStateChanged;
            _acceptButton.Click += AcceptButtonClick;
            _cancelButton.Click += CancelButtonClick;
        }

        /// <summary>
        /// Validation can cancel the accept. If no validator sets Cancel, OnCompleted(Accepted)
        /// raises Completed, OnSmartPanelCompleted calls Dismiss(OK), and ShowDialog returns OK.
        /// </summary>
        private void AcceptButtonClick(object sender, EventArgs e)
        {
            CancelEventArgs cancelEventArgs = new CancelEventArgs();

            _smartPanelControl.Validate(cancelEventArgs);

            if (!cancelEventArgs.Cancel)
            {
                _smartPanelControl.OnCompleted(SmartPanelResult.Accepted);
            }
        }

        /// <summary>
        /// No validation on this path. The panel completes as Canceled, which leads to
        /// Dismiss(Cancel).
        /// </summary>
        private void CancelButtonClick(object sender, EventArgs e)
        {
            _smartPanelControl.OnCompleted(SmartPanelResult.Canceled);
        }

        /// <summary>
        /// Must stay in step with AttachEvents, so that no handler keeps the disposed form alive.
        /// </summary>
        private void DetachEvents()
        {
            _smartPanelControl.Completed -= OnSmartPanelCompleted;
            _smartPanelControl.ErrorStateChanged -= SmartPanelControlErrorStateChanged;
            _acceptButton.Click -= AcceptButtonClick;
            _cancelButton.Click -= CancelButtonClick;
        }

        #endregion

        #region IDesignerActionStateControl interface implementation

        /// <summary>
        /// Lets other components, through the service registered in the constructor, turn the
        /// accept button on or off, just as error state does.
        /// </summary>
        void IDesignerActionStateControl.SetAcceptButtonState(bool isEnabled)
        {
            _acceptButton.Enabled = isEnabled;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Called when the Form is closed.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            // Only a close started by the user counts as a cancel of the wizard. Closes caused by
            // Dismiss setting DialogResult are not treated as a second completion here.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                _smartPanelControl.OnCompleted(SmartPanelResult.Canceled);
            }
        }

        /// <summary>
        /// Processes a dialog key.
        /// </summary>
        /// <param name="keyData">One of the <see cref="T:System.Windows.Forms.Keys" /> values that represents the key to process. </param>
        /// <returns>
        /// true if the key was processed by the control; otherwise, false.
        /// </returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape closes the form. Other keys keep the default dialog-key handling.
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        #endregion

        #region Events handling

        /// <summary>
        /// Event would be raised upon smart panel's error state changed.
        /// </summary>
        private void SmartPanelControlErrorStateChanged(object sender, SmartPanelControl.ErrorStateEventArgs e)
        {
            // An error state turns the accept button off, and a cleared error turns it back on.
            _acceptButton.Enabled = !e.ErrorState;
        }

        private void OnSmartPanelCompleted(object sender, SmartPanelCompletedEventArgs e)
        {
            // Every result other than Accepted maps to Cancel.
            Dismiss(SmartPanelResult.Accepted == e.Result ? DialogResult.OK : DialogResult.Cancel);
        }

        /// <summary>
        /// Called when help is requested.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs e)
        {
            // Replaces the default help handling with a topic lookup for the current wizard page.
            ShowF1Help();
        }

        /// <summary>
        /// Hide cancels any dialog that is open. Show runs the whole wizard session modally inside
        /// a transaction and returns only after the dialog closes. Types other than these two are
        /// ignored.
        /// </summary>
        internal void OnDesignerActionUiStateChange(object sender, DesignerActionUIStateChangeEventArgs e)
        {
            switch (e.ChangeType)
            {
                case DesignerActionUIStateChangeType.Hide:
                    Dismiss(DialogResult.Cancel);
                    break;

                case DesignerActionUIStateChangeType.Show:
                    {
                        // The related object must be a component. Otherwise nothing is shown.
                        var component = e.RelatedObject as IComponent;
                        if (component == null)
                            break;

                        var designer = DesignHost.GetDesigner(component);
                        var designerWithComponentUpdate = designer as ReportComponentDesigner;
                        var componentUpdateProvider = designerWithComponentUpdate as IComponentUpdateProvider;
                        // Component update is used only when the designer is a
                        // ReportComponentDesigner that also provides a non-null ComponentUpdate.
                        var supportComponentUpdate = componentUpdateProvider != null && componentUpdateProvider.ComponentUpdate != null;
                        // IComponentInternal components get a plain designer transaction. Others
                        // use the designer's ComponentUpdate when there is one, and otherwise a
                        // manager that looks for one itself. The using block ends or discards
                        // whatever is left open on every exit path.
                        using (var transactionManager = component is IComponentInternal
                            ? new SimpleTransactionManager(ServiceProvider)
                            : supportComponentUpdate
                                ? (ITransactionManager)new TransactionManager(componentUpdateProvider.ComponentUpdate)
                                : new TransactionManager(ServiceProvider))
                        {
                            var wizardNavigator = CreateWizardNavigator(component, designer, e.Parameters);
                            // With no wizard to show, the transaction is committed at once and no
                            // dialog appears.
                            if (wizardNavigator == null)
                            {
                                transactionManager.CommitTransaction();
                                break;
                            }

                            // The old wizard group is detached from the panel before it is
                            // disposed, so the panel never holds a disposed group.
                            if (_smartPanelControl.WizardGroup != null)
                            {
                                var wizardGroup = _smartPanelControl.WizardGroup;
                                _smartPanelControl.WizardGroup = null;
                                wizardGroup.Dispose();
                            }

                            _smartPanelControl.WizardGroup = (WizardGroup)wizardNavigator;

                            var behaviorService = ServiceProvider.GetService(typeof(BehaviorService)) as BehaviorService;
                            // Report component designers put the window's top-left corner at the
                            // top-right of the component's glyph outline, in screen coordinates.
                            if (designerWithComponentUpdate != null)
                            {
                                if (behaviorService != null)
                                {
                                    Rectangle boundaryRectangle = behaviorService.GetAllGlyphsOutline(designerWithComponentUpdate);
                                    Point p = behaviorService.AdornerWindowPointToScreen(new Point(boundaryRectangle.Right, boundaryRectangle.Top));
                                    Location = p;
                                }
                            }
                            else
                            {
                                // Otherwise the window goes at the right edge of the control on
                                // the report surface, at the top of the designer view. Without a
                                // control designer it goes to the surface origin, and without a
                                // report designer to the adorner window origin.
                                var reportDesigner = DesignHost.GetDesigner(DesignHost.RootComponent) as GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner;
                                var controlDesigner = designer as GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportControlDesigner;
                                if (reportDesigner != null)
                                {
                                    var surfaceView = reportDesigner.DesignerSurfaceView;
                                    var designerLocation = controlDesigner != null
                                        ? new PointF(surfaceView.ReportToDesignerX(controlDesigner.Control.Bounds.Right), 0)
                                        : PointF.Empty;

                                    Point p = new Point((int)surfaceView.DesignerToScreen(designerLocation).X, 0);
                                    Location = surfaceView.DesignerView.PointToScreen(p);
                                }
                                else if (behaviorService != null)
                                {
                                    Location = behaviorService.AdornerWindowPointToScreen(Point.Empty);
                                }
                            }

                            // A CoreUIService is preferred, and the IUIService is the fallback.
                            // The same service later shows the dialog.
                            IUIService dlgService = ServiceProvider.GetService(typeof(CoreUIService)) as CoreUIService
                                ?? ServiceProvider.GetService(typeof(IUIService)) as IUIService;

                            // Put the newly created dialog in its proper place.
                            IntPtr ownerHandle = this.Handle;
                            // The screen is chosen from the dialog owner window when one is
                            // available, and otherwise from this form's own handle.
                            if (dlgService != null)
                            {
                                var ownerWindow = dlgService.GetDialogOwnerWindow();
                                if (ownerWindow != null)
                                    ownerHandle = ownerWindow.Handle;
                            }
                            // Pulls the window back inside the working area. For example, with
                            // working-area right 1920, Left 1600 and Right 2000, diff is 80 and
                            // Left becomes 1520, but never less than the working-area left. The
                            // top edge is clamped last, so it wins when the window is taller than
                            // the area.
                            var screen = Screen.FromHandle(ownerHandle);
                            int diff = this.Right - screen.WorkingArea.Right;
                            if (diff > 0)
                                this.Left = Math.Max(screen.WorkingArea.Left, (this.Left - diff));
                            diff = this.Bottom - screen.WorkingArea.Bottom;
                            if (diff > 0)
                                this.Top = Math.Max(screen.WorkingArea.Top, (this.Top - diff));
                            if (screen.WorkingArea.Top - this.Top > 0)
                            {
                                this.Top = screen.WorkingArea.Top;
                            }

                            // The size is based on the primary screen, leaving room for the button
                            // strip's height below.
                            ClientSize = GetDefaultPanelSize(0, _buttonsPanel.Height);

                            if (dlgService != null)
                            {
                                // Blocks until the wizard ends. The result comes from the
                                // DialogResult that Dismiss or the cancel button set.
                                var dlgResult = dlgService.ShowDialog(this);

                                // A dialog that closes with no result is treated as canceled, and
                                // the transaction is then canceled below.
                                if (dlgResult == DialogResult.None)
                                {
                                    Dismiss(DialogResult.Cancel);
                                }

                                // Only OK commits. Any other result falls through to cancel.
                                if (dlgResult == DialogResult.OK)
                                {
                                    transactionManager.CommitTransaction();
                                    break;
                                }

                                transactionManager.CancelTransaction();
                            }
                        }
                    }
                    break;
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            // Draws a border on all four edges after the normal paint. The one-pixel dock padding
            // keeps the docked children off that border.
            ControlRendering.DrawBorder(this, pe, EdgeStyle.Default, Edges.All);
        }

        #endregion

        #region Service methods

        private IServiceProvider ServiceProvider
        {
            get { return _serviceProvider; }
        }

        /// <summary>
        /// Looked up on each access, so it can be null when no designer host is registered.
        /// </summary>
        private IDesignerHost DesignHost
        {
            get
            {
                return _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            }
        }

        #endregion

        /// <summary>
        /// Created on first use, with the service provider.
        /// </summary>
        private ControlRendering ControlRendering => _controlRendering ?? (_controlRendering = new ControlRendering(ServiceProvider, null));

        #region Dirty hack

        /// <summary>
        /// Static, so it is shared by all instances. Each Dismiss overwrites it with the latest
        /// result.
        /// </summary>
        public static DialogResult GlobalSingletonHackingDialogResult
        {
            get; set;
        }

        /// <summary>
        /// Setting DialogResult closes a modal form. The wizard is accepted only for OK and is
        /// disposed in every case. Dismiss does nothing to the wizard when the panel has no group.
        /// </summary>
        private void Dismiss(DialogResult result)
        {
            GlobalSingletonHackingDialogResult = DialogResult = result;

            if (_smartPanelControl.WizardGroup != null)
            {
                if (result == DialogResult.OK)
                {
                    _smartPanelControl.WizardGroup.Accept();
                }

                _smartPanelControl.WizardGroup.Dispose();
            }
        }

        /// <summary>
        /// Both the help topic provider and the context provider are required, or no help is shown.
        /// </summary>
        private void ShowF1Help()
        {
            var uiHelp = ServiceProvider.GetService(typeof(IHelpTopicProvider)) as IHelpTopicProvider;
            if (uiHelp == null)
                return;

            var helpManager = ServiceProvider.GetService(typeof(IContextProvider)) as IContextProvider;
            if (helpManager == null)
                return;

            var designerActionPage = _smartPanelControl.WizardGroup.CurrentStep.Page;
            IServiceContext xmlHelpContext = helpManager.GetContext(designerActionPage.UserContext);

            // A missing context or an empty attribute collection means there is no topic to show.
            if (xmlHelpContext == null || xmlHelpContext.Attributes.Count == 0)
                return;

            // The F1 keyword is the value of the attribute named by the provider's HelpEntity.
            uiHelp.DisplayTopicFromF1Keyword(xmlHelpContext.Attributes[uiHelp.HelpEntity].Value);
        }

        /// <summary>
        /// Converts inches to pixels separately on each axis through the current rendering.
        /// </summary>
        private Size InchesToPixels(float widthInch, float heightInch)
        {
            return new Size(ControlRendering.InchesToPixelsX(widthInch), ControlRendering.InchesToPixelsY(heightInch));
        }

        #endregion

        #region Smart panel/wizard creation

        /// <summary>
        /// A provider that takes parameters is preferred. The designer is checked before the
        /// component at each of the two levels, and null is returned when neither provider is
        /// found.
        /// </summary>
        private IWizardNavigator CreateWizardNavigator(IComponent component, IDesigner designer, object[] parameters)
        {
            var advancedWizardProvider = designer as IWizardProviderEx ?? component as IWizardProviderEx;
            if (advancedWizardProvider != null)
                return CreateWizardNavigator(() => advancedWizardProvider.CreateWizard(parameters));

            var wizardProvider = designer as IWizardProvider ?? component as IWizardProvider;
            return wizardProvider == null ? null : CreateWizardNavigator(() => wizardProvider.CreateWizard());
        }

        /// <summary>
        /// Runs the creator inside a system-aware DPI scope when a package service offers one. It
        /// first tries the service registered as IPackageService, if it is an
        /// ICodeDomPackageService, then the one registered as ICodeDomPackageService. With neither,
        /// it calls the creator directly.
        /// </summary>
        private IWizardNavigator CreateWizardNavigator(Func<IWizardNavigator> creator)
        {
            IWizardNavigator wizardNavigator = null;
            var designTimeDependentServices = _serviceProvider.GetService(typeof(IPackageService)) as ICodeDomPackageService;
            if (designTimeDependentServices != null)
                designTimeDependentServices.RunInSystemAwareDpiScope(() => wizardNavigator = creator());
            else
            {
                var codeDomPackageService = _serviceProvider.GetService(typeof(ICodeDomPackageService)) as ICodeDomPackageService;
                if (codeDomPackageService != null)
                    codeDomPackageService.RunInSystemAwareDpiScope(() => wizardNavigator = creator());
                else
                {
                    wizardNavigator = creator();
                }
            }

            return wizardNavigator;
        }

        #endregion

        /// <summary>
        /// Starts from MinimumSize and grows each side toward MaximumSize, up to the space the
        /// primary screen allows. For example, with a 480x480 minimum, a 672x672 maximum, a
        /// 1920x1040 working area and bottomOffset 40, the result is 672x672. A side whose space
        /// does not exceed the minimum stays at the minimum.
        /// </summary>
        private Size GetDefaultPanelSize(int windowLeft, int bottomOffset)
        {
            Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;

            var defaultPanelSize = new Size(MinimumSize.Width, MinimumSize.Height);

            int maxWidth = workingArea.Width - windowLeft;
            if (maxWidth > defaultPanelSize.Width)
            {
                defaultPanelSize.Width = Math.Min(maxWidth, MaximumSize.Width);
            }

            int maxHeight = workingArea.Height - bottomOffset;
            if (maxHeight > defaultPanelSize.Height)
            {
                defaultPanelSize.Height = Math.Min(maxHeight, MaximumSize.Height);
            }

            return defaultPanelSize;
        }

        internal SmartPanelControl SmartPanelControl => _smartPanelControl;

        /// <summary>
        /// The common contract for the two ways of grouping the wizard's changes, so that one using
        /// block can end either kind.
        /// </summary>
        private interface ITransactionManager : IDisposable
        {
            void CommitTransaction();

            void CancelTransaction();
        }

        /// <summary>
        /// Wraps a single designer host transaction, or nothing when there is no host.
        /// </summary>
        private sealed class SimpleTransactionManager : ITransactionManager
        {
            private DesignerTransaction _transaction;

            public SimpleTransactionManager(IServiceProvider serviceProvider)
            {
                var host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
                _transaction = host?.CreateTransaction();
            }

            /// <summary>
            /// Dispose commits a transaction that is still open, so leaving the using block without
            /// an explicit cancel keeps the changes.
            /// </summary>
            public void Dispose()
            {
                if (_transaction != null)
                {
                    CommitTransaction();

                    _transaction = null;
                }
            }

            /// <summary>
            /// Commit and cancel are no-ops once the transaction has been committed or canceled, so
            /// repeated calls are harmless.
            /// </summary>
            public void CommitTransaction()
            {
                if (_transaction == null)
                    return;

                if (_transaction.Committed)
                    return;

                if (_transaction.Canceled)
                    return;

                _transaction.Commit();
            }

            public void CancelTransaction()
            {
                if (_transaction == null)
                    return;

                if (_transaction.Committed)
                    return;

                if (_transaction.Canceled)
                    return;

                _transaction.Cancel();
            }
        }

        /// <summary>
        /// Uses either a ComponentUpdate or a designer transaction. Commit and cancel give the
        /// designer transaction priority when both are set.
        /// </summary>
        private sealed class TransactionManager : ITransactionManager
        {
            private readonly IServiceProvider _serviceProvider;
            private ComponentUpdate _componentUpdate;
            private DesignerTransaction _designerTransaction;

            /// <summary>
            /// Looks for its own ComponentUpdate first and only opens a designer transaction when
            /// it finds none.
            /// </summary>
            public TransactionManager(IServiceProvider serviceProvider)
            {
                _serviceProvider = serviceProvider;
                EnsureTransaction();
            }

            /// <summary>
            /// Uses the given update as is. No designer transaction is opened and no service
            /// provider is kept.
            /// </summary>
            public TransactionManager(ComponentUpdate componentUpdate)
            {
                _componentUpdate = componentUpdate;
            }

            public void Dispose()
            {
                Dispose(true);
            }

            /// <summary>
            /// Returns the primary selection as a ReportItem, or the parent of an IReportItemChild
            /// selection. Returns null when there is no selection service or no match.
            /// </summary>
            private ReportItem GetSelectedComponent()
            {
                var component = (_serviceProvider.GetService(typeof(ISelectionService)) as ISelectionService);
                if (component == null)
                {
                    return null;
                }

                ReportItem result = component.PrimarySelection as ReportItem;
                if (result == null)
                {
                    GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemChild ide = component.PrimarySelection as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemChild;
                    if (ide != null)
                    {
                        result = ide.Parent;
                    }
                }

                return result;
            }

            /// <summary>
            /// Wraps the selected report item in a new ComponentUpdate, or returns null when
            /// nothing suitable is selected.
            /// </summary>
            private GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate GetComponentUpdate()
            {
                ReportItem selectedComponent = GetSelectedComponent();
                if (selectedComponent == null)
                {
                    return null;
                }

                return new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(selectedComponent);
            }

            /// <summary>
            /// Does nothing if either mechanism already exists. Otherwise it tries a
            /// ComponentUpdate for the selection, then a CoreTransactionService transaction with a
            /// fresh unique name, then a designer host transaction. Each is tried only when the one
            /// before it is missing.
            /// </summary>
            private void EnsureTransaction()
            {
                if (_componentUpdate != null)
                {
                    return;
                }

                if (_designerTransaction != null)
                {
                    return;
                }
                _componentUpdate = GetComponentUpdate();

                if (_componentUpdate != null)
                {
                    return;
                }

                var undoEngine = _serviceProvider.GetService(typeof(CoreTransactionService)) as CoreTransactionService;
                if (undoEngine == null)
                {
                    var designerHost = _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
                    if (designerHost != null)
                    {
                        _designerTransaction = designerHost.CreateTransaction();
                    }
                    return;
                }

                _designerTransaction = undoEngine.CreateTransaction(Guid.NewGuid().ToString());
            }

            /// <summary>
            /// Cancels a designer transaction that is neither committed nor canceled, so Dispose
            /// without an explicit commit discards it.
            /// </summary>
            private void EnsureTransactionEnded()
            {
                if (_designerTransaction == null)
                {
                    return;
                }

                if (_designerTransaction.Canceled)
                {
                    return;
                }

                if (_designerTransaction.Committed)
                {
                    return;
                }

                _designerTransaction.Cancel();
            }

            /// <summary>
            /// Returns quietly when neither mechanism was created, for example when there was no
            /// selection and no host.
            /// </summary>
            public void CommitTransaction()
            {
                if (_componentUpdate == null && _designerTransaction == null)
                {
                    return;
                }

                if (_designerTransaction != null)
                {
                    _designerTransaction.Commit();
                }
                else
                {
                    _componentUpdate.Commit();
                }
            }

            /// <summary>
            /// A designer transaction is canceled. Otherwise the component update is rolled back.
            /// </summary>
            public void CancelTransaction()
            {
                if (_componentUpdate == null && _designerTransaction == null)
                {
                    return;
                }

                if (_designerTransaction != null)
                {
                    _designerTransaction.Cancel();
                    return;
                }

                _componentUpdate.Rollback();
            }

            /// <summary>
            /// Ends any open designer transaction and disposes the component update, whether or not
            /// it was committed.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (disposing)
                {
                    EnsureTransactionEnded();
                    _designerTransaction = null;
                    _componentUpdate?.Dispose();
                }
            }
        }
    }
}
