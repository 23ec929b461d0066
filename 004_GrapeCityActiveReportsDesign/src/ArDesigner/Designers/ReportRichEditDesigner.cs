/*
 * Design-time behaviour for a section report rich text box: it adds a verb that loads content from
 * a file, swaps in colour editors for BackColor and ForeColor, and runs in-place editing through
 * one static RichTextDesignTime shared by every instance. Initialize subscribes to selection,
 * component-change and design-time selection events, and Dispose removes them after ending any
 * open session. OpenDesigner activates the shared editor over the box's screen bounds and hooks
 * zoom, scroll and leave handlers, which CloseDesigner and CloseImmediate unhook. The session ends
 * when the box loses primary selection, when focus leaves the edit box, or when the box is moved
 * or resized.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.SectionReportModel;
using CalroRenamics.Globalization;
using RichTextBox = GrapeCity.ActiveReports.SectionReportModel.RichTextBox;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ReportRichEditDesigner : ReportControlDesigner, ISupportsActivation
    {
		/// <summary>
		/// One editor is shared by all designers, and its Control names the box being edited, so
		/// every close path checks that Control before acting.
		/// </summary>
		private static RichTextDesignTime __richTextDesignTime;
		private IComponentChangeService _changeService;
		private DesignSurfaceView _designSurfaceView;
		private RichTextBox _richTextBox;
		private ISelectionService _selectionService;
		/// <summary>
		/// Set through SuppressExit; while true, leaving the edit box does not end the session.
		/// </summary>
		private bool _suppressLostFocus;
		private DesignerVerbCollection _verbs;

		internal static RichTextDesignTime RichTextDesignTime => __richTextDesignTime ??= new RichTextDesignTime();
		/// <summary>
		/// Returns the field without creating it, so it is null until RichTextDesignTime has been
		/// read once, for example by Initialize.
		/// </summary>
		internal RichTextDesignTime DesignTime => __richTextDesignTime;

		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
			SetUiEditorAndTypeConverter(properties, "BackColor", new ColorTypeEditorWithTransparent(), new ColorWithTransparentTypeConverter());
			SetUiEditorAndTypeConverter(properties, "ForeColor", new DdrDesigner.Editors.ColorEditor.ColorTypeEditor(), new ColorTypeConverter());
		}

		public override DesignerVerbCollection Verbs
		{
			get
			{
				if (_verbs == null)
				{
					// The load verb comes first and any base verbs follow; the collection is built
					// once and cached.
					DesignerVerb loadFile = new DesignerVerb(CommonResources.rtfLoadFile, OnLoadFile);
					_verbs = new DesignerVerbCollection(new[] { loadFile });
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
			_richTextBox = component as RichTextBox;
			_selectionService = component.Site.GetService(typeof(ISelectionService)) as ISelectionService;
			_selectionService.SelectionChanged += selectionService_SelectionChanged;
			_changeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (_changeService != null)
			{
				_changeService.ComponentChanged += OnComponentChanged;
			}

			if (RichTextDesignTime != null)
			{
				RichTextDesignTime.SelectionChanged += OnSelectionChanged;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				((ISupportsActivation) this).CloseImmediate();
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
			var provider = GetService(typeof(IDialogHost)) as IDialogHost;
			if (provider == null)
			{
				return;
			}

			if (Control is not IComponent { Site: not null } control)
			{
				return;
			}

			var report = ParentComponent as SectionReport;
			// The mode comes from the parent report, then from the surface view's report (set only
			// after a session has opened), and otherwise defaults to CrossPlatform.
			CompatibilityModes outCompatibilityMode = report?.CompatibilityMode ?? _designSurfaceView?.Report?.CompatibilityMode ?? CompatibilityModes.CrossPlatform;

			OpenFileDialog dlg = new()
			{
				DefaultExt = "*.html",
				Filter = CommonResources.ReportRichEditDesigner_OpenFileFilter
			};
			if (provider.ShowDialog(dlg) != DialogResult.OK)
			{
				return;
			}

			RichTextType richTextType = RichTextBox.DetectType(dlg.FileName);
			string convertedContent = null;
			// In CrossPlatform mode an RTF file is converted to HTML up front, and the converted
			// text is loaded instead of the file.
			if (richTextType == RichTextType.Rtf && outCompatibilityMode == CompatibilityModes.CrossPlatform)
			{
				convertedContent = RtfConverter.RtfToHtml(File.ReadAllText(dlg.FileName), null, true).Html;
			}

			// CrossPlatform always loads as Html; in other modes only plain text is promoted to
			// Html. For example, a .txt file in a non-CrossPlatform report becomes Html, while RTF
			// stays Rtf.
			if (outCompatibilityMode == CompatibilityModes.CrossPlatform)
			{
				richTextType = RichTextType.Html;
			}
			else if (richTextType == RichTextType.Text)
			{
				richTextType = RichTextType.Html;
			}

			if (IsEditMode)
			{
				// An active session is closed with a save when the incoming content is HTML or the
				// editor currently holds HTML. Only RTF loaded into an RTF session keeps edit
				// mode.
				if (richTextType == RichTextType.Html || (richTextType != RichTextType.Html && __richTextDesignTime.IsHtml))
				{
					((ISupportsActivation)this).CloseDesigner();
				}
			}

			// IsEditMode is checked again because the close above can end the session. While the
			// session is still active, the load goes straight into the box without change
			// notifications.
			if (IsEditMode)
			{
				if (outCompatibilityMode == CompatibilityModes.CrossPlatform && convertedContent != null)
				{
					_richTextBox.Load(new MemoryStream(Encoding.UTF8.GetBytes(convertedContent)), RichTextType.Html);
				}
				else
				{
					_richTextBox.LoadFile(dlg.FileName);
				}

				return;
			}

			var changeService = control.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			var rtfProperty = TypeDescriptor.GetProperties(_richTextBox)["RTF"];
			var htmlProperty = TypeDescriptor.GetProperties(_richTextBox)["Html"];
			if (changeService != null)
			{
				// RTF and Html are both announced, the one matching the loaded type first. The
				// OnComponentChanged calls below, passing null old and new values, close each pair
				// so the host sees the change.
				changeService.OnComponentChanging(control, richTextType == RichTextType.Rtf ? rtfProperty : htmlProperty);
				changeService.OnComponentChanging(control, richTextType == RichTextType.Rtf ? htmlProperty : rtfProperty);
			}

			if (outCompatibilityMode == CompatibilityModes.CrossPlatform && convertedContent != null)
			{
				_richTextBox.Load(new MemoryStream(Encoding.UTF8.GetBytes(convertedContent)), RichTextType.Html);
			}
			else
			{
				_richTextBox.LoadFile(dlg.FileName);
			}

			if (changeService != null)
			{
				changeService.OnComponentChanged(control, richTextType == RichTextType.Rtf ? rtfProperty : htmlProperty, null, null);
				changeService.OnComponentChanged(control, richTextType == RichTextType.Rtf ? htmlProperty : rtfProperty, null, null);
			}

			var host = GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
			{
				return;
			}

			// The root report designer is refreshed so the surface redraws the new content.
			if (host.GetDesigner(host.RootComponent) is ReportDesigner.ReportDesigner designer)
			{
				designer.RefreshDesigner();
			}
		}

		/// <summary>
		/// Edit mode means the shared editor is active and this box is the primary selection.
		/// </summary>
		private bool IsEditMode => RichTextDesignTime.IsActive && _selectionService.PrimarySelection == _richTextBox;

		public event EventHandler SelectionChanged;

		private void selectionService_SelectionChanged(object sender, EventArgs e)
		{
			// When selection moves to anything else, the session closes with a save.
			if (_selectionService.PrimarySelection != _richTextBox)
			{
				((ISupportsActivation) this).CloseDesigner();
			}
		}

		private void OnSelectionChanged(object sender, EventArgs e)
			=> SelectionChanged?.Invoke(this, EventArgs.Empty);

		private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (RichTextDesignTime.IsActive)
			{
				// A null member means the whole component changed, so the session is closed.
				if (e.Member == null)
				{
					((ISupportsActivation) this).CloseDesigner();
					return;
				}

				var memberName = e.Member.Name;
				// The edit box's bounds are fixed when it opens, so moving or resizing the control
				// closes it.
				if (memberName == "Bounds" || memberName == "Location" || memberName == "Size")
				{
					((ISupportsActivation) this).CloseDesigner();
				}
			}
		}

		public event EventHandler Opening;
		public event EventHandler<EditModeExitEventArgs> Closing;

		void ISupportsActivation.OpenDesigner(Control parent, IControlItem controlItem)
		{
			// Nothing opens unless this box is the primary selection. Opening is raised before the
			// surface is checked.
			if (_selectionService.PrimarySelection == _richTextBox)
			{
				OnOpening();
				OpenDesignSurface(parent);
			}
		}

		void ISupportsActivation.CloseDesigner()
		{
			var rt = RichTextDesignTime;
			if (rt.IsActive)
			{
				// Only the designer that owns the active target closes it. Handlers are unhooked
				// before deactivation, then Closing reports Save.
				if (rt.Control == _richTextBox)
				{
					if (_designSurfaceView != null)
					{
						_designSurfaceView.OnZoomChanged -= OnZoomChanged;
						_designSurfaceView.Scroll -= OnScrollChanged;
					}

					rt.EditBox.Leave -= OnLeaveEditBox;
					rt.Deactivate();
					OnClosing(ExitType.Save);
				}
			}
		}

		void ISupportsActivation.CloseImmediate()
		{
			var rt = RichTextDesignTime;
			if (rt.IsActive)
			{
				if (rt.Control == _richTextBox)
				{
					if (_designSurfaceView != null)
					{
						_designSurfaceView.OnZoomChanged -= OnZoomChanged;
						_designSurfaceView.Scroll -= OnScrollChanged;
					}

					rt.EditBox.Leave -= OnLeaveEditBox;
					// Unlike CloseDesigner, this uses DeactivateImmediate and reports Cancel;
					// Dispose calls it.
					rt.DeactivateImmediate();
					OnClosing(ExitType.Cancel);
				}
			}
		}

		bool ISupportsActivation.IsActive => __richTextDesignTime.IsActive;

		bool ISupportsActivation.SuppressExit
		{
			set => _suppressLostFocus = value;
		}
        
		private void OnOpening()
			=> Opening?.Invoke(this, EventArgs.Empty);

		private void OnClosing(ExitType type)
			=> Closing?.Invoke(this, new EditModeExitEventArgs(_richTextBox, type));

		private void OpenDesignSurface(Control parent)
		{
			// Only a DesignSurfaceView parent can host the editor; any other parent leaves the
			// session unopened.
			_designSurfaceView = parent as DesignSurfaceView;
			if (_designSurfaceView == null)
			{
				return;
			}

			var dt = RichTextDesignTime;
			// An already active session, for this box or another, is left untouched.
			if (!dt.IsActive)
			{
				dt.SetZoom(_designSurfaceView.Zoom);
				dt.SetTarget(_richTextBox, parent, GetBoundsInDevice());
				// A non-empty Html value opens the editor in Html mode; otherwise, including a
				// null box, it opens as Rtf.
				var type = (_richTextBox != null && !string.IsNullOrEmpty(_richTextBox.Html)) ? RichTextType.Html : RichTextType.Rtf;
				dt.Activate(type);
				_designSurfaceView.OnZoomChanged += OnZoomChanged;
				_designSurfaceView.Scroll += OnScrollChanged;
				dt.EditBox.Leave += OnLeaveEditBox;
			}
		}

		/// <summary>
		/// The bounds are converted from inches to device units, then both corners are mapped to
		/// screen points through the surface item that shows the control's parent section. If no
		/// surface matches, the unmapped device rectangle is returned.
		/// </summary>
		private Rectangle GetBoundsInDevice()
		{
			RectangleF rect = _richTextBox.Bounds;
			SectionReportModel.Section section = Control.Parent as SectionReportModel.Section;
			rect = Globals.InchesToDevice(rect);
			foreach (var item in _designSurfaceView.Items)
			{
				if (item is SectionSurface ss && ss.Section == section)
				{
					Point loc = _designSurfaceView.LocalToScreen(item, Point.Round(rect.Location));
					Point loc2 = _designSurfaceView.LocalToScreen(item, Point.Round(new PointF(rect.Right, rect.Bottom)));
					rect = RectangleF.FromLTRB(loc.X, loc.Y, loc2.X, loc2.Y);
					break;
				}
			}

			return Rectangle.Round(rect);
		}

		/// <summary>
		/// The edit box is realigned whenever the surface scrolls, but only while a session is
		/// active and the control sits in a section.
		/// </summary>
		private void OnScrollChanged(object sender, EventArgs e)
		{
			var dt = RichTextDesignTime;
			var section = Control.Parent as SectionReportModel.Section;
			if (dt != null)
			{
				if (dt.IsActive)
				{
					if (dt.EditBox != null && section != null)
					{
						dt.EditBox.Bounds = GetBoundsInDevice();
					}
				}
			}
		}

		private void OnZoomChanged(object sender, EventArgs e)
		{
			var dt = RichTextDesignTime;
			var section = Control.Parent as SectionReportModel.Section;
			if (dt != null)
			{
				if (dt.IsActive)
				{
					if (dt.EditBox != null && section != null)
					{
						// The editor zoom, the box bounds and the box zoom factor are all updated,
						// so text scale and position follow the surface.
						dt.SetZoom(_designSurfaceView.Zoom);
						dt.EditBox.Bounds = GetBoundsInDevice();
						dt.EditBox.ZoomFactor = _designSurfaceView.Zoom;
					}
				}
			}
		}

		private void OnLeaveEditBox(object sender, EventArgs e)
		{

			// Focus leaving the box is ignored while the box is still selected or while exit is
			// suppressed.
			if (_selectionService.PrimarySelection == _richTextBox || _suppressLostFocus)
			{
				return;
			}

			((ISupportsActivation) this).CloseDesigner();
		}

		/// <summary>
		/// The wizard is created from this designer by RichTextBoxWizard.
		/// </summary>
		internal override IWizardNavigator CreateWizardCore()
			=> RichTextBoxWizard.CreateWizard(this);
	}
}
