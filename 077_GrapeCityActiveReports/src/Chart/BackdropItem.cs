using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;

using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Styling;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Color = System.Drawing.Color;
using Image = GrapeCity.ActiveReports.Chart.Drawing.Image;
using GradientType = GrapeCity.ActiveReports.Chart.Graphics.GradientType;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Represents properties that determine the background of a chart.
	/// </summary>
	[
	Serializable(),
	TypeConverter( typeof( Converter ) )
	]
	public sealed class BackdropItem : Backdrop, IMouseEnabled, IMouseHandler
	{
		/// <summary>
		/// The context menu is excluded from binary serialization, so a deserialized backdrop
		/// always starts with a null menu. Equals, and therefore equality after a round trip,
		/// depends on this field.
		/// </summary>
		[NonSerialized]
		private object					contextMenu = null;
		private GraphMouseEventHandler	mouseMove;
		private GraphMouseEventHandler	mouseDown;
		private GraphMouseEventHandler	mouseEnter;
		private GraphMouseEventHandler	mouseHover;
		private GraphMouseEventHandler	mouseLeave;
		private GraphMouseEventHandler  mouseUp;
   	 	private GraphMouseEventHandler  mouseWheel;

		#region Constructors

		public BackdropItem()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackdropItem"/> class.
		/// </summary>
		/// <param name="antiAliasMode">The anti-alias mode.</param>
		public BackdropItem(AntiAliasMode antiAliasMode)
			: base(antiAliasMode)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackdropItem"/> class.
		/// </summary>
		/// <param name="color">The color.</param>
		public BackdropItem(Color color)
			: base(color)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackdropItem"/> class.
		/// </summary>
		/// <param name="color">The color.</param>
		/// <param name="antiAliasMode">The anti-alias mode.</param>
		public BackdropItem(Color color, AntiAliasMode antiAliasMode)
			: base(color, antiAliasMode)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackdropItem"/> class.
		/// </summary>
		/// <param name="color">The color.</param>
		/// <param name="alpha">The alpha.</param>
		public BackdropItem(Color color, byte alpha)
			: base(color, alpha)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackdropItem"/> class.
		/// </summary>
		/// <param name="color">
		/// The color.
		/// </param>
		/// <param name="alpha">
		/// The alpha.
		/// </param>
		/// <param name="antiAliasMode">
		/// The anti-alias mode.
		/// </param>
		public BackdropItem(Color color, byte alpha, AntiAliasMode antiAliasMode)
			: base(color, alpha, antiAliasMode)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackdropItem"/> class.
		/// </summary>
		/// <param name="gradient">The gradient.</param>
		/// <param name="color">The color.</param>
		/// <param name="color2">The color2.</param>
		public BackdropItem(GradientType gradient, Color color, Color color2)
			: base(gradient, color, color2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackdropItem"/> class.
		/// </summary>
		/// <param name="gradient">The gradient.</param>
		/// <param name="color">The color.</param>
		/// <param name="color2">The color2.</param>
		/// <param name="antiAliasMode">The anti-alias mode.</param>
		public BackdropItem(GradientType gradient, Color color, Color color2, AntiAliasMode antiAliasMode)
			: base(gradient, color, color2, antiAliasMode)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackdropItem"/> class.
		/// </summary>
		/// <param name="pattern">The pattern.</param>
		/// <param name="color">The color.</param>
		/// <param name="color2">The color2.</param>
		public BackdropItem(HatchStyle pattern, Color color, Color color2)
			: base(pattern, color, color2)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackdropItem"/> class.
		/// </summary>
		/// <param name="pattern"></param>
		/// <param name="color"></param>
		/// <param name="color2"></param>
		/// <param name="antiAliasMode"></param>
		public BackdropItem(HatchStyle pattern, Color color, Color color2, AntiAliasMode antiAliasMode)
			: base(pattern, color, color2, antiAliasMode)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackdropItem"/> class.
		/// </summary>
		/// <param name="picture"></param>
		/// <param name="pictureAlignment"></param>
		public BackdropItem(Image picture, PicturePutStyle pictureAlignment)
			: base(picture, pictureAlignment)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackdropItem"/> class.
		/// </summary>
		/// <param name="picture"></param>
		/// <param name="pictureAlignment"></param>
		/// <param name="antiAliasMode"></param>
		public BackdropItem(Image picture, PicturePutStyle pictureAlignment, AntiAliasMode antiAliasMode)
			: base(picture, pictureAlignment, antiAliasMode)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackdropItem"/> class.
		/// </summary>
		/// <param name="style">The style.</param>
		/// <param name="color">The color.</param>
		/// <param name="color2">The color2.</param>
		/// <param name="gradient">The gradient.</param>
		/// <param name="pattern">The pattern.</param>
		/// <param name="picture">The picture.</param>
		/// <param name="pictureAlignment">The picture alignment.</param>
		public BackdropItem(BackdropStyle style, Color color, Color color2, GradientType gradient, HatchStyle pattern, Image picture, PicturePutStyle pictureAlignment)
			: base(style, color, color2, gradient, pattern, picture, pictureAlignment)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackdropItem"/> class.
		/// </summary>
		/// <param name="style">The style.</param>
		/// <param name="color">The color.</param>
		/// <param name="color2">The color2.</param>
		/// <param name="gradient">The gradient.</param>
		/// <param name="pattern">The pattern.</param>
		/// <param name="picture">The picture.</param>
		/// <param name="pictureAlignment">The picture alignment.</param>
		/// <param name="antiAliasMode">The anti-alias mode.</param>
		public BackdropItem(BackdropStyle style, Color color, Color color2, GradientType gradient, HatchStyle pattern, Image picture, PicturePutStyle pictureAlignment, AntiAliasMode antiAliasMode)
			: base(style, color, color2, gradient, pattern, picture, pictureAlignment, antiAliasMode)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackdropItem"/> class.
		/// </summary>
		/// <param name="style">The style.</param>
		/// <param name="color">The color.</param>
		/// <param name="color2">The color2.</param>
		/// <param name="gradient">The gradient.</param>
		/// <param name="pattern">The pattern.</param>
		/// <param name="picture">The picture.</param>
		/// <param name="pictureAlignment">The picture alignment.</param>
		/// <param name="alpha">The alpha.</param>
		public BackdropItem(BackdropStyle style, Color color, Color color2, GradientType gradient, HatchStyle pattern, Image picture, PicturePutStyle pictureAlignment, byte alpha)
			: base(style, color, color2, gradient, pattern, picture, pictureAlignment, alpha)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackdropItem"/> class.
		/// </summary>
		/// <param name="style">The style.</param>
		/// <param name="color">The color.</param>
		/// <param name="color2">The color2.</param>
		/// <param name="gradient">The gradient.</param>
		/// <param name="pattern">The pattern.</param>
		/// <param name="picture">The picture.</param>
		/// <param name="pictureAlignment">The picture alignment.</param>
		/// <param name="alpha">The alpha.</param>
		/// <param name="antiAliasMode">
		/// The anti-alias mode.
		/// </param>
		public BackdropItem(BackdropStyle style, Color color, Color color2, GradientType gradient, HatchStyle pattern, Image picture, PicturePutStyle pictureAlignment, byte alpha, AntiAliasMode antiAliasMode)
			: base(style, color, color2, gradient, pattern, picture, pictureAlignment, alpha, antiAliasMode)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackdropItem"/> class.
		/// </summary>
		/// <param name="style">The style.</param>
		/// <param name="color">The color.</param>
		/// <param name="color2">The color2.</param>
		/// <param name="gradient">The gradient.</param>
		/// <param name="pattern">The pattern.</param>
		/// <param name="picture">The picture.</param>
		/// <param name="pictureAlignment">The picture alignment.</param>
		/// <param name="alpha">The alpha.</param>
		/// <param name="antiAliasMode">
		/// The anti-alias mode.
		/// </param>
		/// <param name="contextMenu">
		/// The context menu.
		/// </param>
		public BackdropItem(BackdropStyle style, Color color, Color color2, GradientType gradient, HatchStyle pattern, Image picture, PicturePutStyle pictureAlignment, byte alpha, AntiAliasMode antiAliasMode, object contextMenu)
			: base(style, color, color2, gradient, pattern, picture, pictureAlignment, alpha, antiAliasMode)
		{
			// Only this constructor accepts a context menu. Every other constructor leaves it null
			// until the ContextMenu property is set.
			this.contextMenu = contextMenu;
		}

		public BackdropItem(string xml)
			: this(xml, null)
		{
		}

		/// <summary>
		/// Builds defaults first through the parameterless constructor, then overwrites them from
		/// the XML. A null context is passed through unchanged by the single-argument overload.
		/// </summary>
		public BackdropItem(string xml, GraphXmlSerializationContext context)
			: this()
		{
			this.FromXml(xml, context);
		}

		#endregion

		#region Events

		/// <summary>
		/// Handlers are added with a compare-and-swap loop rather than a lock. Each pass combines
		/// onto the snapshot it read and retries if another thread replaced the field in between,
		/// so concurrent subscriptions are never lost. The same pattern repeats for every mouse
		/// event below.
		/// </summary>
		public event GraphMouseEventHandler MouseMove
		{
			add
			{
				GraphMouseEventHandler old;
				GraphMouseEventHandler current = mouseMove;
				do
				{
					old = current;
					GraphMouseEventHandler combined = (GraphMouseEventHandler)Delegate.Combine(old,value);
					// CompareExchange returns the value the field held before the call. If it
					// differs from the snapshot, another thread won the race and the loop runs
					// again with that newer value.
					current = System.Threading.Interlocked.CompareExchange(ref mouseMove,combined,old);
				}
					while(current != old);
			}
			// Removal mirrors addition. Delegate.Remove returns the list unchanged when the
			// handler is not subscribed, and it returns null once the last handler is removed, so
			// NeedMouseHandling sees the event as empty again.
			remove
			{
				GraphMouseEventHandler old;
				GraphMouseEventHandler current = mouseMove;
				do
				{
					old = current;
					GraphMouseEventHandler removed = (GraphMouseEventHandler)Delegate.Remove(old,value);
					current = System.Threading.Interlocked.CompareExchange(ref mouseMove,removed,old);
				}
					while(current != old);
			}
		}

		public event GraphMouseEventHandler MouseDown
		{
			add
			{
				GraphMouseEventHandler old;
				GraphMouseEventHandler current = mouseDown;
				do
				{
					old = current;
					GraphMouseEventHandler combined = (GraphMouseEventHandler)Delegate.Combine(old,value);
					current = System.Threading.Interlocked.CompareExchange(ref mouseDown,combined,old);
				}
					while(current != old);
			}
			remove
			{
				GraphMouseEventHandler old;
				GraphMouseEventHandler current = mouseDown;
				do
				{
					old = current;
					GraphMouseEventHandler removed = (GraphMouseEventHandler)Delegate.Remove(old,value);
					current = System.Threading.Interlocked.CompareExchange(ref mouseDown,removed,old);
				}
					while(current != old);
			}
		}

		public event GraphMouseEventHandler MouseEnter
		{
			add
			{
				GraphMouseEventHandler old;
				GraphMouseEventHandler current = mouseEnter;
				do
				{
					old = current;
					GraphMouseEventHandler combined = (GraphMouseEventHandler)Delegate.Combine(old,value);
					current = System.Threading.Interlocked.CompareExchange(ref mouseEnter,combined,old);
				}
					while(current != old);
			}
			remove
			{
				GraphMouseEventHandler old;
				GraphMouseEventHandler current = mouseEnter;
				do
				{
					old = current;
					GraphMouseEventHandler removed = (GraphMouseEventHandler)Delegate.Remove(old,value);
					current = System.Threading.Interlocked.CompareExchange(ref mouseEnter,removed,old);
				}
					while(current != old);
			}
		}

		public event GraphMouseEventHandler MouseHover
		{
			add
			{
				GraphMouseEventHandler old;
				GraphMouseEventHandler current = mouseHover;
				do
				{
					old = current;
					GraphMouseEventHandler combined = (GraphMouseEventHandler)Delegate.Combine(old,value);
					current = System.Threading.Interlocked.CompareExchange(ref mouseHover,combined,old);
				}
					while(current != old);
			}
			remove
			{
				GraphMouseEventHandler old;
				GraphMouseEventHandler current = mouseHover;
				do
				{
					old = current;
					GraphMouseEventHandler removed = (GraphMouseEventHandler)Delegate.Remove(old,value);
					current = System.Threading.Interlocked.CompareExchange(ref mouseHover,removed,old);
				}
					while(current != old);
			}
		}

		public event GraphMouseEventHandler MouseLeave
		{
			add
			{
				GraphMouseEventHandler old;
				GraphMouseEventHandler current = mouseLeave;
				do
				{
					old = current;
					GraphMouseEventHandler combined = (GraphMouseEventHandler)Delegate.Combine(old,value);
					current = System.Threading.Interlocked.CompareExchange(ref mouseLeave,combined,old);
				}
					while(current != old);
			}
			remove
			{
				GraphMouseEventHandler old;
				GraphMouseEventHandler current = mouseLeave;
				do
				{
					old = current;
					GraphMouseEventHandler removed = (GraphMouseEventHandler)Delegate.Remove(old,value);
					current = System.Threading.Interlocked.CompareExchange(ref mouseLeave,removed,old);
				}
					while(current != old);
			}
		}

		public event GraphMouseEventHandler MouseUp
		{
			add
			{
				GraphMouseEventHandler old;
				GraphMouseEventHandler current = mouseUp;
				do
				{
					old = current;
					GraphMouseEventHandler combined = (GraphMouseEventHandler)Delegate.Combine(old,value);
					current = System.Threading.Interlocked.CompareExchange(ref mouseUp,combined,old);
				}
					while(current != old);
			}
			remove
			{
				GraphMouseEventHandler old;
				GraphMouseEventHandler current = mouseUp;
				do
				{
					old = current;
					GraphMouseEventHandler removed = (GraphMouseEventHandler)Delegate.Remove(old,value);
					current = System.Threading.Interlocked.CompareExchange(ref mouseUp,removed,old);
				}
					while(current != old);
			}
		}

   		public event GraphMouseEventHandler MouseWheel
		{
			add
			{
				GraphMouseEventHandler old;
				GraphMouseEventHandler current = mouseWheel;
				do
				{
					old = current;
					GraphMouseEventHandler combined = (GraphMouseEventHandler)Delegate.Combine(old,value);
					current = System.Threading.Interlocked.CompareExchange(ref mouseWheel,combined,old);
				}
					while(current != old);
			}
			remove
			{
				GraphMouseEventHandler old;
				GraphMouseEventHandler current = mouseWheel;
				do
				{
					old = current;
					GraphMouseEventHandler removed = (GraphMouseEventHandler)Delegate.Remove(old,value);
					current = System.Threading.Interlocked.CompareExchange(ref mouseWheel,removed,old);
				}
					while(current != old);
			}
		}

		#endregion Events

		#region IMouseEnabled Members
		/// <summary>
		/// Tells the chart whether this backdrop must be hit-tested for mouse input. It answers
		/// false only when there is no context menu, no handler on any of the seven events, and
		/// MouseHandlingHelper reports nothing else that needs it. Adding a new event field without
		/// listing it here would leave that event's handlers without input.
		/// </summary>
		bool IMouseEnabled.NeedMouseHandling()
		{
			if (		null == contextMenu
				&&	null == mouseDown
				&&	null == mouseEnter
				&&	null == mouseHover
				&&	null == mouseLeave
				&& null == mouseMove
				&& null == mouseUp
				&& null == mouseWheel
				&&	false == MouseHandlingHelper.IsMouseHandlingRequired(this)
			)
			{
				return false;
			}
			return true;
		}

		#endregion

		#region Event Pulsing Methods
		/// <summary>
		/// Each raise method passes this item as the sender and does nothing when no handler is
		/// subscribed.
		/// </summary>
		public void OnMouseMove(GraphMouseEventArgs e)
		{
			if (mouseMove != null)
			{
				mouseMove(this, e);
			}
		}

		public void OnMouseDown(GraphMouseEventArgs e)
		{
			if (mouseDown != null)
			{
				mouseDown(this, e);
			}
		}


		public void OnMouseEnter(GraphMouseEventArgs e)
		{
			if (mouseEnter != null)
			{
				mouseEnter(this, e);
			}
		}

		public void OnMouseHover(GraphMouseEventArgs e)
		{
			if (mouseHover != null)
			{
				mouseHover(this, e);
			}
		}

		public void OnMouseLeave(GraphMouseEventArgs e)
		{
			if (mouseLeave != null)
			{
				mouseLeave(this, e);
			}
		}

		public void OnMouseUp(GraphMouseEventArgs e)
		{
			if (mouseUp != null)
			{
				mouseUp(this, e);
			}
		}

		public void OnMouseWheel(GraphMouseEventArgs e)
		{
			if (mouseWheel != null)
			{
				mouseWheel(this, e);
			}
		}

		#endregion Event Pulsing Methods

		/// <summary>
		/// Builds the render-side element and attaches this item as its mouse handler. A handler
		/// already set on the element by the base conversion is kept. This item is attached only
		/// when it actually needs mouse input, so backdrops without handlers add no hit-testing
		/// work.
		/// </summary>
		internal override ElementBase ToCoreObject(int generation)
		{
			BackdropElement coreBackdrop = (BackdropElement)base.ToCoreObject(generation);
			if (coreBackdrop.ControlMouseHandler == null && ((IMouseEnabled)this).NeedMouseHandling())
			{
				coreBackdrop.ControlMouseHandler = this;
			}
			// Anti-alias settings are applied after the handler is wired, on the same element that
			// is returned.
			ApplyAASettingsToCoreObject(coreBackdrop);
			return coreBackdrop;
		}

		#region Properties
		
		/// <summary>
		/// Gets or sets a reference to the component that is associated with this element.
		/// </summary>
		[DefaultValue(null),
		RefreshProperties(RefreshProperties.All),
		Browsable(false)]
		public object ContextMenu
		{
			get
			{
				return contextMenu;
			}
			set
			{
				contextMenu = value;
			}
		}

		#endregion

		/// <summary>
		/// Two backdrops are equal only when the base properties match and they hold the same
		/// context-menu reference. Comparing with an object that is not a BackdropItem falls back
		/// to base equality alone.
		/// </summary>
		public override bool Equals(object obj)
		{
			BackdropItem other = obj as BackdropItem;
			if (other == null)
			{
				return base.Equals(obj);
			}
			return base.Equals(obj) && contextMenu == other.contextMenu;
		}

		/// <summary>
		/// The hash ignores the context menu. This stays consistent with Equals, because equal
		/// items already share the base state the hash is built from.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Lets designers choose a backdrop by style name and save it as a constructor call. The
		/// converter goes to StyleManager for names and to ConstructorResolver for instance
		/// descriptors.
		/// </summary>
		internal sealed class Converter : Backdrop.Converter
		{
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if( value is string )
				{
					// Any string is treated as a style name registered for BackdropItem, not as a
					// formatted value.
					return StyleManager.GetValue( typeof( BackdropItem ), (string)value );
				}
				return base.ConvertFrom( context, culture, value );
			}

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if( destinationType == null )
				{
					throw new ArgumentNullException( "destinationType" );
				}
				// A null value falls through to the base converter instead of being looked up by
				// name.
				if( destinationType == typeof( string ) && value != null )
				{
					return StyleManager.GetName( value, null );
				}
				if( destinationType == typeof( System.ComponentModel.Design.Serialization.InstanceDescriptor ) && value != null )
				{
					// When no public constructor can reproduce the value, conversion falls back to
					// the base converter.
					System.ComponentModel.Design.Serialization.InstanceDescriptor instanceDescriptor = ConstructorResolver.GetBestConstructor( value, typeof( BackdropItem ) );
					if( instanceDescriptor != null )
					{
						return instanceDescriptor;
					}
				}
				return base.ConvertTo( context, culture, value, destinationType );
			}
		}
	}
}
