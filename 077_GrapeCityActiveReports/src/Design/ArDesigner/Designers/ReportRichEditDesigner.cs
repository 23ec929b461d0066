/*
 * Designer for section-report RichTextBox controls that adds a load-file verb and an in-place edit
 * mode. Every instance shares one lazily created RichTextDesignTime editor, so each open or close
 * first checks that the editor is active and targeting this designer's box. OpenDesigner positions
 * the editor over the box and subscribes to zoom, scroll and focus-loss events; CloseDesigner
 * (save) and CloseImmediate (cancel) remove those subscriptions. Selection changes, bound changes
 * and focus loss all route to CloseDesigner, and OnLoadFile converts or relabels the chosen file
 * by compatibility mode.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Text;
using System.Drawing;
using System.Reflection;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ReportRichEditDesigner : ReportControlDesigner, ISupportsActivation
    {
        /// <summary>
        /// Shared by all designer instances; it is created on the first read of RichTextDesignTime.
        /// </summary>
        private static RichTextDesignTime __richTextDesignTime;
        private IComponentChangeService _changeService;
        private DesignSurfaceView _designSurfaceView;

        private SectionReportModel.RichTextBox _richTextBox;
        private ISelectionService _selectionService;
        private bool _suppressLostFocus;
        private DesignerVerbCollection _verbs;

        internal static RichTextDesignTime RichTextDesignTime =>
           __richTextDesignTime ?? (__richTextDesignTime = new RichTextDesignTime());

        /// <summary>
        /// Reads the field without creating it, so it is null until RichTextDesignTime has been
        /// read once.
        /// </summary>
        internal RichTextDesignTime DesignTime => __richTextDesignTime;

        public override DesignerVerbCollection Verbs
        {
            get
            {
                // Built once per designer: the load-file verb comes first, followed by any base
                // verbs.
                if (_verbs == null)
                {
                    _verbs = new DesignerVerbCollection(
                        new[]
                        {
                            new DesignerVerb(CommonResources.rtfLoadFile, OnLoadFile),
                        }
                    );
                    if (base.Verbs != null && base.Verbs.Count > 0)
                    {
                        _verbs.AddRange(base.Verbs);
                    }
                }

                return _verbs;
            }
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            _richTextBox = component as SectionReportModel.RichTextBox;
            _selectionService = component.Site.GetService(typeof(ISelectionService)) as ISelectionService;
            // Initialize requires the site to provide an ISelectionService, since this
            // subscription and IsEditMode use it without a check.
            _selectionService.SelectionChanged += selectionService_SelectionChanged;

            _changeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (_changeService != null)
            {
                _changeService.ComponentChanged += OnComponentChanged;
            }

            if (RichTextDesignTime != null)
            {
                // Every designer instance subscribes to the shared editor, so each re-raises the
                // editor's selection change as its own SelectionChanged event.
                RichTextDesignTime.SelectionChanged += OnSelectionChanged;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // On disposal, an open edit session for this box is closed with cancel semantics
            // first, and then every subscription made in Initialize is removed.
            if (disposing)
            {
                ((ISupportsActivation)this).CloseImmediate();

                if (RichTextDesignTime != null)
                {
                    RichTextDesignTime.SelectionChanged -= OnSelectionChanged;
                }
                if (_selectionService != null)
                {
                    _selectionService.SelectionChanged -= selectionService_SelectionChanged;
                }
                if (_changeService != null)
                {
                    _changeService.ComponentChanged -= OnComponentChanged;
                }
            }

            base.Dispose(disposing);
        }

        private void OnLoadFile(object sender, EventArgs e)
        {
            // Runs only when a dialog host service exists and the box is sited.
            if (GetService(typeof(IContextMenuDialogHost)) is IContextMenuDialogHost helper && _richTextBox is System.ComponentModel.IComponent comp && comp.Site != null)
            {
                var report = ParentComponent as SectionReport;
                // The compatibility mode comes from the parent SectionReport, else from the report
                // of the last opened design surface, and otherwise defaults to CrossPlatform.
                var mode = report?.CompatibilityMode ?? _designSurfaceView?.Report?.CompatibilityMode ?? GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform;
                var ofd = new OpenFileDialog() { DefaultExt = "*.html", Filter = CommonResources.ReportRichEditDesigner_OpenFileFilter };
                if (helper.ShowDialog(ofd) != DialogResult.OK) return;
                var type = SectionReportModel.RichTextBox.DetectType(ofd.FileName);
                string html = null;
                // In CrossPlatform mode an RTF file is converted to HTML up front, and every file
                // is then treated as HTML; other modes relabel only plain text as HTML. For
                // example, an .rtf file in CrossPlatform yields html text and type Html, while in
                // another mode it stays Rtf.
                if (type == RichTextType.Rtf && mode == GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform)
                    html = RtfConverter.RtfToHtml(File.ReadAllText(ofd.FileName), null, true).Html;
                if (mode == GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform) type = RichTextType.Html;
                else if (type == RichTextType.Text) type = RichTextType.Html;
                if (IsEditMode)
                {
                    // An open editor is closed before HTML content is loaded, or when its current
                    // content is HTML.
                    if (type == RichTextType.Html || (type != RichTextType.Html && __richTextDesignTime.IsHtml))
                    {
                        ((ISupportsActivation)this).CloseDesigner();
                    }
                }
                // Re-evaluated because the close above may have ended edit mode; if the editor is
                // still open, the content is loaded straight into the box without change
                // notifications.
                if (IsEditMode)
                {
                    if (mode == GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform && html != null)
                        _richTextBox.Load(new MemoryStream(Encoding.UTF8.GetBytes(html)), RichTextType.Html);
                    else _richTextBox.LoadFile(ofd.FileName);
                }
                else
                {
                    IComponentChangeService changeService = comp.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                    var rtfProperty = TypeDescriptor.GetProperties(_richTextBox)["RTF"];
                    var htmlProperty = TypeDescriptor.GetProperties(_richTextBox)["Html"];
                    if (changeService != null)
                    {
                        // Both RTF and Html are announced as changing, ordered so that the
                        // property matching the loaded type comes second. The matching Changed
                        // calls follow the load in the same order, so listeners see both
                        // properties change.
                        changeService.OnComponentChanging(comp, type == RichTextType.Html ? rtfProperty : htmlProperty);
                        changeService.OnComponentChanging(comp, type == RichTextType.Html ? htmlProperty : rtfProperty);
                    }

                    if (mode == GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform && html != null)
                        _richTextBox.Load(new MemoryStream(Encoding.UTF8.GetBytes(html)), RichTextType.Html);
                    else _richTextBox.LoadFile(ofd.FileName);
                    if (changeService != null)
                    {
                        changeService.OnComponentChanged(comp, type == RichTextType.Html ? rtfProperty : htmlProperty, null, null);
                        changeService.OnComponentChanged(comp, type == RichTextType.Html ? htmlProperty : rtfProperty, null, null);
                    }

                    // After loading, the root report designer is asked to refresh so that the
                    // surface reflects the new content.
                    var iDesignerHost = GetService(typeof(IDesignerHost)) as IDesignerHost;
                    if (iDesignerHost != null)
                    {
                        ReportDesigner.ReportDesigner rdr = iDesignerHost.GetDesigner(iDesignerHost.RootComponent) as ReportDesigner.ReportDesigner;
                        if (rdr != null)
                        {
                            rdr.RefreshDesigner();
                        }
                    }
                }
            }
        }

        private bool IsEditMode
        {
            // True only while the shared editor is open and this box is the primary selection.
            get { return RichTextDesignTime.IsActive && _selectionService.PrimarySelection == _richTextBox; }
        }

        private void selectionService_SelectionChanged(object sender, EventArgs e)
        {
            // Selecting any other component ends this box's edit session; CloseDesigner ignores
            // the call when the editor belongs to a different box.
            if (_selectionService.PrimarySelection != _richTextBox)
            {
                ((ISupportsActivation)this).CloseDesigner();
            }
        }

        public event EventHandler SelectionChanged;

        public event EventHandler Opening;

        public event EventHandler<EditModeExitEventArgs> Closing;

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            // This handler receives changes for every component. While the shared editor is
            // active, a whole-component change or a move or resize closes it, and CloseDesigner
            // itself checks that the editor targets this box.
            if (RichTextDesignTime.IsActive)
            {
                if (e.Member == null)
                {
                    ((ISupportsActivation)this).CloseDesigner();
                    return;
                }
                switch (e.Member.Name)
                {
                    case "Bounds":
                    case "Location":
                    case "Size":
                        ((ISupportsActivation)this).CloseDesigner();
                        return;
                }
            }
        }

        private void OpenDesignSurface(System.Windows.Forms.Control old)
        {
            // Edit mode needs a DesignSurfaceView host, and any other control is ignored. The view
            // is kept for bounds mapping, event unsubscription and the compatibility-mode fallback
            // in OnLoadFile.
            _designSurfaceView = old as DesignSurfaceView;
            if (_designSurfaceView == null)
            {
                return;
            }
            RichTextDesignTime richTextDesignTime = RichTextDesignTime;
            // If the shared editor is already active, possibly for another box, nothing is done.
            if (!richTextDesignTime.IsActive)
            {
                richTextDesignTime.SetZoom(_designSurfaceView.Zoom);
                richTextDesignTime.SetTarget(_richTextBox, old, GetBoundsInDevice());

                // A box with non-empty Html opens in HTML mode; otherwise, including when the box
                // is null, it opens as RTF.
                RichTextType richTextType = (_richTextBox == null || string.IsNullOrEmpty(_richTextBox.Html))
                    ? RichTextType.Rtf
                    : RichTextType.Html;
                richTextDesignTime.Activate(richTextType);

                // These handlers keep the editor aligned with the box and close it on focus loss;
                // both close methods detach them.
                _designSurfaceView.OnZoomChanged += OnZoomChanged;
                _designSurfaceView.Scroll += OnScrollChanged;
                richTextDesignTime.EditBox.Leave += OnLeaveEditBox;
            }
        }

        /// <summary>
        /// Converts the box's bounds from inches to device units, then to screen coordinates, by
        /// mapping its top-left and bottom-right corners relative to the surface item of its parent
        /// section. If no section surface matches, the unmapped device rectangle is returned.
        /// </summary>
        private Rectangle GetBoundsInDevice()
        {
            /// retrieve the RichTextBox convert in device units
            RectangleF rectanglePixel = _richTextBox.Bounds;
            Section section = Control.Parent as Section;
            rectanglePixel = DesignSettings.InchesToDevice(rectanglePixel);

            /// find the parent section to get the margin and offset values
            foreach (IDesignSurfaceItem surface in _designSurfaceView.Items)
            {
                if (surface is SectionSurface && (surface as SectionSurface).Section == section)
                {
                    Point startPoint = _designSurfaceView.LocalToScreen(surface, Point.Round(rectanglePixel.Location));
                    Point endPoint = _designSurfaceView.LocalToScreen(surface, Point.Round(new PointF(rectanglePixel.Right, rectanglePixel.Bottom)));
                    rectanglePixel = RectangleF.FromLTRB(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y);
                    break;
                }
            }

            return Rectangle.Round(rectanglePixel);
        }

        private void OnScrollChanged(object sender, EventArgs e)
        {
            RichTextDesignTime richTextDesignTime = RichTextDesignTime;
            Section section = Control.Parent as Section;
            // Scrolling moves the box on screen, so the edit box is repositioned; this is skipped
            // when the editor is closed or the box has no parent section.
            if (richTextDesignTime != null && richTextDesignTime.IsActive && richTextDesignTime.EditBox != null && section != null)
            {
                richTextDesignTime.EditBox.Bounds = GetBoundsInDevice();
            }
        }

        private void OnZoomChanged(object sender, EventArgs e)
        {
            RichTextDesignTime richTextDesignTime = RichTextDesignTime;
            Section section = Control.Parent as Section;
            if (richTextDesignTime != null && richTextDesignTime.IsActive && richTextDesignTime.EditBox != null && section != null)
            {
                // The new zoom is applied to the editor, the edit box bounds and its text zoom
                // factor, so content and frame scale together.
                richTextDesignTime.SetZoom(_designSurfaceView.Zoom);

                richTextDesignTime.EditBox.Bounds = GetBoundsInDevice();
                richTextDesignTime.EditBox.ZoomFactor = _designSurfaceView.Zoom;
            }
        }

        private void OnLeaveEditBox(object sender, EventArgs e)
        {
            // Focus leaving the edit box keeps the session open while the box remains selected or
            // while SuppressExit has been set to true.
            if (_selectionService.PrimarySelection == _richTextBox || _suppressLostFocus)
            {
                return;
            }
            ((ISupportsActivation)this).CloseDesigner();
        }

        internal override IWizardNavigator CreateWizardCore()
        {
            return RichTextBoxWizard.CreateWizard(this);
        }

        void ISupportsActivation.OpenDesigner(System.Windows.Forms.Control control, IControlItem item)
        {
            // Opening is raised only when this box is the primary selection, before the surface is
            // opened; it fires even if OpenDesignSurface then returns early.
            if (_selectionService.PrimarySelection == _richTextBox)
            {
                OnOpening();
                OpenDesignSurface(control);
            }
        }

        void ISupportsActivation.CloseDesigner()
        {
            RichTextDesignTime r = RichTextDesignTime;
            // Only the designer whose box the shared editor targets may close it.
            if (r.IsActive && r.Control == _richTextBox)
            {
                if (_designSurfaceView != null)
                {
                    _designSurfaceView.OnZoomChanged -= OnZoomChanged;
                    _designSurfaceView.Scroll -= OnScrollChanged;
                }
                r.EditBox.Leave -= OnLeaveEditBox;
                r.Deactivate();
                // Closing is raised with Save after Deactivate; CloseImmediate below instead calls
                // DeactivateImmediate and reports Cancel.
                OnClosing(ExitType.Save);
            }
        }

        void ISupportsActivation.CloseImmediate()
        {
            RichTextDesignTime r = RichTextDesignTime;
            if (r.IsActive && r.Control == _richTextBox)
            {
                if (_designSurfaceView != null)
                {
                    _designSurfaceView.OnZoomChanged -= OnZoomChanged;
                    _designSurfaceView.Scroll -= OnScrollChanged;
                }
                r.EditBox.Leave -= OnLeaveEditBox;
                r.DeactivateImmediate();
                OnClosing(ExitType.Cancel);
            }
        }

        bool ISupportsActivation.IsActive
        {
            // Reports whether the shared editor is active for any box, not just this one.
            get { return __richTextDesignTime.IsActive; }
        }

        bool ISupportsActivation.SuppressExit
        {
            set { _suppressLostFocus = value; }
        }

        private void OnOpening()
        {
            if (Opening != null)
            {
                Opening(this, EventArgs.Empty);
            }
        }

        private void OnClosing(ExitType exitType)
        {
            if (Closing != null)
            {
                Closing(this, new EditModeExitEventArgs(_richTextBox, exitType));
            }
        }
    }
}
