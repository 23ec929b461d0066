/*
 * Defines the base report control: it holds a control's name, position, size, visibility, data
 * field, tag and border, and reads and writes them in a compact binary form and as XML attributes.
 * Rendering starts in Render, which opens a control-info block on the page and recomputes the
 * border multipliers. It then lets the concrete control draw itself through IControlRenderer or
 * IRenderableItem, overlays the border and closes the block. Report services such as text layout,
 * device info, metrics and image conversion come from the owning SectionReport held in
 * m_theReport, with defaults when no report is attached. When the control is sited in a designer,
 * its name stays in step with the site name and the owning report is taken from the designer
 * host's root component.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Document;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Globalization;
using MivoVia;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Controls.Design;
using System.Xml;
using GrapeCity.ActiveReports.Document.Section;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.FontResolver;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Provides the fields that all control shapes must inherit from. 
	/// </summary>
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportControlDesigner, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	[DesignerSerializer("GrapeCity.ActiveReports.Serializer.ControlCodeDomSerializer, SOLDENIX.ActiveReports.Serializer, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[TypeConverter(typeof(ExpandableObjectConverter))]
    [GrapeCity.ActiveReports.Internal.LocalizedDescription("Desc_ARControl")]
    [ToolboxItem(false)]
	[ToolboxItemFilter("GrapeCity.ActiveReports.SectionReportModel.ARControl", ToolboxItemFilterType.Require)]
	public class ARControl : IComponent, GrapeCity.ActiveReports.Controls.Design.IPersistControl, IRenderableItem
    { // class ARControl

		#region Private Data Members

		// parent control collection
		internal ControlCollection m_parentControls;

		// control name
		private string m_name = String.Empty;

		// parent report object
		internal object m_theReport;

		// the binding info
		internal string m_dataField;

        /// <summary>
        /// Position and size in inches; the XML bounds writer multiplies them by 1440 and the
        /// reader divides by 1440.
        /// </summary>
        internal PointF m_location;
		internal SizeF m_size;

		// if TRUE, control is visible
		private bool _visible = true;

		// border
		private Border _border;

		/// <summary>
		/// Set through IComponent.Site; while it is non-null the Name property mirrors the site's
		/// name.
		/// </summary>
		private ISite site;

		/// <summary>
		/// 1/72 of an inch, which is one point given INCHTOPOINT.
		/// </summary>
		internal const float PADDING = 0.013888889f; // 1 px 
        /// <summary>
        /// Border inflation factors: 1 plus a per-side amount, filled in by
        /// IRenderableItem.CompensateForBorder before rendering, flexing or cutting.
        /// </summary>
        protected internal float xMultiplier;
        protected internal float yMultiplier;

	    /// <summary>
	    /// Points per inch, used to turn a line spacing in points into inches.
	    /// </summary>
	    internal const float INCHTOPOINT = 72;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ARControl"/> class.
		/// </summary>
		public ARControl()
		{
			// empty constructor
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ARControl"/> class.
		/// </summary>
		/// <param name="size">The size of the <see cref="ARControl"/></param>
		protected ARControl(SizeF size)
		{
			m_size = size;
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Set on the first Dispose call so that later calls do not raise Disposed again.
		/// </summary>
		private bool _isDisposed;

		#region ARControl Disposed Event

		/// <summary>
		/// Backing delegate for the Disposed event, changed only through the lock-free add and
		/// remove accessors below.
		/// </summary>
		private EventHandler actc;

		/// <summary>
		/// Occurs when this component is disposed.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler Disposed
		{ // event Disposed
			// Lock-free subscribe: read the current delegate, build the combined one, and swap it
			// in only if no other thread changed the field meanwhile; otherwise retry with the
			// value that was found.
			add
			{ // add
				EventHandler act2;
				EventHandler act1 = this.actc;

			    do
			    {
			        act2 = act1;
			        EventHandler act3 = (EventHandler)System.Delegate.Combine(act2, value);
			        act1 = System.Threading.Interlocked.CompareExchange(ref this.actc,
			                                                            act3,
			                                                            act2);
			    } while (act1 != act2);
			} // add

			// Same compare-and-swap retry loop as add, using Delegate.Remove so that a concurrent
			// subscribe is not lost.
			remove
			{ // remove
				EventHandler act2;
				EventHandler act1 = actc;

			    do
			    {
			        act2 = act1;
			        EventHandler act3 = (EventHandler)System.Delegate.Remove(act2, value);
			        act1 = System.Threading.Interlocked.CompareExchange(ref this.actc,
			                                                            act3,
			                                                            act2);
			    } while (act1 != act2);
			} // remove
		} // event Disposed

		/// <summary>
		/// Releases all resources used by <see cref="ARControl"/> object.
		/// </summary>
		/// <seealso cref="IDisposable.Dispose"/>
		public void Dispose()
		{ // method Dispose
			// SuppressFinalize is called after the managed cleanup, matching the standard dispose
			// pattern.
			Dispose(true);
			GC.SuppressFinalize(this);
		} // method Dispose

		/// <summary>
		/// Disposes the object.
		/// </summary>
		/// <param name="bdisposing">If true, we are disposing managed resources.</param>
		protected virtual void Dispose(bool bdisposing)
		{ // method Dispose
			// Disposed is raised only on the first call and only when called with bdisposing true;
			// _isDisposed is set in every case.
			if (!_isDisposed)
			{
				if (bdisposing)
				{
					// we are disposing managed resources
					if (actc != null)
					{ // Raise disposed event
						actc(this, EventArgs.Empty);
					}
				}
			}

			_isDisposed = true;
		} // method Dispose

		#endregion

		/// <summary>
		/// Falls back to DeviceInfo.Default when the control has no owning report.
		/// </summary>
		internal DeviceInfo DeviceInfo
		{
			get { return ((SectionReport)m_theReport)?.DeviceInfo ?? DeviceInfo.Default; }
		}

		/// <summary>
		/// Uses the report's text layout service when there is one; otherwise a new service is
		/// built on each access from the global font collection and the configured line-breaking
		/// setting.
		/// </summary>
		internal ITextLayoutService TextLayout
		{
			get { 
				ITextLayoutService layout = ((SectionReport)m_theReport)?.TextLayout;
				if (layout == null)
				{
					layout = new GcTextLayoutService(new CustomDocumentFontsFactory(()=>GlobalFonts.Fonts), 
					new GcTextLayoutService.TextSettings() {LineBreaking = (GrapeCity.ActiveReports.Core.Document.Drawing.Gc.LineBreakingAlgorithm)SettingsExtensions.LineBreaking});
				}
				return layout;
			}
		}

		/// <summary>
		/// Uses the report's converter if present; otherwise a new converter over the global fonts
		/// is created on each access.
		/// </summary>
		internal IImageConverterService ImageConverterService
		{
			get { 
				return ((SectionReport)m_theReport)?.ImageConverterService ?? new GcImageConverterService(new CustomDocumentFontsFactory(()=>GlobalFonts.Fonts));
			}
		}

		/// <summary>
		/// Falls back to TextMetricsProvider.Default when no report is attached.
		/// </summary>
		internal GrapeCity.ActiveReports.Drawing.ITextMetricsProvider MetricsProvider
		{
			get { return ((SectionReport)m_theReport)?.MetricsProvider ?? TextMetricsProvider.Default; }
		}

		/// <summary>
		/// Gets the compatibility mode of the report, which determines the layout algorithm.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public GrapeCity.ActiveReports.Document.CompatibilityModes CompatibilityMode
		{
			// A control with no owning report reports CrossPlatform mode.
			get { return ((SectionReport)m_theReport)?.CompatibilityMode ?? GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform; }
		}

		/// <summary>
		/// Refreshes styles.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void RefreshStyles()
		{
		}

		/// <summary>
		/// Recomputes the border multipliers through the interface implementation and returns them.
		/// For example, a solid left border and a double right border give xMultiplier 2.0, and no
		/// top or bottom border gives yMultiplier 1.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CompensateForBorder(out float xMultiplier, out float yMultiplier)
		{
		    ((IRenderableItem)this).CompensateForBorder();

			xMultiplier = this.xMultiplier;
			yMultiplier = this.yMultiplier;
		}

        #endregion IDisposable Members

        #region IComponent method and events
        /// <summary>
        /// Assigning a site that has an IDesignerHost also makes the host's root component this
        /// control's owning report. Clearing the site leaves m_theReport unchanged.
        /// </summary>
        ISite IComponent.Site
        {
            get
            {
                return site;
            }

            set
            {
                site = value;

                if (site != null)
                {
                    IDesignerHost host = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                    if (host != null)
                    {
                        m_theReport = host.RootComponent;
                    }
                }
            }
        }

        #endregion IComponent Method and events

        #region Properties

		[Browsable(false)]
		public object Parent
        {
            get { return _parent; }
            internal set { _parent = value; }
        }

        private object _parent;

		#region Control Name Handling

		/// <summary>
		/// Determines whether the specified name is a valid control name.
		/// </summary>
		/// <param name="name">Name to verify.</param>
		/// <returns><b>true</b> if specified name is valid control name; otherwise, <b>false</b>.</returns>
		internal static bool IsNameValid(string name)
		{ // method IsNameValid
			// Null or empty names are rejected before the identifier check runs.
			if (String.IsNullOrEmpty(name))
			{
				return false;
			}
			// The name must also be a valid language-independent identifier, so a name such as
			// "2Box" or "my box" returns false.
			return GrapeCity.ActiveReports.Internal.IdentifierValidator.IsValidLanguageIndependentIdentifier(name);
		} // method IsNameValid

		/// <summary>
		/// Creates unique name.
		/// </summary>
		/// <param name="name">Name of the control.</param>
		/// <returns>Unique control name.</returns>
		internal static string GetUniqueName(string name)
		{ // method GetUniqueName
			// A null prefix is treated as empty, so the result is just the 32 hex digits of a GUID
			// in "N" format.
			if (name == null)
			{
				name = String.Empty;
			}
			return name + Guid.NewGuid().ToString("N");
		} // method GetUniqueName

        /// <summary>
        /// Create copied item in the list with incremented number input name
        /// </summary>
        /// <param name="name">Name to change.</param>
        /// <param name="names">List of defined names.</param>
        /// <returns>typed name + incremented number</returns>
        internal static string IncrementallyNameItem(string name, ArrayList names)
        { // method  IncrementallyNameItem
            // A null name yields an empty string, and a null list returns the name with no numeric
            // suffix.
            if (name == null)
            {
                return String.Empty;
            }
            if (names == null)
            {
                return name;
            }
            // Counting starts at 1 and stops at the first free suffix. For example, with
            // "TextBox1" and "TextBox2" already in names, "TextBox" becomes "TextBox3".
            int i = 1;
            string result;
            do{
                result = name + i.ToString();
                i++;
            }while (names.Contains(result));
            return result;
        } // method IncrementallyNameItem

		/// <summary>
		/// Parses and corrects the specified string to conform to <see cref="ARControl"/> naming rules.
		/// </summary>
		/// <param name="name">The string to conform to <see cref="ARControl"/> naming rules.</param>
		/// <returns>String the conforms to <see cref="ARControl"/> naming rules.</returns>
		internal static string ParseAndCorrectName(string name)
		{ // method ParseAndCorrectName
            if (name == null)
			{
				return String.Empty;
			}

		    // First pass: a leading character that is not a letter or underscore becomes "_".
		    name = Regex.Replace(name, @"\A[^\p{L}a-zA-Z_]", "_");
		    // Second pass: every remaining character other than a letter, digit or underscore
		    // becomes "_". For example, "1st name" becomes "_st name" after the first pass and
		    // "_st_name" after this one.
		    return Regex.Replace(name, @"[^\p{L}a-zA-Z\d_]", "_");
        } // method ParseAndCorrectName

		/// <summary>
		/// Gets or sets the name of the <see cref="ARControl"/>.
		/// </summary>
		/// <exception cref="T:GrapeCity.ActiveReports.Resources.ControlMustHaveAName"/>
		/// Name cannot be <see langword="null"/>.
		/// <exception cref="T:GrapeCity.ActiveReports.Resources.ControlsException2"/>
		/// Invalid name.
		/// <exception cref="T:System.InvalidOperationException"><b>Name</b> in use.</exception>
		[ParenthesizePropertyName(true)]
		[GrapeCity.ActiveReports.Internal.LocalizedDescription("Desc_ARControl_Name")]
		[Category("Design")]
		[Browsable(false)]
		public string Name
		{ // property Name
			get
			{
				string name = m_name;
				// While the control is sited, reading the name also copies the site's name into
				// m_name.
				if (site != null)
				{
					name = m_name = site.Name;
				}
				return name;
			}
			set
			{
				// Assigning the current name again skips every check below.
				if (m_name != value)
				{
					// Checks run in order (non-empty, identifier syntax, then the report-level
					// checks), and the first failure throws a ReportException marked
					// InvalidReport.
					if (string.IsNullOrEmpty(value))
					{
						throw new ReportException(Resources.ControlMustHaveAName)
							{ErrorCode = ReportProcessingError.InvalidReport};
					}
					if (!IsNameValid(value))
					{
						throw new ReportException(Resources.ControlsException2)
							{ErrorCode = ReportProcessingError.InvalidReport};
					}
					// Report-wide name uniqueness is checked here only for unsited controls.
					if (m_theReport != null && m_theReport is SectionReport && site == null && !((SectionReport) m_theReport).ValidateControlName(value))
					{
						throw new ReportException(string.Format(Resources.ControlException1, value))
							{ ErrorCode = ReportProcessingError.InvalidReport };
					}
					// Applies whenever the owner is a SectionReport, whether or not the control is
					// sited.
					if (m_theReport != null && m_theReport is SectionReport && !((SectionReport)m_theReport).ValidateSiteName( this, value))
					{
						throw new ReportException(string.Format(Resources.ControlsException4, value))
							{ ErrorCode = ReportProcessingError.InvalidReport };
					}
					m_name = value;
					// The new name is pushed to the site so that the designer and the control
					// agree.
					if (site != null && site.Name != m_name )
					{
						site.Name = m_name;
					}
				}
			}
		} // property Name

		#endregion Control Name Handling

		#region Control Visibility and Bounds Handling

		/// <summary>
		/// Determines whether the control is visible when printed and found in the exported document.
		/// </summary>
		[DefaultValue(true)]
		[GrapeCity.ActiveReports.Internal.LocalizedDescription("Desc_ARControl_Visible")]
		[Category("Behavior")]
		public bool Visible
		{ // property Visible
			get { return _visible; }
			set { _visible = value; }
		} // property Visible

		/// <summary>
		/// Gets or sets the location and size of control.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Internal.RectangleFConverter))] 
		public RectangleF Bounds
		{
			get
			{
				return new RectangleF(Location, Size);
			}
			set
			{
				// Location is applied before Size, so if the size is rejected the new location has
				// already been applied.
				Location = value.Location;
				Size = value.Size;
			}
		}

			/// <summary>
			/// Gets or sets the location of the upper-left corner of the <see cref="ARControl"/>.
		/// </summary>
		[TypeConverter(typeof(GrapeCity.ActiveReports.Internal.PointFConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[GrapeCity.ActiveReports.Internal.LocalizedDescription("Desc_ARControl_Location")]
		[Category("Layout")]
		public virtual PointF Location
		{ // property Location
			get
            {
                return m_location;
            }
			set
			{ // set
			    if (!SectionReport.IsRunning(m_theReport as SectionReport) && value.Y < BOUNDSCONSTRAINTS.Top || value.Y > BOUNDSCONSTRAINTS.Bottom)
			    {
			        throw new ArgumentOutOfRangeException("Location.Y",
                          string.Format(Resources.ControlBoundsException, "Location.Y",
                                        BOUNDSCONSTRAINTS.Top, BOUNDSCONSTRAINTS.Bottom));
			    }
			    // LocationChanged fires only on a real change, so setting the same point again
			    // does nothing.
			    if (m_location != value)
				{
					m_location = value;
					LocationChanged();
				}
			} // set
		} // property Location

		/// <summary>
		/// The size of the <see cref="ARControl"/>.
		/// </summary>
		/// <exception cref="T:System.ArgumentException">
		/// The <paramref name="value"/> must be a valid <see cref="SizeF"/>.
		/// </exception>
		[TypeConverter(typeof(GrapeCity.ActiveReports.AR.TypeConverters.SizeFConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[GrapeCity.ActiveReports.Internal.LocalizedDescription("Desc_ARControl_Size")]
		[Category("Layout")]
		public virtual SizeF Size
		{ // property Size
			set
			{ // set
                // Negative dimensions are clamped to zero, so a width of -2 is stored as 0.
                SizeF newsize = value;
                if (newsize.Width < 0) { newsize.Width = 0; }
                if (newsize.Height < 0) { newsize.Height = 0; }
                // While the report is running, the range checks are skipped and only the clamping
                // applies.
                if (!SectionReport.IsRunning(m_theReport as SectionReport))
                {
                    if (value.Width > BOUNDSCONSTRAINTS.Right)
                    {
                        throw new ArgumentOutOfRangeException("Size.Width",
                                                              string.Format(Resources.ControlBoundsException, "Size.Width", 0,
                                                                            BOUNDSCONSTRAINTS.Right));
                    }
                    if (value.Height > BOUNDSCONSTRAINTS.Bottom)
                    {
                        throw new ArgumentOutOfRangeException("Size.Height",
                                                              string.Format(Resources.ControlBoundsException, "Size.Height", 0,
                                                                            BOUNDSCONSTRAINTS.Bottom));
                    }
                }
                // SizeChanged fires only when the stored size actually changes.
                if (m_size != newsize)
				{
                    m_size = newsize;
					SizeChanged();
				}
			} // set
			get
			{
                return m_size;
            }
		} // property Size


 			/// <summary>
            /// Gets or sets the x-coordinate of the left edge of this <see cref="ARControl"/> in an inch point.
        /// </summary>
		[Browsable(false)]
		[GrapeCity.ActiveReports.Internal.LocalizedDescription("Desc_ARControl_Left")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 
		[Localizable(true)]
		[Category("Layout")]
		public float Left
        {
			get { return Location.X; }
			// The new X goes through the Location setter, so its Y check and change notification
			// still run.
			set { Location = new PointF(value, m_location.Y); }
        }

		/// <summary>
		/// Gets or sets the y-coordinate of the top edge of this <see cref="ARControl"/> in an inch point.
		/// </summary>
		[Browsable(false)]
		[GrapeCity.ActiveReports.Internal.LocalizedDescription("Desc_ARControl_Top")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Localizable(true)]
		[Category("Layout")]
		public float Top 
		{
			get { return Location.Y; }
			set { Location = new PointF(Location.X, value); }
		}

		/// <summary>
		/// Gets or sets the width of this <see cref="ARControl"/> in an inch point.
		/// </summary>
		[Browsable(false)]
		[GrapeCity.ActiveReports.Internal.LocalizedDescription("Desc_ARControl_Width")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Localizable(true)]
		[Category("Layout")]
		public float Width 
		{
			get { return Size.Width; }
			// Routed through Size, so clamping, range checks and SizeChanged apply to
			// single-dimension edits too.
			set { Size = new SizeF(value, Size.Height); }
		}

		/// <summary>
		/// Gets or sets the height of this <see cref="ARControl"/> in an inch point.
		/// </summary>
		[Browsable(false)]
		[GrapeCity.ActiveReports.Internal.LocalizedDescription("Desc_ARControl_Height")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Localizable(true)]
		[Category("Layout")]
		public float Height 
		{
			get { return m_size.Height; }
			set { Size = new SizeF(Size.Width, value); }
		}

        #endregion Control Visibility and Bounds Handling

        #region Data Binding

		// the data field
		/// <summary>
		/// Determines the data field to which the report item is bound.
		/// </summary>
		/// <exception cref="T:System.ArgumentException"> Data field must be the name of a field in <see cref="SectionReport.DataSource"/>.</exception>
		/// <exception cref="T:System.ArgumentNullException"> Data field cannot be empty.</exception>
		[DefaultValue(null)]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Internal.DataFieldConverter))]
		[GrapeCity.ActiveReports.Internal.LocalizedDescription("Desc_ARControl_DataField")]
		[Category("Data")]
		public virtual string DataField
		{ // property DataField
			get
			{
				return m_dataField;
			}
			set
			{ // set
				m_dataField = value;
			} // set
		} // property DataField

		#endregion Data Binding

		#region Style

		/// <summary>
		/// Gets or sets the appearance of the <see cref="Border"/> for the control.
		/// </summary>
		[Browsable(false)]
		[GrapeCity.ActiveReports.Internal.LocalizedDescription("Desc_ARControl_Border")]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public virtual Border Border
		{
			get
			{
				// The border is created on first read, so reading this property makes _border
				// non-null; code that tests _border directly treats a never-read border as absent.
				return _border ?? (_border = new Border());
			}
		}

		#endregion Style

		#region Misc Properties

		private object m_tag = null;

		/// <summary>
		/// Gets or sets the context-specific data information for the object.
		/// </summary>
		[DefaultValue(null)]
		[TypeConverter(typeof(StringConverter))]
		[GrapeCity.ActiveReports.Internal.LocalizedDescription("Desc_ARControl_Tag")]
		[Category("Data")]
		public object Tag
		{
			get
			{
				return m_tag;
			}
			set
			{
				// set the tag
				m_tag = value;
			}
		}

        internal RectangleF SpanRect { get; set; }
        internal bool m_bBelowSectionHeight = false;
		#endregion Misc Properties

		#endregion Properties

		#region Misc Helper Functions and Properties

		/// <summary>
		/// Each side adds to its axis by line style: 0.25 for the lighter styles, 0.5 for the
		/// heavier ones and 0.75 for Double, while styles not listed add nothing. Left and right
		/// feed xMultiplier, and top and bottom feed yMultiplier.
		/// </summary>
		void IRenderableItem.CompensateForBorder()
		{
			// WHY?: Setup the amount by which a shape must be inflated in order take into consideration
			// the effect that the shape borders have on spanning. Simple Shapes will overwrite this value
			xMultiplier = 1;
			yMultiplier = 1;

			// Worked case: a left Thick border adds 0.5 and a right Hairline border adds 0.25,
			// giving xMultiplier 1.75.
			switch (this.Border.LeftStyle)
			{
				case BorderLineStyle.DotDash:
				case BorderLineStyle.DotDotDash:
				case BorderLineStyle.Dot:
				case BorderLineStyle.Dash:
				case BorderLineStyle.Solid:
				case BorderLineStyle.Hairline:
					xMultiplier += 0.25f;
					break;

				case BorderLineStyle.Inset:
				case BorderLineStyle.DashLargeGap:
				case BorderLineStyle.ThickDash:
				case BorderLineStyle.Thick:
				case BorderLineStyle.Banded:
				case BorderLineStyle.Wavy:
					xMultiplier += 0.5f;
					break;

				case BorderLineStyle.Double:
					xMultiplier += 0.75f;
					break;
			}
			switch (this.Border.RightStyle)
			{
				case BorderLineStyle.DotDash:
				case BorderLineStyle.DotDotDash:
				case BorderLineStyle.Dot:
				case BorderLineStyle.Dash:
				case BorderLineStyle.Solid:
				case BorderLineStyle.Hairline:
					xMultiplier += 0.25f;
					break;

				case BorderLineStyle.Inset:
				case BorderLineStyle.DashLargeGap:
				case BorderLineStyle.ThickDash:
				case BorderLineStyle.Thick:
				case BorderLineStyle.Banded:
				case BorderLineStyle.Wavy:
					xMultiplier += 0.5f;
					break;

				case BorderLineStyle.Double:
					xMultiplier += 0.75f;
					break;
			}
			switch (this.Border.TopStyle)
			{
				case BorderLineStyle.DotDash:
				case BorderLineStyle.DotDotDash:
				case BorderLineStyle.Dot:
				case BorderLineStyle.Dash:
				case BorderLineStyle.Solid:
				case BorderLineStyle.Hairline:
					yMultiplier += 0.25f;
					break;

				case BorderLineStyle.Inset:
				case BorderLineStyle.DashLargeGap:
				case BorderLineStyle.ThickDash:
				case BorderLineStyle.Thick:
				case BorderLineStyle.Banded:
				case BorderLineStyle.Wavy:
					yMultiplier += 0.5f;
					break;

				case BorderLineStyle.Double:
					yMultiplier += 0.75f;
					break;
			}
			switch (this.Border.BottomStyle)
			{
				case BorderLineStyle.DotDash:
				case BorderLineStyle.DotDotDash:
				case BorderLineStyle.Dot:
				case BorderLineStyle.Dash:
				case BorderLineStyle.Solid:
				case BorderLineStyle.Hairline:
					yMultiplier += 0.25f;
					break;

				case BorderLineStyle.Inset:
				case BorderLineStyle.DashLargeGap:
				case BorderLineStyle.ThickDash:
				case BorderLineStyle.Thick:
				case BorderLineStyle.Banded:
				case BorderLineStyle.Wavy:
					yMultiplier += 0.5f;
					break;

				case BorderLineStyle.Double:
					yMultiplier += 0.75f;
					break;
			}
		}
		/// <summary>
		/// Dispatches through the interface, so a type that re-implements
		/// IRenderableItem.SetStyleSheet receives the call; the base version does nothing.
		/// </summary>
		internal void SetStyleSheet(MivoVia.StyleSheet styleSheet)
		{
			((IRenderableItem)this).SetStyleSheet(styleSheet);
		}

		void IRenderableItem.SetStyleSheet(MivoVia.StyleSheet styleSheet)
		{
		}

		void IRenderableItem.NewIdentity(int identity)
		{
		}

		void IRenderableItem.DisposeIdentity(int identity)
		{
		}

		[GrapeCity.ActiveReports.Internal.LocalizedDescription("Desc_ARControl_GetBounds")]
		public RectangleF GetBounds()
		{
		    // Reads the fields directly, so no range checks are involved, unlike SetBounds.
		    return new RectangleF(m_location, m_size);
		}
		[GrapeCity.ActiveReports.Internal.LocalizedDescription("Desc_ARControl_SetBounds")]
		public void SetBounds(RectangleF bounds)
		{
			Location = bounds.Location;
			Size = bounds.Size;
		}

		internal bool SupportsFlexSize()
		{
		    // Goes through the interface implementation; the base returns false, meaning no
		    // flexible sizing.
		    return ((IRenderableItem) this).SupportsFlexSize();
		}

		bool IRenderableItem.SupportsFlexSize()
		{
			return false;
		}

		/// <summary>
		/// The multipliers are refreshed before the flex calculation so that it sees the current
		/// border styles.
		/// </summary>
		internal bool FlexSize(ref SizeF size)
		{
			((IRenderableItem)this).CompensateForBorder();
			return ((IRenderableItem)this).FlexSize(ref size);
		}

		bool IRenderableItem.FlexSize(ref SizeF size)
		{
			return false;
		}

		/// <summary>
		/// Refreshes the border multipliers before computing a cut position; the base calculation
		/// returns false.
		/// </summary>
		internal bool CalcCut(ref float cut)
		{
			((IRenderableItem)this).CompensateForBorder();
			return ((IRenderableItem)this).CalcCut(ref cut);
		}

		bool IRenderableItem.CalcCut(ref float cut)
		{
			return false;
		}

		internal bool CanCut(float cut)
		{
			return ((IRenderableItem)this).CanCut(cut);
		}

		bool IRenderableItem.CanCut(float cut)
		{
			return false;
		}

		/// <summary>
		/// Drawing order matters: the control-info block is opened first, the control content is
		/// drawn, the border is drawn over it, and the block is closed. A hidden control emits
		/// nothing at all, not even an empty block.
		/// </summary>
		internal void Render(GrapeCity.ActiveReports.Core.Document.Page page, PointF offset, float startPos, float endPos, DeviceInfo deviceInfo, ITextLayoutService textLayout, IImageConverterService imageConverter)
		{
			// do not draw invisible controls
			if (!_visible)
				return;
			// The reported bounds come from the overridable GetControlBounds, shifted by the page
			// offset.
			page.ControlInfoBegin(ControlType, Name, GetControlBounds(offset, startPos, endPos));
            ((IRenderableItem)this).CompensateForBorder();
            // The page must be a section-document Page, because the cast throws for any other Page
            // type.
            var canvas = new DrawCanvas(deviceInfo, textLayout, imageConverter, (Document.Section.Page)page);
		    // Controls that implement IControlRenderer draw themselves; all others use the
		    // IRenderableItem path.
		    if (this is IControlRenderer renderer)
		        renderer.Render(canvas, offset, startPos, endPos, null);
		    else
		        ((IRenderableItem)this).Render(canvas, offset, startPos, endPos);

		    // The border is drawn at the control's location plus the offset, using the stored
		    // size, and a clone of the border is passed to the canvas.
		    if (IsBorderRequired())
		    {
		        canvas.DrawBorder(_border.Clone(), offset.X + m_location.X, offset.Y + m_location.Y, m_size.Width, m_size.Height);
		    }
		    // Ends the block opened by ControlInfoBegin; it must follow all drawing for this
		    // control.
		    page.ControlInfoEnd();

		}

		/// <summary>
		/// This method normalizes line feeds to a single form.
		/// </summary>
		/// <param name="inputString">String to be processed.</param>
		/// <returns><b>String</b></returns>
		protected static string NormalizeLineFeeds(string inputString)
		{ // method NormalizeLineFeeds
			// Null, empty and strings with no CR or LF are returned as they are. Otherwise "\r\n"
			// is replaced first, so "a\r\nb\rc" becomes "a\nb\nc" without doubling any break.
			if (string.IsNullOrEmpty(inputString)
				|| inputString.IndexOfAny(new[] {'\n', '\r'}) < 0)
			{
				return inputString;
			}
			// \r\n → \n
			// \r → \n
			return inputString.Replace("\r\n", "\n").Replace("\r", "\n");
		} // method NormalizeLineFeeds

		/// <summary>
		/// The base control reports ControlType.None in the page's control-info block.
		/// </summary>
		protected virtual ControlType ControlType
		{
			get { return Document.Section.ControlType.None; }
		}

		/// <summary>
		/// The base result is the control rectangle moved by the page offset; for example, location
		/// (1,2) with offset (0.5,0.5) gives a rectangle at (1.5,2.5).
		/// </summary>
		protected virtual RectangleF GetControlBounds(PointF pageOffset, float startPos, float endPos)
		{
			RectangleF bounds = new RectangleF(Location, Size);
			bounds.Offset(pageOffset);
			return bounds;
		}

        /// <summary>
        /// Subreports, cross-section controls, page breaks, lines and input fields never get this
        /// border pass. Every other type gets it only when a border exists and is not empty.
        /// </summary>
        private bool IsBorderRequired()
        {
            return !(this is SubReport) && !(this is CrossSectionControl) && !(this is PageBreak) && !(this is Line) && 
                    !(this is InputField) && _border != null && !_border.IsEmpty();
        }
		void IRenderableItem.Render(DrawCanvas canvas, PointF offset, float startPos, float endPos)
		{
			((IRenderableItem)this).CompensateForBorder();
		}

		void IRenderableItem.QuickSave(BinaryWriter writer)
		{
            QuickSave(writer);
		}

        /// <summary>
        /// Four singles in a fixed order (X, Y, Width, Height); ReadBounds must read them in the
        /// same order.
        /// </summary>
        protected virtual void WriteBounds(BinaryWriter binWriter)
        {
            binWriter.Write(m_location.X);
            binWriter.Write(m_location.Y);
            binWriter.Write(m_size.Width);
            binWriter.Write(m_size.Height);
        }

        /// <summary>
        /// The binary layout is: bounds, a visible flag, a tag string, then a side-flags byte. Each
        /// set bit is followed by a style byte and an ARGB int, in the order left, right, top,
        /// bottom. QuickLoad depends on this exact order.
        /// </summary>
        protected virtual void QuickSave(BinaryWriter binWriter)
		{ // method QuickSave
            WriteBounds(binWriter);
            binWriter.Write(Visible);

			// write out the control tag
			if (Tag == null)
			{
				// A null tag is written as an empty string, so QuickLoad restores it as empty
				// text.
				binWriter.Write("");
			}
			else
			{
				binWriter.Write(Tag.ToString());
			}
			// Bit 0x1 is left, 0x2 right, 0x4 top and 0x8 bottom; for example, left and bottom
			// borders give 0x9.
			byte flags = 0;
			if (this.Border.LeftStyle != BorderLineStyle.None)
				flags |= (byte)0x1;
			if (this.Border.RightStyle != BorderLineStyle.None)
				flags |= (byte)0x2;
			if (this.Border.TopStyle != BorderLineStyle.None)
				flags |= (byte)0x4;
			if (this.Border.BottomStyle != BorderLineStyle.None)
				flags |= (byte)0x8;

			// With no border sides, only a single zero byte follows the tag.
			if (flags == 0)
			{
				binWriter.Write((byte)0);
				return;
			}
			binWriter.Write(flags);
			if ((flags & 0x1) != 0)
			{
				binWriter.Write((byte)this.Border.LeftStyle);
				binWriter.Write(this.Border.LeftColor.ToArgb());
			}
			if ((flags & 0x2) != 0)
			{
				binWriter.Write((byte)this.Border.RightStyle);
				binWriter.Write(this.Border.RightColor.ToArgb());
			}
			if ((flags & 0x4) != 0)
			{
				binWriter.Write((byte)this.Border.TopStyle);
				binWriter.Write(this.Border.TopColor.ToArgb());
			}
			if ((flags & 0x8) != 0)
			{
				binWriter.Write((byte)this.Border.BottomStyle);
				binWriter.Write(this.Border.BottomColor.ToArgb());
			}
		} // method QuickSave

		void IRenderableItem.QuickLoad(BinaryReader reader)
		{
            QuickLoad(reader);
		}

        /// <summary>
        /// Writes the fields directly, with no range checks and no change notifications.
        /// </summary>
        protected virtual void ReadBounds(BinaryReader binReader)
        {
            m_location.X = binReader.ReadSingle();
            m_location.Y = binReader.ReadSingle();
            m_size.Width = binReader.ReadSingle();
            m_size.Height = binReader.ReadSingle();
        }

        /// <summary>
        /// Reads fields in the same order QuickSave wrote them; any mismatch would misread every
        /// field that follows.
        /// </summary>
        protected virtual void QuickLoad(BinaryReader binReader)
		{
		    ReadBounds(binReader);
            Visible = binReader.ReadBoolean();

			// read the control tag
			Tag = binReader.ReadString();
			byte flags = 0;
			flags = binReader.ReadByte();
			// A zero flag byte means no border data follows, and all four sides are reset to None.
			if (flags == 0)
			{
				this.Border.LeftStyle = BorderLineStyle.None;
				this.Border.RightStyle = BorderLineStyle.None;
				this.Border.TopStyle = BorderLineStyle.None;
				this.Border.BottomStyle = BorderLineStyle.None;
				return;
			}
			if ((flags & 0x1) != 0)
			{
				this.Border.LeftStyle = (BorderLineStyle)binReader.ReadByte();
				this.Border.LeftColor = ReadColor(binReader);
			}
			if ((flags & 0x2) != 0)
			{
				this.Border.RightStyle = (BorderLineStyle)binReader.ReadByte();
				this.Border.RightColor = ReadColor(binReader);
			}
			if ((flags & 0x4) != 0)
			{
				this.Border.TopStyle = (BorderLineStyle)binReader.ReadByte();
				this.Border.TopColor = ReadColor(binReader);
			}
			if ((flags & 0x8) != 0)
			{
				this.Border.BottomStyle = (BorderLineStyle)binReader.ReadByte();
				this.Border.BottomColor = ReadColor(binReader);
			}
		}

		void IRenderableItem.SetDefaultBoundValue(object value)
		{
		}

		void IRenderableItem.SetSecondaryBoundValue(object value)
		{
		}

        /// <summary>
        /// Bounds are stored in 1/1440-inch units (twips), formatted with the invariant culture;
        /// for example, a left edge of 1.5 inches is written as "2160".
        /// </summary>
        protected virtual void WriteBounds(XmlElement controlNode)
        {
            XmlAttribute attr = controlNode.OwnerDocument.CreateAttribute("Left");
            attr.Value = ((float)(Location.X * 1440)).ToString(CultureInfo.InvariantCulture);
            controlNode.Attributes.Append(attr);

            attr = controlNode.OwnerDocument.CreateAttribute("Top");
            attr.Value = ((float)(Location.Y * 1440)).ToString(CultureInfo.InvariantCulture);
            controlNode.Attributes.Append(attr);

            attr = controlNode.OwnerDocument.CreateAttribute("Width");
            attr.Value = ((float)(Size.Width * 1440)).ToString(CultureInfo.InvariantCulture);
            controlNode.Attributes.Append(attr);

            attr = controlNode.OwnerDocument.CreateAttribute("Height");
            attr.Value = ((float)(Size.Height * 1440)).ToString(CultureInfo.InvariantCulture);
            controlNode.Attributes.Append(attr);
        }

        /// <summary>
        /// Returns false at the first missing attribute; values read before that point have already
        /// been stored in the fields.
        /// </summary>
        protected virtual bool ReadBounds(XmlNode controlNode)
        {
            XmlNode itemAttr = controlNode.Attributes.GetNamedItem("Left");
            if (itemAttr == null) { return false; }
            m_location.X = float.Parse(itemAttr.Value, CultureInfo.InvariantCulture) / 1440;

            itemAttr = controlNode.Attributes.GetNamedItem("Top");
            if (itemAttr == null) { return false; }
            m_location.Y = float.Parse(itemAttr.Value, CultureInfo.InvariantCulture) / 1440;

            itemAttr = controlNode.Attributes.GetNamedItem("Width");
            if (itemAttr == null) { return false; }
            m_size.Width = float.Parse(itemAttr.Value, CultureInfo.InvariantCulture) / 1440;

            itemAttr = controlNode.Attributes.GetNamedItem("Height");
            if (itemAttr == null) { return false; }
            m_size.Height = float.Parse(itemAttr.Value, CultureInfo.InvariantCulture) / 1440;

            return true;
        }

		/// <summary>
		/// Has no effect when the control is unsited or the site offers no IComponentChangeService.
		/// </summary>
		protected void RaiseOnComponentChanging()
		{
			IComponentChangeService changingService = null;
			if (((IComponent)this).Site != null)
			{
				changingService = ((IComponent)this).Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			}
			if (changingService != null)
				changingService.OnComponentChanging(this, null);
		}

		protected void RaiseOnComponentChanged()
		{
			IComponentChangeService changedService = null;
			if (((IComponent)this).Site != null)
			{
				changedService = ((IComponent)this).Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			}
			if (changedService != null)
				changedService.OnComponentChanged(this, null, null, null);
		}

		/// <summary>
		/// Only values that differ from the defaults are written: DataField when non-empty, Visible
		/// only when false, Tag when set, and border sides whose style is not None. A border color
		/// is written only when it is not black, which matches ReadXml defaulting each color to
		/// black.
		/// </summary>
		protected virtual bool WriteXml(XmlElement controlNode)
		{ // method WriteXml
			ReportUtilities.WriteStringAttr(controlNode, "Name", Name);
			// A null or empty data field produces no attribute.
			if (m_dataField != null && m_dataField.Length != 0)
			{
				ReportUtilities.WriteStringAttr(controlNode, "DataField", m_dataField);
			}
			if (!_visible)
				ReportUtilities.WriteBoolAttr(controlNode, "Visible", _visible);
			if (m_tag != null)
			{
				ReportUtilities.WriteStringAttr(controlNode, "Tag", m_tag.ToString());
			}

			if (_border != null)
			{
				if (_border.LeftStyle != BorderLineStyle.None)
				{
					ReportUtilities.WriteI4Attr(controlNode, "BorderLeftStyle", (byte)_border.LeftStyle);
					if (_border.LeftColor != Color.Black)
						ReportUtilities.WriteI4Attr(controlNode, "BorderLeftColor", ReportUtilities.ColorToRGBInt(_border.LeftColor));
				}
				if (_border.TopStyle != BorderLineStyle.None)
				{
					ReportUtilities.WriteI4Attr(controlNode, "BorderTopStyle", (byte)_border.TopStyle);
					if (_border.TopColor != Color.Black)
						ReportUtilities.WriteI4Attr(controlNode, "BorderTopColor", ReportUtilities.ColorToRGBInt(_border.TopColor));
				}
				if (_border.RightStyle != BorderLineStyle.None)
				{
					ReportUtilities.WriteI4Attr(controlNode, "BorderRightStyle", (byte)_border.RightStyle);
					if (_border.RightColor != Color.Black)
						ReportUtilities.WriteI4Attr(controlNode, "BorderRightColor", ReportUtilities.ColorToRGBInt(_border.RightColor));
				}
				if (_border.BottomStyle != BorderLineStyle.None)
				{
					ReportUtilities.WriteI4Attr(controlNode, "BorderBottomStyle", (byte)_border.BottomStyle);
					if (_border.BottomColor != Color.Black)
						ReportUtilities.WriteI4Attr(controlNode, "BorderBottomColor", ReportUtilities.ColorToRGBInt(_border.BottomColor));
				}
			}

			// write out the control's bounds
		    WriteBounds(controlNode);

			return true;
		} // method WriteXml

		/// <summary>
		/// Returns false when Name or any bounds attribute is missing. The name, data field,
		/// visibility and tag may already have been applied by then, and the border is not read.
		/// </summary>
		protected virtual bool ReadXml(XmlNode controlNode)
		{ // method ReadXml
			RaiseOnComponentChanging();
			// read the control name
			XmlNode attr = controlNode.Attributes.GetNamedItem("Name");
			// A node without a Name attribute is rejected before any field is changed.
			if (attr == null)
			{
				return false;
			}
			// set the control name
			if( site == null)
			{
				m_name = attr.Value;
			}
			else
			{
				// When sited, the name is set through the property descriptor so that the
				// designer's property machinery sees the change; it is set only when it differs
				// from the current name.
				PropertyDescriptor pd = TypeDescriptor.GetProperties(this)["Name"];
				if (pd != null && m_name != null && m_name.CompareTo(attr.Value) != 0)
				{
					pd.SetValue(this, attr.Value);
				}
			}

			// read the binding information
			attr = controlNode.Attributes.GetNamedItem("DataField");
			if (attr != null)
			{
				m_dataField = attr.Value;
			}

			// read the visibility
			_visible = true;
			// Visible defaults to true and is changed only when the attribute is present, because
			// WriteXml writes it only when false.
			PropertyNames2.ReadBool(controlNode, "Visible", ref _visible);

			// read the control tag
			m_tag = null;
			attr = controlNode.Attributes.GetNamedItem("Tag");
			if (attr != null)
			{
				m_tag = attr.Value;
			}

			// read the control's bounds
		    if (!ReadBounds(controlNode)) { return false; }

			// read border, if any
			Border lineStyle = null;

			// The existing border is updated in place if there is one; otherwise a new Border is
			// filled and stored at the end.
			if (_border != null)
			{
				lineStyle = _border;
			}
			else
			{
				lineStyle = new Border();
			}

			// Receives each side's color value, which is used only when its color attribute was
			// read.
			int rgbVal = 0;

			attr = controlNode.Attributes.GetNamedItem("BorderLeftStyle");
			if (attr != null)
			{
				// The style is parsed as an int and narrowed to a byte, matching the byte value
				// that WriteXml wrote.
				lineStyle.LeftStyle = (BorderLineStyle)(byte)int.Parse(attr.Value);
				// Black is the default for this side when no color attribute is present, since
				// WriteXml omits black.
				lineStyle.LeftColor = Color.Black;
				if (PropertyNames2.ReadInt32(controlNode, "BorderLeftColor", ref rgbVal))
					lineStyle.LeftColor = ReportUtilities.RGBIntToColor(rgbVal);
			}
			attr = controlNode.Attributes.GetNamedItem("BorderTopStyle");
			if (attr != null)
			{
				lineStyle.TopStyle = (BorderLineStyle)(byte)int.Parse(attr.Value);
				lineStyle.TopColor = Color.Black;
				if (PropertyNames2.ReadInt32(controlNode, "BorderTopColor", ref rgbVal))
					lineStyle.TopColor = ReportUtilities.RGBIntToColor(rgbVal);
			}
			attr = controlNode.Attributes.GetNamedItem("BorderRightStyle");
			if (attr != null)
			{
				lineStyle.RightStyle = (BorderLineStyle)(byte)int.Parse(attr.Value);
				lineStyle.RightColor = Color.Black;
				if (PropertyNames2.ReadInt32(controlNode, "BorderRightColor", ref rgbVal))
					lineStyle.RightColor = ReportUtilities.RGBIntToColor(rgbVal);
			}
			attr = controlNode.Attributes.GetNamedItem("BorderBottomStyle");
			if (attr != null)
			{
				lineStyle.BottomStyle = (BorderLineStyle)(byte)int.Parse(attr.Value);
				lineStyle.BottomColor = Color.Black;
				if (PropertyNames2.ReadInt32(controlNode, "BorderBottomColor", ref rgbVal))
					lineStyle.BottomColor = ReportUtilities.RGBIntToColor(rgbVal);
			}
			_border = lineStyle;

			// Only a sited control re-reads the owning report from the designer host and applies
			// that report's style sheet.
			if (site != null)
			{
				IDesignerHost host = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (host != null)
				{
					m_theReport = host.RootComponent;
				}
				if (m_theReport != null)
				{
					SectionReport rpt = m_theReport as SectionReport;
					if (rpt != null)
					{
					    ((IRenderableItem)this).SetStyleSheet(((IStyleSheetProvider)rpt).StyleSheet);
					}
				}
			}

			return true;
		} // method ReadXml

		bool IPersistControl.WriteXml(XmlElement node)
		{
			return WriteXml(node);
		}

		bool IPersistControl.ReadXml(XmlNode node)
		{
			return ReadXml(node);
		}

		/// <summary>
		/// Because of the Conditional attribute, calls to this overload are removed unless
		/// DEBUG_CONTROLS is defined.
		/// </summary>
		[Conditional("DEBUG_CONTROLS")]
		internal static void LogStr(string aString)
		{
		}

		[Conditional("DEBUG_CONTROLS")]
		internal static void LogStr(string aString, string path)
		{
			// Appends one line to the file at path, creating the file if it does not exist; calls
			// exist only in builds that define DEBUG_CONTROLS.
			FileStream aStream = new FileStream(path, FileMode.Append);

			StreamWriter aWriter = new StreamWriter(aStream);

			aWriter.WriteLine(aString);
			aWriter.Close();
			aStream.Close();
		}

		/// <summary>
		/// Called by the Location setter only after m_location has changed; the base hook does
		/// nothing.
		/// </summary>
		internal void LocationChanged()
		{
			InternalLocationChanged();
		}

		internal virtual void InternalLocationChanged()
		{
		}

		/// <summary>
		/// Called by the Size setter only after m_size has changed; the base hook does nothing.
		/// </summary>
		internal void SizeChanged()
		{
			InternalSizeChanged();
		}

		internal virtual void InternalSizeChanged()
		{
		}
        protected float CalcLineHeight(Document.Drawing.Font font, float lineSpacing)
        {
            // Line spacing is given in points and converted to inches before being added; for
            // example, 12 points of spacing adds 12/72, about 0.1667 inch, to the font's line
            // height.
            return ((ITextLineHeightService)TextLayout).GetLineHeight(font) + (lineSpacing / INCHTOPOINT);
        }
		/// <summary>
		/// Right, Center and Justify map directly, and any other value, including Inherit, becomes
		/// Left.
		/// </summary>
		internal static TextAlignment AlignCSSToCanvas(ddTextAlignTypes alignment)
		{ // method AlignCSSToCanvas
			switch (alignment)
			{ // switch on alignment
				case ddTextAlignTypes.Right:
					return TextAlignment.Right;
				case ddTextAlignTypes.Center:
					return TextAlignment.Center;
				case ddTextAlignTypes.Justify:
					return TextAlignment.Justify;
				default:
					return TextAlignment.Left;
			} // switch on alignment
		} // method AlignCSSToCanvas

		/// <summary>
		/// Unlisted values fall back to Auto, so this and JustifyCSSToCanvas round-trip only the
		/// three listed values.
		/// </summary>
		internal static ddTextJustifyTypes JustifyCanvasToCSS(TextJustify justify)
		{ // method JustifyCanvasToCSS
			switch (justify)
			{ // switch on alignment
				case TextJustify.Auto:
					return ddTextJustifyTypes.Auto;
				case TextJustify.Distribute:
					return ddTextJustifyTypes.Distribute;
				case TextJustify.DistributeAllLines:
					return ddTextJustifyTypes.Distribute_all_lines;
				default:
					return ddTextJustifyTypes.Auto;
			} // switch on alignment
		} // method JustifyCanvasToCSS

		internal static TextJustify JustifyCSSToCanvas(ddTextJustifyTypes justify)
		{ // method JustifyCSSToCanvas
			switch (justify)
			{ // switch on alignment
				case ddTextJustifyTypes.Auto:
					return TextJustify.Auto;
				case ddTextJustifyTypes.Distribute:
					return TextJustify.Distribute;
				case ddTextJustifyTypes.Distribute_all_lines:
					return TextJustify.DistributeAllLines;
				default:
					return TextJustify.Auto;
			} // switch on alignment
		} // method JustifyCSSToCanvas

        /// <summary>
        /// Unknown canvas alignments map to Inherit, whereas AlignCSSToCanvas maps Inherit to Left,
        /// so the two are not exact inverses.
        /// </summary>
        internal static ddTextAlignTypes AlignCanvasToCSS(TextAlignment alignment)
		{ // method AlignCanvasToCSS
			switch (alignment)
			{ // switch on alignment
				case TextAlignment.Center:
					return ddTextAlignTypes.Center;
				case TextAlignment.Left:
					return ddTextAlignTypes.Left;
				case TextAlignment.Right:
					return ddTextAlignTypes.Right;
				case TextAlignment.Justify:
					return ddTextAlignTypes.Justify;
				default:
					return ddTextAlignTypes.Inherit;
			} // switch on alignment
		} // method AlignCanvasToCSS

		/// <summary>
		/// Anything other than Middle or Bottom maps to Top.
		/// </summary>
		internal static VerticalTextAlignment VAlignCSSToCanvas(ddVerticalAlignTypes alignment)
		{ // method VAlignCSSToCanvas
			switch (alignment)
			{ // switch on alignment
				case ddVerticalAlignTypes.Middle:
					return VerticalTextAlignment.Middle;
				case ddVerticalAlignTypes.Bottom:
					return VerticalTextAlignment.Bottom;
				default:
					return VerticalTextAlignment.Top;
			} // switch on alignment
		} // method VAlignCSSToCanvas

		internal static ddVerticalAlignTypes VAlignCanvasToCSS(VerticalTextAlignment alignment)
		{ // method VAlignCanvasToCSS
			switch (alignment)
			{ // switch on alignment
				case VerticalTextAlignment.Middle:
					return ddVerticalAlignTypes.Middle;
				case VerticalTextAlignment.Bottom:
					return ddVerticalAlignTypes.Bottom;
				default:
					return ddVerticalAlignTypes.Top;
			} // switch on alignment
		} // method VAlignCanvasToCSS

		/// <summary>
		/// Any stored value with zero alpha is replaced by Color.Transparent, whatever its RGB
		/// part.
		/// </summary>
		internal Color ReadColor(BinaryReader reader)
		{ // method ReadColor
			Color c = Color.FromArgb(reader.ReadInt32());
			if (c.A == 0)
				c = Color.Transparent;
			return c;
		} // method ReadColor

        #endregion Misc Helper Functions and Properties

		#region Z-ORDERING METHODS

		/// <summary>
		/// Brings the <see cref="ARControl"/> object to the front of
		/// the z-order of controls.
		/// </summary>
		[GrapeCity.ActiveReports.Internal.LocalizedDescription("Desc_ARControl_BringToFront")]
		public void BringToFront()
		{
			// A control that belongs to no collection ignores the request.
			if (m_parentControls == null)
			{
				return;
			}
			m_parentControls.BringToFront(this);
		} // end of method BringToFront()

		/// <summary>
		/// Sends the <see cref="ARControl"/> object to the rear of
		/// the z-order of controls.
		/// </summary>
		[GrapeCity.ActiveReports.Internal.LocalizedDescription("Desc_ARControl_SendToBack")]
		public void SendToBack()
		{
			// A control that belongs to no collection ignores the request.
			if (m_parentControls == null)
			{
				return;
			}
			m_parentControls.SendToBack(this);
		} // end of method SendToBack()

		#endregion Z-ORDERING METHODS

		/// Layout version 3.1 and 3.5 holds boundaries constraints.
		protected internal static readonly RectangleF BOUNDSCONSTRAINTS = RectangleF.FromLTRB(-10000.0F, -10000.0F, 10000.0F, 10000.0F);

		//tree version indicates if save format has changed (starting from service release 4)
		internal const decimal ActualLayoutVersion = 3.5M;


    } // class ARControl
}
