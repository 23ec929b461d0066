/*
 * Designer for the section-report RichTextBox control, adding in-place WYSIWYG editing and a verb
 * to load a file. All designer instances share one static RichTextDesignTime editor. A designer
 * opens it over its own control through ISupportsActivation.OpenDesigner, places it in screen
 * coordinates derived from the control's bounds and its section surface, and keeps it aligned on
 * scroll and zoom. Edit mode is closed when the selection moves away, the edit box loses focus,
 * the control is moved or resized, or the designer is disposed; Opening and Closing events are
 * raised around it. Loading a file chooses HTML or RTF storage from the report's compatibility
 * mode.
 */
using System;
using System.Text;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using System.IO;
using Data = GrapeCity.ActiveReports.Extensibility.Data;
using CompatibilityModes = GrapeCity.ActiveReports.Document.CompatibilityModes;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ReportRichEditDesigner : ReportControlDesigner, ISupportsActivation
	{
		/// <summary>
		/// Created lazily by the RichTextDesignTime property and shared by every instance. Its
		/// IsActive and Control values tell whether an editing session is open and which control
		/// owns it.
		/// </summary>
		static RichTextDesignTime __richTextDesignTime;
		private IComponentChangeService _changeService;
		private DesignSurfaceView _designSurfaceView;
		private GrapeCity.ActiveReports.SectionReportModel.RichTextBox _richTextBox;
		private ISelectionService _selectionService;
		private bool _suppressLostFocus;
		private DesignerVerbCollection _verbs;

		internal static RichTextDesignTime RichTextDesignTime
		{
			get
			{
				if (__richTextDesignTime == null)
				{
					__richTextDesignTime = new RichTextDesignTime();
				}
				return __richTextDesignTime;
			}
		}
		/// <summary>
		/// Returns the static field without creating it. It stays null until RichTextDesignTime has
		/// been read once, which Initialize does.
		/// </summary>
		internal RichTextDesignTime DesignTime
		{
			get
			{
				return __richTextDesignTime;
			}
		}
		/// <summary>
		/// Returns the collection of designer verbs.
		/// </summary>
		/// <value>Returns the collection of designer verbs.</value>
		public override DesignerVerbCollection Verbs
		{
			get
			{
				// Built once and then cached: the load-file verb comes first, followed by any
				// verbs of the base designer.
				if (_verbs == null)
				{
					DesignerVerb loadVerb = new DesignerVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.rtfLoadFile, new System.EventHandler(OnLoadFile));
					_verbs = new DesignerVerbCollection(new DesignerVerb[] { loadVerb });
					if (base.Verbs != null && base.Verbs.Count > 0)
					{
						_verbs.AddRange(base.Verbs);
					}
				}
				return _verbs;
			}
		}

		/// <summary>
		/// Initializes the designer with the specified component.
		/// </summary>
		/// <param name="component">The component to associate with this designer.</param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// _richTextBox is null when the component is not a RichTextBox. The selection service
			// is subscribed unconditionally, while the change service is optional.
			_richTextBox = component as GrapeCity.ActiveReports.SectionReportModel.RichTextBox;
			_selectionService = component.Site.GetService(typeof(ISelectionService)) as ISelectionService;
			_selectionService.SelectionChanged += new System.EventHandler(selectionService_SelectionChanged);
			_changeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (_changeService != null)
			{
				_changeService.ComponentChanged += new ComponentChangedEventHandler(OnComponentChanged);
			}
			// The getter creates the editor when needed, so this check is always true. Each
			// designer forwards the shared editor's selection changes as its own SelectionChanged
			// event.
			if (RichTextDesignTime != null)
				RichTextDesignTime.SelectionChanged += new EventHandler(OnSelectionChanged);
		}

		protected override void Dispose(bool disposing)
		{
			// CloseImmediate runs first, so an editing session owned by this control is cancelled
			// before the handlers are removed. The removals use fresh delegates, which compare
			// equal to the ones added because they have the same target and method.
			if (disposing)
			{
				((ISupportsActivation)this).CloseImmediate();
				if (RichTextDesignTime != null)
					RichTextDesignTime.SelectionChanged -= new EventHandler(OnSelectionChanged);
				if (_selectionService != null)
				{
					_selectionService.SelectionChanged -= new System.EventHandler(selectionService_SelectionChanged);
				}
				if (_changeService != null)
				{
					_changeService.ComponentChanged -= new ComponentChangedEventHandler(OnComponentChanged);
				}
			}
			base.Dispose(disposing);
		}

		private void OnLoadFile(object sender, EventArgs e)
		{
			IDialogHost dialogs = GetService(typeof(IDialogHost)) as IDialogHost;
			if (dialogs == null)
				return;
			if (_richTextBox == null)
				return;
			if (((IComponent)_richTextBox).Site == null)
				return;
			// The compatibility mode comes from the parent SectionReport, otherwise from the
			// design surface view's report, and defaults to CrossPlatform when neither is
			// available.
			SectionReport sectionReport = ParentComponent as SectionReport;
			var compatibilityMode = sectionReport == null
				? (_designSurfaceView?.Report?.CompatibilityMode ?? CompatibilityModes.CrossPlatform)
				: sectionReport.CompatibilityMode;


			OpenFileDialog dialog =
				new OpenFileDialog() { DefaultExt = "*.html"};
			dialog.Filter = GrapeCity.ActiveReports.Design.Resources.CommonResources.ReportRichEditDesigner_OpenFileFilter;
			if (dialogs.ShowDialog(dialog) != DialogResult.OK)
				return;

			var rtfType = GrapeCity.ActiveReports.SectionReportModel.RichTextBox.DetectType(dialog.FileName);

			string htmlString = null;
			// Only in CrossPlatform mode is a file detected as Text read whole and converted to
			// HTML through RtfConverter. The result is kept in htmlString for the loads below.
			if (rtfType == GrapeCity.ActiveReports.SectionReportModel.RichTextType.Text &&
				compatibilityMode == CompatibilityModes.CrossPlatform)
			{
				htmlString = RtfConverter.RtfToHtml(System.IO.File.ReadAllText(dialog.FileName), null, true).Html;
			}

			// Worked cases: in CrossPlatform mode every file is treated as Html. In other modes
			// only Text becomes Html, and any other detected type keeps its value.
			if (compatibilityMode == CompatibilityModes.CrossPlatform)
			{
				rtfType = GrapeCity.ActiveReports.SectionReportModel.RichTextType.Html;
			}
			else
			{
				if(rtfType == GrapeCity.ActiveReports.SectionReportModel.RichTextType.Text)
					rtfType = GrapeCity.ActiveReports.SectionReportModel.RichTextType.Html;
			}
			// WD-25732 : HTML property is not updated after RTF is loaded via "Load rtf file" verb from RichText Designer
			// Switching to another property type is required for html content re-parsing with internal extended rtf parser.
			if (IsEditMode)
			{
				// The condition holds whenever the type is Html, or whenever the shared editor is
				// currently in HTML. In those cases the open editing session is closed before
				// loading.
				if (((rtfType == GrapeCity.ActiveReports.SectionReportModel.RichTextType.Html) ||
					(rtfType != GrapeCity.ActiveReports.SectionReportModel.RichTextType.Html &&
					__richTextDesignTime.IsHtml)))
				{
					((ISupportsActivation)this).CloseDesigner();
				}
			}
			// Reached while still editing only when the session was not closed above. The content
			// is then loaded into the control, and the method returns without change notifications
			// or a designer refresh.
			if (IsEditMode)
			{
				if (compatibilityMode == CompatibilityModes.CrossPlatform && htmlString != null)
				{
					_richTextBox.Load(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(htmlString)), GrapeCity.ActiveReports.SectionReportModel.RichTextType.Html);
				}
				else
				{
					_richTextBox.LoadFile(dialog.FileName);
				}
				return;
			}
			// Outside edit mode, both the RTF and Html properties are reported as changing and
			// then changed, with null old and new values. The property not matching rtfType is
			// announced first, so listeners learn that both representations were replaced.
			IComponentChangeService changeService = ((IComponent)_richTextBox).Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			PropertyDescriptor rtfProperty = TypeDescriptor.GetProperties(_richTextBox)["RTF"];
			PropertyDescriptor htmlProperty = TypeDescriptor.GetProperties(_richTextBox)["Html"];
			if (changeService != null)
			{
				changeService.OnComponentChanging(_richTextBox, rtfType == GrapeCity.ActiveReports.SectionReportModel.RichTextType.Html ? rtfProperty : htmlProperty);
				changeService.OnComponentChanging(_richTextBox, rtfType == GrapeCity.ActiveReports.SectionReportModel.RichTextType.Html ? htmlProperty : rtfProperty);
			}
			if (compatibilityMode == CompatibilityModes.CrossPlatform && htmlString != null)
			{
				_richTextBox.Load(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(htmlString)), GrapeCity.ActiveReports.SectionReportModel.RichTextType.Html);
			}
			else
			{
				_richTextBox.LoadFile(dialog.FileName);
			}
			if (changeService != null)
			{
				changeService.OnComponentChanged(_richTextBox, rtfType == GrapeCity.ActiveReports.SectionReportModel.RichTextType.Html ? rtfProperty : htmlProperty, null, null);
				changeService.OnComponentChanged(_richTextBox, rtfType == GrapeCity.ActiveReports.SectionReportModel.RichTextType.Html ? htmlProperty : rtfProperty, null, null);
			}
			// The root ReportDesigner is refreshed so the surface redraws with the loaded content.
			IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host != null)
			{
				ReportDesigner.ReportDesigner designer = host.GetDesigner(host.RootComponent) as ReportDesigner.ReportDesigner;
				if (designer != null)
				{
					designer.RefreshDesigner();
				}
			}
		}

		bool IsEditMode
		{
			get
			{
				// Edit mode means the shared editor is active and this control is the primary
				// selection.
				return RichTextDesignTime.IsActive && _selectionService.PrimarySelection == _richTextBox;
			}
		}

		private void selectionService_SelectionChanged(object sender, EventArgs e)
		{
			// CloseDesigner itself checks that the editor targets this control, so designers of
			// other controls receiving this event do nothing.
			if (_selectionService.PrimarySelection != _richTextBox)
				((ISupportsActivation)this).CloseDesigner();
		}

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Changes are only acted on while the shared editor is active. A null Member closes
			// it, as does any change to Bounds, Location or Size, since the edit box was placed
			// using the old geometry.
			if (RichTextDesignTime.IsActive)
			{
				// N/A member maybe PropertyDescriptor(selecting component) or EventDescriptor(event handler) specially.
				if (e.Member == null)
				{
					((ISupportsActivation)this).CloseDesigner();
					return;
				}
				string name = e.Member.Name;
				if (name == "Bounds" || name == "Location" || name == "Size")
				{
					((ISupportsActivation)this).CloseDesigner();
					return;
				}
			}
		}

		/// <summary>
		/// Activates the WYSIWYG RTF editor on the design surface.
		/// </summary>
		private void OpenDesignSurface(Control control)
		{
			// The field is overwritten even when the cast fails; in that case nothing opens.
			_designSurfaceView = control as DesignSurfaceView;
			if (_designSurfaceView == null)
			{
				return;
			}
			RichTextDesignTime richTextDesignTime = RichTextDesignTime;
			// If the editor is already active, even for another control, no new session starts.
			// The initial mode is Html when the control has non-empty Html, otherwise Text.
			if (!richTextDesignTime.IsActive)
			{
				richTextDesignTime.SetZoom(_designSurfaceView.Zoom);
				richTextDesignTime.SetTarget(_richTextBox, control, GetBoundsInDevice());
				GrapeCity.ActiveReports.SectionReportModel.RichTextType type = _richTextBox == null || string.IsNullOrEmpty(_richTextBox.Html)
					? GrapeCity.ActiveReports.SectionReportModel.RichTextType.Text
					: GrapeCity.ActiveReports.SectionReportModel.RichTextType.Html;
				richTextDesignTime.Activate(type);
				// These handlers are removed again in CloseDesigner and CloseImmediate.
				_designSurfaceView.OnZoomChanged += new EventHandler<EventArgs>(OnZoomChanged);
				_designSurfaceView.Scroll += new EventHandler(OnScrollChanged);
				richTextDesignTime.EditBox.Leave += new System.EventHandler(OnLeaveEditBox);
			}
		}
		/// <summary>
		/// Gets a rectangle associated with edit box location.
		/// </summary>
		private Rectangle GetBoundsInDevice()
		{
			// Bounds are converted from inches to device units, then each corner is mapped to
			// screen points through the surface of the control's parent section. Corners are
			// rounded separately, so the width can differ by a pixel from the unrounded width. If
			// no surface matches, the device rectangle is returned as is.
			RectangleF r = _richTextBox.Bounds;
			GrapeCity.ActiveReports.SectionReportModel.Section containedSection = Control.Parent as GrapeCity.ActiveReports.SectionReportModel.Section;
			r = GridSettings2.InchesToDevice(r);
			foreach (IDesignSurfaceItem surfaceItem in _designSurfaceView.Items)
			{
				if (surfaceItem is SectionSurface && (surfaceItem as SectionSurface).Section == containedSection)
				{
					Point ptTopLeft = _designSurfaceView.LocalToScreen(surfaceItem, Point.Round(r.Location));
					Point ptRightBottom = _designSurfaceView.LocalToScreen(surfaceItem, Point.Round(new PointF(r.Right, r.Bottom)));
					r = RectangleF.FromLTRB(ptTopLeft.X, ptTopLeft.Y, ptRightBottom.X, ptRightBottom.Y);
					break;
				}
			}
			return Rectangle.Round(r);
		}
		private void OnScrollChanged(object sender, EventArgs e)
		{
			RichTextDesignTime rt = RichTextDesignTime;
			var containedSection = Control.Parent as GrapeCity.ActiveReports.SectionReportModel.Section;
			if (rt != null)
			{
				// The edit box is repositioned only when the control sits in a Section, because
				// GetBoundsInDevice finds its surface by that section.
				if (rt.IsActive && rt.EditBox != null && containedSection != null)
				{
					rt.EditBox.Bounds = GetBoundsInDevice();
				}
			}
		}
		private void OnZoomChanged(object sender, EventArgs e)
		{
			RichTextDesignTime rt = RichTextDesignTime;
			var containedSection = Control.Parent as GrapeCity.ActiveReports.SectionReportModel.Section;
			if (rt != null)
			{
				if (rt.IsActive && rt.EditBox != null && containedSection != null)
				{
					// The editor's zoom, the box bounds and its ZoomFactor all follow the surface
					// zoom, so text scale and position stay aligned.
					rt.SetZoom(_designSurfaceView.Zoom);
					rt.EditBox.Bounds = GetBoundsInDevice();
					rt.EditBox.ZoomFactor = _designSurfaceView.Zoom;
				}
			}
		}
		private void OnLeaveEditBox(object sender, System.EventArgs e)
		{
			// Leaving the edit box does not end editing while this control is still the primary
			// selection, or while SuppressExit has been set.
			if (_selectionService.PrimarySelection == _richTextBox || _suppressLostFocus)
				return;
			((ISupportsActivation)this).CloseDesigner();
		}

		internal override GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizardCore()
		{
			return RichTextBoxWizard.CreateWizard(this);
		}

		#region ISupportsActivation Members
		/// <summary>
		/// Occurs when selection is changed.
		/// </summary>
		public event EventHandler SelectionChanged;
		/// <summary>
		/// Occurs when edit mode becomes active.
		/// </summary>
		public event EventHandler Opening;
		/// <summary>
		/// Occurs when edit mode exits.
		/// </summary>
		public event EventHandler<EditModeExitEventArgs> Closing;
		void ISupportsActivation.OpenDesigner(Control control, IControlItem item)
		{
			// Opening is raised before OpenDesignSurface, so it fires even when that method then
			// returns early (not a surface view, or the editor is already active).
			if (_selectionService.PrimarySelection == _richTextBox)
			{
				OnOpening();
				OpenDesignSurface(control);
			}
		}
		void ISupportsActivation.CloseDesigner()
		{
			RichTextDesignTime richTextDesigneTtime = RichTextDesignTime;
			if (richTextDesigneTtime.IsActive)
			{
				// Only the designer whose control the shared editor targets tears the session
				// down. It calls Deactivate and reports Save, where CloseImmediate calls
				// DeactivateImmediate and reports Cancel.
				if (richTextDesigneTtime.Control == _richTextBox)
				{
					if (_designSurfaceView != null)
					{
						_designSurfaceView.OnZoomChanged -= new EventHandler<EventArgs>(OnZoomChanged);
						_designSurfaceView.Scroll -= new EventHandler(OnScrollChanged);
					}
					richTextDesigneTtime.EditBox.Leave -= new System.EventHandler(OnLeaveEditBox);
					richTextDesigneTtime.Deactivate();
					OnClosing(ExitType.Save);
				}
			}
		}
		void ISupportsActivation.CloseImmediate()
		{
			RichTextDesignTime richTextDesigneTtime = RichTextDesignTime;
			if (richTextDesigneTtime.IsActive)
			{
				// Same ownership check as CloseDesigner, but the session is discarded and Closing
				// reports Cancel.
				if (richTextDesigneTtime.Control == _richTextBox)
				{
					if (_designSurfaceView != null)
					{
						_designSurfaceView.OnZoomChanged -= new EventHandler<EventArgs>(OnZoomChanged);
						_designSurfaceView.Scroll -= new EventHandler(OnScrollChanged);
					}
					richTextDesigneTtime.EditBox.Leave -= new System.EventHandler(OnLeaveEditBox);
					richTextDesigneTtime.DeactivateImmediate();
					OnClosing(ExitType.Cancel);
				}
			}
		}
		bool ISupportsActivation.IsActive
		{
			get
			{
				// Reflects the shared editor's state, even when another designer opened it.
				return __richTextDesignTime.IsActive;
			}
		}
		bool ISupportsActivation.SuppressExit
		{
			set
			{
				// Read by OnLeaveEditBox to keep edit mode open while focus leaves the box.
				_suppressLostFocus = value;
			}
		}
		#endregion

		private void OnOpening()
		{
			if (Opening != null)
				Opening(this, EventArgs.Empty);
		}
		private void OnClosing(ExitType exitType)
		{
			// The event arguments carry the edited control and whether the exit saved or
			// cancelled.
			if (Closing != null)
				Closing(this, new EditModeExitEventArgs(_richTextBox, exitType));
		}
	}
}
