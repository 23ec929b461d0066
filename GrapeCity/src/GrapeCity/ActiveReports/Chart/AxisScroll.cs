using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Represents item that specifies scroll bar parameters for specified axis.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(AxisScrollConverter))]
	public sealed class AxisScroll : ItedalteVik
	{
		private double scrollPosition = 0;
		private double scrollLength = 0;
		private double scrollStepSize = 1;
		private bool visible = false;
		private bool enabled = false;
		private Color backColor = Color.FromArgb( 172, 168, 153 );
		private Color buttonColor = Color.FromArgb( 236, 233, 216 );
		private Color outlineColor = Color.Black;
		private int width = 10;
		private static readonly PropertyInfo[] AllProperties;

		static AxisScroll()
		{
			// Reflection runs once per type, and the result is shared by every instance for
			// comparison; public instance properties marked GraphXmlNonSerializable are left out.
			AllProperties = typeof(AxisScroll)
				.GetProperties(BindingFlags.Instance |
					BindingFlags.Public)
				.Where(p=>Attribute.GetCustomAttribute(p,typeof(GraphXmlNonSerializableAttribute))==null)
				.ToArray();
		}

		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
		{
			return AllProperties;
		}

		/// <summary>
		/// Creates new instance of AxisScroll.
		/// </summary>
		public AxisScroll()
		{}

		/// <summary>
		/// Initializes AxisScroll class from the xml representation.
		/// </summary>
		public AxisScroll(string xml):this(xml, null)
		{
		}

		/// <summary>
		/// Initializes AxisScroll class from the xml representation with serialization context.
		/// </summary>
		public AxisScroll(string xml, GraphXmlSerializationContext context):this()
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(new System.IO.StringReader(xml));
			// Reads only the document's first child, so any leading XML declaration or comment
			// would be used as the item; without a given context, a FromXml context is built over
			// this document.
			FromXml(doc.FirstChild, context??new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
		}

		/// <summary>
		/// Returns deep clone of the object.
		/// </summary>
		public override object Clone()
		{
			// Clears the cached scroll bar on this instance, not on the clone, so the next
			// BuildRenderState here builds a new control.
			AxisScroll clone = (AxisScroll)base.Clone();
			pcAxisScroll = null;
			return clone;
		}

		/// <summary>
		/// Gets or sets current scroll bar thumb top side position. 
		/// </summary>
		[LocalizedDescription("Description_AxisScroll_Position")]
		[DefaultValue(0.0)]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(DoubleConverter))]
		public double ScrollPosition
		{
			get {return scrollPosition;}
			set 
			{
				scrollPosition = value;
				NotifyOnAnyPropertyChange( value );
			}
		}

		/// <summary>
		/// Gets or sets current scroll bar thumb length (in fraction of available area).
		/// </summary>
		[LocalizedDescription("Description_AxisScroll_Length")]
		[DefaultValue(0.0)]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(DoubleConverter))]
		public double ScrollLength
		{
			get {return scrollLength;}
			set 
			{
				// Stored as an absolute value, so -0.25 becomes 0.25, but the notification
				// receives the raw value as it was passed in.
				scrollLength = Math.Abs( value );
				NotifyOnAnyPropertyChange( value );
			}
		}

		/// <summary>
		/// Gets or sets the size of the step when scrolling with the scroll buttons.
		/// </summary>
		[LocalizedDescription("Description_AxisScroll_StepSize")]
		[DefaultValue(1.0)]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(DoubleConverter))]
		public double ScrollStepSize
		{
			get {return scrollStepSize;}
			set 
			{
				// Same rule as ScrollLength: a step of -2 is stored as 2, and the raw value is
				// sent in the notification.
				scrollStepSize = Math.Abs( value );
				NotifyOnAnyPropertyChange( value );
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies if scroll bar is visible.
		/// </summary>
		[LocalizedDescription("Description_AxisScroll_Visible")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool Visible
		{
			get {return visible;}
			set 
			{
				visible = value;
				NotifyOnAnyPropertyChange( value );
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies if it's possible to scroll graph.
		/// </summary>
		[LocalizedDescription("Description_AxisScroll_Enabled")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool Enabled
		{
			get {return enabled;}
			set 
			{
				enabled = value;
				NotifyOnAnyPropertyChange( value );
			}
		}

		/// <summary>
		/// Gets or sets a background color for the whole scroll control.
		/// </summary>
		[LocalizedDescription("Description_AxisScroll_BackColor")]
		[DefaultValue(typeof(Color), "ControlDark")]
		[RefreshProperties(RefreshProperties.All)]
		public Color BackColor
		{
			get {return backColor;}
			set 
			{
				backColor = value;
				NotifyOnAnyPropertyChange( value );
			}
		}

		/// <summary>
		/// Gets or sets a color of the scroll buttons.
		/// </summary>
		[LocalizedDescription("Description_AxisScroll_ButtonColor")]
		[DefaultValue(typeof(Color), "Control")]
		[RefreshProperties(RefreshProperties.All)]
		public Color ButtonColor
		{
			get {return buttonColor;}
			set 
			{
				buttonColor = value;
				NotifyOnAnyPropertyChange( value );
			}
		}

		/// <summary>
		/// Gets or sets a color of the scroll control's border.
		/// </summary>
		[LocalizedDescription("Description_AxisScroll_OutlineColor")]
		[DefaultValue(typeof(Color), "WindowFrame")]
		[RefreshProperties(RefreshProperties.All)]
		public Color OutlineColor
		{
			get {return outlineColor;}
			set 
			{
				outlineColor = value;
				NotifyOnAnyPropertyChange( value );
			}
		}

		/// <summary>
		/// Gets or sets width (in pixels) of the scroll control.
		/// </summary>
		[LocalizedDescription("Description_AxisScroll_Width")]
		[DefaultValue(10)]
		[RefreshProperties(RefreshProperties.All)]
		public int Width
		{
			get {return width;}
			set 
			{
				// Negative widths are clamped to 0; the notification still carries the unclamped
				// value.
				width = Math.Max( 0, value );
				NotifyOnAnyPropertyChange( value );
			}
		}

		/// <summary>
		/// Name should be empty in AxisScroll class. So it's browsable attribute set to false.
		/// </summary>
		[Browsable(false)]
		public new string Name
		{
			get{ return base.Name; }
			set{ base.Name = value; }
		}

		[NonSerialized]
		private int oldHash = -1;
		[NonSerialized]
		private RangeScrollBar pcAxisScroll;
		/// <summary>
		/// Rebuilds when dirty, when no bar is cached yet, or when a non-zero componentID differs
		/// from the last one; an ID of 0 never forces a rebuild by itself.
		/// </summary>
		internal RangeScrollBar BuildRenderState(int componentID)
		{
			if (((IGraphItem)this).IsDirty || pcAxisScroll == null || (componentID != 0 && oldHash != componentID))
			{
				pcAxisScroll = new RangeScrollBar();
				pcAxisScroll.TrackColor = backColor;
				pcAxisScroll.ButtonColor = buttonColor;
				pcAxisScroll.Enabled = enabled;
				pcAxisScroll.BorderColor = outlineColor;
				pcAxisScroll.ThumbSize = scrollLength;
				pcAxisScroll.Position = scrollPosition;
				pcAxisScroll.StepSize = scrollStepSize;
				pcAxisScroll.ButtonsVisible = visible;
				pcAxisScroll.ButtonSize = width;
				// The handler is attached only when the bar is both enabled and visible; otherwise
				// user scrolling is not written back into ScrollPosition.
				if (enabled && visible)
				{
					pcAxisScroll.PositionChanged += new RangeScrollBar.PositionChangedHandler(OnScroller);
				}
				// Clearing dirty after the build lets later calls reuse the cached bar until a
				// property changes or the ID changes.
				oldHash = componentID;
				((IGraphItem)this).IsDirty = false;
			}
			return pcAxisScroll;
		}

		/// <summary>
		/// True only when every scroll setting equals a freshly built instance; Name is not
		/// compared.
		/// </summary>
		internal bool IsSameAs()
		{
			AxisScroll defaultPropAxisScroll = new AxisScroll();
			return backColor == defaultPropAxisScroll.backColor
				&& buttonColor == defaultPropAxisScroll.buttonColor
				&& enabled == defaultPropAxisScroll.enabled
				&& outlineColor == defaultPropAxisScroll.outlineColor
				&& scrollLength == defaultPropAxisScroll.scrollLength
				&& scrollPosition == defaultPropAxisScroll.scrollPosition
				&& scrollStepSize == defaultPropAxisScroll.scrollStepSize
				&& visible == defaultPropAxisScroll.visible
				&& width == defaultPropAxisScroll.width;
		}

		/// <summary>
		/// Writing the user's position through the property would mark the item dirty; restoring
		/// the earlier clean state keeps the next BuildRenderState from rebuilding the bar
		/// mid-scroll.
		/// </summary>
		private void OnScroller(object sender, RangeScrollBar.ScrollPositionEventArgs e)
		{
			bool wasDirty = ((IGraphItem)this).IsDirty;
			ScrollPosition = e.Position;
			if( !wasDirty )
				((IGraphItem)this).IsDirty = false;
		}
	}
}
