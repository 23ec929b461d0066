namespace GrapeCity.ActiveReports.SectionReportModel
{
    #region Namespace imports
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Xml;
    using System.Drawing;
    using MivoVia;
    using GrapeCity.ActiveReports.Internal;
    using GrapeCity.ActiveReports.AR.TypeConverters;
    using GrapeCity.ActiveReports.Controls.Design;
    using GrapeCity.ActiveReports.Core.Document;
    using GrapeCity.ActiveReports.Document;
    using GrapeCity.ActiveReports.Document.Section;
    using Configuration;
    #endregion

    #region CodeDomSerializer class
    [DesignerSerializer("GrapeCity.ActiveReports.Serializer.ControlCodeDomSerializer, SOLDENIX.ActiveReports.Serializer, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
    #endregion
    #region ARControlDesigner class
    [Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportControlDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
    #endregion
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DescriptionKey("Desc_ARControl")]
    [ToolboxItem(false)]
    [ToolboxItemFilter("GrapeCity.ActiveReports.SectionReportModel.ARControl", ToolboxItemFilterType.Require)]
    #region ARControl declaration
    public class ARControl : IComponent, IDisposable, IPersistControl, IRenderableControl
    #endregion
    {
        #region Class data members
        #region Internal member variables
        internal ControlCollection m_parentControls;
        internal object m_theReport;
        internal string m_dataField;
        //used for sizing, use a naming convention to avoid conflicts with dependent packages 
        //e.g. forms
		internal PointF m_location;	// NOTE: Always in inches, converted by designer service
        internal SizeF m_size;
        internal bool m_bBelowSectionHeight;

        #endregion

        #region Protected member variables
        #endregion

        #region Private member variables
        private Border _border;
        private string m_name = string.Empty;
        #endregion
        #endregion
        #region ARControl constructors
        public ARControl()
        {}
        /// <summary>
        /// Constructs a new <see cref="ARControl"/> with the specified size.
        /// </summary>
        /// <param name="size">The size of the new <see cref="ARControl"/> in inches.</param>
        protected ARControl(SizeF size)
        {
			m_size = size;
		}
		#endregion

        #region IDisposable and IComponent
        #region Constants
        #region private declarations
        private ISite site;
        #endregion
        #region public static declarations
        protected internal static readonly RectangleF BOUNDSCONSTRAINTS = RectangleF.FromLTRB(-10000f, -10000f, 10000f, 10000f);
        #endregion
        #region protected internal declarations
        //For E.CrossSectionLine UOM = Document Size Points
        internal const float PADDING = (float)1 / 72;
        /// <summary>
        /// The multiplier amount required to resize the width of the control to accommodate for borders.
        /// </summary>
        protected internal float xMultiplier;
        /// <summary>
        /// The multiplier amount required to resize the height of the control to accommodate for borders.
        /// </summary>
        protected internal float yMultiplier;
        #endregion
        internal const float INCHTOPOINT = 72f;
        #endregion

        #region Members
        private bool _isDisposed;
        private EventHandler _disposed;
        #endregion

        #region Methods

        /// <summary>
        /// Free the resources used by this <see cref="ARControl"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // No finalizer is declared in this class, but suppressing finalization here means a
            // subclass that adds one will not run it after explicit disposal.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Free the resources used by this <see cref="ARControl"/>.
        /// </summary>
        /// <param name="bdisposing"></param>
        protected virtual void Dispose(bool bdisposing)
        {
            // The Disposed event is raised at most once, and only on explicit disposal (bdisposing
            // true). A later call just sets the flag again.
            if (!_isDisposed)
            {
                if (bdisposing)
                {
                    if (_disposed != null)
                    {
                        _disposed(this, EventArgs.Empty);
                    }
                }
            }
            _isDisposed = true;
        }

        /// <summary>
        /// Gets device information.
        /// </summary>
        internal Core.Document.DeviceInfo DeviceInfo => ((SectionReport)m_theReport)?.DeviceInfo ?? Core.Document.DeviceInfo.Default;

        /// <summary>
        /// Gets text layout service.
        /// </summary>
        internal ITextLayoutService TextLayout => ((SectionReport)m_theReport)?.TextLayout
            ?? new Core.Document.Drawing.Gc.GcTextLayoutService(new Core.Document.Drawing.Gc.GcDocumentFontsFactory(() => GlobalFonts.Fonts),
                new Core.Document.Drawing.Gc.GcTextLayoutService.TextSettings()
                {
                    LineBreaking = GrapeCity.ActiveReports.Configuration.SettingsExtensions.LineBreaking
                });

        /// <summary>
        /// Gets image conversion service.
        /// </summary>
        internal IImageConverterService ImageConverterService => ((SectionReport)m_theReport)?.ImageConverterService
            ?? new Core.Document.Drawing.Gc.GcImageConverterService(new FontResolver.CustomDocumentFontsFactory(() => GlobalFonts.Fonts));

        /// <summary>
        /// Gets compatibility mode of control.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Document.CompatibilityModes CompatibilityMode => ((SectionReport)m_theReport)?.CompatibilityMode ?? Document.CompatibilityModes.CrossPlatform;

        /// <summary>
        /// Resets styles;
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void RefreshStyles()
        {
        }

        /// <summary>
        /// Compensates size changes for border.
        /// </summary>
        /// <param name="xMultiplier">Border width.</param>
        /// <param name="yMultiplier">Border height.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void CompensateForBorder(out float xMultiplier, out float yMultiplier)
        {
            ((IRenderableControl)this).CompensateForBorder();

            // The interface call above recalculates the fields first, so the out values always
            // reflect the current border styles and never stale values.
            xMultiplier = this.xMultiplier;
            yMultiplier = this.yMultiplier;
        }

        /// <summary>
        /// IComponent Site property.
        /// </summary>
        ISite IComponent.Site
        {
            get { return site; }
            // Attaching to a site whose designer host is found also re-points m_theReport at the
            // host's root component. Setting the site to null leaves m_theReport unchanged.
            set
            {
                site = value;
                if (site != null)
                {
                    var host = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                    if (host != null)
                    {
                        m_theReport = host.RootComponent;
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when the component is disposed by a call to the Dispose method.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler Disposed
        {
            // This is a lock-free add. It retries the CompareExchange until no other thread has
            // replaced the delegate between the read and the swap.
            add
            {
                EventHandler d1;
                EventHandler d2 = _disposed;
                do
                {
                    d1 = d2;
                    d2 = Interlocked.CompareExchange(ref _disposed, d1 + value, d1);
                } while (d2 != d1);
            }
            // The remove uses the same retry loop as add, so concurrent subscribe and unsubscribe
            // calls cannot lose a handler.
            remove
            {
                EventHandler d1;
                EventHandler d2 = _disposed;
                do
                {
                    d1 = d2;
                    d2 = Interlocked.CompareExchange(ref _disposed, (EventHandler) System.Delegate.Remove(d1, value), d1);
                } while (d2 != d1);
            }
        }

        /// <summary>
        /// Gets parent control of this control.
        /// </summary>
        [Browsable(false)]
        public object Parent
        {
            get
            {
                return _parent;
            }
            internal set
            {
                _parent = value;
            }
        }
        private object _parent;
        #endregion
 
        #endregion

        #region Control name helper methods

        #region Check for valid control names
        // Checks whether the given name is a valid control name
        internal static bool IsNameValid(string name)
        {
            // Null and empty are rejected before the identifier check runs.
            bool isOk = !String.IsNullOrEmpty(name);
            if (!isOk)
                return isOk;
            return IdentifierValidator.IsValidLanguageIndependentIdentifier(name);
        }
        #endregion

        #region Generate unique names for controls
        // Generates a unique prefixing the base prefix with a GUID
        internal static string GetUniqueName(string prefix)
        {
            if (prefix == null)
                prefix = String.Empty;
            // The "N" format gives 32 hex digits with no dashes, so the result stays a valid
            // identifier when the prefix is one. A null prefix yields the bare digits.
            return prefix + Guid.NewGuid().ToString("N");
        }
        #endregion

        #region Generate incremented names for controls
        // Generates a unique, incremented name by combining the given name
        // with an incremented number (i.e. setting the base name as 'Field'
        // and one item exists in the item list (with an id of 'Field1') will
        // generate a unique name of 'Field2'
        internal static string IncrementallyNameItem(
            string nameBase,
            ArrayList namesList )
        {
            // A null base gives an empty string, and a null list returns the base with no number
            // appended.
            if (nameBase == null)
                return String.Empty;
            if (namesList == null)
                return nameBase;
            string generatedName;
            // Numbering starts at 1 and stops at the first free suffix, filling gaps. With base
            // "Field" and list {"Field1","Field3"}, the result is "Field2".
            int count = 1;
            // Get the next field name
            do
            {
                generatedName = nameBase + count;
                ++count;
            } while( namesList.Contains( generatedName ) );
            return generatedName;
        }
        #endregion

        #region Parse names of controls
        // Replaces the first character if it is not a valid start character such as '_'
        // Replaces any unexpected characters
        internal static string ParseAndCorrectName(string name)
        {
            // Prevents null reference exceptions when regex gets a null value
            if (name == null)
                return String.Empty;
            // Replaces the first character if its not a valid start character
            name = System.Text.RegularExpressions.Regex.Replace(name, @"\A[^\p{L}a-zA-Z_]", "_");
            // Replace any invalid tokens
            return System.Text.RegularExpressions.Regex.Replace(name, @"[^\p{L}a-zA-Z\d_]", "_");
        }
        #endregion

        #endregion

        /// <summary>
        /// Gets or sets the name of the control.
        /// </summary>
        [ParenthesizePropertyName(true)]
		[DescriptionKey("Desc_ARControl_Name")]
		[Category("Design")]
		[Browsable(false)]
        public string Name
        {
            get
            {
				// When the control is sited, the site name wins and is copied back into m_name, so
				// reading Name also resynchronises the field.
				string ret = m_name;
				if( site != null )
					m_name = ret = site.Name;
                return ret;
            }
            set
            {
                // Assigning the current name again skips every validation step below, including
                // the report-level checks.
                if (m_name != value)
                {
                    // Do not allow null names
                    if (String.IsNullOrEmpty(value))
                    {
                        throw new ReportException(Resources.ControlMustHaveAName)
                        {
                            ErrorCode = ReportProcessingError.InvalidReport
                        };
                    }

                    // Do not allow invalid names
                    if (!IsNameValid(value))
                    {
                        throw new ReportException(Resources.ControlsException2)
                        {
                            ErrorCode = ReportProcessingError.InvalidReport
                        };
                    }

                    //do not allow sub report names in the main report.
                    if (m_theReport != null && m_theReport is SectionReport && site == null && !((SectionReport) m_theReport).ValidateControlName(value))
                    {
                        throw new ReportException(string.Format(Resources.ControlException1, value)) 
                        {
                            ErrorCode = ReportProcessingError.InvalidReport
                        };
                    }

                    // do not allow a sub report name that already exists in the main report.
                    if (m_theReport != null && m_theReport is SectionReport && !((SectionReport)m_theReport).ValidateSiteName(this, value))
                    {
                        throw new ReportException(string.Format(Resources.ControlsException4, value)) 
                        {
                            ErrorCode = ReportProcessingError.InvalidReport
                        };
                    }

                    // The name is stored only after all four checks pass. A rejected name throws a
                    // ReportException and leaves the old name in place.
                    m_name = value;

                    //Keep the component site and m_name in sync
                    if (site != null && site.Name != m_name)
                    {
                        site.Name = m_name;
                    }

                }
           }
        }
        #region Browsable Properties
        /// <summary>
        /// Gets or sets a value indicating whether the control is visible.
        /// </summary>
        [DefaultValue(true)]
        [DescriptionKey("Desc_ARControl_Visible")]
        [Category("Behavior")]
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }
        private bool _visible = true;

        /// <summary>
        /// Gets or sets the bounds of the control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [TypeConverter(typeof(RectangleFTypeConverter))]
        public RectangleF Bounds
        {
            get { return new RectangleF(Location, Size); }
            set
            {
                Location = value.Location;
                Size = value.Size;
            }
        }

        /// <summary>
        /// Gets or sets the location of the control in the parent <see cref="ARControl"/> object.
        /// X and Y coordinates in inches.
        /// </summary>
        [TypeConverter(typeof(PointFConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DescriptionKey("Desc_ARControl_Location")]
		[Category("Layout")]
        public virtual PointF Location
        {
            get { return m_location; }
            set
            {
                // This check only applies when we're not running a report
                if( !SectionReport.IsRunning(m_theReport as SectionReport) && value.Y < ARControl.BOUNDSCONSTRAINTS.Top || value.Y > ARControl.BOUNDSCONSTRAINTS.Bottom )
                { 
                    // Operator precedence means this test reads as (not running AND Y below Top)
                    // OR Y above Bottom. So the upper limit of 10000 inches is enforced even while
                    // a report runs, and the lower limit of -10000 is enforced only at design
                    // time.
                    throw new System.ArgumentOutOfRangeException( "Location.Y", string.Format(Resources.ControlBoundsException, "Location.Y", ARControl.BOUNDSCONSTRAINTS.Top, ARControl.BOUNDSCONSTRAINTS.Bottom) );
                }
                if( !SectionReport.IsRunning(m_theReport as SectionReport) && value.X < ARControl.BOUNDSCONSTRAINTS.Left || value.X > ARControl.BOUNDSCONSTRAINTS.Right )
                {
                    // This has the same precedence as the Y test. X above 10000 always throws, and
                    // X below -10000 throws only when no report is running.
                    throw new System.ArgumentOutOfRangeException( "Location.X", string.Format(Resources.ControlBoundsException, "Location.X", ARControl.BOUNDSCONSTRAINTS.Left, ARControl.BOUNDSCONSTRAINTS.Right) );
                }

                // The change notification fires only for a real change, so setting the same
                // location again causes no callback.
                if (m_location != value)
                {
                    m_location = value;
                    LocationChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the control.
        /// Width and Height are in inches.
        /// </summary>
        [TypeConverter(typeof(AR.TypeConverters.SizeFConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DescriptionKey("Desc_ARControl_Size")]
		[Category("Layout")]
        public virtual SizeF Size
        {
            get { return m_size; }
            set
            {
                // The Width and Height should never be negative
                var s = value;

                if( s.Width < (float)0)
                { 
                    s.Width = (float)0;
                }

                if( s.Height < (float)0 )
                {
                    s.Height = (float)0;
                }

                // This check only applies when we're not running a report
                if (!SectionReport.IsRunning(m_theReport as SectionReport))
                {
                    // The limit check reads the raw value, not the clamped copy s, so only widths
                    // above 20000 (the constraint rectangle spans -10000 to 10000) are rejected.
                    // Negative widths never throw here because they have already been clamped to
                    // zero in s.
                    if( value.Width > ARControl.BOUNDSCONSTRAINTS.Width )
                    {
                        throw new System.ArgumentOutOfRangeException( "Size.Width", string.Format(Resources.ControlBoundsException, "Size.Width", 0, ARControl.BOUNDSCONSTRAINTS.Width) );
                    }
                    if( value.Height > ARControl.BOUNDSCONSTRAINTS.Height )
                    {
                        throw new System.ArgumentOutOfRangeException( "Size.Height", string.Format(Resources.ControlBoundsException, "Size.Height", 0, ARControl.BOUNDSCONSTRAINTS.Height) );
                    }
                }

                // Negative sizes are stored as zero. A request of (-1, 2) is stored as (0, 2), and
                // SizeChanged fires only when the clamped result differs from the current size.
                if (m_size != s)
                {
                    m_size = s;
                    SizeChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the position of the left edge of the control relative to the left edge of its container.
        /// </summary>
        [Browsable(false)]
        [DescriptionKey("Desc_ARControl_Left")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Localizable(true)]
        [Category("Layout")]
        public float Left
        {
            get { return Location.X; }
            // The X setter builds the new point from the stored field, while the Top setter uses
            // the virtual Location getter. An override of Location that returns something other
            // than m_location makes these two paths behave differently.
            set { Location = new PointF(value, m_location.Y); }
        }

        /// <summary>
        /// Gets or sets the position of the top edge of the control relative to the top edge of its container.
        /// </summary>
        [Browsable(false)]
        [DescriptionKey("Desc_ARControl_Top")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Localizable(true)]
        [Category("Layout")]
        public float Top
        {
            get { return Location.Y; }
            set { Location = new PointF(Location.X, value); }
        }

        /// <summary>
        /// Gets or sets the width of the control in inches.
        /// </summary>
        [Browsable(false)]
        [DescriptionKey("Desc_ARControl_Width")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Localizable(true)]
        [Category("Layout")]
        public float Width
        {
            get { return Size.Width; }
            set { Size = new SizeF(value, Size.Height); }
        }

        /// <summary>
        /// Gets or sets the height of the control in inches.
        /// </summary>
        [Browsable(false)]
        [DescriptionKey("Desc_ARControl_Height")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Localizable(true)]
        [Category("Layout")]
        public float Height
        {
            get { return m_size.Height; }
            set { Size = new SizeF(Size.Width, value); }
        }

        /// <summary>
        /// The data binding for this control - can be the name of a datafield, or an expression.
        /// </summary>
        [TypeConverter(typeof(ReportFieldNameConverter))]
        [DefaultValue(null)]
		[DescriptionKey("Desc_ARControl_DataField")]
		[Category("Data")]
        public virtual string DataField
        {
            get
            {
                return m_dataField;
            }
            set
            {
                m_dataField = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the control has a border.
        /// </summary>
        [DescriptionKey("Desc_ARControl_Border")]
        [Category("Appearance")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual Border Border
        {
            // The border is created lazily. Rendering and XML writing read _border directly, so a
            // control whose Border getter was never touched has no border to draw or save.
            get { return _border ?? (_border = new Border()); }
        }

        /// <summary>
        ///  Connects a name with control instance.
        /// </summary>
        [TypeConverter(typeof(StringConverter))]
        [DefaultValue(null)]
		[DescriptionKey("Desc_ARControl_Tag")]
		[Category("Data")]
        public object Tag
        {
            get { return m_tag; }
            set { m_tag = value; }
        }
        private object m_tag;

        #endregion

        internal RectangleF SpanRect { get; set; }

        // Calculates the size multipliers needed to fit the border lines
        void IRenderableControl.CompensateForBorder()
        {
            float BorderAddition(BorderLineStyle style)
            {
                switch (style)
                {
                    case BorderLineStyle.Solid:
                    case BorderLineStyle.Dash:
                    case BorderLineStyle.Dot:
                    case BorderLineStyle.DashDot:
                    case BorderLineStyle.DashDotDot:
                    case BorderLineStyle.Double:
                        return 0.25f;
                    case BorderLineStyle.ThickSolid:
                    case BorderLineStyle.ThickDash:
                    case BorderLineStyle.ThickDot:
                    case BorderLineStyle.ThickDashDot:
                    case BorderLineStyle.ThickDashDotDot:
                    case BorderLineStyle.ThickDouble:
                        return 0.5f;
                    case BorderLineStyle.ExtraThickSolid:
                        return 0.75f;
                    default:
                        return 0f;
                }
            }

            // Each side adds a fraction based on its line style: 0.25 for normal, 0.5 for thick,
            // 0.75 for extra-thick, and 0 for none or any unlisted style. For example, a Solid
            // left side and a ThickSolid right side give xMultiplier = 1 + 0.25 + 0.5 = 1.75.
            xMultiplier = 1f + BorderAddition(Border.LeftStyle) + BorderAddition(Border.RightStyle);
            yMultiplier = 1f + BorderAddition(Border.TopStyle) + BorderAddition(Border.BottomStyle);
        }

        internal void SetStyleSheet(StyleSheet styleSheet)
        {
            ((IRenderableControl)this).SetStyleSheet(styleSheet);
        }

        void IRenderableControl.SetStyleSheet(StyleSheet styleSheet)
        {
        }

        void IRenderableControl.NewIdentity(int cookie)
        {
        }

        void IRenderableControl.DisposeIdentity(int cookie)
        {
        }

        #region ARControl Public methods

        #region Control Location and Bounds helper methods

        /// <summary>
        /// Retrieves the bounds of the control.
        /// </summary>
        /// <returns>A <see cref="RectangleF"/> containing the bounds of the control in inches.</returns>
        public RectangleF GetBounds()
        {
            return new RectangleF(m_location, m_size);
        }

        /// <summary>
        /// Sets the bounds for the control.
        /// </summary>
        /// <param name="bounds"> A <see cref="RectangleF"/> that shares the bounds of the control in inches.</param>
        public void SetBounds(RectangleF bounds)
        {
            this.Location = bounds.Location;
            this.Size = bounds.Size;
        }
        #endregion

        #endregion

        #region Render methods
        #region InCanvas methods
        // returns true if this control supports flexible size calculation
        internal bool SupportsFlexSize()
        {
            return ((IRenderableControl)this).SupportsFlexSize();
        }
        //returns true if this control supports flexible size calculation
        bool IRenderableControl.SupportsFlexSize()
        {
            return false;
        }

        // returns true if size was changed depending on the need to compensate for border
        internal bool FlexSize(ref SizeF size)
        {
            //check for border
            ((IRenderableControl)this).CompensateForBorder();
            return ((IRenderableControl)this).FlexSize(ref size);
    }

        //returns true if size was changed depending on the need to compensate for border
        bool IRenderableControl.FlexSize( ref SizeF size )
        {
            return false;
}

        // Divides the control in two according to the available size
        // remaining through 'pos' Returns first part
        internal bool CalcCut(ref float pos)
        {
            //check for border
            ((IRenderableControl)this).CompensateForBorder();
            return ((IRenderableControl)this).CalcCut(ref pos);
        }

        //Divides the control in two according to the available size remaining through 'pos'. pos holds first part size
        bool IRenderableControl.CalcCut(ref float pos)
        {
            return false;
        }

        // Returns true if this control can be cut in 'pos' position (control won't be cut if instead this method returns false)
        internal bool CanCut( float pos )
        {
            return ((IRenderableControl)this).CanCut(pos);
        }

        //Returns true if this control can be cut in 'pos' position (control won't be cut if instead this method returns false)
        bool IRenderableControl.CanCut(float pos)
        {
            return false;
        }

        #endregion
        /// <summary>
        /// Renders the control to the specified page.
        /// </summary>
        /// <param name="page">Page to which to render.</param>
        /// <param name="pageOffset">Offset of the control.</param>
        /// <param name="startPos">Start position</param>
        /// <param name="endPos">End position</param>
        /// <param name="info">Device information</param>
        /// <param name="textLayout">If present it is used to measure texts.</param>
        /// <param name="imageConverterService">If present it is used to convert images.</param>
        /// <param name="gcGraphicsCache">GDI+ graphics resources cache.</param>
        internal void Render(Core.Document.Page page, PointF pageOffset, float startPos, float endPos, Core.Document.DeviceInfo info, ITextLayoutService textLayout, IImageConverterService imageConverterService, GraphicsCache gcGraphicsCache = null)
        {
            // draw only visible controls
            if (_visible)
            {
                // Control info is opened only for visible controls and must be paired with
                // ControlInfoEnd below. An exception from the drawing in between leaves the pair
                // unbalanced.
                page.ControlInfoBegin(ControlType, Name, GetControlBounds(pageOffset, startPos, endPos));

                //check for border
                ((IRenderableControl)this).CompensateForBorder();

                var canvas = new DrawCanvas(info, textLayout, imageConverterService, page);

                //draw internals of control
                if (this is IControlRenderer renderable)
                    renderable.Render(canvas, pageOffset, startPos, endPos, gcGraphicsCache);
                else
                    ((IRenderableControl)this).Render(canvas, pageOffset, startPos, endPos);

                if (IsBorderRequired())
                {
                    // A clone of the border is handed to the canvas, so later edits to this
                    // control's border do not affect what was queued for the page. The border is
                    // drawn after the contents, so it sits on top of them.
                    canvas.DrawBorder(_border.Clone(), pageOffset.X + m_location.X, pageOffset.Y + m_location.Y, m_size.Width,
                        m_size.Height);
                }

                page.ControlInfoEnd();
            }
        }

        /// <summary>
        /// Replaces all CR/LFs with just LFs.  Only allocates a new string if inputString contains CRs.
        /// </summary>
        /// <param name="inputString">String that may contain CRs and LFs.</param>
        /// <returns>New string with all CRs removed, or inputString if inputString contained no CRs.</returns>
        protected static string NormalizeLineFeeds(string inputString)
        {
            // Strings without any CR or LF are returned as the same instance with no allocation.
            // Null and empty strings are returned unchanged.
            if (string.IsNullOrEmpty(inputString) || inputString.IndexOfAny(new []{'\n', '\r'}) < 0)
            {
                return inputString;
            }

            // CRLF must be collapsed before lone CRs are replaced. Doing it in the other order
            // would turn each CRLF into two LFs.
            return inputString.Replace("\r\n", "\n").Replace("\r", "\n");
        }

        /// <summary>
        /// Gets the type of control.
        /// </summary>
        protected virtual ControlType ControlType
        {
            get { return ControlType.Others; }
        }

        /// <summary>
        /// Gets control bounds.
        /// </summary>
        /// <param name="pageOffset">Page offset.</param>
        /// <param name="startPos">Page start position.</param>
        /// <param name="endPos">Page end position.</param>
        /// <returns>Control bounds.</returns>
        protected virtual RectangleF GetControlBounds(PointF pageOffset, float startPos, float endPos)
        {
            var bounds = new RectangleF(Location, Size);
            // The bounds are in inches and only shifted by the page offset. startPos and endPos
            // are ignored in this base version.
            bounds.Offset(pageOffset);
            return bounds;
        }

        /// <summary>
        /// Determines whether border rendering is required.
        /// </summary>
        /// <returns>True if border should be drawn, otherwise false.</returns>
        private bool IsBorderRequired()
        {
            // Subreports, cross-section controls, page breaks, lines and input fields never get
            // the generic border, even when one is set.
            return _border != null &&
                !(this is SubReport) && !_border.IsEmpty() &&
                !(this is CrossSectionControl) && !(this is PageBreak) && !(this is Line) &&
                !(this is InputField);
        }

        void IRenderableControl.Render( DrawCanvas page, PointF pageOffset, float startPos, float endPos )
        {
            ((IRenderableControl)this).CompensateForBorder();
        }
        #endregion

        #region Binary module methods - Control load and save
        #region Control Stream Save methods
        void IRenderableControl.QuickSave(BinaryWriter binWriter)
        {
            QuickSave(binWriter);
        }

		protected virtual void WriteBounds( System.IO.BinaryWriter binWriter )
		{
			binWriter.Write(m_location.X);
			binWriter.Write(m_location.Y);
			binWriter.Write(m_size.Width);
			binWriter.Write(m_size.Height);
		}
		
        /// <summary>
        /// Saves the control to the specified stream in binary format.
        /// </summary>
        /// <param name="binWriter">Stream writer.</param>
        protected virtual void QuickSave(BinaryWriter binWriter)
        {
			// Do the WriteBounds   
            WriteBounds( binWriter );

			binWriter.Write(Visible);
			if(Tag == null)
			{
				// A null Tag is written as an empty string, so after a reload Tag is "" rather
				// than null.
				binWriter.Write("");
			}
			else
			{
				binWriter.Write(Tag.ToString());
			}
			// save/load border
			byte flag = 0;
			if (Border.LeftStyle != BorderLineStyle.None)
				flag |= 1;
			if (Border.RightStyle != BorderLineStyle.None)
				flag |= 2;
			if (Border.TopStyle != BorderLineStyle.None)
				flag |= 4;
			if (Border.BottomStyle != BorderLineStyle.None)
				flag |= 8;
			// When no side has a style, only the zero flag byte is written, so colours of unstyled
			// sides are not persisted.
			if (flag == 0)
			{
				binWriter.Write((byte)0);
				return;
			}
			binWriter.Write(flag);

            if ((flag & 1) != 0)
            {
                binWriter.Write((byte) Border.LeftStyle);
                binWriter.Write(Border.LeftColor.ToArgb());
            }
            if ((flag & 2) != 0)
            {
                binWriter.Write((byte) Border.RightStyle);
                binWriter.Write(Border.RightColor.ToArgb());
            }
            if ((flag & 4) != 0)
            {
                binWriter.Write((byte) Border.TopStyle);
                binWriter.Write(Border.TopColor.ToArgb());
            }
            if ((flag & 8) != 0)
            {
                binWriter.Write((byte) Border.BottomStyle);
                binWriter.Write(Border.BottomColor.ToArgb());
            }
        }

        #endregion

        #region Control Stream Load methods

        void IRenderableControl.QuickLoad(BinaryReader binReader)
        {
            QuickLoad(binReader);
        }

        protected virtual void ReadBounds( System.IO.BinaryReader binReader )
        {
			m_location.X = binReader.ReadSingle();
			m_location.Y = binReader.ReadSingle();
			m_size.Width = binReader.ReadSingle();
			m_size.Height = binReader.ReadSingle();
		}
        /// <summary>
        /// Loads the control from the specified stream in binary format.
        /// </summary>
        /// <param name="binReader">Stream reader.</param>
        protected virtual void QuickLoad(BinaryReader binReader)
        {
			// Do the read bounds
            ReadBounds( binReader );

			// The reads follow the same order as QuickSave, and ReadBounds writes the fields
			// directly, so no bounds checks or change notifications run during the load.
			Visible = binReader.ReadBoolean();
			Tag = binReader.ReadString();
			// save/load border
			byte flag = 0;
			flag = binReader.ReadByte();
			// A zero flag resets all four styles to None, but the side colours keep whatever
			// values they had before.
			if(flag == 0)
			{
                Border.LeftStyle = BorderLineStyle.None;
                Border.RightStyle = BorderLineStyle.None;
                Border.TopStyle = BorderLineStyle.None;
                Border.BottomStyle = BorderLineStyle.None;
                return;
			}
			if ((flag & 1) != 0)
			{
				Border.LeftStyle	= (BorderLineStyle) binReader.ReadByte();
                Border.LeftColor = ReadColor(binReader);
			}
			if( (flag & 2) != 0 )
			{
                Border.RightStyle = (BorderLineStyle) binReader.ReadByte();
				Border.RightColor = ReadColor(binReader);
			}
			if( (flag & 4) != 0 )
			{
                Border.TopStyle = (BorderLineStyle) binReader.ReadByte();
				Border.TopColor = ReadColor(binReader);
			}
			if( (flag & 8) != 0 )
			{
				Border.BottomStyle = ( BorderLineStyle ) binReader.ReadByte();
				Border.BottomColor = ReadColor(binReader);
			}
        }
        #endregion
        #endregion

		#region Late Bound data feature

        #region Late Binding

		void IRenderableControl.SetDefaultBoundValue( object val )
		{
		}
		//set the control's secondary data source value
		//implementation should be in every class which has secondary data source
		void IRenderableControl.SetSecondaryBoundValue( object val )
		{
		}
		#endregion
		#endregion

		#region XML Load and Save methods
        #region XML Save methods

        #region protected methods

        protected virtual void WriteBounds( XmlElement controlNode )
        {
            var newNode = controlNode.OwnerDocument.CreateAttribute("Left");
            // XML bounds are stored in twips, which are 1/20 of a point: inches × 72 × 20 = inches
            // × 1440. For example, a left of 0.5 inch is written as "720". The invariant culture
            // keeps '.' as the decimal separator.
            newNode.Value = (Location.X * (ARControl.INCHTOPOINT * 20)).ToString(System.Globalization.CultureInfo.InvariantCulture);
            controlNode.Attributes.Append(newNode);

            newNode = controlNode.OwnerDocument.CreateAttribute("Top");
            newNode.Value = (Location.Y * (ARControl.INCHTOPOINT * 20)).ToString(System.Globalization.CultureInfo.InvariantCulture);
            controlNode.Attributes.Append(newNode);

            newNode = controlNode.OwnerDocument.CreateAttribute("Width");
            newNode.Value = (Size.Width * (ARControl.INCHTOPOINT * 20)).ToString(System.Globalization.CultureInfo.InvariantCulture);
            controlNode.Attributes.Append(newNode);

            newNode = controlNode.OwnerDocument.CreateAttribute("Height");
            newNode.Value = (Size.Height * (ARControl.INCHTOPOINT * 20)).ToString(System.Globalization.CultureInfo.InvariantCulture);
            controlNode.Attributes.Append(newNode);

        }

        #endregion
        #endregion

        #region XML Load methods

        #region protected methods

        protected virtual bool ReadBounds( XmlNode controlNode )
        {
            var namedItem = controlNode.Attributes.GetNamedItem("Left");
            if (namedItem == null)
            {
                return false;
            }
            // Values are parsed with the invariant culture and divided by 1440 to get inches, so
            // "1440" reads as 1 inch. A missing attribute stops reading early and leaves the
            // fields that were already parsed changed.
            m_location.X= float.Parse(namedItem.Value, System.Globalization.CultureInfo.InvariantCulture) / (ARControl.INCHTOPOINT * 20);

            namedItem = controlNode.Attributes.GetNamedItem("Top");
            if (namedItem == null)
            {
                return false;
            }
            m_location.Y = float.Parse(namedItem.Value, System.Globalization.CultureInfo.InvariantCulture) / (ARControl.INCHTOPOINT * 20);

            namedItem = controlNode.Attributes.GetNamedItem("Width");
            if (namedItem == null)
            {
                return false;
            }
            m_size.Width = float.Parse(namedItem.Value, System.Globalization.CultureInfo.InvariantCulture) / (ARControl.INCHTOPOINT * 20);

            namedItem = controlNode.Attributes.GetNamedItem("Height");
            if (namedItem == null)
            {
                return false;
            }
            m_size.Height = float.Parse(namedItem.Value, System.Globalization.CultureInfo.InvariantCulture) / (ARControl.INCHTOPOINT * 20);

            return true;

        }
        #endregion
        #region XML node notifications for other components
        protected void RaiseOnComponentChanging()
        {
            IComponentChangeService changeService = null;
            if (((IComponent)this).Site != null)
            {
                changeService =
                    ((IComponent)this).Site.GetService(typeof(IComponentChangeService))
                            as IComponentChangeService;
            }
            if (changeService != null)
            {
                changeService.OnComponentChanging(this, null);
            }
        }
        protected void RaiseOnComponentChanged()
        {
            IComponentChangeService changeService = null;
            if (((IComponent)this).Site != null)
            {
                changeService =
                    ((IComponent)this).Site.GetService(
                                       typeof(IComponentChangeService)) as IComponentChangeService;
            }
            if (changeService != null)
            {
                changeService.OnComponentChanged(
                                    this, null, null, null);
            }
        }
        #endregion
        #endregion
        protected virtual bool WriteXml(XmlElement controlNode)
        {
            // Border attributes are written only for sides whose style is not None, and they are
            // written before the bounds.
            PlatformInfo.WriteStringAttr(controlNode, "Name", Name);
            if(m_dataField != null && m_dataField.Length != 0)
            {
                PlatformInfo.WriteStringAttr(controlNode, "DataField", m_dataField);
            }
            if (!_visible)
                PlatformInfo.WriteBoolAttr(controlNode, "Visible", _visible);
			if(m_tag != null)
			{
				PlatformInfo.WriteStringAttr(controlNode, "Tag", m_tag.ToString());
			}
			//Write border
            if (_border != null)
            {
                if (_border.LeftStyle != BorderLineStyle.None)
                {
                    PlatformInfo.WriteI4Attr(controlNode, "BorderLeftStyle", (int)_border.LeftStyle);
                    // Black is the implied colour. It is omitted on write, and ReadXml resets a
                    // present side to black before looking for a colour attribute.
                    if (_border.LeftColor != Color.Black) PlatformInfo.WriteI4Attr(controlNode, "BorderLeftColor", PlatformInfo.ColorToRGBInt(_border.LeftColor));
                }
                if (_border.TopStyle != BorderLineStyle.None)
                {
                    PlatformInfo.WriteI4Attr(controlNode, "BorderTopStyle", (int)_border.TopStyle);
                    if (_border.TopColor != Color.Black) PlatformInfo.WriteI4Attr(controlNode, "BorderTopColor", PlatformInfo.ColorToRGBInt(_border.TopColor));
                }
                if (_border.RightStyle != BorderLineStyle.None)
                {
                    PlatformInfo.WriteI4Attr(controlNode, "BorderRightStyle", (int)_border.RightStyle);
                    if (_border.RightColor != Color.Black) PlatformInfo.WriteI4Attr(controlNode, "BorderRightColor", PlatformInfo.ColorToRGBInt(_border.RightColor));
                }
                if (_border.BottomStyle != BorderLineStyle.None)
                {
                    PlatformInfo.WriteI4Attr(controlNode, "BorderBottomStyle", (int)_border.BottomStyle);
                    if (_border.BottomColor != Color.Black) PlatformInfo.WriteI4Attr(controlNode, "BorderBottomColor", PlatformInfo.ColorToRGBInt(_border.BottomColor));
                }
            }

			WriteBounds( controlNode );

            return true;
        }

        protected virtual bool ReadXml(XmlNode controlNode)
        {
            // The changing notification is raised up front, but this method never raises the
            // matching changed notification, including on the early returns.
            RaiseOnComponentChanging();

            XmlNode namedItem = controlNode.Attributes.GetNamedItem("Name");
            if (namedItem == null)
            {
                return false;
            }
            // An unsited control takes the name without any validation. A sited control goes
            // through the property descriptor, so the Name setter's checks and the site sync
            // apply.
            if (site == null)
            {
                m_name = namedItem.Value;
            }
            else
            {
                PropertyDescriptor descriptor =
                    TypeDescriptor.GetProperties(this)["Name"];
                if (descriptor != null)
                {
                    if (m_name != null)
                    {
                        if (m_name.CompareTo(namedItem.Value) != 0)
                           descriptor.SetValue(this, namedItem.Value);
                    }
                }
            }

            namedItem = controlNode.Attributes.GetNamedItem("DataField");
            if (namedItem != null)
            {
                m_dataField = namedItem.Value;
            }

            // Visible defaults to true when the attribute is absent, matching the writer, which
            // emits it only when false.
            _visible = true;
            XmlAttributeReader.ReadBool(controlNode, "Visible", ref _visible);
			// Tag is cleared first, so an element without a Tag attribute resets any previous tag.
			m_tag = null;
			namedItem = controlNode.Attributes.GetNamedItem("Tag");
			if (namedItem != null)
			{
				m_tag = namedItem.Value;
			}

            // When the bounds are incomplete, the method returns false after the name, data field,
            // visibility and tag have already been applied.
            if( !ReadBounds( controlNode ) )
                return false;

            // Read border
            Border border = (_border != null ? _border : new Border());
            // bdrColor is shared by all four sides. It is used only when ReadInt32 reports
            // success, so a leftover value from an earlier side is never applied.
            int bdrColor = 0;
            namedItem = controlNode.Attributes.GetNamedItem("BorderLeftStyle");
            if (namedItem != null)
            {
                // The style is parsed with the current culture, then narrowed through byte before
                // the enum cast, so values above 255 wrap.
                border.LeftStyle = (BorderLineStyle)(byte)int.Parse(namedItem.Value);
                border.LeftColor = Color.Black;
                if (XmlAttributeReader.ReadInt32(controlNode, "BorderLeftColor", ref bdrColor))
                    border.LeftColor = PlatformInfo.RGBIntToColor(bdrColor);
            }
            namedItem = controlNode.Attributes.GetNamedItem("BorderTopStyle");
            if (namedItem != null)
            {
                border.TopStyle = (BorderLineStyle)(byte)int.Parse(namedItem.Value);
                border.TopColor = Color.Black;
                if (XmlAttributeReader.ReadInt32(controlNode, "BorderTopColor", ref bdrColor))
                    border.TopColor = PlatformInfo.RGBIntToColor(bdrColor);
            }
            namedItem = controlNode.Attributes.GetNamedItem("BorderRightStyle");
            if (namedItem != null)
            {
                border.RightStyle = (BorderLineStyle)(byte)int.Parse(namedItem.Value);
                border.RightColor = Color.Black;
                if (XmlAttributeReader.ReadInt32(controlNode, "BorderRightColor", ref bdrColor))
                    border.RightColor = PlatformInfo.RGBIntToColor(bdrColor);
            }
            namedItem = controlNode.Attributes.GetNamedItem("BorderBottomStyle");
            if (namedItem != null)
            {
                border.BottomStyle = (BorderLineStyle)(byte)int.Parse(namedItem.Value);
                border.BottomColor = Color.Black;
                if (XmlAttributeReader.ReadInt32(controlNode, "BorderBottomColor", ref bdrColor))
                    border.BottomColor = PlatformInfo.RGBIntToColor(bdrColor);
            }
            _border = border;

            // After a load into a sited control, the report reference is refreshed and the
            // report's style sheet is reapplied so that styles resolve against the host report.
            if (site != null)
            {
                var host = site.GetService(
                                   typeof(IDesignerHost))
                        as IDesignerHost;
                if (host != null)
                {
                    m_theReport = host.RootComponent;
                }
                if (m_theReport != null)
                {
                    SectionReport report = m_theReport as SectionReport;
                    if (report != null)
                    {
                        ((IRenderableControl) this).SetStyleSheet(((IStyleSheetProvider)report).StyleSheet);
                    }
                }
            }

            return true;
        }

        bool IPersistControl.WriteXml(XmlElement controlNode)
        {
            return WriteXml(controlNode);
        }

        bool IPersistControl.ReadXml(XmlNode controlNode)
        {
            return ReadXml(controlNode);
        }
        #endregion

		#region Debugging methods
		[Conditional("DEBUG_CONTROLS")]
		static internal void LogStr( string str )
		{}

		[Conditional("DEBUG_CONTROLS")]
		static internal void LogStr( string str, string filename )
		{ 
			// This body runs only in builds that define DEBUG_CONTROLS. Otherwise the compiler
			// removes the calls entirely.
			FileStream file = new FileStream( filename, FileMode.Append );
			StreamWriter writer = new StreamWriter( file );
			writer.WriteLine( str );
			writer.Close();
			file.Close();
		}
		#endregion
		#region Version handling
		//Used for the version setting for the AR
        internal static readonly decimal ActualLayoutVersion = new decimal(36, 0, 0, false, 1);
		#endregion

		#region Change Event mechanism for m_location and m_size

		/// Called when the Location variable is changed through
		internal void LocationChanged()
		{
			InternalLocationChanged();
		}

		/// Used to provide notification to the control of changes to its location
		internal virtual void InternalLocationChanged()
		{
		}

		/// Called when the Size variable is changed through
		internal void SizeChanged()
		{
			InternalSizeChanged();
		}

		/// Used to provide notification to the control of changes to its size
		internal virtual void InternalSizeChanged()
		{
		}
        #endregion

        #region Static helper methods
        protected float CalcLineHeight(Document.Drawing.Font font, float lineSpacing)
        {
            // Line spacing is given in points and is converted to inches by dividing by 72. For
            // example, 6 points of spacing adds 0.0833 inch to the font's line height.
            return ((ITextLineHeightService)TextLayout).GetLineHeight(font) + lineSpacing / 72;
        }
        /// <summary>
        /// Alignments other than Center, Right and Justify, including Inherit, fall back to Left.
        /// </summary>
        internal static TextAlignment AlignCSSToCanvas( ddTextAlignTypes tAlign )
        {
            TextAlignment cAlign;
            switch( tAlign )
            {
                case ddTextAlignTypes.Center:
                    cAlign = TextAlignment.Center;
                    break;
                case ddTextAlignTypes.Right:
                    cAlign = TextAlignment.Right;
                    break;
                case ddTextAlignTypes.Justify:
                    cAlign = TextAlignment.Justify;
                    break;
                default:
                    cAlign = TextAlignment.Left;
                    break;
            }
            return cAlign;
        }

        internal static ddTextJustifyTypes JustifyCanvasToCSS(TextJustify value)
        {
            switch (value)
            {
                case TextJustify.Auto:
                    return ddTextJustifyTypes.Auto;
                case TextJustify.Distribute:
                    return ddTextJustifyTypes.Distribute;
                case TextJustify.DistributeAllLines:
                    return ddTextJustifyTypes.Distribute_all_lines;
                default:
                    return ddTextJustifyTypes.Auto;
            }
        }

        internal static TextJustify JustifyCSSToCanvas(ddTextJustifyTypes justify)
        {
            switch (justify)
            {
                case ddTextJustifyTypes.Auto:
                    return TextJustify.Auto;
                case ddTextJustifyTypes.Distribute:
                    return TextJustify.Distribute;
                case ddTextJustifyTypes.Distribute_all_lines:
                    return TextJustify.DistributeAllLines;
                default:
                    return TextJustify.Auto;
            }
        }

        internal static ddTextAlignTypes AlignCanvasToCSS( TextAlignment tAlign )
        {
            switch( tAlign )
            {
                case TextAlignment.Center:
                    return ddTextAlignTypes.Center;
                case TextAlignment.Left:
                    return ddTextAlignTypes.Left;
                case TextAlignment.Right:
                    return ddTextAlignTypes.Right;
                case TextAlignment.Justify:
                    return ddTextAlignTypes.Justify;
            }
            // A TextAlignment value not listed above maps to Inherit, not to Left.
            return ddTextAlignTypes.Inherit;
        }

        internal static VerticalTextAlignment VAlignCSSToCanvas( ddVerticalAlignTypes vAlign )
        {
            VerticalTextAlignment cAlign;
            switch( vAlign)
            {
                case ddVerticalAlignTypes.Top:
                    cAlign = VerticalTextAlignment.Top;
                    break;
                case ddVerticalAlignTypes.Middle:
                    cAlign = VerticalTextAlignment.Middle;
                    break;
                case ddVerticalAlignTypes.Bottom:
                    cAlign = VerticalTextAlignment.Bottom;
                    break;
                default:
                    // Any other vertical value falls back to Top, and the reverse mapping also
                    // ends in Top, so the two directions agree.
                    cAlign = VerticalTextAlignment.Top;
                    break;
            }
            return cAlign;
        }

        internal static ddVerticalAlignTypes VAlignCanvasToCSS( VerticalTextAlignment align )
        {
            switch( align )
            {
                case VerticalTextAlignment.Top:
                    return ddVerticalAlignTypes.Top;
                case VerticalTextAlignment.Middle:
                    return ddVerticalAlignTypes.Middle;
                case VerticalTextAlignment.Bottom:
                    return ddVerticalAlignTypes.Bottom;
            }
            return ddVerticalAlignTypes.Top;
        }

        internal Color ReadColor(BinaryReader binReader)
        {
            // ReadColor maps any colour with alpha 0 to Color.Transparent, whatever its RGB
            // channels were.
            Color col = Color.FromArgb(binReader.ReadInt32());
            if (col.A == 0)
                col = Color.Transparent;
            return col;
        }
        #endregion

        #region Move control to front/back
        /// <summary>
        /// Brings this control to the front of the set of controls.
        /// </summary>
        public void BringToFront()
        {
            // A control not yet placed in a collection is left unchanged instead of throwing.
            if ( null == m_parentControls )
                return;
            m_parentControls.BringToFront(this);
        }

        /// <summary>
        /// Sets the index of  this control to the back of the set of controls.
        /// </summary>
        public void SendToBack()
        {
            // This returns quietly when the control has no parent collection, the same as
            // BringToFront.
            if ( null == m_parentControls )
                return;
            m_parentControls.SendToBack(this);
        }
	}
}
#endregion
