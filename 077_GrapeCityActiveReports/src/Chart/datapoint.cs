/*
 * Represents one chart data point: an X value that is either a number or a string, a DoubleArray
 * of Y values, an empty flag, legend settings, and a CustomProperties bag that holds style objects
 * such as the backdrop, lines, marker and tooltip. Each property setter compares the new value
 * with the current one and calls NotifyOnAnyPropertyChange only when it differs. XML reading and
 * writing go through the Item base for the reflected properties, while XValue and YValues are
 * written and read as their own child nodes in invariant culture. A nested converter lets
 * designers emit constructor code and show a short "X=..; Y=.." summary.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Text;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Chart.Graphics;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Reflection;
using System.IO;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// For internal use only
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Converter))]
	public sealed class DataPoint : Item, StandardProperties
	{
		/// <summary>
		/// Holds either a double or a string; FromXmlImpl and DoubleOrStringConverter decide which
		/// by trying a numeric parse first.
		/// </summary>
		private object xValue;
		private DoubleArray yValues;
		private bool isEmpty;
		private NullableBoolean displayInLegend;
		/// <summary>
		/// Public instance properties not marked GraphXmlNonSerializable, gathered once in the
		/// static constructor and handed to the base XML serializer; XValue, YValues and the style
		/// shortcuts are left out because they are either written as explicit nodes or live inside
		/// Properties.
		/// </summary>
		private static readonly PropertyInfo[] AllProperties;

		static DataPoint()
		{
			AllProperties =
				typeof(DataPoint).
					GetProperties(BindingFlags.Instance | BindingFlags.Public).
					Where(p => p.GetCustomAttribute(typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();
		}
		
		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
		{
			return AllProperties;
		}

		// clone

		public override object Clone()
		{
			// X, Y and the property bag are replaced with copies; a boxed double X value is not
			// ICloneable and is shared as is. Assigning through the properties raises change
			// notifications on the clone.
			var obj = (DataPoint) base.Clone();
			var xValueClonable = xValue as ICloneable;
			obj.XValue = xValueClonable == null ? xValue : xValueClonable.Clone();
			obj.YValues = (DoubleArray) yValues.Clone();
			obj.Properties = (CustomProperties) properties.Clone();
			return obj;
		}

		// no dirty state tracking
		protected override bool IsDirty
		{
			get
			{
				// Always reports clean, so this point never shows as modified; the setter still
				// forwards to the base.
				return false;
			}
			set
			{
				base.IsDirty = value;
			}
		}


		/// <summary>
		/// For internal use only
		/// </summary>
		public DataPoint()
			: this(1)
		{
		}

		#region Implementation of StandardProperties

		CustomProperties properties = new CustomProperties();
		string legendText = string.Empty;

		/// <summary>
		/// For internal use only
		/// </summary>
		public DataPoint(int yValuesCount)
		{
			((IGraphItem)properties).AttachParent(this);
			// Creates yValuesCount zeros, so the parameterless constructor gives a single Y value
			// of 0; the bag is attached first so it has this point as parent.
			YValues = new DoubleArray(new double[yValuesCount]);
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public DataPoint(
			object xValue, DoubleArray yValues, bool isEmpty
			)
			: this(1)
		{
			// Runs after this(1), so the one-zero Y array built there is replaced through the
			// property, which raises a change notification.
			this.xValue = xValue;
			YValues = yValues;
			this.isEmpty = isEmpty;
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public DataPoint(
			object xValue, DoubleArray yValues, bool isEmpty,
			bool displayInLegend, string legendText
			)
			: this()
		{
			this.xValue = xValue;
			// Fields are assigned directly here, so no change notification is raised and the
			// LegendText rule that non-empty text turns on DisplayInLegend does not apply.
			this.yValues = yValues;
			this.isEmpty = isEmpty;
			this.displayInLegend = (NullableBoolean)displayInLegend;
			this.legendText = legendText;
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public DataPoint(
			object xValue, DoubleArray yValues, bool isEmpty,
			CustomProperties properties
			)
			: this()
		{
			this.xValue = xValue;
			YValues = yValues;
			this.isEmpty = isEmpty;
			// The Properties setter replaces the bag attached in the chained constructor; the
			// setter itself only assigns and notifies, it does not attach this point as parent.
			Properties = properties;
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public DataPoint(
			object xValue, DoubleArray yValues, bool isEmpty,
			CustomProperties properties, bool displayInLegend, string legendText
			)
			: this()
		{
			this.xValue = xValue;
			this.yValues = yValues;
			this.isEmpty = isEmpty;
			Properties = properties;
			this.displayInLegend = (NullableBoolean)displayInLegend;
			this.legendText = legendText;
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public DataPoint(string xml)
			: this(xml, null)
		{
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		public DataPoint(string xml, GraphXmlSerializationContext context)
			: this()
		{
			var doc = new XmlDocument();
			// DTDs are rejected with an exception and no external resources are resolved while
			// loading.
			var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
			using (var reader = XmlReader.Create(new StringReader(xml), settings))
			{
				doc.Load(reader);
			}
			// A null context is replaced by a new FromXml-direction context over the loaded
			// document; the base reads its properties, then the XValue and YValues nodes are read.
			FromXmlImpl(doc, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[Internal.LocalizedDescription("Description_DataPoint_Properties")]
		[RefreshProperties(RefreshProperties.All)]
		public CustomProperties Properties
		{
			get
			{
				return properties;
			}

			set
			{
				// Reference comparison: assigning the same bag again raises nothing.
				if (properties != value)
				{
					properties = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[Internal.LocalizedDescription("Description_DataPoint_IsEmpty")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool IsEmpty
		{
			get
			{
				return isEmpty;
			}

			set
			{
				if (isEmpty != value)
				{
					isEmpty = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[Internal.LocalizedDescription("Description_DataPoint_YValues")]
		[GraphXmlNonSerializable]
		public DoubleArray YValues
		{
			get
			{
				return yValues;
			}

			set
			{
				if (yValues != value)
				{
					yValues = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		internal sealed class DoubleOrStringConverter : TypeConverter
		{
			/// <summary>
			/// For internal use only
			/// </summary>
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
				{
					return true;
				}
				else
				{
					return base.CanConvertFrom(context, sourceType);
				}
			}

			/// <summary>
			/// For internal use only
			/// </summary>
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				object res;
				if (value is string)
				{
					try
					{
						// Parses with the culture handed in by the designer; text that is not a
						// number, such as "Q1", is kept as a string X value.
						res = double.Parse((string)value, culture);
					}
					catch (FormatException)
					{
						res = value;
					}
				}
				else
				{
					return base.ConvertFrom(context, culture, value);
				}

				return res;
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[Internal.LocalizedDescription("Description_DataPoint_XValue")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(DoubleOrStringConverter))]
		[GraphXmlNonSerializable]
		public object XValue
		{
			get
			{
				return xValue;
			}

			set
			{
				if (xValue != value)
				{
					xValue = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[Internal.LocalizedDescription("Description_DataPoint_DisplayInLegend")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(NullableBoolean), "Auto")]
		public NullableBoolean DisplayInLegend
		{
			get
			{
				return displayInLegend;
			}

			set
			{
				if (displayInLegend != value)
				{
					displayInLegend = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[Internal.LocalizedDescription("Description_DataPoint_LegendText")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
		public string LegendText
		{
			get
			{
				return legendText;
			}

			set
			{
				if (legendText != value)
				{
					legendText = value;
					// Non-empty text forces DisplayInLegend to true, which raises its own
					// notification before this one; empty or null text leaves DisplayInLegend as
					// it was.
					if (legendText != null)
					{
						if (legendText.Length > 0)
						{
							DisplayInLegend = (NullableBoolean)true;
						}
					}
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[GraphXmlNonSerializable]
		public Backdrop Backdrop
		{
			get
			{
				// The style shortcuts read and write entries of the Properties bag and cast them,
				// so they follow whichever bag Properties currently holds.
				return (Backdrop)Properties[Series.pn(CustomPropertyType.Backdrop)];
			}

			set
			{
				Properties[Series.pn(CustomPropertyType.Backdrop)] = value;
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[GraphXmlNonSerializable]
		public Line BorderLine
		{
			get
			{
				return (Line)Properties[Series.pn(CustomPropertyType.BorderLine)];
			}

			set
			{
				Properties[Series.pn(CustomPropertyType.BorderLine)] = value;
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[GraphXmlNonSerializable]
		public Line Line
		{
			get
			{
				return (Line)Properties[Series.pn(CustomPropertyType.Line)];
			}

			set
			{
				Properties[Series.pn(CustomPropertyType.Line)] = value;
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[GraphXmlNonSerializable]
		public Marker Marker
		{
			get
			{
				return (Marker)Properties[Series.pn(CustomPropertyType.Marker)];
			}
			set
			{
				Properties[Series.pn(CustomPropertyType.Marker)] = value;
			}
		}

		/// <summary>
		/// For internal use only
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[GraphXmlNonSerializable]
		public LabelInfo Tooltip
		{
			get
			{
				return (LabelInfo)Properties[Series.pn(CustomPropertyType.Tooltip)];
			}
			set
			{
				Properties[Series.pn(CustomPropertyType.Tooltip)] = value;
			}
		}

		#endregion

		internal sealed class Converter : TxExpandableObjectConverter
		{
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				// we shall generate code
				if (destinationType == typeof(InstanceDescriptor))
				{
					return true;
				}

				return base.CanConvertTo(context, destinationType);
			}

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				// generate code
				if (destinationType == typeof(InstanceDescriptor))
				{
					// Code generation picks a constructor through ConstructorResolver from the
					// point's current values.
					return Internal.ConstructorResolver.GetBestConstructor(value, typeof(DataPoint));
				}
				else if (destinationType == typeof(string))
				{
					if (value is DataPoint)
					{
						var point = (DataPoint)value;
						var sb = new StringBuilder();
						if (point.xValue != null)
						{
							sb.Append("X=").Append(point.xValue.ToString());
						}
						if (point.yValues != null)
						{
							if (sb.Length > 0)
							{
								sb.Append("; ");
							}
							sb.Append("Y=");
							// Several Y values are wrapped in braces: X 3 with Y values 1 and 2
							// gives "X=3; Y={1; 2}", while a single Y value 5 gives "X=3; Y=5".
							if (point.yValues.Length > 1)
							{
								sb.Append("{").Append(point.yValues.ToString(culture)).Append("}");
							}
							else
							{
								sb.Append(point.yValues.ToString(culture));
							}
						}
						return sb.ToString();
					}
				}

				return base.ConvertTo(context, culture, value, destinationType);
			}
		}

		internal override void FromXml(XmlNode node, GraphXmlSerializationContext context)
		{
			FromXmlImpl(node, context);
		}

		void FromXmlImpl(XmlNode node, GraphXmlSerializationContext context)
		{
			base.FromXml(node, context);
			XmlNode xNode = node["XValue"];
			if (xNode != null)
			{
				string str = xNode.InnerText;
				double d;
				// Read in invariant culture to match ToXml: "2.5" becomes the double 2.5, and any
				// other text, including the empty text written for a null X, becomes a string.
				if (double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				{
					XValue = d;
				}
				else
				{
					XValue = str;
				}
			}

			XmlNode yNode = node["YValues"];
			if (yNode != null)
			{
				string str = yNode.InnerText;
				// Y values use the DoubleArray semicolon-list parser, which falls back to a date
				// for entries that are not numbers.
				YValues = new DoubleArray(str, CultureInfo.InvariantCulture);
			}
		}

		internal override XmlNode ToXml(string nodeName, GraphXmlSerializationContext context)
		{
			// The base writes the reflected properties; XValue and YValues follow as child nodes
			// because AllProperties leaves them out.
			var mainNode = base.ToXml(nodeName, context);
			XmlNode node = context.Doc.CreateElement("XValue");
			// A null X is written as empty text; other values are formatted in invariant culture
			// so FromXmlImpl can parse them back.
			XmlText text = context.Doc.CreateTextNode(
				(XValue == null) ? "" : string.Format(CultureInfo.InvariantCulture, "{0}", XValue));
			node.AppendChild(text);
			mainNode.AppendChild(node);

			node = context.Doc.CreateElement("YValues");
			text = context.Doc.CreateTextNode(
				(YValues == null) ? "" : YValues.ToString(CultureInfo.InvariantCulture));
			node.AppendChild(text);
			mainNode.AppendChild(node);

			return mainNode;
		}
	}
}
