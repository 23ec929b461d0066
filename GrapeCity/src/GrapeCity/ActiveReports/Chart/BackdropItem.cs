using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Internal;
using System.Windows.Forms;
using System.Xml;
using ComponentModel = System.ComponentModel;
using Drawing = GrapeCity.ActiveReports.Chart.Drawing;
using Drawing2D = GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Chart.Styling;
using GrapeCity.ActiveReports.Chart.Graphics;


using Forms = System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Inherits Backdrop class and provides mouse events.
	/// </summary>

	[TypeConverter(typeof(BackdropItemConverter))]
	[Serializable]
	public sealed class BackdropItem : Backdrop, IMouseEnabled, IMouseHandler
	{
        /// <summary>
        /// Designer converter: a string names a registered style, an InstanceDescriptor lets code
        /// generation rebuild the item, and every other conversion falls through to the Backdrop
        /// converter.
        /// </summary>
        sealed internal class BackdropItemConverter : Backdrop.Converter
		{
            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object obj)
			{
				if ( obj is string )
				{
					// A string is looked up as a style name for BackdropItem, so the property grid
					// can show and accept style names instead of expanded fill settings.
					return StyleManager.GetValue(typeof(BackdropItem), (string)obj);
				}
				return base.ConvertFrom(context, culture, obj);
			}

			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object obj, Type destinationType)
			{
				// Only a null destination type is rejected, before any branch is tried; a null obj
				// with a non-null type still reaches the base converter.
				if (destinationType == null)
				{
					throw new ArgumentNullException(ResourceStringTable.GetResourceString(21151));
				}

				if (destinationType == typeof(String))
				{
					// A null value is not named here; it drops through to the base conversion at
					// the end.
					if (obj != null)
					{
						return StyleManager.GetName(obj, null);
					}
				}
				else if ( destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) )
				{
					if (obj != null)
					{
						// The descriptor is built against BackdropItem rather than the runtime
						// type, so generated code constructs this class. A null descriptor falls
						// back to the base converter instead of being returned.
						System.ComponentModel.Design.Serialization.InstanceDescriptor id = ChartUtilities.CreateInstanceDescriptor(obj, typeof(BackdropItem));
						if ( id != null )
						{
							return id;
						}
					}
				}

				return base.ConvertTo (context, culture, obj, destinationType);
			}
		}
		/// <summary>
		/// The context menu is excluded from binary serialization, so a deserialized copy always
		/// has no menu, even when the original had one. It is kept as object so the field's type
		/// places no limit on what kind of menu can be assigned.
		/// </summary>
		[NonSerialized] private object contextmenu;

		public BackdropItem() : base()
		{
		}

        public BackdropItem(AntiAliasMode antiAliasMode) : base(antiAliasMode) { }

		#region Backdrop style definition
		/// <summary>
		/// Creates an instance of the BackdropItem class that fills it with a solid color.
		/// </summary>
		/// <param name="color">A color to fill the graph's background.</param>
		public BackdropItem(Color color) : base(color)
		{
		}
        /// <summary>
		/// Creates an instance of the BackdropItem class that fills it with a solid color.
		/// </summary>
		/// <param name="color">A color to fill the graph's background.</param>
		/// <param name="antiAliasMode">True to produce smooth (anti-aliased) edges of the filled area.</param>
		public BackdropItem(Color color, AntiAliasMode antiAliasMode) : base(color, antiAliasMode) { }

		/// <summary>
		/// Creates an instance of the BackdropItem class that fills it with a solid color.
		/// </summary>
		/// <param name="color">A color to fill the graph's background.</param>
		/// <param name="alpha">A level of transparency.</param>
		public BackdropItem(Color color, byte alpha) : base(color, alpha)
		{
		}
        /// <summary>
		/// Creates an instance of the BackdropItem class that fills it with a solid color.
		/// </summary>
		/// <param name="color">A color to fill the graph's background.</param>
		/// <param name="alpha">A level of transparency.</param>
		/// <param name="antiAliasMode">True to produce smooth (anti-aliased) edges of the filled area.</param>
		public BackdropItem(Color color, byte alpha, AntiAliasMode antiAliasMode) : base(color, alpha, antiAliasMode) { }

		/// <summary>
		/// Creates a BackdropItem object that fills it with a gradient.
		/// </summary>
		/// <param name="gradient">A gradient type. GradientType.Horizontal represents vertical gradient with one horizontal color stripe and GradientType.Vertical represents horizontal gradient with one vertical color stripe.</param>
		/// <param name="color"> A starting color to be used to fill the graph's background.</param>
		/// <param name="color2">An ending color to be used to fill the graph's background.</param>
        public BackdropItem(GradientType gradient, Color color, Color color2) : base(gradient, color, color2) { }
		
        /// <summary>
		/// Creates a BackdropItem object that fills it with a gradient.
		/// </summary>
		/// <param name="gradient">A gradient type. GradientType.Horizontal represents vertical gradient with one horizontal color stripe and GradientType.Vertical represents horizontal gradient with one vertical color stripe.</param>
		/// <param name="color"> A starting color to be used to fill the graph's background.</param>
		/// <param name="color2">An ending color to be used to fill the graph's background.</param>
		/// <param name="antiAliasMode">True to produce smooth (anti-aliased) edges of the filled area.</param>
        public BackdropItem(GradientType gradient, Color color, Color color2, AntiAliasMode antiAliasMode) : base(gradient, color, color2, antiAliasMode) { }
		
        /// <summary>
		/// Creates an instance of the BackdropItem class that fills it with a pattern.
		/// </summary>
		/// <param name="pattern">A hatch pattern type.</param>
		/// <param name="color">A color to be used to draw pattern.</param>
		/// <param name="color2">A color to be used as a pattern background.</param>
		public BackdropItem(Drawing2D.HatchStyle pattern, Color color, Color color2) : base(pattern, color, color2)
		{
		}
        
        /// <summary>
		/// Creates an instance of the BackdropItem class that fills it with a pattern.
		/// </summary>
		/// <param name="pattern">A hatch pattern type.</param>
		/// <param name="color">A color to be used to draw pattern.</param>
		/// <param name="color2">A color to be used as a pattern background.</param>
		/// <param name="antiAliasMode">True to produce smooth (anti-aliased) edges of the filled area.</param>
		public BackdropItem(Drawing2D.HatchStyle pattern, Color color, Color color2, AntiAliasMode antiAliasMode) : base(pattern, color, color2, antiAliasMode) { }

		/// <summary>
		/// Creates an instance of the BackdropItem class that fills it with a picture.
		/// </summary>
		/// <param name="picture">An Image to fill the backdrop with.</param>
		/// <param name="pictureAlignment">A picture alignment.</param>
		public BackdropItem(Drawing.Image picture, PicturePutStyle pictureAlignment) : base(picture, pictureAlignment)
		{
		}
        /// <summary>
		/// Creates an instance of the BackdropItem class that fills it with a picture.
		/// </summary>
		/// <param name="picture">An Image to fill the backdrop with.</param>
		/// <param name="pictureAlignment">A picture alignment.</param>
		/// <param name="antiAliasMode">True to produce smooth (anti-aliased) edges of the filled area.</param>
		public BackdropItem(Drawing.Image picture, PicturePutStyle pictureAlignment, AntiAliasMode antiAliasMode) : base(picture, pictureAlignment, antiAliasMode) { }


		/// <summary>
		/// Creates an instance of the BackdropItem class that fills it according to the specified style.
		/// </summary>
		/// <param name="color">A color to fill the graph's background.</param>
		/// <param name="color2">A color to be used to fill the background in case of transparency. Its value changes according to the property alpha.</param>
		/// <param name="gradient">A gradient type.GradientType.Horizontal represents vertical gradient with one horizontal color stripe and GradientType.Vertical represents horizontal gradient with one vertical color stripe.</param>
		/// <param name="pattern">A pattern type.</param>
		/// <param name="picture">An Image to fill the backdrop with.</param>
		/// <param name="pictureAlignment">A picture alignment.</param>
		public BackdropItem(BackdropStyle style, Color color, Color color2, GradientType gradient, Drawing2D.HatchStyle pattern, Drawing.Image picture, PicturePutStyle pictureAlignment) : base(style, color, color2, gradient, pattern, picture, pictureAlignment)
		{				 
		}
        /// <summary>
		/// Creates an instance of the BackdropItem class that fills it according to the specified style.
		/// </summary>
		/// <param name="color">A color to fill the graph's background.</param>
		/// <param name="color2">A color to be used to fill the background in case of transparency. Its value changes according to the property alpha.</param>
		/// <param name="gradient">A gradient type.GradientType.Horizontal represents vertical gradient with one horizontal color stripe and GradientType.Vertical represents horizontal gradient with one vertical color stripe.</param>
		/// <param name="pattern">A pattern type.</param>
		/// <param name="picture">An Image to fill the backdrop with.</param>
		/// <param name="pictureAlignment">A picture alignment.</param>
		/// <param name="antiAliasMode">True to produce smooth (anti-aliased) edges of the filled area.</param>
        public BackdropItem(BackdropStyle style, Color color, Color color2, GradientType gradient, Drawing2D.HatchStyle pattern, Drawing.Image picture, PicturePutStyle pictureAlignment, AntiAliasMode antiAliasMode) : base(style, color, color2, gradient, pattern, picture, pictureAlignment, antiAliasMode) { }

		/// <summary>
		/// Creates an instance of the BackdropItem class that fills it according to the specified style.
		/// </summary>
		/// <param name="color">A color to fill the graph's background.</param>
		/// <param name="color2">A color to be used to fill the background in case of transparency. Its value changes according to the property alpha.</param>
		/// <param name="gradient">A gradient type.GradientType.Horizontal represents vertical gradient with one horizontal color stripe and GradientType.Vertical represents horizontal gradient with one vertical color stripe.</param>
		/// <param name="pattern">A pattern type.</param>
		/// <param name="picture">An Image to fill the backdrop with.</param>
		/// <param name="pictureAlignment">A picture alignment.</param>
		/// <param name="alpha">A level of transparency.</param>
		public BackdropItem(BackdropStyle style, Color color, Color color2, GradientType gradient, Drawing2D.HatchStyle pattern, Drawing.Image picture, PicturePutStyle pictureAlignment, byte alpha) : base(style, color, color2, gradient, pattern, picture, pictureAlignment, alpha)
		{				 
		}
		
        /// <summary>
		/// Creates an instance of the BackdropItem class that fills it according to the specified style.
		/// </summary>
		/// <param name="color">A color to fill the graph's background.</param>
		/// <param name="color2">A color to be used to fill the background in case of transparency. Its value changes according to the property alpha.</param>
		/// <param name="gradient">A gradient type.GradientType.Horizontal represents vertical gradient with one horizontal color stripe and GradientType.Vertical represents horizontal gradient with one vertical color stripe.</param>
		/// <param name="pattern">A pattern type.</param>
		/// <param name="picture">An Image to fill the backdrop with.</param>
		/// <param name="pictureAlignment">A picture alignment.</param>
		/// <param name="alpha">A level of transparency.</param>
		/// <param name="antiAliasMode">True to produce smooth (anti-aliased) edges of the filled area.</param>
		public BackdropItem(BackdropStyle style, Color color, Color color2, GradientType gradient, Drawing2D.HatchStyle pattern, Drawing.Image picture, PicturePutStyle pictureAlignment, byte alpha, AntiAliasMode antiAliasMode) : base(style, color, color2, gradient, pattern, picture, pictureAlignment, alpha, antiAliasMode) { }
		/// <summary>
		/// Creates an instance of the BackdropItem class that fills it according to the specified style.
		/// </summary>
		/// <param name="color">A color to fill the graph's background.</param>
		/// <param name="color2">A color to be used to fill the background in case of transparency. Its value changes according to the property alpha.</param>
		/// <param name="gradient">A gradient type.GradientType.Horizontal represents vertical gradient with one horizontal color stripe and GradientType.Vertical represents horizontal gradient with one vertical color stripe.</param>
		/// <param name="pattern">A pattern type.</param>
		/// <param name="picture">An Image to fill the backdrop with.</param>
		/// <param name="pictureAlignment">A picture alignment.</param>
		/// <param name="alpha">A level of transparency.</param>
		/// <param name="antiAliasMode">True to produce smooth (anti-aliased) edges of the filled area.</param>
		/// <param name="contextMenu">ContextMenu object that is displayed when the user right-clicks the graph.</param>
        public BackdropItem(BackdropStyle style, Color color, Color color2, GradientType gradient, Drawing2D.HatchStyle pattern, Drawing.Image picture, PicturePutStyle pictureAlignment, byte alpha, AntiAliasMode antiAliasMode, object contextMenu) : base(style, color, color2, gradient, pattern, picture, pictureAlignment, alpha, antiAliasMode)
		{
			// Only this overload sets the menu at construction; all others leave it null until the
			// ContextMenu property is set.
			contextmenu = contextMenu;
		}


		/// <summary>
		/// Initializes the BackdropItem instance from the XML data.
		/// </summary>
		/// <param name="xml">The XML-formatted string that defines BackdropItem object.</param> 
		public BackdropItem(string xml) : this(xml, null)
		{
		}

		/// <summary>
		/// Initializes the BackdropItem instance from the XML data.
		/// </summary>
		/// <param name="xml">The XML-formatted string that defines BackdropItem object.</param> 
		/// <param name="context">xml serialization context.</param>
		public BackdropItem(string xml, GraphXmlSerializationContext context)
			: this()
		{
			// The string must hold a well-formed XML document, or Load throws. Only the first
			// child node is read, so a leading declaration or comment would be what FromXml
			// receives.
			XmlDocument doc = new XmlDocument();
			doc.Load(new System.IO.StringReader(xml));
			// Without a caller-supplied context, a fresh FromXml context bound to this document is
			// created, so the single-argument overload needs no setup.
			this.FromXml(doc.FirstChild, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
		}			
		#endregion


		#region Mouse events
		/// <summary>
		/// Occurs when the user moves mouse over BackdropItem.
		/// </summary>
		public event GraphMouseEventHandler MouseMove;
		/// <summary>
		/// Occurs when the user presses the mouse button while the pointer is over the BackdropItem.
		/// </summary>
		public event GraphMouseEventHandler MouseDown;
		/// <summary>
		/// Occurs when the user moves mouse into BackdropItem.
		/// </summary>
		public event GraphMouseEventHandler MouseEnter;
		/// <summary>
		/// Occurs when the mouse pointer hovers over BackdropItem.
		/// </summary>
		public event GraphMouseEventHandler MouseHover;
		/// <summary>
		/// Occurs when the user moves mouse out of the BackdropItem.
		/// </summary>
		public event GraphMouseEventHandler MouseLeave;
		/// <summary>
		/// Occurs when the user releases the mouse button while the pointer is over the BackdropItem.
		/// </summary>
		public event GraphMouseEventHandler MouseUp;
		/// <summary>
		/// Occurs when the user spins the mouse wheel while the pointer is over the BackdropItem.
		/// </summary>
		public event GraphMouseEventHandler MouseWheel;
		#endregion

		#region IMouseEnabled Members

		/// <summary>
		/// An item asks for mouse handling when it has a context menu, any subscribed mouse event,
		/// or a hit-testing need reported by MouseHitTesting. If all are absent, CreateDrawElement
		/// attaches no handler and the element ignores the mouse.
		/// </summary>
		bool IMouseEnabled.NeedMouseHandling()
		{
			return contextmenu != null
				|| MouseDown != null
				|| MouseEnter != null
				|| MouseHover != null
				|| MouseLeave != null					
				|| MouseMove != null
				|| MouseUp != null					
				|| MouseWheel != null
				|| MouseHitTesting.NeedsMouseHandling(this);
		}

		/// <summary>
		/// The element from the base is cast to BackdropElement and InteractiveElementBase, so the
		/// base must always produce an interactive backdrop element or the cast throws.
		/// </summary>
		internal override ElementBase CreateDrawElement(int index)
		{
			BackdropElement element = (BackdropElement)base.CreateDrawElement(index);
			
			// A handler already set on the element is kept; this item is attached only when none
			// exists and it actually needs mouse input.
			if ( ((InteractiveElementBase)element).MouseHandler == null )
			{
				if (((IMouseEnabled)this).NeedMouseHandling())
				{
					((InteractiveElementBase)element).MouseHandler = 
						this;
				}
			}
			// Anti-aliasing is applied on every call, whether or not a mouse handler was attached.
			ApplyAntiAliasMode(element);
			return element;
		}
		#endregion

		#region IMouseHandler implementation

		/// <summary>
		/// Invokes your handler when the user moves mouse over BackdropItem.
		/// </summary>
		public void OnMouseMove(GraphMouseEventArgs e)
		{
			// Each raiser checks for subscribers first, so calling it with no handlers is a no-op
			// rather than a null delegate call. The sender passed on is always this item, not the
			// drawn element.
			if  ( MouseMove != null )
			{
				MouseMove(this, e);
			}
		}

		/// <summary>
		/// Invokes your handler when the user presses the mouse button while the pointer is over the BackdropItem.
		/// </summary>
		public void OnMouseDown(GraphMouseEventArgs e)
		{
			if  ( MouseDown != null )
			{
				MouseDown(this, e);
			}
		}

		/// <summary>
		/// Invokes your handler when the user moves mouse into BackdropItem.
		/// </summary>
		public void OnMouseEnter(GraphMouseEventArgs e)
		{
			if  ( MouseEnter != null )
			{
				MouseEnter(this, e);
			}
		}

		/// <summary>
		/// Invokes your handler when the mouse pointer hovers over BackdropItem.
		/// </summary>
		public void OnMouseHover(GraphMouseEventArgs e)
		{
			if  ( MouseHover != null )
			{
				MouseHover(this, e);
			}
		}

		/// <summary>
		/// Invokes your handler when the user moves mouse out of the BackdropItem.
		/// </summary>
		public void OnMouseLeave(GraphMouseEventArgs e)
		{
			if  ( MouseLeave != null )
			{
				MouseLeave(this, e);
			}
		}

		/// <summary>
		/// Invokes your handler when the user releases the mouse button while the pointer is over the BackdropItem.
		/// </summary>
		public void OnMouseUp(GraphMouseEventArgs e)
		{
			if  ( MouseUp != null )
			{
				MouseUp(this, e);
			}
		}
		/// <summary>
		/// Invokes your handler when the user spins the mouse wheel while the pointer is over the BackdropItem.
		/// </summary>
		public void OnMouseWheel(GraphMouseEventArgs e)
		{
			if (MouseWheel != null)
			{
				MouseWheel(this, e);
			}
		}

		#endregion

		/// <summary>
		/// Gets or sets a custom context menu.
		/// </summary>
		[DefaultValue(null)]
		[RefreshProperties(RefreshProperties.All)]
		[Browsable (false)]
		public object ContextMenu
		{
			// Changing the menu changes what NeedMouseHandling returns, but only for draw elements
			// created afterwards; existing elements keep their handler state.
			get
			{
				return contextmenu;
			}
			set
			{
				contextmenu = value;
			}
		}

		/// <summary>
		/// Determines whether the specified object is equal to BackdropItem.
		/// </summary>
		/// <param name="obj">Object to compare by Backdrop.</param> 
		/// <returns>Returns true if the specified Object is equal to BackdropItem, false otherwise.</returns>
		public override bool Equals(object obj)
		{
			// Items are compared by Backdrop fill settings plus reference identity of their
			// context menus. Two items with equal fills but different menu objects are unequal,
			// and subscribed event handlers are not part of equality.
			BackdropItem backdropItem = obj as BackdropItem;

			if(backdropItem != null)
			{
				// When the menu references differ, false is returned even if base.Equals succeeds.
				if(base.Equals(obj) && contextmenu == backdropItem.contextmenu)
					return true;
				else
					return false;
			}
			else
				return base.Equals(obj);
		}
	}
}
