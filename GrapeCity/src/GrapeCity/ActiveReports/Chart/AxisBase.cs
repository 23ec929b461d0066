/*
 * Holds the user-facing settings of a chart axis, such as range, type, ticks, line, fonts, labels
 * and scroll, and turns them into a rendering axis. Each setter validates where it needs to,
 * stores the value and then calls NotifyOnAnyPropertyChange so the owning graph learns of the
 * edit. At render time convertToCore reads these properties and builds a LogarithmicAxis or a
 * CategoryAxis from them. The Xml property round-trips the settings through ToXml and FromXml. The
 * nested AxisTypeConverter lets a property grid offer only those axis types that fit the series
 * bound to the axis.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Xml;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.InternalC;
using GrapeCity.ActiveReports.Chart.Internal;
using StandardAxis = GrapeCity.ActiveReports.Chart.Win.Internal2.StandardAxis;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// This is base class for any axes.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(AxisBaseTypeConverter))]
	public abstract class AxisBase : MouseEnabledComponent
	{
		#region Member fields
		/// <summary>
		/// Backs the internal Direction property; convertToCore passes it to the rendering axis
		/// constructor.
		/// </summary>
		private AxisDirection _direction;

		/// <summary>
		/// NaN means "automatic". convertToCore turns a NaN or infinite bound into an AutoScale
		/// flag for that end.
		/// </summary>
		private double _min = double.NaN, _max = double.NaN;
		private FontInfo _titleFont;
	    private string _title = "";
	    private Tick _majorTick;
	    private Tick _minorTick;
		private Line _line;
		/// <summary>
		/// Marked NonSerialized, so binary serialization never writes this reference.
		/// </summary>
		[NonSerialized]
		internal ChartAxis coreAxis;
		private FontInfo _labelFont;
	    /// <summary>
	    /// Defaults to 1. The setter rejects negative values, and convertToCore raises a visible
	    /// gap of 0 to 1.
	    /// </summary>
	    private int _labelsGap = 1;
	    /// <summary>
	    /// A composite format string. The LabelFormat setter test-formats it before storing it.
	    /// </summary>
	    private string _labelFormat = "{0}";
		private LabelsCollection _labels;
		/// <summary>
		/// Backing fields for LabelsInside and LabelsAtBottom respectively.
		/// </summary>
		private bool _isLabelsInside, _areLabelsForceBottom;
	    private AxisType _axisType = AxisType.Numerical;
	    /// <summary>
	    /// Must be a power of ten; see the Scale setter.
	    /// </summary>
	    private double _labelScale = 1;
		private bool _displayScale;
	    private bool _visible = true;
	    private bool _labelsVisible = true;
		private ArrowType _arrow;
        private AxisScroll _scroll;
	    private bool _smartLabels = true;
	    /// <summary>
	    /// NaN by default. convertToCore copies both this and _tickOffset to the rendering axis
	    /// unchanged.
	    /// </summary>
	    private double _position = Double.NaN;
	    private double _tickOffset = Double.NaN;
	    private bool _staggerLabels;
		#endregion
		#region Constructors
		/// <summary>
		/// Construct Axis with default display
		/// </summary>
		protected AxisBase()
		{
			// The labels collection is created and attached to this axis first. After that, every
			// sub-object is assigned through its setter, so each assignment raises
			// NotifyOnAnyPropertyChange.
			_labels = new LabelsCollection();
			((IGraphItem)_labels).AttachParent(this);
			TitleFont = new FontInfo();
			MajorTick = new Tick();
			// The minor tick gets its own step (0.5) and length (5) instead of the defaults of a
			// new Tick, which the major tick keeps.
			MinorTick = new Tick
			                {
			                    Step = 0.5f,
			                    Length = 5
			                };
			Line = new Line();
			LabelFont = new FontInfo();
            Scroll = new AxisScroll();
		}

		/// <summary>
		/// Replaces each object-valued member of the clone with a clone of this axis's member, so
		/// that the two axes share no sub-object. The assignments go through the setters, which
		/// notify on the clone.
		/// </summary>
		protected void CloneTo(AxisBase clone)
		{
			clone.TitleFont = (FontInfo) _titleFont.Clone();
			clone.MajorTick = (Tick) _majorTick.Clone();
			clone.MinorTick = (Tick) _minorTick.Clone();
			clone.Line = (Line) _line.Clone();
			clone.LabelFont = (FontInfo) _labelFont.Clone();
            clone.Scroll = (AxisScroll)_scroll.Clone();
			// The cloned collection is re-attached to the clone. Without that its parent would
			// still be the source axis.
			clone._labels = (LabelsCollection)_labels.Clone();
			((IGraphItem)clone._labels).AttachParent(clone);
		}
		#endregion

		#region Serialization

		/// <summary>
		/// Xml representation of current object.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[GraphXmlNonSerializable]
		public string Xml
		{
			get
			{
				// The root element is named after the namespace plus ".@" plus the type name. For
				// example, a subclass X in this namespace gives
				// "GrapeCity.ActiveReports.Chart.@X".
				var xmlDocument = new XmlDocument();
				XmlNode node = ToXml(
					GetType().Namespace + ".@" + GetType().Name,
					new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.ToXml, xmlDocument, true, false),
					new[] {"Items", "Scroll"}
					);
				xmlDocument.AppendChild(node);
				return xmlDocument.InnerXml;
			}
			set
			{
				// Parses the string and hands the document's first child to FromXml as the node
				// the getter wrote.
				var xmlDocument = new XmlDocument();
				xmlDocument.Load(new StringReader(value));
				FromXml(
					xmlDocument.FirstChild,
					new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, xmlDocument, true, false)
					);
			}
		}

		#endregion

		#region Validation

		/// <summary>
		/// With no parent there is nothing to check against. Otherwise the check is delegated to
		/// the last entry of Parents, if that entry is an Item.
		/// </summary>
		protected override void CheckPropertiesValidityImpl(ISharpGraph control)
		{
			if (Parent == null)
				return;

			var item = Parents[Parents.Length-1] as Item;
			if (item != null)
				item.CheckPropertiesValidity();
		}


		#endregion

		#region Public interface

        [LocalizedDescription("Description_Axis_TickOffset")]
        [TypeConverter(typeof(DoubleConverterWithAuto))]
        [DefaultValue(Double.NaN)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double TickOffset
	    {
	        // Unlike the other setters, this one stores the value without comparing it and without
	        // calling NotifyOnAnyPropertyChange.
	        get { return _tickOffset; }
	        set { _tickOffset = value; }
	    }

	    [LocalizedDescription("Description_Axis_Position")]
        [TypeConverter(typeof(DoubleConverterWithAuto))]
        [DefaultValue(double.NaN)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Position
        {
            get { return _position; }
            set
            {
                // NaN never equals NaN, so assigning NaN over NaN still counts as a change and
                // notifies. Min and Max behave the same way.
                if (_position != value)
                {
                    _position = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        [LocalizedDescription("Description_Axis_SmartLabels")]
        [DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SmartLabels
        {
            get { return _smartLabels; }
            set
            {
                // Only a real change notifies. Setting the same bool twice raises one
                // notification.
                if (_smartLabels != value)
                {
                    _smartLabels = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }
	    
        [LocalizedDescription("Description_Axis_Arrow")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof (ArrowType), "None")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ArrowType Arrow
		{
			get
			{
				return _arrow;
			}
			set
			{
				// Rejects numeric casts that name no member, e.g. (ArrowType)999, before any state
				// changes.
				if (!Enum.IsDefined(typeof(ArrowType), value))
					throw new InvalidEnumArgumentException("value", (int)value, typeof(ArrowType));

				if (_arrow != value)
				{
					_arrow = value;

					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		[LocalizedDescription("Description_Axis_AxisType")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(AxisType), "Numerical")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[TypeConverter(typeof(AxisTypeConverter))]
		public AxisType AxisType
		{
			get
			{
				return _axisType;
			}
			set
			{
				// Same check as Arrow, so an undefined cast is rejected before the comparison
				// below.
				if (!Enum.IsDefined(typeof (AxisType), value))
					throw new InvalidEnumArgumentException("value", (int) value, typeof (AxisType));

				if (_axisType != value)
				{
					// The old value is kept so the field can be restored if the new type fails
					// validation.
					var previousValue = _axisType;
					_axisType = value;
					// Listeners are notified before validation runs. A rejected value is restored
					// in the field only, with no second notification.
					NotifyOnAnyPropertyChange(value);

					try
					{
						// Runs the Item-level check from CheckPropertiesValidityImpl. An
						// ArgumentException there means the new type does not fit the chart.
						CheckPropertiesValidity();
					}
					catch (ArgumentException exception)
					{
						_axisType = previousValue;
						throw exception;
					}
				}
			}
		}

		[LocalizedDescription("Description_Axis_Min")]
		[RefreshProperties(RefreshProperties.All)]
        [DefaultValue(double.NaN)]
        [TypeConverter(typeof(DoubleConverterWithAuto))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Min
        {
            get { return _min; }
            set
            {
                if (_min != value)
                {
                    _min = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

		[LocalizedDescription("Description_Axis_Max")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(double.NaN)]
        [TypeConverter(typeof(DoubleConverterWithAuto))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Max
        {
            get { return _max; }
            set
            {
                if (_max != value)
                {
                    _max = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

		internal AxisDirection Direction
		{
			get
			{
				return _direction;
			}

			set
			{
				// Compares against the current direction so that repeated assignments of the same
				// value stay silent.
				AxisDirection directionOld = _direction;

				if (directionOld != value)
				{
					_direction = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		[LocalizedDescription("Description_Axis_Title")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		[Localizable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Title
        {
            get { return _title; }
            set
            {
                // Uses string inequality, so an equal string passed as a different instance does
                // not notify.
                if (_title != value)
                {
                    _title = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        [LocalizedDescription("Description_Axis_TitleFont")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(FontInfo), "(Default)")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FontInfo TitleFont
        {
            get { return _titleFont; }
            set
            {
                // A null assignment becomes a fresh FontInfo, so this setter never stores null.
                // LabelFont and Line do the same.
                FontInfo v = value;

                if (v == null)
                    v = new FontInfo();

                // Compares references, not contents. A distinct but equal FontInfo still replaces
                // the field and notifies; the same instance does not.
                if (!ReferenceEquals(_titleFont, v))
                {
                    _titleFont = v;
                    NotifyOnAnyPropertyChange(v);
                }
            }
        }

		[LocalizedDescription("Description_Axis_MajorTick")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Tick), "(Default)")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Tick MajorTick
        {
            get { return _majorTick; }
            set
            {
                // Unlike fonts and Line, a null tick throws instead of being replaced. Any
                // non-null assignment notifies, even if it is the same instance.
                if (value == null)
                    throw new ArgumentNullException("value");

                _majorTick = value;
                NotifyOnAnyPropertyChange(value);
            }
        }

		[LocalizedDescription("Description_Axis_MinorTick")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Tick), "(Default)" )]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Tick MinorTick
        {
            get { return _minorTick; }
            set
            {
                // Same rule as MajorTick: null throws, and every other assignment notifies.
                if (value == null)
                    throw new ArgumentNullException("value");
                
                _minorTick = value;
                NotifyOnAnyPropertyChange(value);
            }
        }

		[LocalizedDescription("Description_Axis_Line")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Line), "(Default)")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Line Line
        {
            get { return _line; }
            set
            {
                Line v = value;

                if (v == null)
                    v = new Line();

                // As with TitleFont, a reference comparison decides whether this counts as a
                // change.
                if (!ReferenceEquals(_line, v))
                {
                    _line = v;
                    NotifyOnAnyPropertyChange(v);
                }
            }
        }

		[LocalizedDescription("Description_Axis_LabelFont")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(FontInfo), "(Default)")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FontInfo LabelFont
        {
            get { return _labelFont; }
            set
            {
                FontInfo v = value;

                if (v == null)
                    v = new FontInfo();

                if (!ReferenceEquals(_labelFont, v))
                {
                    _labelFont = v;
                    NotifyOnAnyPropertyChange(v);
                }
            }
        }

		[LocalizedDescription("Description_Axis_LabelsGap")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(1)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int LabelsGap
        {
            get { return _labelsGap; }
            set
            {
                // Zero is allowed and means no gap, but negative values throw. convertToCore still
                // raises 0 to 1 when labels are visible.
                if (value < 0)
                    throw new ArgumentException(
                        String.Format(Globalization.strings.ExceptionArgumentInvalidValueNegative, value, "LabelsGap"),
                        "LabelsGap");

                if (_labelsGap != value)
                {
                    _labelsGap = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

		[LocalizedDescription("Description_Axis_LabelFormat")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("{0}")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LabelFormat
        {
            get { return _labelFormat; }
            set
            {
                // A null value differs from any non-null field, so it reaches the test format
                // below and throws there.
                if (_labelFormat != value)
                {
				    // try to apply formatter - may throw exception
				    string.Format(value, new object());

                    // Reached only if the test format succeeded. A format such as "{" or "{1}"
                    // makes string.Format throw FormatException first, which leaves the old format
                    // in place.
                    _labelFormat = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        [LocalizedDescription("Description_Axis_Labels")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LabelsCollection Labels
        {
            // Read-only. The collection object is replaced only by the constructor and by CloneTo.
            get { return _labels; }
        }

        [LocalizedDescription("Description_Axis_LabelsInside")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool LabelsInside
        {
            get { return _isLabelsInside; }
            set
            {
                if (_isLabelsInside != value)
                {
                    _isLabelsInside = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        [LocalizedDescription("Description_Axis_LabelsAtBottom")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool LabelsAtBottom
        {
            get { return _areLabelsForceBottom; }
            set
            {
                if (_areLabelsForceBottom != value)
                {
                    _areLabelsForceBottom = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        [LocalizedDescription("Description_Axis_LabelsVisible")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool LabelsVisible
        {
            get { return _labelsVisible; }
            set
            {
                if (_labelsVisible != value)
                {
                    _labelsVisible = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

		[LocalizedDescription("Description_Axis_Scale")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(1d)]
		[TypeConverter(typeof(DoubleConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Scale
        {
            get { return _labelScale; }
            set
            {
                // Accepts a value only when its base-10 logarithm has no fractional part. For
                // example, 50 gives 1.699, a remainder of about -0.301, and throws. Zero or a
                // negative value gives NaN, which is not 0, so it throws too.
                if(Math.IEEERemainder(Math.Log10(value), 1) != 0)
                    throw new ArgumentException(
                        String.Format(Globalization.strings.ExceptionArgumentInvalidAxisScaleValue, value, "Scale"), "Scale");

                if(_labelScale != value)
                {
                    _labelScale = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

		[LocalizedDescription("Description_Axis_DisplayScale")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DisplayScale
        {
			get
			{
				return _displayScale;
			}
			set
			{
				// Only a real change notifies. DisplayScale is passed to the rendering axis as
				// IsDisplayScale.
				if (_displayScale != value)
				{
					_displayScale = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		[LocalizedDescription("Description_Axis_Visible")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        [LocalizedDescription("Description_Axis_StaggerLabels")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool StaggerLabels
        {
            get { return _staggerLabels; }
            set
			{
                // Passed to the rendering axis as IsStaggerLabels.
                if (_staggerLabels != value)
                {
                    _staggerLabels = value;
                    NotifyOnAnyPropertyChange(value);
                }
			}
        }

        [LocalizedDescription("Description_Axis_Scroll")]
		[RefreshProperties(RefreshProperties.All)]
        internal AxisScroll Scroll
        {
            // Internal. The setter accepts null and notifies on every assignment; convertToCore
            // skips a null scroll.
            get { return _scroll; }
            set
            {
                _scroll = value; 
                NotifyOnAnyPropertyChange(value);
            }
        }

	    /// <summary>
	    /// A scroll that IsDefault reports as matching its defaults is left out of serialization.
	    /// </summary>
	    protected virtual bool ShouldSerializeScroll()
	    {
	        // A null scroll reports true here, so serialization is not suppressed for it.
	        if (_scroll == null)
	            return true;
	        else
	            return !_scroll.IsDefault();
	    }


	    #endregion

		/// <summary>
		/// Decides whether an axis counts as a main Y axis. A CustomAxis inherits the answer from
		/// its parent axis, checked recursively; any other axis needs to sit in an AxesCollection
		/// at the AxisY or AxisY2 index.
		/// </summary>
		private static bool IsYMainAxis(AxisBase axis)
		{
			var customAxis = axis as CustomAxis;
			if (customAxis != null)
				return customAxis.Parent != null && IsYMainAxis(customAxis.Parent);

			var pp = ((IGraphItem)axis).Parent as AxesCollection;
			if (pp == null)
				return false;
			// The axis's index in the collection is read as a StandardAxis value. Reordering that
			// collection would change which axes match.
			var ppi = (StandardAxis)pp.IndexOf(axis);
			if (ppi == StandardAxis.AxisY ||
				ppi == StandardAxis.AxisY2)
				return true;

			return false;
		}

		/// <summary>
		/// Specify configurable properties of axis and prepare other base parameters.
		/// </summary>
		internal ChartAxis convertToCore(ChartAxis oldAxis, int renderSteps)
		{
			ChartAxis axis = null;
			// The logarithmic axis is used for every non-categorical type, and also for a
			// categorical axis that resolves to a main Y axis; only Logarithmic takes a log base.
			if (AxisType != AxisType.Categorical || IsYMainAxis(this))
			{
				// The format provider wraps Root cast to SharpGraphPropertyHolder. The cast yields
				// null if Root is of another type.
				var log = new LogarithmicAxis(oldAxis, Direction, new ChartUtilities.PropertyFormatProvider(Root as SharpGraphPropertyHolder));
				log.IsDisplayScale = DisplayScale;
				log.LabelScale = Scale;
				log.LogBase = AxisType == AxisType.Logarithmic ? 2 : 0;
				axis = log;
			}
			else
				axis = new CategoryAxis(oldAxis, Direction, new ChartUtilities.PropertyFormatProvider(Root as SharpGraphPropertyHolder));

			// Min and Max are copied raw, including NaN. The AutoScale flags set below tell the
			// rendering axis which ends to compute.
			axis.ActualMin = Min;
			axis.ActualMax = Max;
			axis.Title = Title;
			// Fonts and ticks are converted through their own getCore methods with the same
			// renderSteps, whereas Line is handed over as the same object.
			axis.TitleFont = TitleFont.getCoreFont(renderSteps);
			axis.MajorTick = MajorTick.getCoreTick(renderSteps);
			axis.MinorTick = MinorTick.getCoreTick(renderSteps);
			axis.Line = Line;
			// Maps one ArrowType enum onto the other by numeric value, so their underlying values
			// must line up.
			axis.ArrowType = (GrapeCity.ActiveReports.Rendering.Components.Chart.Items.ArrowType) Arrow;
			axis.LabelFont = LabelFont.getCoreFont(renderSteps);
			// Hidden labels turn into a gap of 0; visible labels get at least 1.
			axis.LabelsGap = LabelsVisible ? Math.Max(LabelsGap, 1) : 0;
			axis.LabelFormat = LabelFormat;
			// Copies the label entries rather than sharing the collection with the rendering axis.
			if (Labels != null)
				axis.Labels.CopyFrom(Labels.GetLabels());
			axis.IsAxisInside = LabelsInside;
			axis.LabelsAtBottom = LabelsAtBottom;
			axis.Visible = Visible;

			// NaN or an infinite Min or Max means the matching end is scaled automatically.
			axis.AutoScale = AutoScaleType.None;
			// Example: with Min = 0, Max = NaN and SmartLabels on, the result is AutoScaleType.Max
			// combined with AutoScaleType.SmartLabels.
			if (double.IsNaN(Min) || double.IsInfinity(Min))
				axis.AutoScale |= AutoScaleType.Min;
			if (double.IsNaN(Max) || double.IsInfinity(Max))
				axis.AutoScale |= AutoScaleType.Max;
			if (SmartLabels)
				axis.AutoScale |= AutoScaleType.SmartLabels;

			// With no scroll, the rendering axis keeps whatever scroll it holds by itself.
			if (Scroll != null)
				axis.Scroll = Scroll.GetCoreScroll(renderSteps);

			axis.Position = _position;
			axis.TickOffset = _tickOffset;
			axis.IsStaggerLabels = StaggerLabels;

			// This axis is registered as the mouse handler only when it reports that it needs
			// mouse handling.
			if (((IMouseEnabled)this).NeedMouseHandling())
				axis.ControlMouseHandler = this;

			return axis;
		}

		/// <summary>
		/// Serves as the type converter of the AxisType property, supplying the list and the
		/// validity check a property grid uses.
		/// </summary>
		internal class AxisTypeConverter : EnumConverter
		{
			public AxisTypeConverter(Type type) : base(type)
			{
				
			}

			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				// Leaves it to ChartUtilities.ExcludeStandardValues which enum members appear in
				// the list.
				return ChartUtilities.ExcludeStandardValues(context, this, base.GetStandardValues(context));
			}

			public override bool IsValid(ITypeDescriptorContext context, object value)
			{
				// A single selected axis is checked directly. For a multi-selection, every axis
				// must accept the type. Any other instance is treated as valid.
				var axisType = (AxisType) value;
				if (context.Instance is AxisBase)
				{
					return CheckPropertiesValidity((AxisBase) context.Instance, axisType);
				}
				if (context.Instance is Array)
				{
					foreach (object o in (Array)context.Instance)
					{
						if (!CheckPropertiesValidity((AxisBase)o, axisType))
							return false;
					}
				}
				return true;
			}

			/// <summary>
			/// The while body always returns, so the loop acts as a single check that the axis has
			/// a parent.
			/// </summary>
			private static bool CheckPropertiesValidity(AxisBase axis, AxisType axisType)
			{
				var collection = axis.Parent;

				while (collection != null)
				{
					
					// Looks for series among the axis's parents whose AxisX is this axis. A
					// categorical series demands Categorical, and a non-categorical series forbids
					// it; the first conflict returns false.
					foreach (var item in axis.Parents)
					{
						var series = item as Series;

						if (series == null || series.AxisX != axis)
                            continue;

						if (series.ChartConfig.IsCategorical)
						{
							if (axisType != AxisType.Categorical)
                                return false;
                        }
						else
						{
                            if (axisType == AxisType.Categorical)
                                return false;
						}
					}
                    return true;

				} //while (collection != null)

				return true; //by default
			}
		}
	}
}
