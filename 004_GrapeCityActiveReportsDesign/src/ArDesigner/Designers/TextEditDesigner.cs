/*
 * Provides in-place text editing for a report text control on the design surface. OpenDesigner
 * checks that the control is the primary selection, places a TextBoxExt over the control's
 * rectangle as a child of the DesignSurfaceView, and subscribes to selection, component-change,
 * zoom, scroll and editor events. While typing, each edit is pushed into the item's RealText, and
 * the text seen at open is kept in _originalText. CloseDesigner saves and CloseImmediate cancels;
 * both run CloseDesignSurface, which unhooks the handlers and disposes the editor, and then raise
 * Closing. Losing focus, moving the selection elsewhere, or changing the item's geometry closes
 * with save.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.ControlItems;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[System.CLSCompliant(false)]
  public class TextEditDesigner : ReportControlDesignerWithFont, ISupportsActivation
    {
        /// <summary>
        /// Both services come from the component's site in Initialize; either may be null, so
        /// subscribing and unsubscribing check them first.
        /// </summary>
        private System.ComponentModel.Design.ISelectionService _selectionService;
        private System.ComponentModel.Design.IComponentChangeService _changeService;
        /// <summary>
        /// Set on each open; its zoom and scroll events drive repositioning of the editor.
        /// </summary>
        private DesignSurfaceView _designSurfaceView;
        /// <summary>
        /// True only between a completed OpenDesigner and CloseDesignSurface; it makes a second
        /// open, and any close while inactive, return without doing anything.
        /// </summary>
        private bool _isActive;
        /// <summary>
        /// A new editor is built on each open and disposed on close, but the field is not cleared
        /// afterwards.
        /// </summary>
        private TextBoxExt _editor;
        /// <summary>
        /// Stays set after closing, which lets OnClosing report the item's ReportItem.
        /// </summary>
        private TextControlItem _tci;
        /// <summary>
        /// Text to store the initial text so that it can be reset if the changes are cancelled.
        /// </summary>
        private string _originalText;

		/// <summary>
		/// The component must be sited, since both services are fetched through component.Site.
		/// </summary>
		public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);
            _selectionService = component.Site.GetService(typeof(System.ComponentModel.Design.ISelectionService)) as System.ComponentModel.Design.ISelectionService;
            _changeService = component.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;
        }

        /// <summary>
        /// Closing first removes the subscriptions on the services and the surface before the base
        /// designer is disposed; it does nothing when no editor is open.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            CloseDesignSurface();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Event that fires when the selection changes on the design surface.
        /// </summary>
        public event System.EventHandler SelectionChanged;

		/// <summary>
		/// Event that is fired before the editor activates.
		/// </summary>
		public event System.EventHandler Opening;

        /// <summary>
        /// Event that is fired when the editing loses focus or something outside of the editor dictates that the editing mode needs
        /// to exit.
        /// </summary>
        public event System.EventHandler<EditModeExitEventArgs> Closing;

        /// <summary>
        /// Invokes the designer.
        /// </summary>
        /// <param name="parent">The parent of the control to be edited.</param>
        /// <param name="controlItem">The control to be edited.</param>
        void ISupportsActivation.OpenDesigner(System.Windows.Forms.Control parent, IControlItem controlItem)
        {
            // not us
            if (_selectionService.PrimarySelection != controlItem.ReportItem || _isActive)
                return;

            // Only a DesignSurfaceView parent is supported; returning here happens before anything
            // is subscribed or Opening is raised.
            _designSurfaceView = parent as DesignSurfaceView;
            // if we don't know how to edit on that surface, bail.
            if (null == _designSurfaceView)
                return;

            // The control's direct parent must be a Section, which RecalculateBounds needs to map
            // report coordinates onto the surface.
            var sec = Control.Parent as GrapeCity.ActiveReports.SectionReportModel.Section;
            if (null == sec)
                return;
			// Opening fires only after all the checks above pass, and before the editor exists.
			Opening?.Invoke(this, System.EventArgs.Empty);
            _tci = controlItem as TextControlItem;
            if (_selectionService != null)
            {
                _selectionService.SelectionChanged += OnSelectionChanged;
            }
            if (_changeService != null)
            {
                _changeService.ComponentChanged += OnComponentChanged;
            }

            // The editor copies the item's appearance, wrapping and text, and its bounds are
            // converted from report coordinates into surface coordinates.
            _editor = new TextBoxExt(_tci.ReportItem)
            {
                Bounds = RecalculateBounds(_tci.Bounds, sec),
                BackColor = _tci.BackColor,
                ForeColor = _tci.ForeColor,
                Font = _tci.Font,
                Text = _tci.Text,
                RightToLeft = _tci.RightToLeft,
                TextAlignment = _tci.TextAlignment,
                WordWrap = _tci.WordWrap
            };

            // NOTE: edit box is a child of design surface, not of the section
            // because scrolling the section chops off the control otherwise.
            _designSurfaceView.Controls.Add(_editor.Box);
            // Focus is given to the box so typing goes there; losing that focus later triggers a
            // save close through OnEditorLostFocus.
            _editor.Box.Show();
            _editor.Box.Focus();

            // respond to design surface changes as well so that the
            // box is laid out appropriately based upon the zoom, location, etc.
            _designSurfaceView.OnZoomChanged += OnZoomChanged;
            // Scrolling and zooming move the item on screen, so both recompute the editor's
            // bounds.
            _designSurfaceView.Scroll += OnScroll;

            // Each handler added here is removed again in CloseDesignSurface.
            _editor.FontChanged += OnFontChanged;
            _editor.AlignmentChanged += OnAlignmentChanged;
            _editor.LostFocus += OnEditorLostFocus;
            _editor.TextChanged += OnTextChanged;
            _editor.SelectionChanged += BoxOnSelectionChanged;

			// Raised once at open so listeners see the state of the new box.
			SelectionChanged?.Invoke(this, System.EventArgs.Empty);

            // Baseline text that both close paths write back into RealText.
            _originalText = _tci.Text;

            // Set last, so a return or failure earlier leaves the designer inactive.
            _isActive = true;
        }

		/// <summary>
		/// Forwards the box's own selection changes to this designer's SelectionChanged listeners.
		/// </summary>
		private void BoxOnSelectionChanged(object sender, System.EventArgs eventArgs)
		{
			SelectionChanged?.Invoke(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Save path: RealText, which OnTextChanged kept in step with each edit, is reset to the
		/// baseline, and the edited text is then assigned through Text; teardown runs before
		/// Closing is raised with Save.
		/// </summary>
		void ISupportsActivation.CloseDesigner()
        {
            if (_isActive)
            {
                _tci.RealText = _originalText;
                _tci.Text = _editor.Text;

                CloseDesignSurface();
                OnClosing(ExitType.Save);
            }
        }

        /// <summary>
        /// Cancel path: only RealText is reset to the baseline and Text is never assigned, so the
        /// edits are dropped.
        /// </summary>
        void ISupportsActivation.CloseImmediate()
        {
            if (_isActive)
            {
                _tci.RealText = _originalText;

                CloseDesignSurface();
                OnClosing(ExitType.Cancel);
            }
        }

        System.Boolean ISupportsActivation.IsActive
        {
            get { return _isActive; }
        }

        /// <summary>
        /// This will be set when a <strong>rich</strong> control opens a dialog activated from some type
        /// of property editing that steals focus which in turn causes the editor to close.
        /// </summary>
        bool ISupportsActivation.SuppressExit
        {
            // Passed through to the editor; before the first open there is no editor and the value
            // is ignored.
            set 
            { 
                if (_editor != null)
                    _editor.SuppressLostFocus = value;
            }
        }

        /// <summary>
        /// Closing carries the edited ReportItem and whether the exit saved or cancelled.
        /// </summary>
        private void OnClosing(ExitType type)
        {
            if (null != _tci)
			{
                Closing?.Invoke(this, new EditModeExitEventArgs(_tci.ReportItem, type));
			}
        }

		internal TextBoxExt Editor
		{
			get { return _editor; }
		}

		/// <summary>
		/// _isActive is cleared first, so a CloseDesigner or CloseImmediate reached during teardown
		/// returns at once.
		/// </summary>
		private void CloseDesignSurface()
        {
            if (_isActive)
            {
                _isActive = false;

                if (_selectionService != null)
                {
                    _selectionService.SelectionChanged -= OnSelectionChanged;
                }
                if (_changeService != null)
                {
                    _changeService.ComponentChanged -= OnComponentChanged;
                }

                _designSurfaceView.OnZoomChanged -= OnZoomChanged;
                _designSurfaceView.Scroll -= OnScroll;

                _editor.FontChanged -= OnFontChanged;
                _editor.AlignmentChanged -= OnAlignmentChanged;
                _editor.TextChanged -= OnTextChanged;
                _editor.LostFocus -= OnEditorLostFocus;
                _editor.SelectionChanged -= BoxOnSelectionChanged;

                // The box is removed from the surface only if its window handle was created.
                if (_editor.Box.IsHandleCreated)
                {
                    _designSurfaceView.Controls.Remove(_editor.Box);
                }

                _editor.Dispose();
            }
        }

        #region Events

        /// <summary>
        /// Finds the SectionSurface showing the given section, maps the rectangle into its local
        /// coordinates and then maps both corners onto the surface. For example, a local rectangle
        /// at X=10, Y=20 with size 100x20 maps corners (10,20) and (110,40), so zoom scales the
        /// size as well as the position. If no surface matches, RectangleF.Empty is returned.
        /// </summary>
        private System.Drawing.RectangleF RecalculateBounds(System.Drawing.RectangleF rectangle, GrapeCity.ActiveReports.SectionReportModel.Section section)
		{
            if (null == section)
            {
                return rectangle;
            }

            var newRect = System.Drawing.RectangleF.Empty;
            foreach (IDesignSurfaceItem item in _designSurfaceView.Items)
            {
                var sectionSurface = item as SectionSurface;

                if (null != sectionSurface && sectionSurface.Section == section)
                {
                    // coordinate within the section
                    var localCoord = sectionSurface.ReportToLocal(rectangle);

                    // design surface coordinate mapped from section coords
                    var tl = _designSurfaceView.LocalToScreen(item, localCoord.Location);
                    var br = _designSurfaceView.LocalToScreen(item, new System.Drawing.Point(localCoord.Right, localCoord.Bottom));

                    newRect = System.Drawing.RectangleF.FromLTRB(tl.X, tl.Y, br.X, br.Y);
                    break;
                }
            }

            return newRect;
        }

        /// <summary>
        /// Does nothing when inactive or when the control's parent is no longer a Section.
        /// </summary>
        private void UpdateEditorBounds()
        {
            var sec = Control.Parent as GrapeCity.ActiveReports.SectionReportModel.Section;
            if (_isActive)
            {
                if (null != sec)
                {
                    if (_editor != null)
                    {
                        _editor.Bounds = RecalculateBounds(_tci.Bounds, sec);
                    }
                }
            }
        }

        private void OnScroll(object sender, System.EventArgs e)
        {
            UpdateEditorBounds();
        }

        /// <summary>
        /// Alignment picked in the editor is written back to the item only when it differs from the
        /// current value.
        /// </summary>
        private void OnAlignmentChanged(object sender, TextBoxExt.AlignmentChangedEventArgs e)
        {
            if (null != _tci)
            {
                if (_tci.TextAlignment != e.Alignment)
                {
                    _tci.TextAlignment = e.Alignment;
                }
            }
        }

		private void OnEditorLostFocus(object sender, System.EventArgs e)
        {
            ((ISupportsActivation)this).CloseDesigner();
        }

		/// <summary>
		/// Keeps RealText in step with the box on each edit, which the close paths later reset.
		/// </summary>
		private void OnTextChanged(object sender, System.EventArgs e)
        {
            if (_isActive)
            {
                _tci.RealText = _editor.Text;
            }
        }

		/// <summary>
		/// Font changes made in the editor are written straight back to the item.
		/// </summary>
		private void OnFontChanged(object sender, System.EventArgs e)
        {
            _tci.Font = _editor.Font;
        }

		private void OnZoomChanged(object sender, System.EventArgs e)
        {
            UpdateEditorBounds();
        }

        /// <summary>
        /// Reacts only while active and only to changes on the edited item. A change with no
        /// Member, or one to Bounds, Location or Size, closes with save. A Text change resets the
        /// baseline and then continues to the reflection step. A Font value may arrive either as a
        /// Font or as a FontWrapper that is cast. Any other member is copied to the editor property
        /// of the same name, and it is ignored if the editor has no such property.
        /// </summary>
        private void OnComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs e)
        {
            if (_isActive)
            {
                if (null != _tci && e.Component == _tci.ReportItem)
                {
                    if (_editor != null)
                    {
                        if (e.Member == null)
                        {
                            ((ISupportsActivation)this).CloseDesigner();

                            // Since we're always changing stuff, at least the ones we care about, exit
                            // the edit mode.
                            return;
                        }

                        switch (e.Member.Name)
                        {
                            case "Bounds":
                            case "Location":
                            case "Size":
                                ((ISupportsActivation)this).CloseDesigner();
                                return;

                            case "Text":
                                _originalText = e.NewValue as System.String;
                                break;

                            case "Font":
                                _editor.Font = e.NewValue as GrapeCity.ActiveReports.Document.Drawing.Font
                                               ?? (GrapeCity.ActiveReports.Document.Drawing.Font)(e.NewValue as FontWrapper);
                                return;
                        }

                        // time for reflection to do a lot of our work
                        // set an _equivalent_ property here.
                        var pd = System.ComponentModel.TypeDescriptor.GetProperties(_editor)[e.Member.Name];
                        if (pd != null)
                        {
                            pd.SetValue(_editor, e.NewValue);
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Saves and closes when the primary selection moves off the edited item.
		/// </summary>
		private void OnSelectionChanged(object sender, System.EventArgs e)
        {
            if (null != _tci && null != _tci.ReportItem && null != _selectionService)
            {
                if (_selectionService.PrimarySelection != _tci.ReportItem)
                {
                    ((ISupportsActivation)this).CloseDesigner();
                }
            }
        }
		#endregion
	}

}
