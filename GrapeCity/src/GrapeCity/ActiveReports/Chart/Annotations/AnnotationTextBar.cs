using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Reflection;
using System.Xml;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Annotations;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart.Annotations
{
	/// <summary>
	/// Annotation representing a text inside a colored text bar 
	/// </summary>
	[DesignerSerializer("GrapeCity.ActiveReports.Chart.Win.Serialization.NodeSerializer, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[Serializable]
	[TypeConverter(typeof(AnnotationTextBarReferenceConverter))]
	public sealed class AnnotationTextBar : Annotation
	{
		#region Members
		///<summary>The placement of the bar relative to its anchor point</summary>
		private AnchorPlacementType anchorPlacement;
		/// <summary>
		/// The information about the backdrop of the Bar.
		/// Color, Ending Color, Blending, Hatching, Frame around.
		/// </summary>
		private Backdrop backdrop;
		/// <summary>
		/// The information about the border of the Bar: dash/solid, thick and color.
		/// </summary>
		private Line line;
		/// <summary>
		/// The point of the bar, where it is anchored to.
		/// </summary>
		private Point2d anchorPoint;
		/// <summary>The width of the bar</summary>
		private float width;
		/// <summary>The height of the bar</summary>
		private float height;
		/// <summary>The rotation angle of the bar</summary>
		private float rotationAngle;
		/// <summary>The font of the text</summary>
		private FontInfo font;
		/// <summary>The text string to display into the bar</summary>
		private string text;
		#region Serialization members
		/// <summary>
		/// Cached drawing element built by CreateDrawElement; null means it must be built on next
		/// use.
		/// </summary>
		[NonSerialized]
		private LabelBox _serializationInfo;
		/// <summary>
		/// Version the cached element was built for.
		/// </summary>
		[NonSerialized]
		private int _version;
		#endregion
		#endregion
		#region Performance helpers
		/// <summary>
		/// Computed once per type: public instance properties without GraphXmlNonSerializable, so
		/// AnnotationClass is excluded from XML.
		/// </summary>
		private static readonly PropertyInfo[] AllProperties = typeof(AnnotationTextBar)
				.GetProperties(BindingFlags.Instance | BindingFlags.Public)
				.Where(p => Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();
		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
		{
			return AllProperties;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// This function also repairs child/parent relationships within the object.
		/// </summary>
		public override object Clone()
		{
			// Child objects are cloned, not shared, so editing the copy's backdrop, border, anchor
			// or font leaves this instance untouched. Assigning through the properties attaches
			// each clone to the copy as its parent.
			AnnotationTextBar anno = (AnnotationTextBar)base.Clone();

			anno.Backdrop = (Backdrop)this.backdrop.Clone();
			anno.Line = (Line)this.line.Clone();
			anno.AnchorPoint = (Point2d)this.anchorPoint.Clone();
			anno.Font = (FontInfo)this.font.Clone();
			anno.Text = this.text;

			// The copy starts without a cached draw element and with version 0, so its first
			// CreateDrawElement call always builds its own element.
			anno._serializationInfo = null;
			anno._version = 0;
			return anno;
		}
		#endregion
		#region Public properties
		/// <summary>Gets or sets the anchor placement</summary>
		/// <value>The anchor placement type.</value>
		[DefaultValue(typeof(AnchorPlacementType), "TopLeft")]
		[Category("Position")]
		public AnchorPlacementType AnchorPlacement
		{
			get { return this.anchorPlacement; }
			set { this.anchorPlacement = value; ((IGraphItem)this).IsDirty = true; }
		}
		/// <summary>Gets or sets the backdrop style of the annotation text bar</summary>
		/// <value>The backdrop information, containing information about the backdrop's color, ending color, blending, hatching and frame around</value>
		[DefaultValue(typeof(Backdrop), "(Default)")]
		[Category("Style")]
		public Backdrop Backdrop
		{
			get { return this.backdrop; }
			// Unlike the scalar setters, replacing a child object only reattaches the parent and
			// does not set IsDirty here.
			set { this.backdrop = value; ((IGraphItem)value).AttachParent(this); }
		}
		/// <summary>Gets or sets the border of the annotation text bar</summary>
		/// <value>The line information, containing information about the border of the backdrop, its width, dash/solid style and border color</value>
		[DefaultValue(typeof(Line), "(Default)")]
		[Category("Style")]
		public Line Line
		{
			get { return this.line; }
			set { this.line = value; ((IGraphItem)value).AttachParent(this); }
		}
		/// <summary>Gets or sets the anchor point of the annotation text bar</summary>
		/// <value>The 2D point to anchor the text bar to.</value>
		[Category("Position")]
		public Point2d AnchorPoint
		{
			get { return this.anchorPoint; }
			set { this.anchorPoint = value; ((IGraphItem)value).AttachParent(this); }
		}
		/// <summary>Gets or sets the width of the bar</summary>
		/// <value>The width of the bar</value>
		[Category("Position")]
		public float Width
		{
			get { return this.width; }
			// Marks the item dirty so the next CreateDrawElement call rebuilds the cached element.
			set { this.width = value; ((IGraphItem)this).IsDirty = true; }
		}
		/// <summary>Gets or sets the height of the bar</summary>
		/// <value>The height of the bar</value>
		[Category("Position")]
		public float Height
		{
			get { return this.height; }
			set { this.height = value; ((IGraphItem)this).IsDirty = true; }
		}
		/// <summary>Gets or sets the bounding angle of the bar</summary>
		/// <value>The rotation angle of the bar</value>
		[DefaultValue(0f)]
		[Category("Position")]
		public float RotationAngle
		{
			get { return this.rotationAngle; }
			set { this.rotationAngle = value; ((IGraphItem)this).IsDirty = true; }
		}
		/// <summary>Gets or sets font property for the string to display in it</summary>
		/// <value>The information about the text font.</value>
		[DefaultValue(typeof(FontInfo), "(Default)")]
		[Category("Style")]
		public FontInfo Font
		{
			get { return this.font; }
			set { this.font = value; ((IGraphItem)value).AttachParent(this); }
		}
		/// <summary>Gets or sets the text to display within the annotation text bar</summary>
		/// <value>The text string to display inside the annotation text bar</value>
		[DefaultValue((string)null)]
		public string Text
		{
			get { return this.text; }
			set { this.text = value; ((IGraphItem)this).IsDirty = true; }
		}
		/// <summary>Gets or sets the name of the text bar annotation</summary>
		/// <value>the name of the bar to set/the name of the bar read</value>
		[DefaultValue((string)null)]
		public override string Name
		{
			get { return base.Name; }
			set
			{
				// Keeps the previous name so it can be restored if the new one is blank or clashes
				// with another annotation in a parent collection.
				var old = base.Name;
				try
				{
					base.Name = value;
					// The check runs after assignment so that ValidateUniqueNames below sees the
					// new name; any failure rolls back to the old name in the catch block.
					if (base.Name == null || base.Name.Trim().Length == 0)
					{
						throw new ArgumentException("Annotation text bar name cannot be null or empty", "AnnotationTextBarName");
					}
					// An annotation may sit in several parents; every AnnotationsCollection among
					// them validates name uniqueness.
					foreach (IGraphItem parent in ParentItems)
					{
						var collection = (object)parent as AnnotationsCollection;
						if (collection != null)
						{
							collection.ValidateUniqueNames();
						}
					}
				}
				catch (ArgumentException ex)
				{
					base.Name = old;
					throw ex;
				}
				// Reached only when the name was accepted, so listeners are never told about a
				// rejected name.
				NotifyOnAnyPropertyChange(value);
			}
		}
		#endregion
		#region Construction
		/// <summary>Создание объекта AnnotationTextBar с параметрами по умолчанию</summary>
		public AnnotationTextBar()
		{
			// Child objects are created through the setters so each is attached to this annotation
			// as its parent before any XML is loaded.
			this.Backdrop = new Backdrop();
			this.Line = new Line();
			this.AnchorPoint = new Point2d();
			this.Font = new FontInfo();
		}
		/// <summary>Constructor of AnnotationTextBar, initializing the object from the XML string</summary>
		/// <param name="xml">The XML to create from</param>
		public AnnotationTextBar(string xml)
			:
			 this(xml, null) { }
		/// <summary>Constructor of AnnotationTextBar, initializing the object from the XML string</summary>
		/// <param name="xml">The XML to create from</param>
		/// <param name="context">The serialization context</param>
		public AnnotationTextBar(string xml, GraphXmlSerializationContext context)
			:
			this()
		{
			XmlDocument doc = new XmlDocument();
			// Only the document's first child is read, so the XML must not begin with a
			// declaration or other leading node.
			doc.Load(new System.IO.StringReader(xml));
			// Without a supplied context, a new one reading from this document is created.
			FromXml(doc.FirstChild, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
		}
		#endregion
		#region Data Mapping
		/// <summary>
		/// Creates/Updates the related component.
		/// </summary>
		/// <param name="version">The version of the requested component.</param>
		/// <returns>The component this object is mapped to.</returns>
		internal override ElementBase CreateDrawElement(int version)
		{
			// Rebuilds the cached LabelBox when a property setter marked this item dirty, when
			// nothing is cached yet, or when a nonzero version differs from the one last built. A
			// version of 0 never forces a rebuild by itself, so callers passing 0 reuse the cache
			// until something changes.
			if (((IGraphItem)this).IsDirty || this._serializationInfo == null || (version != 0 && version != this._version))
			{
				this._serializationInfo = new LabelBox
				{
					AnchorPlacement = (GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Annotations.AnchorPlacementType)this.AnchorPlacement,
					X = this.AnchorPoint.X,
					Y = this.AnchorPoint.Y,
					Backdrop = (BackdropElement)(object)this.Backdrop._impl(version),
					Outline = this.Line,
					LabelStyle = this.Font.BuildSnapshot(version),
					Height = this.Height,
					Angle = this.RotationAngle,
					Text = this.Text,
					Width = this.Width
				};
				// The element only gets a mouse handler when this annotation needs mouse handling;
				// otherwise none is set on the new element.
				if (((IMouseEnabled)this).NeedMouseHandling())
				{
					((InteractiveElementBase)this._serializationInfo).MouseHandler = this;
				}
				((IGraphItem)this).IsDirty = false;
				// Stores the version used for this build so later calls with the same version
				// reuse the cached element instead of rebuilding it.
				this._version = version;
			}
			// Applied on every call, including cache hits, so the anti-alias mode is refreshed
			// even when the element itself is reused.
			base.ApplyAntiAliasMode(this._serializationInfo);
			return _serializationInfo;
		}

		/// <summary>
		/// Gets the unique name of the annotation type, used for serialization.
		/// </summary>
		[Browsable(false)]
		[GraphXmlNonSerializable]
		public override string AnnotationClass
		{
			get
			{
				// Fixed type key written in serialized XML; changing it would break loading of
				// saved charts.
				return "TextBar";
			}
		}
		#endregion
	}
}
