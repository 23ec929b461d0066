/*
 * Holds the settings of a chart's plotting area (walls, backdrop, border, padding, axes, wall
 * ranges, projection, light and series line) and turns them into a ChartPlotArea drawing element.
 * Setters either replace null with a default or reject it, and report changes through
 * NotifyOnAnyPropertyChange. The legacy ViewPoint is turned into Projection rotation angles
 * whenever it is assigned or raises Change. CreateDrawElement caches the plot area it builds,
 * together with the stamp it was built for, and expects the first five axes in a fixed slot order.
 * State can round-trip through the Xml property and the XML constructors, and Clone copies each
 * part and reattaches the collections to the copy.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Internal;
using System.Reflection;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// ChartArea. Represents a graphical area of the diagram.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof (ChartAreaReferenceConverter))]
	[DesignerSerializer("GrapeCity.ActiveReports.Chart.Win.Serialization.NodeSerializer, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	public sealed class ChartArea : DrawCustomizableComponent, IDisposable
	{
		/// <summary>
		/// Computed once per type through reflection: the public instance properties, minus those
		/// marked GraphXmlNonSerializable. This leaves out Xml and ViewPoint, so neither is written
		/// by the generic XML serializer.
		/// </summary>
		private static readonly PropertyInfo[] AllProperties = typeof(ChartArea).GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();

		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
		{
			// The context is ignored: every serialization pass gets the same cached array.
			return AllProperties;
		}

		#region Private constants

		private const float MIN_ZDEPTH_VALUE = 0;
		private const float MAX_ZDEPTH_VALUE = 1;

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the xml string with the chart component state.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[GraphXmlNonSerializable]
		public string Xml
		{
			get
			{
				XmlDocument doc = new XmlDocument();

				// The root element is named with the full type name, here
				// "GrapeCity.ActiveReports.Chart.ChartArea", and the context is created in the
				// ToXml direction over the same document that receives the node.
				XmlNode chartAreaNode = ToXml(GetType().Namespace + "." + GetType().Name, new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.ToXml, doc, true, false), new string[] { "Axes", "WallRanges" });
				// Only the element is appended and no declaration is added, so InnerXml starts
				// with the chart area element itself.
				doc.AppendChild(chartAreaNode);

				return doc.InnerXml;
			}
			set
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(new System.IO.StringReader(value));

				// Reads from the document's first child node, which is the root element when the
				// string has the shape the getter produces.
				FromXml(doc.FirstChild, new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ChartArea"/> class.
		/// </summary>
		public ChartArea() : this(false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ChartArea"/> class.
		/// </summary>
		public ChartArea(bool initializeAxes)
		{
			// The walls, series line and later parts are assigned through their setters, so each
			// assignment also raises a change notification.
			this.WallXZ = new PlaneItem();
			this.WallXY = new PlaneItem();
			this.WallYZ = new PlaneItem();
			this.SeriesLine = new Line(Color.Black, 1, LineStyle.None);
			// Assigning ViewPoint runs CalculateViewPoint, which creates the Projection because
			// none exists yet. This is the only place the constructor gets a Projection, so this
			// line must stay ahead of any code that reads Projection. The point (0, 0, 500) gives
			// angles of 0° horizontally and 0° vertically before clamping.
			this.ViewPoint = new Point3d(0, 0, 500);
			// The axes and wall ranges are created directly on their fields because they have no
			// setters. AttachParent links each collection to this area.
			this.axes = new AxesCollection();
			((IGraphItem)this.axes).AttachParent(this);
			this.wallRanges = new WallRangesCollection();
			((IGraphItem)this.wallRanges).AttachParent(this);
			this.Backdrop = new BackdropItem();
			this.Border = new Border();
			// The field starts at 0, so this assignment differs from it and raises a notification.
			this.ZDepthRatio = 1;
			this.Light = new Light();
			this.Padding = new Padding(12);

			// Fills the five slots that CreateDrawElement reads by index: categorical X, hidden
			// secondary X, Y, hidden secondary Y and hidden Z.
			if (initializeAxes)
				this.axes.AddRange(new AxisBase[] { new Axis() { AxisType = AxisType.Categorical }, new Axis() { Visible = false }, new Axis(), new Axis() { Visible = false }, new Axis() { Visible = false } });
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ChartArea"/> class with xml string with the chart configuration.
		/// </summary>
		/// <param name="xml">Xml string with the chart configuration.</param>
		public ChartArea(string xml) : this(xml, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ChartArea"/> class with xml string with the chart configuration.
		/// </summary>
		/// <param name="xml">Xml string with the chart configuration.</param>
		/// <param name="context">Chart xml serialization context.</param>
		public ChartArea(string xml, GraphXmlSerializationContext context) : this(false)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(new System.IO.StringReader(xml));

			// Runs after the parameterless setup, so values missing from the XML keep the
			// constructor defaults. A null context is replaced with a FromXml context over this
			// document.
			FromXml(doc.FirstChild, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
		}

		#endregion

		#region Public Property Implementation

		/// <summary>
		/// Gets or sets the ChartArea backdrop object.
		/// </summary>
		[LocalizedCategory("Category_ChartArea")]
		[LocalizedDescription("Description_ChartArea_Backdrop")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(BackdropItem), "(Default)")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BackdropItem Backdrop
		{get => this.backdrop;set
		{
			// A null value becomes a fresh default backdrop. Assigning the same reference returns
			// early without a notification.
			var item = value == null ? new BackdropItem() : value;
			if (this.backdrop == item) return;
			this.backdrop = item;
			this.NotifyOnAnyPropertyChange(item);
		}}

		/// <summary>
		/// Gets or sets the ChartArea border object.
		/// </summary>
		[LocalizedCategory("Category_ChartArea")]
		[LocalizedDescription("Description_ChartArea_Border")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Border), "(Default)")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Border Border
		{get => this.border;set
		{
			// Same rule as Backdrop: null becomes a new default Border, and the same reference
			// causes no notification.
			var item = value == null ? new Border() : value;
			if (this.border == item) return;
			this.border = item;
			this.NotifyOnAnyPropertyChange(item);
		}}

		/// <summary>
		/// Gets or sets the ChartArea padding object.
		/// </summary>
		[LocalizedCategory("Category_ChartArea")]
		[LocalizedDescription("Description_ChartArea_Padding")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Padding), "12, 12, 12, 12")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Padding Padding
		{get => this._padding;set
		{
			// Padding is compared by value, so setting equal margins raises no notification.
			if (this._padding != value)
			{
				_padding = value;
				this.NotifyOnAnyPropertyChange(value);
			}
		}}

		/// <summary>
		/// Gets or sets the z-depth ratio to height and width of the ChartArea rectangle.
		/// </summary>
		[LocalizedCategory("Category_ChartArea_ChartBox")]
		[LocalizedDescription("Description_ChartArea_ZDepthRatio")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(1.0f)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float ZDepthRatio
		{get => this.zDepthRatio;set
		{
			// The range is inclusive from 0 to 1. For example, 0 and 1 are accepted and 1.5 throws
			// an ArgumentException before the field changes.
			if (value < MIN_ZDEPTH_VALUE || value > MAX_ZDEPTH_VALUE)
				throw new ArgumentException(string.Format(Globalization.strings.bodt, value, ResourceStringTable.GetResourceString(20999), 0f, 1f), ResourceStringTable.GetResourceString(20999));
			if (this.zDepthRatio != value)
			{
				this.zDepthRatio = value;
				this.NotifyOnAnyPropertyChange(value);
			}
		}}

		/// <summary>
		/// Gets or sets top rectangular wall of the ChartArea. Can be transparent, colored with solid
		/// color, textured or covered with gradient.
		/// </summary>
		[LocalizedCategory("Category_ChartArea_ChartBox")]
		[LocalizedDescription("Description_ChartArea_WallXZ")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(PlaneItem), "(Default)")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PlaneItem WallXZ
		{get => this.wallXZ;set
		{
			// Unlike Backdrop, the walls reject null. They notify on every assignment, even when
			// the same instance is assigned again.
			if (value == null)
				throw new ArgumentNullException(ResourceStringTable.GetResourceString(21032));
			this.wallXZ = value;
			this.NotifyOnAnyPropertyChange(value);
		}}

		/// <summary>
		/// Gets or sets the left rectangular wall of the ChartArea. Can be transparent, colored with solid
		/// color, textured or covered with gradient.
		/// </summary>
		[LocalizedCategory("Category_ChartArea_ChartBox")]
		[LocalizedDescription("Description_ChartArea_WallXY")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(PlaneItem), "(Default)")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PlaneItem WallXY
		{get => this.wallXY;set
		{
			if (value == null)
				throw new ArgumentNullException(ResourceStringTable.GetResourceString(21048));
			this.wallXY = value;
			this.NotifyOnAnyPropertyChange(value);
		}}

		/// <summary>
		/// Gets or sets the right rectangular wall of the ChartArea. Can be transparent, colored with solid
		/// color, textured or covered with gradient.
		/// </summary>
		[LocalizedCategory("Category_ChartArea_ChartBox")]
		[LocalizedDescription("Description_ChartArea_WallYZ")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(PlaneItem), "(Default)")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PlaneItem WallYZ
		{get => this.wallYZ;set
		{
			if (value == null)
				throw new ArgumentNullException(ResourceStringTable.GetResourceString(20990));
			this.wallYZ = value;
			this.NotifyOnAnyPropertyChange(value);
		}}

		/// <summary>
		/// Gets or sets the projection of 3D diagram.
		/// </summary>
		[LocalizedCategory("Category_ChartArea_ChartBox")]
		[LocalizedDescription("Description_ChartArea_Projection")]
		[DefaultValue(typeof(Projection), "(Default)")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Projection Projection
		{get => this.projection;set
		{
			// Projection must never be null here. CreateDrawElement and CalculateViewPoint both
			// read it without checking.
			if (value == null)
				throw new ArgumentNullException(ResourceStringTable.GetResourceString(20866));
			this.projection = value;
			this.NotifyOnAnyPropertyChange(value);
		}}

		/// <summary>
		/// Gets or sets the properties of the light source in 3D diagram.
		/// </summary>
		[LocalizedCategory("Category_ChartArea_ChartBox")]
		[LocalizedDescription("Description_ChartArea_Light")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Light), "(Default)")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Light Light
		{get => this.light;set
		{
			if (value == null)
				throw new ArgumentNullException(ResourceStringTable.GetResourceString(20889));
			this.light = value;
			this.NotifyOnAnyPropertyChange(value);
		}}

		/// <summary>
		/// Gets or sets view angles of 3D diagram in degrees.
		/// </summary>
		[LocalizedCategory("Category_ChartArea_ChartBox")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Point3d), "0; 0; 500")]
		[Browsable(false)]
		[Obsolete("Please use Projection.HorizontalRotation and Projection.VerticalRotation instead")]
		[GraphXmlNonSerializable]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Point3d ViewPoint
		{get => this.viewPoint;set
		{
			// The handler is detached from the previous point and attached to the new one, so only
			// the current point's Change events recompute the rotations.
			if (value == null)
				throw new ArgumentNullException(ResourceStringTable.GetResourceString(20883));
			if (this.viewPoint != null)
				this.viewPoint.Change -= this.OnViewpointChange;
			this.viewPoint = value;
			this.viewPoint.Change += this.OnViewpointChange;
			// The rotations are recomputed right away, so the Projection reflects the new point
			// before listeners are notified.
			this.CalculateViewPoint();
			this.NotifyOnAnyPropertyChange(value);
		}}

		/// <summary>
		/// Gets an axes collection of the ChartArea.
		/// </summary>
		[LocalizedCategory("Category_ChartArea")]
		[LocalizedDescription("Description_ChartArea_Axes")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AxesCollection Axes { get => axes; }

		/// <summary>
		/// Gets a collection of wall ranges in the ChartArea.
		/// </summary>
		[LocalizedCategory("Category_ChartArea")]
		[LocalizedDescription("Description_ChartArea_WallRanges")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public WallRangesCollection WallRanges { get => wallRanges; }

		/// <summary>
		/// Gets or sets a value indicating whether Axes direction swapping enabled.
		/// </summary>
		[LocalizedCategory("Category_ChartArea")]
		[LocalizedDescription("Description_ChartArea_SwapAxesDirection")]
		[DefaultValue(typeof(bool), "False")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SwapAxesDirection
		{get => this.swapAxes;set
		{
			// The flag is only stored here. It reaches the axes when CreateDrawElement calls
			// ApplyAxisDirections.
			if (this.swapAxes != value)
			{
				this.swapAxes = value;
				NotifyOnAnyPropertyChange(value);
			}
		}}

		/// <summary>
		/// Gets or sets series and error bar lines parameters. Used if not overridden.
		/// </summary>
		[LocalizedCategory("Category_ChartArea")]
		[LocalizedDescription("Description_ChartArea_SeriesLine")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Line), "Black;1;None")]
		[TypeConverter(typeof(Line.SeriesLineConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Line SeriesLine
		{get => this.seriesLine;set
		{
			// A null value is replaced with a black line in the None style. The same reference
			// returns without a notification.
			var item = value == null ? new Line(Color.Black, LineStyle.None) : value;
			if (this.seriesLine == item) return;
			this.seriesLine = item;
			this.NotifyOnAnyPropertyChange(item);
		}}

		#endregion

		#region Public method implementations
		/// <summary>
		/// Converts the view point vector into degrees. The horizontal angle is atan2(X, Z). The
		/// vertical angle is atan2(Y, √(X²+Z²)). For example, (500, 0, 500) gives 45° horizontal
		/// and 0° vertical, and (0, 500, 500) gives 0° and 45°.
		/// </summary>
		private void CalculateViewPoint()
		{
			var dx = this.viewPoint.X;
			var dy = this.viewPoint.Y;
			var dz = this.viewPoint.Z;
			var hAngle = (float)(Math.Atan2(dx, dz) / Math.PI * 180);
			var vAngle = (float)(Math.Atan2(dy, Math.Sqrt(dx * dx + dz * dz)) / Math.PI * 180);

			// Needed during construction, when the first ViewPoint assignment happens before any
			// Projection exists.
			if (this.Projection == null)
				this.Projection = new Projection();

			var horizontalRotation = this.Projection.ClampHorizontalRotation(hAngle);
			var verticalRotation = this.Projection.ClampHorizontalRotation(vAngle);

			this.Projection.HorizontalRotation = horizontalRotation;
			this.Projection.VerticalRotation = verticalRotation;
		}
		private void OnViewpointChange(object sender, EventArgs e)
		{
			CalculateViewPoint();
		}

		/// <summary>
		/// Creates new chartarea object that is copy of current instance
		/// </summary>
		public override object Clone()
		{
			// Every part is cloned and assigned through its setter, so the copy gets its own
			// walls, light, projection and other parts.
			var chartArea = (ChartArea)base.Clone();
			chartArea.Backdrop = (BackdropItem)this.backdrop.Clone();
			chartArea.Border = (Border)this.border.Clone();
			chartArea.WallXY = (PlaneItem)this.wallXY.Clone();
			chartArea.WallXZ = (PlaneItem)this.wallXZ.Clone();
			chartArea.WallYZ = (PlaneItem)this.wallYZ.Clone();
			chartArea.Projection = (Projection)this.projection.Clone();
			chartArea.Light = (Light)this.light.Clone();
			chartArea.SeriesLine = (Line)this.seriesLine.Clone();
			// The cloned collections are given the copy as their parent. Without AttachParent they
			// would still point at this instance.
			chartArea.axes = (AxesCollection)this.axes.Clone();
			((IGraphItem)chartArea.axes).AttachParent(chartArea);
			chartArea.wallRanges = (WallRangesCollection)this.wallRanges.Clone();
			((IGraphItem)chartArea.wallRanges).AttachParent(chartArea);
			// Clearing the cache makes the copy's first CreateDrawElement call rebuild a plot area
			// from its own settings.
			chartArea.plotArea = null;
			chartArea.plotAreaStamp = 0;
			return chartArea;
		}

		#endregion

		#region Internal method implementations

		/// <summary>
		/// Rebuilds the plot area when this item is dirty, when nothing has been built yet, or when
		/// a nonzero stamp differs from the cached one. A stamp of 0 reuses a clean cached plot
		/// area. For example, building with stamp 7 and then calling with 7 or 0 returns the same
		/// object, while calling with 8 rebuilds it.
		/// </summary>
		internal override ElementBase CreateDrawElement(int stamp)
		{
			if (((IGraphItem)this).IsDirty || this.plotArea == null || (stamp != 0 && stamp != this.plotAreaStamp))
			{
				// The plot area is created fresh on every rebuild, so properties that a branch
				// below does not set keep the new object's initial values.
				this.plotArea = new ChartPlotArea(new ChartHelpers.ChartFormatProvider((object)this.RootItem as SharpGraphPropertyHolder));
				((LayoutElement)this.plotArea).Outline = (BackdropElement)this.Backdrop.__nbc07fdc0d074166add6118ab(stamp);
				this.plotArea.Container = this.Border.BuildSnapshot(stamp);
				this.plotArea.Padding = this.Padding;
				// Reads axis slots 0 to 4 by position, so the collection must hold at least five
				// axes in the order used by the constructor.
				this.plotArea.XAxis = (Axis2)this.Axes[0].__nbc07fdc0d074166add6118ab(stamp);
				this.plotArea.SecondaryXAxis = (Axis2)this.Axes[1].__nbc07fdc0d074166add6118ab(stamp);
				this.plotArea.YAxis = (Axis2)this.Axes[2].__nbc07fdc0d074166add6118ab(stamp);
				this.plotArea.SecondaryYAxis = (Axis2)this.Axes[3].__nbc07fdc0d074166add6118ab(stamp);
				this.plotArea.ZAxis = (Axis2)this.Axes[4].__nbc07fdc0d074166add6118ab(stamp);
				// Each axis beyond the fifth is still built with the same stamp, but the result is
				// discarded and not attached to the plot area.
				for (var i = 5; i < this.Axes.Count; i++)
					_ = (Axis2)this.Axes[i].__nbc07fdc0d074166add6118ab(stamp);

				// Each wall is built from the two axes bounding its plane: XY from X and Y, XZ
				// from Z and X, and YZ from Y and Z.
				this.plotArea.XYLink = this.WallXY.GetRenderItem(this.plotArea.XAxis, this.plotArea.YAxis, stamp);
				this.plotArea.ZXLink = this.WallXZ.GetRenderItem(this.plotArea.ZAxis, this.plotArea.XAxis, stamp);
				this.plotArea.YZLink = this.WallYZ.GetRenderItem(this.plotArea.YAxis, this.plotArea.ZAxis, stamp);
				this.plotArea.ReferenceLine = this.SeriesLine;
				this.plotArea.Children = this.WallRanges.GetDrawItems(stamp);

				this.plotArea.Projection = this.Projection.ProjectionType;
				this.plotArea.DepthRatio = this.ZDepthRatio;
				if (this.plotArea.Projection == ProjectionType.None)
				{
					this.plotArea.OffsetX2 = 0;
					this.plotArea.OffsetY2 = 0;
				}
				else if (this.plotArea.Projection == ProjectionType.Orthogonal)
				{
					// Starts from clamped rotations converted to radians. For example, 30° becomes
					// 30 / 180 · π ≈ 0.5236.
					var projectionDx = this.Projection.ProjectionDX;
					var projectionDy = this.Projection.ProjectionDY;
					var verticalRotation = this.Projection.ClampVerticalRotation(this.Projection.VerticalRotation) / 180f * Math.PI;
					var horizontalRotation = this.Projection.ClampHorizontalRotation(this.Projection.HorizontalRotation) / 180f * Math.PI;
					// While the view is not front-facing, the offsets are shrunk by 10% up to ten
					// times. If that fails, both angles shrink by 10% and the search repeats. The
					// offsets keep shrinking across rounds, so after one failed round they are at
					// 0.9¹⁰ ≈ 0.349 of their start.
					while (!GrapeCity.ActiveReports.Chart.Projection.IsFrontFacing(verticalRotation, horizontalRotation, projectionDx, projectionDy))
					{
						var found = false;
						for (var i = 0; i < 10; i++)
						{
							projectionDx *= 0.9f;
							projectionDy *= 0.9f;
							found = GrapeCity.ActiveReports.Chart.Projection.IsFrontFacing(verticalRotation, horizontalRotation, projectionDx, projectionDy);
							if (found) break;
						}
						if (found) break;
						horizontalRotation *= 0.9f;
						verticalRotation *= 0.9f;
					}
					// The vertical rotation goes to OffsetX2 and the negated horizontal rotation
					// goes to OffsetY2, both in radians. The adjusted offsets are stored as group
					// and series spacing.
					this.plotArea.OffsetX2 = (float)verticalRotation;
					this.plotArea.OffsetY2 = (float)-horizontalRotation;
					this.plotArea.GroupSpacing = projectionDx;
					this.plotArea.SeriesSpacing = projectionDy;
				}
				else if (this.plotArea.Projection == ProjectionType.Perspective)
				{
					// Perspective uses the rotations without clamping, and the percentage becomes
					// a ratio. For example, 50 becomes 0.5.
					this.plotArea.OffsetX2 = this.Projection.VerticalRotation / 180f * (float)Math.PI;
					this.plotArea.OffsetY2 = this.Projection.HorizontalRotation / 180f * (float)Math.PI;
					this.plotArea.WidthRatio = this.Projection.PerspectiveRatioPct / 100f;
				}

				// Light types other than the three listed leave DepthOffset, IsVisible and
				// ViewAngle at the new plot area's initial values.
				switch (this.Light.Type)
				{
					case LightType.None:
						this.plotArea.DepthOffset = 0;
						break;
					case LightType.InfiniteDirectional:
					case LightType.HotNearDirectional:
						this.plotArea.DepthOffset = this.Light.DirectionalRatio;
						// Both directional types set the ratio and the view angle, but IsVisible
						// is true only for InfiniteDirectional.
						this.plotArea.IsVisible = this.Light.Type == LightType.InfiniteDirectional;
						this.plotArea.ViewAngle = this.Light.Source.ahaz();
						break;
				}

				// The dirty flags of the light, projection and view point are cleared once their
				// values have been copied into the plot area.
				this.Light.ClearDirtyFlag();
				this.Projection.ClearDirtyFlag();
				this.viewPoint.ClearDirtyFlag();

				this.ApplyAntiAliasMode(this.plotArea);

				// Must run after the axes are assigned, because it writes each axis's Direction.
				ApplyAxisDirections(SwapAxesDirection);

				((IGraphItem)this).IsDirty = false;
				this.plotAreaStamp = stamp;
			}
			return this.plotArea;
		}

		/// <summary>
		/// Assign correct axes direction depending on whether switch is enabled
		/// </summary>
		internal void ApplyAxisDirections(bool check)
		{
			// When true, the X and secondary X axes take the Y direction and the Y and secondary Y
			// axes take the X direction, and the plot area is marked transposed. Requires a built
			// plot area with its axes set.
			if (check)
			{
				this.plotArea.XAxis.Direction = this.plotArea.SecondaryXAxis.Direction = AxisDirection.Y;
				this.plotArea.YAxis.Direction = this.plotArea.SecondaryYAxis.Direction = AxisDirection.X;
			}
			else
			{
				this.plotArea.XAxis.Direction = this.plotArea.SecondaryXAxis.Direction = AxisDirection.X;
				this.plotArea.YAxis.Direction = this.plotArea.SecondaryYAxis.Direction = AxisDirection.Y;
			}
			this.plotArea.IsTransposed = check;
		}
		#endregion

		/// <summary>
		/// The cached drawing element and the stamp it was built for are not serialized, so a
		/// deserialized instance rebuilds on its first draw.
		/// </summary>
		[NonSerialized]
		private ChartPlotArea plotArea;
		[NonSerialized]
		private int plotAreaStamp;
		private BackdropItem backdrop;
		private Border border;
		private Padding _padding;
		private float zDepthRatio;
		private PlaneItem wallXZ;
		private PlaneItem wallXY;
		private PlaneItem wallYZ;
		private Projection projection;
		private Light light;
		/// <summary>
		/// The point whose Change event is subscribed by the ViewPoint setter. The constructor
		/// assigns it, so CreateDrawElement can clear its dirty flag.
		/// </summary>
		private Point3d viewPoint;
		private AxesCollection axes;
		private WallRangesCollection wallRanges;
		private bool swapAxes;
		private Line seriesLine;
	}

}
