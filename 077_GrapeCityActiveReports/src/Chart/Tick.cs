using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Styling;
using GrapeCity.ActiveReports.Chart.Globalization;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Provides members for specifying the appearance and location of tick marks. Tick marks are the distance markers
	/// along an axis of the chart.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Converter))]
	[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public sealed class Tick : Item
	{
		private const float MIN_TICKLEN_VALUE = 0f;
		private const float MAX_TICKLEN_VALUE = 20f;

		private Line line = null;
		private Line gridLine = null;
		private double step;
		private float length;
		private bool visible;

		[NonSerialized]
		private TickSettings coreObj = null; // cache

		[NonSerialized]
		private int curGeneration = 0;

		/// <summary>
		/// The clone gets its own copies of both lines and starts with an empty TickSettings cache,
		/// so it does not share cached state with the source.
		/// </summary>
		public override object Clone()
		{
			Tick a = (Tick)base.Clone();
			a.Line = (Line)line.Clone();
			a.GridLine = (Line)gridLine.Clone();
			a.coreObj = null;
			a.curGeneration = 0;
			return a;
		}

		/// <summary>
		/// The public instance properties, minus those marked GraphXmlNonSerializable, are
		/// collected once per type and reused for every XML serialization.
		/// </summary>
		static Tick()
		{
			AllProperties = typeof(Tick).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();
		}

		static readonly PropertyInfo[] AllProperties;

		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
		{
			return AllProperties;
		}

		/// <include file='Doc/GcTick.xml' path='doc/members[@name="clr2c3;_GcTick_Tick_1"]/*' />
		public Tick() : this(new Line(), new Line(), 1.0, 5f, true) { }

		/// <include file='Doc/GcTick.xml' path='doc/members[@name="clr2c3;_GcTick_Tick_2"]/*' />
		public Tick(double step) : this(new Line(), step, 3) { }
		/// <include file='Doc/GcTick.xml' path='doc/members[@name="clr2c3;_GcTick_Tick_2-0"]/*' />
		public Tick(Line line, double step, float length) : this(line, new Line(), step, length, true) { }

		/// <summary>
		/// Initialize the Tick object.
		/// </summary>
		/// <param name="line">Line definition for minor tick marks.</param>
		/// <param name="gridLine">Line definition for grid lines.</param>
		/// <param name="step">Step between tick marks.</param>
		/// <param name="length">Length of tick marks.</param>
		/// <param name="visible">A value specifying whether tick marks are visible.</param>
		/// <include file='Doc/GcTick.xml' path='doc/members[@name="clr2c3;_GcTick_Tick_3"]/*' />
		public Tick(Line line,
			Line gridLine,
			double step,
			float length,
			bool visible)
		{
			this.Line = line;
			this.GridLine = gridLine;
			this.Step = step;
			this.Length = length;
			// Assigns the field directly, so no change notification is raised during construction,
			// unlike the other values, which go through their setters.
			this.visible = visible;
		}

		/// <summary>
		/// Create Tick object from an XML string
		/// </summary>
		/// <param name="xml">XML string</param>
		/// <include file='Doc/GcTick.xml' path='doc/members[@name="clr2c3;_GcTick_Tick_2-1"]/*' />
		public Tick(string xml) : this(xml, null) { }

		/// <summary>
		/// Create Tick object from an XML string
		/// </summary>
		/// <param name="xml">XML string</param>
		/// <param name="context">XML deserialization context.</param>
		public Tick(string xml, GraphXmlSerializationContext context) : this()
		{
			FromXml(xml, context);
		}

		#region Public Properties
		/// <summary>
		/// Gets or sets the line used to draw the tick marks.
		/// </summary>
		/// <example>
		/// Example is available for <see cfn="Cfc.GrapeCity.ActiveReports.Chart.ChartArea">ChartArea</see> object.
		/// </example>
		/// <include file='Doc/GcTick.xml' path='doc/members[@name="P-Line"]/*' />
		[LocalizedDescription("Description_Tick_Line")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Line), "(Default)")]
		public Line Line
		{
			get
			{
				return line;
			}
			set
			{
				// Null is replaced with a new Line. Equality here compares references, so
				// assigning an equal but distinct Line still notifies.
				var o = (value == null) ? new Line() : value;
				// Validate nonnull value
				if (line != o)
				{
					line = o;
					NotifyOnAnyPropertyChange(o);
				}
			}
		}

		/// <summary>
		/// Gets or sets the line used to draw the grid lines.
		/// </summary>
		/// <example>
		/// Example is available for <see cfn="Cfc.GrapeCity.ActiveReports.Chart.ChartArea">ChartArea</see> object.
		/// </example>
		[LocalizedDescription("Description_Tick_GridLine")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Line), "(Default)")]
		public Line GridLine
		{
			get
			{
				return gridLine;
			}
			set
			{
				var o = (value == null) ? new Line() : value;
				// Validate nonnull value
				if (gridLine != o)
				{
					gridLine = o;
					NotifyOnAnyPropertyChange(o);
				}
			}
		}

		/// <include file='Doc/GcTick.xml' path='doc/members[@name="P-Step"]/*' />
		[LocalizedDescription("Description_Tick_Step")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(1.0)]
		[TypeConverter(typeof(DoubleConverter))]
		public double Step
		{
			get
			{
				return step;
			}
			set
			{
				// Zero is accepted. Only a negative step throws, and setting the current value
				// again raises no notification.
				if (value < 0.0)
				{
					throw new ArgumentException(string.Format(strings.ExceptionArgumentInvalidValueNegative, value, "Step"), "Step");
				}
				else if (step != value)
				{
					step = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <include file='Doc/GcTick.xml' path='doc/members[@name="P-Length"]/*' />
		[LocalizedDescription("Description_Tick_Length")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(5f)]
		public float Length
		{
			get
			{
				return length;
			}
			set
			{
				// Both 0 and 20 are allowed. For example, 20.5 throws an ArgumentException that
				// names the 0..20 range.
				if (value < MIN_TICKLEN_VALUE || value > MAX_TICKLEN_VALUE)
				{
					throw new ArgumentException(string.Format(strings.ExceptionArgumentInvalidRange, value, "Length", MIN_TICKLEN_VALUE, MAX_TICKLEN_VALUE), "Length");
				}
				else if (length != value)
				{
					length = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <include file='Doc/GcTick.xml' path='doc/members[@name="P-Visible"]/*' />
		[LocalizedDescription("Description_Tick_Visible")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				if (visible != value)
				{
					visible = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}
		#endregion
		#region Methods
		#region Converting to core tick object
		/// <summary>
		/// Rebuilds the TickSettings when this item is dirty, when nothing is cached yet, or when a
		/// nonzero generation differs from the cached one. For example, a call with generation 3
		/// after 2 rebuilds it, and a call with 0 reuses the cache. It also clears IsDirty.
		/// </summary>
		internal TickSettings getCoreTick(int generation) // generation == 0 => cache is always valid
		{
			if (((IGraphItem)this).IsDirty || coreObj == null || (generation != 0 && generation != curGeneration))
			{
				coreObj = new TickSettings();
				// The settings hold the same Line instances, not copies.
				coreObj.GridLine = GridLine;
				coreObj.Line = Line;
				coreObj.Step = Step;
				coreObj.TickLength = Length;
				coreObj.Visible = Visible;
				((IGraphItem)this).IsDirty = false;
				curGeneration = generation;
			}
			return coreObj;
		}
		#endregion
		#endregion

		/// <summary>
		/// Compares the lines by value and the numbers with Equals. The hash is constant, so it
		/// stays consistent with this.
		/// </summary>
		public override bool Equals(Object obj)
		{
			if (obj is Tick)
			{
				Tick p = (Tick)obj;
				return this.Line.Equals(p.Line)
					&& this.GridLine.Equals(p.GridLine)
					&& this.Step.Equals(p.Step)
					&& this.Length.Equals(p.Length)
					&& this.Visible.Equals(p.Visible);
			}
			return false;
		}
		public override int GetHashCode()
		{
			return 0;
		}

		#region Converter

		/// <summary>
		/// Implements member conversion for the <see cfn="Cfc.GrapeCity.ActiveReports.Chart.Tick">Tick</see> object.
		/// Used for internal conversion between data types when serializing.
		/// </summary>
		[Browsable(false)]
		internal sealed class Converter : TxExpandableObjectConverter
		{
			/// <summary>
			/// Method implements detection of conversion possibility in a destination class.
			/// </summary>
			/// <param name="context">Descriptor of serialization context.</param>
			/// <param name="sourceType">Source type.</param>
			/// <returns>
			/// True - if conversion is always possible; False - otherwise.
			/// </returns>
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
				{
					return true;
				}
				return base.CanConvertFrom(context, sourceType);
			}

			/// <summary>
			/// Method implements conversion from string to the <see cfn="Cfc.GrapeCity.ActiveReports.Chart.Tick">Tick</see> implementation.
			/// </summary>
			/// <param name="context">Descriptor of serialization context.</param>
			/// <param name="value">Value.</param>
			/// <returns>
			/// String - with tick presented in the style notation.
			/// </returns>
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				// Convert string into another object.
				if (value is string)
				{
					// The string is looked up as a named style, not parsed field by field.
					return StyleManager.GetValue(typeof(Tick), value as string);
				}
				return base.ConvertFrom(context, culture, value);
			}

			/// <summary>
			/// Method implements detection of conversion possibility to a destination class.
			/// </summary>
			/// <param name="context">Descriptor of serialization context.</param>
			/// <param name="destinationType">Destination type.</param>
			/// <returns>
			/// True - if conversion is always possible; False - otherwise.
			/// </returns>
			public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
			{
				// Allows design-time code serialization through a constructor picked by
				// ConstructorResolver.
				if (destinationType == typeof(InstanceDescriptor))
				{
					return true;
				}
				return base.CanConvertTo(context, destinationType);
			}

			/// <summary>
			/// Method implements conversion to a string.
			/// </summary>
			/// <param name="context">Descriptor of serialization context.</param>
			/// <param name="culture">Culture.</param>
			/// <param name="value">Object to convert.</param>
			/// <param name="destinationType">Destination type.</param>
			/// <returns>
			/// String - with the tick notation.
			/// </returns>
			public override object ConvertTo(ITypeDescriptorContext context,
				CultureInfo culture,
				object value,
				Type destinationType)
			{
				if (destinationType == null)
				{
					throw new ArgumentNullException("destinationType");
				}
				if (destinationType == typeof(string) && value != null)
				{
					return StyleManager.GetName(value, null);
				}
				if (destinationType == typeof(InstanceDescriptor) && value != null)
				{
					InstanceDescriptor result = ConstructorResolver.GetBestConstructor(value, typeof(Tick));
					// When no matching constructor is found, the call falls back to the base
					// converter.
					if (result != null)
					{
						return result;
					}
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
		#endregion
	}
}
