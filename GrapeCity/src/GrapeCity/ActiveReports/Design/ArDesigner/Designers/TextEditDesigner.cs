/*
 * Provides in-place text editing for a text report control on the design surface. Opening places a
 * TextBoxExt over the control's on-screen rectangle, copies its appearance, and subscribes to
 * selection, component-change, zoom, scroll and editor events; closing detaches them and disposes
 * the editor. While the editor is open, each edit is pushed to the item's RealText, and the text
 * captured on open is kept so a close can either commit through Text or roll back. Font and
 * alignment edits flow from editor to item, while property changes made elsewhere flow from item
 * to editor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TextEditDesigner : ReportControlDesignerWithFont
		,ISupportsActivation
	{
		#region Fields

		private ISelectionService _selectionService;
		private IComponentChangeService _changeService;
		private DesignSurfaceView _designSurfaceView;
		/// <summary>
		/// True only between a successful open and the next close; both close paths and several
		/// handlers check it.
		/// </summary>
		private bool _isActive;
		private TextBoxExt _editor;
		private TextControlItem _tci;
		/// <summary>
		/// Item text as of opening, replaced when Text changes from outside; both close paths reset
		/// RealText to it.
		/// </summary>
		private string _originalText;

		#endregion Fields 
		#region IDesigner Members

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Either service may be absent; the subscribe and unsubscribe steps check for null.
			_selectionService = component.Site.GetService(typeof(ISelectionService)) as ISelectionService;
			_changeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			// Closes an editor that is still open; CloseDesignSurface returns at once if nothing
			// is open.
			CloseDesignSurface();
			base.Dispose(disposing);
		}
		public event EventHandler SelectionChanged;
		public event EventHandler Opening;
		public event EventHandler<EditModeExitEventArgs> Closing;

		void ISupportsActivation.OpenDesigner(Control surface, IControlItem controlItem)
		{
			// Editing opens only for the primarily selected item and never twice. A surface that
			// isn't a DesignSurfaceView, or a control outside a Section, also leaves editing
			// closed, and Opening is not raised.
			if(_selectionService.PrimarySelection!=controlItem.ReportItem || _isActive)
				return;
			_designSurfaceView = surface as DesignSurfaceView;
			if(_designSurfaceView==null)
				return;
			Section section = Control.Parent as Section;
			if(section==null)
				return;
			if(Opening!=null)
				Opening(this,EventArgs.Empty);

			_tci = controlItem as TextControlItem;
			if(_selectionService!=null) 
				_selectionService.SelectionChanged += OnSelectionChanged;
			if(_changeService!=null)
				_changeService.ComponentChanged += OnComponentChanged;
			// Bounds are converted from report coordinates into view coordinates by
			// RecalculateBounds, so the box sits over the control at the current zoom and scroll.
			_editor = new TextBoxExt(_tci.ReportItem)
						  {
							  Bounds=RecalculateBounds(_tci.Bounds,section),
							  BackColor=_tci.BackColor,
							  ForeColor=_tci.ForeColor,
							  Font =_tci.Font,
							  Text = _tci.Text,
							  RightToLeft = _tci.RightToLeft,
							  TextAlignment = _tci.TextAlignment,
							  WordWrap = _tci.WordWrap
						  };
			_designSurfaceView.Controls.Add(_editor.Box);
			_editor.Box.Show();
			_editor.Box.Focus();
			_designSurfaceView.OnZoomChanged += OnZoomChanged;
		    _designSurfaceView.Scroll += OnScroll;
			_editor.FontChanged += OnFontChanged;
			_editor.AlignmentChanged += OnAlignmentChanged;
			_editor.LostFocus += OnEditorLostFocus;
			_editor.TextChanged += OnTextChanged;
			_editor.SelectionChanged += BoxOnSelectionChanged;
			if (SelectionChanged != null)
				SelectionChanged(this,EventArgs.Empty);
			// Baseline that both close paths restore RealText to.
			_originalText = _tci.Text;
			_isActive = true;
		}

		private void BoxOnSelectionChanged(object sender, EventArgs eventArgs)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		void ISupportsActivation.CloseDesigner()
		{
			if(!_isActive)
				return;
			// RealText has tracked each keystroke through OnTextChanged. Here it is reset to the
			// opening text, the edited text is then assigned through Text, and only after that is
			// the surface torn down and Closing raised with Save.
			_tci.RealText = _originalText;
			_tci.Text = _editor.Text;
			CloseDesignSurface();
			OnClosing(ExitType.Save);
		}

		void ISupportsActivation.CloseImmediate()
		{
			// no need to save changes
			if(!_isActive)
				return;
			// restore original text silently
			_tci.RealText = _originalText;
			// Unlike CloseDesigner, the edited text is dropped, and Closing reports Cancel.
			CloseDesignSurface();
			OnClosing(ExitType.Cancel);
		}

		bool ISupportsActivation.IsActive
		{
			get { return _isActive; }
		}

		bool ISupportsActivation.SuppressExit
		{
			set
			{
				// With no editor the value is discarded; it is not remembered for a later editor.
				if(_editor != null)
					_editor.SuppressLostFocus = value;
			}
		}

		private void OnClosing(ExitType type)
		{
			// No Closing event is raised if the designer was never opened, since _tci is set only
			// on open.
			if(_tci!=null)
			{
				if(Closing!=null)
					Closing(this,new EditModeExitEventArgs(_tci.ReportItem, type));
			}
		}


		internal TextBoxExt Editor
		{
			get { return _editor; }
		}

		private void CloseDesignSurface()
		{
			if(!_isActive)
				return;
			// The flag is cleared first, so a second call, such as Dispose after a close, returns
			// at once instead of detaching handlers and disposing the editor twice.
			_isActive = false;
			if(_selectionService!=null) 
				_selectionService.SelectionChanged -= OnSelectionChanged;
			if(_changeService!=null)
				_changeService.ComponentChanged -= OnComponentChanged;
			_designSurfaceView.OnZoomChanged -= OnZoomChanged;
			_designSurfaceView.Scroll -= OnScroll;
			_editor.FontChanged -= OnFontChanged;
			_editor.AlignmentChanged -= OnAlignmentChanged;
			_editor.TextChanged -= OnTextChanged;
			_editor.LostFocus -= OnEditorLostFocus;
			_editor.SelectionChanged -= BoxOnSelectionChanged;
			// The box is removed from the view only if its window handle exists.
			if(_editor.Box.IsHandleCreated)
				_designSurfaceView.Controls.Remove(_editor.Box);
			_editor.Dispose();
		}

		private RectangleF RecalculateBounds(RectangleF bounds,Section section)
		{
			if(section== null)
				return bounds;
			// Stays Empty when no SectionSurface on the view shows the given section, giving the
			// editor zero size.
			RectangleF newBounds = RectangleF.Empty;
			foreach (IDesignSurfaceItem surfaceItem in _designSurfaceView.Items)
			{
				SectionSurface sectionSurface = surfaceItem as SectionSurface;
				if(sectionSurface != null && sectionSurface.Section == section)
				{
					// Report-space bounds become section-local, then the top-left and bottom-right
					// corners are mapped into the view separately and rebuilt with FromLTRB.
					Rectangle rectangle= sectionSurface.ReportToLocal(bounds);
					Point lt = _designSurfaceView.LocalToScreen(surfaceItem, rectangle.Location);
					Point rb = _designSurfaceView.LocalToScreen(surfaceItem,new Point(rectangle.Right,rectangle.Bottom));
					newBounds = RectangleF.FromLTRB(lt.X,lt.Y,rb.X,rb.Y);
					break;
				}
			}
			return newBounds;
		}

		private void UpdateEditorBounds()
		{
			Section section = Control.Parent as Section;
			// Zoom and scroll changes reposition the editor only while it is open and the control
			// still sits in a Section.
			if(!_isActive||section==null)
				return;
			if(_editor != null)
				_editor.Bounds = RecalculateBounds(_tci.Bounds, section);
		}

	    private void OnScroll(object sender, EventArgs e)
	    {
	        UpdateEditorBounds();
	    }

		private void OnAlignmentChanged(object sender, TextBoxExt.AlignmentChangedEventArgs e)
		{
			// Assigns only when the alignment differs, so an unchanged value is not written back
			// to the item.
			if(_tci != null && _tci.TextAlignment != e.Alignment)
				_tci.TextAlignment = e.Alignment;
		}

		private void OnEditorLostFocus(object sender, EventArgs e)
		{
			((ISupportsActivation) this).CloseDesigner();
		}

		private void OnTextChanged(object sender, EventArgs e)
		{
			// Keeps the item's RealText in step with every edit while open; the final value is
			// settled by the close path.
			if(_isActive)
				_tci.RealText = _editor.Text;
		}

		private void OnFontChanged(object sender, EventArgs e)
		{
			_tci.Font = _editor.Font;
		}

		private void OnZoomChanged(object sender, EventArgs e)
		{
			UpdateEditorBounds();
		}

		private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if(!_isActive)
				return;
			if(_tci==null||e.Component!=_tci.ReportItem)
				return;
			if(_editor==null)
				return;
			// A change that names no member ends editing with a save.
			if(e.Member == null)
			{
				((ISupportsActivation)this).CloseDesigner();
				return;
			}
			switch(e.Member.Name)
			{
				case "Bounds":
				case "Location":
				// Moving or resizing the control commits the edit and closes the editor instead of
				// repositioning it.
				case "Size":
					((ISupportsActivation) this).CloseDesigner();
					return;
				case "Text":
					// An outside change to Text becomes the new baseline, then falls through to be
					// copied into the editor like other members.
					_originalText = e.NewValue as string;
					break;
				case "Font":
					// The new value may arrive as a Font or as a FontWrapper, which is converted
					// by its explicit cast.
					_editor.Font = (e.NewValue as Font ?? (Font)(e.NewValue as FontWrapper));
					return;
			}
			// Any other member is copied by name. For example, a change to BackColor is applied
			// only if TypeDescriptor finds a BackColor property on the editor, and is ignored
			// otherwise.
			PropertyDescriptor prop = TypeDescriptor.GetProperties(_editor)[e.Member.Name];
			if(prop!=null)
						prop.SetValue(_editor,e.NewValue);
		}

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			if(_tci ==null || _tci.ReportItem == null || _selectionService == null)
				return;
			// Selecting any other item commits the edit and closes the editor.
			if (_selectionService.PrimarySelection != _tci.ReportItem)
				((ISupportsActivation) this).CloseDesigner();
		}

	}
}
