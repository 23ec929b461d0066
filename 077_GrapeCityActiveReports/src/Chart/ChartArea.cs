/*
 * Holds the settings of one chart area (backdrop, border, padding, walls, projection, light, axes
 * and wall ranges) and turns them into a PlotArea3D rendering object on demand. Each setter
 * reports its change through NotifyOnAnyPropertyChange. ToCoreObject rebuilds the cached
 * PlotArea3D only when the area is dirty, has no cache yet, or is asked for a different non-zero
 * generation. The ViewPoint is kept in step with Projection: its coordinates are turned into
 * rotation angles whenever the point is replaced or raises Change. The Xml property round-trips
 * the public properties through the XML serialization helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Globalization;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.InternalC;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    /// Represents Chart area - main element of chart that shows graphic series and may contain axes.
    /// </summary>
	[
	TypeConverter(typeof(ChartAreaReferenceConverter)),
	Serializable,
	DesignerSerializer("GrapeCity.ActiveReports.Chart.Win.Serialization.NodeSerializer, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
		"System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")
	]
	public sealed class ChartArea : DrawCustomizableComponent, IDisposable
	{
        /// <summary>
        /// Returns all properties without NonSerializable.
        /// </summary>
        static private readonly System.Reflection.PropertyInfo[] AllProperties =
            typeof(ChartArea).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null)
                .ToArray();

        /// <summary>
        /// The context is ignored. Every call gets the same array, built once when the type is
        /// initialized, so Xml and ViewPoint, which carry GraphXmlNonSerializable, are left out of
        /// it.
        /// </summary>
        internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
        {
            return ChartArea.AllProperties;
        }
        /// <summary>
        /// Represents XML serialization of <see cref="ChartArea"/>
        /// </summary>
        [
        Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        GraphXmlNonSerializable
        ]
        public string Xml
        {
            get
            {
                // The root element is named after the full type name and appended to a fresh
                // document, so the returned string holds this one area only.
                var doc = new XmlDocument();
                var root = this.ToXml(GetType().Namespace + "." + GetType().Name,
                    new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.ToXml, doc, true, false), "Axes", "Name");

                doc.AppendChild(root);

                return doc.InnerXml;
            }
            set
            {
                // A null context is passed, as in the ChartArea(string) constructor.
                FromXml(value, null);
            }
        }

        /// <summary>
        /// Inclusive bounds checked by the ZDepthRatio setter: 0 and 1 are accepted, 1.01 throws.
        /// </summary>
        private const float MIN_ZDEPTH_VALUE = 0.0f;
        private const float MAX_ZDEPTH_VALUE = 1.0f;

		/// <summary>
		/// After construction backdrop, border and seriesLine are never null, because their setters
		/// substitute a default for null.
		/// </summary>
		private BackdropItem backdrop;
		private Border border;
		private Padding _padding;
        private float zDepthRatio;
		private PlaneItem wallXZ, wallXY, wallYZ;
		private Projection projection;
		private Light light;
        private Point3d viewPoint;
		private AxesCollection axes;
        private WallRangesCollection wallRanges;
        private bool swapAxes;
        private Line seriesLine;

		/// <summary>
		/// Cached rendering object built by ToCoreObject. Clone resets it to null so a copy never
		/// shares it.
		/// </summary>
		[NonSerialized]
		private PlotArea3D coreChartArea;
		/// <summary>
		/// Generation number the cached coreChartArea was built for. It is 0 after construction and
		/// after Clone.
		/// </summary>
		[NonSerialized]
		private int curGeneration;

        /// <summary>
        /// Inits ChartArea.
        /// </summary>
        public ChartArea() : this( false ) { }
        /// <summary>
        /// Creates new instance of ChartArea. Adds basic axes with visible = false
        /// </summary>
        public ChartArea( bool initializeAxes )
		{            		
            this.WallXZ = new PlaneItem();
            this.WallXY = new PlaneItem();
            this.WallYZ = new PlaneItem();
            this.SeriesLine = new Line(Color.Black, 1, LineStyle.None);
			// Setting ViewPoint runs ViewPointToRotations, which creates the Projection because
			// the constructor assigns none itself. With the point (0, 0, 500) both rotations come
			// out as 0°.
			this.ViewPoint = new Point3d(0f, 0f, 500f);
			
			// The collections are assigned to fields directly rather than through a setter, then
			// given this area as their parent.
			this.axes = new AxesCollection();
			((IGraphItem)this.axes).AttachParent(this);

            this.wallRanges = new WallRangesCollection();
            ((IGraphItem)this.wallRanges).AttachParent(this);
			
			this.Backdrop = new BackdropItem();
			this.Border = new Border();
            this.ZDepthRatio = 1.0f;
			this.Light = new Light();
			// Padding of 12 on each side matches the DefaultValue "12, 12, 12, 12" declared on the
			// property.
			this.Padding = new Padding( 12 );
            // The five axes are added in the order ToCoreObject reads them: index 0 becomes AxisX,
            // 1 AxisX2, 2 AxisY, 3 AxisY2 and 4 AxisZ. So the categorical axis is AxisX, the
            // default-constructed axis at index 2 is AxisY, and AxisX2, AxisY2 and AxisZ start
            // hidden.
            if (initializeAxes)
            {              
                var axeLeft = new Axis();
                axeLeft.Visible = false;
                var axeRight = new Axis();
                axeRight.Visible = false;
                var axeY = new Axis();
                axeY.Visible = false;
                var axeX = new Axis();
                axeX.AxisType = AxisType.Categorical;

                this.axes.AddRange(
                    new AxisBase[] {
                        axeX,                        
                        axeLeft,                        
                        new Axis(), 
                        axeRight,                                       
                        axeY                        
                    }
                );
            }
		}

        /// <summary>
        /// Creates new instance of ChartArea and initializes it's properties from the <paramref name="xml"/> string.
        /// </summary>
        public ChartArea( string xml ) : this( xml, null ) { }

        /// <summary>
        /// Creates new instance of ChartArea and initializes it's properties from the
        /// XML string using the specified context.
        /// </summary>
        public ChartArea(string xml, GraphXmlSerializationContext context) : this( false )
        {
            // Runs after this(false), so the area starts with default members and no axes. FromXml
            // then applies the XML on top of those defaults.
            this.FromXml( xml, context );
        }

		/// <summary>
		/// Backdrop item.
		/// </summary>
		[
		LocalizedDescription("Description_ChartArea_Backdrop"),
		LocalizedCategory("Category_ChartArea"),
		DefaultValue(typeof(BackdropItem), "(Default)"),
		RefreshProperties(RefreshProperties.All),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public BackdropItem Backdrop
		{
			get { return backdrop; }
			set
			{
				// A null value is replaced by a new default BackdropItem, so the getter never
				// returns null. Assigning the current instance again raises no notification.
				BackdropItem _value = value == null ? new BackdropItem() : value;
				if (!Object.ReferenceEquals( backdrop, _value ))
				{
					backdrop = _value;
					NotifyOnAnyPropertyChange( _value );
				}
			}
		}

		/// <summary>
		/// Graphical border
		/// </summary>
		[
		LocalizedDescription("Description_ChartArea_Border"),
		LocalizedCategory("Category_ChartArea"),
		DefaultValue(typeof(Border), "(Default)"),
		RefreshProperties(RefreshProperties.All),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Border Border
		{
			get { return border; }
			set
			{
				// Same rule as Backdrop: null becomes a new default Border, and reassigning the
				// same instance is ignored.
				Border _value = value == null ? new Border() : value;
				if (!Object.ReferenceEquals( border, _value ))
				{
					border = _value;
					NotifyOnAnyPropertyChange( _value );
				}
			}
		}

		/// <summary>
		/// Inner padding
		/// </summary>
		[
		LocalizedDescription("Description_ChartArea_Padding"),
		LocalizedCategory("Category_ChartArea"),
		DefaultValue(typeof(Padding), "12, 12, 12, 12"),
		RefreshProperties(RefreshProperties.All),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Padding Padding
		{
			get { return _padding; }
			set
			{
				// Padding is compared by value, so assigning equal padding raises no notification.
				if (_padding != value)
				{
					_padding = value;
					NotifyOnAnyPropertyChange( value );
				}
			}
		}

        /// <summary>
        /// 3D chart only. Specifies z-depth of the chart.
        /// If ZDepthRatio is 0.0f, the chart turns to a plane surface. 
        /// If ZDepthRatio is 1.0f, the chart is a cube (no flattening). 
        /// The range of this member is between 0.0f and 1.0f and 1.0f is by default.
        /// </summary>
        [
        LocalizedDescription("Description_ChartArea_ZDepthRatio"),
        LocalizedCategory("Category_ChartArea_ChartBox"),
		DefaultValue(1.0f),
		RefreshProperties(RefreshProperties.All),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public float ZDepthRatio 
        {
            get
            {
                return this.zDepthRatio;
            }
            set
            {
                // Both bounds are inclusive. 0.0f and 1.0f are accepted, while -0.1f or 1.5f
                // throws ArgumentException with the localized range message before the field
                // changes.
                if( value < MIN_ZDEPTH_VALUE || value > MAX_ZDEPTH_VALUE ) 
                { 
                    throw new ArgumentException( string.Format( GrapeCity.ActiveReports.Chart.Globalization.strings.ExceptionArgumentInvalidRange, value, "ZDepthRatio", MIN_ZDEPTH_VALUE, MAX_ZDEPTH_VALUE ), "ZDepthRatio" );   
                }
                // An equal value is ignored, so no notification is raised.
                if( this.zDepthRatio != value )
                {
                    this.zDepthRatio = value;
					NotifyOnAnyPropertyChange( value );
                }
            }
        }

		/// <summary>
		/// Wall in the XZ plane.
		/// </summary>
		[
		LocalizedDescription("Description_ChartArea_WallXZ"),
		LocalizedCategory("Category_ChartArea_ChartBox"),
		DefaultValue(typeof(PlaneItem), "(Default)"),
		RefreshProperties(RefreshProperties.All),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public PlaneItem WallXZ
		{
			get { return wallXZ; }
			set
			{
				// Unlike Backdrop, the walls reject null. Every assignment notifies, even when the
				// same instance is set again.
				if (value == null) throw new ArgumentNullException( "WallXZ" );
				wallXZ = value;
				NotifyOnAnyPropertyChange( value );
			}
		}

		/// <summary>
		/// Wall in the XY plane.
		/// </summary>
		[
		LocalizedDescription("Description_ChartArea_WallXY"),
		LocalizedCategory("Category_ChartArea_ChartBox"),
		DefaultValue(typeof(PlaneItem), "(Default)"),
		RefreshProperties(RefreshProperties.All),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public PlaneItem WallXY
		{
			get { return wallXY; }
			set
			{
				// Same null rule and unconditional notification as WallXZ.
				if (value == null) throw new ArgumentNullException( "WallXY" );
				wallXY = value;
				NotifyOnAnyPropertyChange( value );
			}
		}

		/// <summary>
		/// Wall in the YZ plane.
		/// </summary>
		[
		LocalizedDescription("Description_ChartArea_WallYZ"),
		LocalizedCategory("Category_ChartArea_ChartBox"),
		DefaultValue(typeof(PlaneItem), "(Default)"),
		RefreshProperties(RefreshProperties.All),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public PlaneItem WallYZ
		{
			get { return wallYZ; }
			set
			{
				// Same null rule and unconditional notification as WallXZ.
				if (value == null) throw new ArgumentNullException( "WallYZ" );
				wallYZ = value;
				NotifyOnAnyPropertyChange( value );
			}
		}

		/// <summary>
		/// Projection settings.
		/// </summary>
		[
		LocalizedDescription("Description_ChartArea_Projection"),
		LocalizedCategory("Category_ChartArea_ChartBox"),
		DefaultValue(typeof(Projection), "(Default)"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Projection Projection
		{
			get { return projection; }
			set
			{
				// Rejects null. ViewPointToRotations writes HorizontalRotation and
				// VerticalRotation into whichever instance is set here.
				if (value == null) throw new ArgumentNullException( "Projection" );
				projection = value;
				NotifyOnAnyPropertyChange( value );
			}
		}

		/// <summary>
		/// Lighting.
		/// </summary>
		[
		LocalizedDescription("Description_ChartArea_Light"),
		LocalizedCategory("Category_ChartArea_ChartBox"),
		DefaultValue(typeof(Light), "(Default)"),
		RefreshProperties(RefreshProperties.All),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Light Light
		{
			get { return light; }
			set
			{
				// Rejects null. ToCoreObject reads Type, DirectionalRatio and Source from this
				// object.
				if (value == null) throw new ArgumentNullException( "Light" );
				light = value;
				NotifyOnAnyPropertyChange( value );
			}
		}
		/// <summary>
		/// Viewpoint - the 3D eye's position - position of the origin on the screen.
		/// </summary>
        [
        LocalizedCategory("Category_ChartArea_ChartBox"),
        DefaultValue(typeof(Point3d), "0; 0; 500"),
        Browsable(false),
        Obsolete("Please use Projection.HorizontalRotation and Projection.VerticalRotation instead"),
        GraphXmlNonSerializable,
		RefreshProperties(RefreshProperties.All),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public Point3d ViewPoint
		{
			get { return viewPoint; }
			set
			{
                if (value == null) throw new ArgumentNullException("ViewPoint");
                // The handler is removed from the old point first, so a point that is no longer
                // assigned cannot change this area's rotations later.
                if (viewPoint != null) viewPoint.Change -= ViewPoint_Change;
                viewPoint = value;
                viewPoint.Change += ViewPoint_Change;
                // Rotations are recomputed at once, and again on every Change of the new point
                // through ViewPoint_Change.
                ViewPointToRotations();
				NotifyOnAnyPropertyChange( value );
			}
		}
		/// <summary>
		/// Axes.
		/// </summary>
		[
		LocalizedDescription("Description_ChartArea_Axes"),
		LocalizedCategory("Category_ChartArea"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public AxesCollection Axes
		{
			get { return axes; }
		}

        /// <summary>
        /// WallRanges.
        /// </summary>
        [
        LocalizedDescription("Description_ChartArea_WallRanges"),
		LocalizedCategory("Category_ChartArea"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public WallRangesCollection WallRanges
        {
            get { return wallRanges; }
        }

        /// <summary>
        /// Indicates whether to swap axes directions.
        /// </summary>
        [
        LocalizedDescription("Description_ChartArea_SwapAxesDirection"),
		LocalizedCategory("Category_ChartArea"),
        DefaultValue(typeof(bool), "False"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public bool SwapAxesDirection
        {
            get { return this.swapAxes; }
            set
            {
                if (this.swapAxes != value)
                {
                    this.swapAxes = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Series line type.
        /// </summary>
        [
        LocalizedDescription("Description_ChartArea_SeriesLine"),
		LocalizedCategory("Category_ChartArea"),
        DefaultValue(typeof(Line), "Black;1;None"),
        RefreshProperties(RefreshProperties.All),
        TypeConverter(typeof(Line.SeriesLineConverter)),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public Line SeriesLine
        {
            get { return this.seriesLine; }
            set
            {
                Line _value = value == null ? new Line(Color.Black, LineStyle.None) : value;
                if (!Object.ReferenceEquals(this.seriesLine, _value))
                {
                    this.seriesLine = _value;
                    NotifyOnAnyPropertyChange(_value);
                }
            }
        }

        /// <summary>
        /// Turns the eye position into angles in degrees. The horizontal angle is atan2(X, Z) and
        /// the vertical angle is atan2(Y, length of (X, Z)). For example, (500, 0, 500) gives 45°
        /// horizontally and 0° vertically, and (0, 500, 500) gives 0° horizontally and 45°
        /// vertically.
        /// </summary>
        private void ViewPointToRotations()
        {
            var x = this.viewPoint.X;
            var y = this.viewPoint.Y;
            var z = this.viewPoint.Z;

            var arx = (float)(Math.Atan2(x, z) / Math.PI * 180);
            var ary = (float)(Math.Atan2(y, Math.Sqrt(z * z + x * x)) / Math.PI * 180);

            // During construction no Projection has been assigned when ViewPoint is first set, so
            // one is created here.
            if (this.Projection == null)
                this.Projection = new Projection();

            // Both angles go through ClampHorizontalRotation here.
            var newx = this.Projection.ClampHorizontalRotation(arx);
            var newy = this.Projection.ClampHorizontalRotation(ary);
            // The results replace the projection's rotations, so setting ViewPoint discards any
            // rotation set directly on Projection.
            Projection.HorizontalRotation = newx;
            Projection.VerticalRotation = newy;
        }

        private void ViewPoint_Change(object sender, EventArgs e)
        {
            ViewPointToRotations();
        }

        /// <summary>
        /// Produces a copy with its own backdrop, border, walls, projection, light, series line and
        /// collections. Each property is assigned through its setter, so the copy raises change
        /// notifications as it is filled.
        /// </summary>
        public override Object Clone()
		{
			ChartArea a = (ChartArea)base.Clone();
			
			a.Backdrop = (BackdropItem)this.backdrop.Clone();
			a.Border = (Border)this.border.Clone();

			a.WallXY = (PlaneItem)this.wallXY.Clone();
			a.WallXZ = (PlaneItem)this.wallXZ.Clone();
			a.WallYZ = (PlaneItem)this.wallYZ.Clone();

			a.Projection = (Projection)this.projection.Clone();
			a.Light = (Light)this.light.Clone();
            a.SeriesLine = (Line)this.seriesLine.Clone();

			// The cloned collections are attached to the copy, not to the source, so their parent
			// links point at the new area.
			a.axes = (AxesCollection)this.axes.Clone();
			((IGraphItem)a.axes).AttachParent(a);

            a.wallRanges = (WallRangesCollection)this.wallRanges.Clone();
            ((IGraphItem)a.wallRanges).AttachParent(a);

			// The cache and its generation are reset so the copy's first ToCoreObject call builds
			// its own PlotArea3D instead of returning the source's.
			a.coreChartArea = null;
            a.curGeneration = 0;

			return a;
		}

        #region ICoreObject Members

        /// <summary>
        /// Returns the cached PlotArea3D unless the area is dirty, nothing is cached, or a non-zero
        /// generation differs from the stored one. Generation 0 therefore means reuse if clean.
        /// With curGeneration 3, a call with 0 or 3 on a clean area returns the cache, while 4
        /// rebuilds it and stores 4.
        /// </summary>
        internal override ElementBase ToCoreObject(int generation)
        {
            if (((IGraphItem)this).IsDirty || this.coreChartArea == null || (generation != 0 && generation != this.curGeneration))
            {
                // The format provider gets the root only when it is a SharpGraphPropertyHolder;
                // otherwise the as-cast passes null.
                this.coreChartArea = new PlotArea3D(new ChartUtilities.PropertyFormatProvider(this.Root as SharpGraphPropertyHolder));

                this.coreChartArea.Backdrop = (BackdropElement)this.Backdrop.GetCoreObject(generation);
                this.coreChartArea.Border = this.Border.getCoreBorder(generation);
                this.coreChartArea.Padding = this.Padding;

				// Expects at least five axes. The first five map by position to X, X2, Y, Y2 and
				// Z.
				this.coreChartArea.AxisX = (ChartAxis)this.axes[0].GetCoreObject(generation);
				this.coreChartArea.AxisX2 = (ChartAxis)this.axes[1].GetCoreObject(generation);
				this.coreChartArea.AxisY = (ChartAxis)this.axes[2].GetCoreObject(generation);
				this.coreChartArea.AxisY2 = (ChartAxis)this.axes[3].GetCoreObject(generation);
                this.coreChartArea.AxisZ = (ChartAxis)this.axes[4].GetCoreObject(generation);
                // Axes after the fifth are converted with the same generation, but the results are
                // not stored on the plot area.
                for (int axidx = 5; axidx < this.axes.Count; ++axidx)
                    this.axes[axidx].GetCoreObject(generation);

                // Each wall is built from the two axes that span its plane: XY from X and Y, XZ
                // from Z and X, and YZ from Y and Z.
                this.coreChartArea.WallXY = this.wallXY.getCoreWall(this.coreChartArea.AxisX, this.coreChartArea.AxisY, generation);
                this.coreChartArea.WallZX = this.wallXZ.getCoreWall(this.coreChartArea.AxisZ, this.coreChartArea.AxisX, generation);
				this.coreChartArea.WallYZ = this.wallYZ.getCoreWall(this.coreChartArea.AxisY, this.coreChartArea.AxisZ, generation);

                this.coreChartArea.SeriesLine = this.seriesLine;

                this.coreChartArea.WallRanges = this.wallRanges.getCoreWallsRangeCollection(generation);

                // At most one of the three branches below sets the rotation angles, chosen by
                // projection type. For any other type the angles are not set here.
                this.coreChartArea.Projection = this.Projection.ProjectionType;
                this.coreChartArea.ZDepthRatio = this.zDepthRatio;

                if (this.coreChartArea.Projection == ProjectionType.Identical)
                {
                    this.coreChartArea.RotationAngleX = 0.0f;
                    this.coreChartArea.RotationAngleY = 0.0f;
                }

                if (this.coreChartArea.Projection == ProjectionType.Orthogonal)
                {
					// Both angles are clamped in degrees and then converted to radians. The
					// offsets start from ProjectionDX and ProjectionDY.
					double angleX = this.Projection.ClampVerticalRotation(this.Projection.VerticalRotation) / 180.0 * Math.PI;
					double angleY = this.Projection.ClampHorizontalRotation(this.Projection.HorizontalRotation) / 180.0 * Math.PI;
					float dx = this.Projection.ProjectionDX;
					float dy = this.Projection.ProjectionDY;

					// When the view would not face front, the offsets are shrunk first: up to ten
					// passes multiply dx and dy by 0.9, so a dx of 10 falls to about 3.49 after
					// all ten. If that is still not enough, both angles are scaled by 0.9 (30°
					// becomes 27°) and the loop tries again with the already shrunk offsets.
					while (!Chart.Projection.IsFrontFacing(angleX, angleY, dx, dy))
					{
						bool adjusted = false;
						for (int i = 0; i < 10; i++)
						{
							dx *= 0.9f;
							dy *= 0.9f;

							if (Chart.Projection.IsFrontFacing(angleX, angleY, dx, dy))
							{
								adjusted = true;
								break;
							}
						}

						// A successful offset shrink ends the outer loop at once, leaving the
						// angles as they are.
						if (adjusted)
							break;

						angleX *= 0.9f;
						angleY *= 0.9f;
					}

					this.coreChartArea.RotationAngleX = (float) angleX;
					// The horizontal angle is stored negated. The perspective branch below stores
					// both angles with their original sign.
					this.coreChartArea.RotationAngleY = (float) -angleY;
					this.coreChartArea.OrthoDX = dx;
					this.coreChartArea.OrthoDY = dy;
                }

                if (this.coreChartArea.Projection == ProjectionType.Perspective)
                {
                    // Perspective angles go straight from degrees to radians without clamping. The
                    // percent ratio is divided by 100, so 50 becomes 0.5.
                    this.coreChartArea.RotationAngleX = this.Projection.VerticalRotation / 180.0f * (float)Math.PI;
                    this.coreChartArea.RotationAngleY = this.Projection.HorizontalRotation / 180.0f * (float)Math.PI;
                    this.coreChartArea.PerspectiveRatio = this.Projection.PerspectiveRatioPct / 100.0f;
                }

				// FixedToCamera turns directional lighting off. Both directional types copy the
				// ratio and the source vector and differ only in the InfiniteLightSource flag. Any
				// other light type leaves these values unset here.
				switch (this.Light.Type)
				{
					case LightType.FixedToCamera:
						this.coreChartArea.DirectionalLightRatio = 0.0f;
						break;
					case LightType.Directional:
					case LightType.InfiniteDirectional:
						this.coreChartArea.DirectionalLightRatio = this.Light.DirectionalRatio;
						this.coreChartArea.InfiniteLightSource = (LightType.InfiniteDirectional == this.Light.Type);
						this.coreChartArea.LightSource = this.Light.Source.ToVector3d();
						break;
				}
				// Light, projection and view point are marked as already converted only after
				// their values are on the plot area.
				this.Light.SetAlreadyConverted();
                this.Projection.SetAlreadyConverted();
                this.viewPoint.SetAlreadyConverted();

                // Applies the base class's AA settings to the new plot area before the axis
                // directions are set.
                this.ApplyAASettingsToCoreObject( this.coreChartArea );

                // Must run after the axes are assigned above, since SetInversedAxes writes
                // directly to the plot area's axis objects.
                this.SetInversedAxes(this.SwapAxesDirection);

                ((IGraphItem)this).IsDirty = false;
                this.curGeneration = generation;
            }

            return this.coreChartArea;
		}

        /// <summary>
        /// Requires coreChartArea to be built, since it writes to its axes. When inverted, the
        /// primary and secondary X axes run along Y and the Y axes run along X; otherwise each
        /// keeps its own direction. AxisZ is not touched.
        /// </summary>
        internal void SetInversedAxes(bool inversed)
        {
            if (inversed)
            {
                this.coreChartArea.AxisX.AxisDirection = this.coreChartArea.AxisX2.AxisDirection = AxisDirection.Y;
                this.coreChartArea.AxisY.AxisDirection = this.coreChartArea.AxisY2.AxisDirection = AxisDirection.X;
            }
            else
            {
                this.coreChartArea.AxisX.AxisDirection = this.coreChartArea.AxisX2.AxisDirection = AxisDirection.X;
                this.coreChartArea.AxisY.AxisDirection = this.coreChartArea.AxisY2.AxisDirection = AxisDirection.Y;
            }
            this.coreChartArea.IsInvertedXY = inversed;
        }
        #endregion
    }
}
