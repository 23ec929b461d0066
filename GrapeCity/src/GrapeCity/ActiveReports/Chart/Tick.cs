using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using GrapeCity.ActiveReports.Chart.Internal;
using System.Linq;

namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    ///    Represents a axis tick.
    /// </summary>
	[TypeConverter(typeof(Tick.TickConverter))]
    [Editor(
        "GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
        "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"
        )]
    [Serializable]
	public sealed class Tick : Item
	{
        /// <summary>
        /// Creates a copy of the current Tick object.
        /// </summary>
        /// <returns>A copy of the current Tick object.</returns>
        public override object Clone()
        {
            Tick tick = (Tick)base.Clone();
            tick.Line = (GrapeCity.ActiveReports.Chart.Graphics.Line)line.Clone();
            tick.GridLine = (GrapeCity.ActiveReports.Chart.Graphics.Line)gridLine.Clone();
            tick.cachedSettings = null;
            tick.cachedKey = 0;

            return tick;
        }

        // validation constants
        private const float MIN_TICKLEN_VALUE = 0.0f;
        private const float MAX_TICKLEN_VALUE = 20.0f;

        /// <summary>
        /// Gets or sets the tick line.
        /// </summary>
        [LocalizedDescription("Description_Tick_Line")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(Graphics.Line), "(Default)")]
        public Graphics.Line Line
        {
            get { return this.line; }
            // Null is replaced by a new default line, so the getter never returns null for a tick
            // built through these setters. Assigning the same instance raises no change
            // notification.
            set
            {
                Graphics.Line newLine = value == null ? new Graphics.Line() : value;
                if ((object)this.line == (object)newLine)
                    return;
                this.line = newLine;
                this.NotifyOnAnyPropertyChange((object)newLine);
            }
        }

        /// <summary>
        /// Gets or sets the tick Grid Line.
        /// </summary>
        [LocalizedDescription("Description_Tick_GridLine")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(Graphics.Line), "(Default)")]
        public Graphics.Line GridLine
        {
            get { return this.gridLine; }
            set
            {
                Graphics.Line newLine = value == null ? new Graphics.Line() : value;
                if ((object)this.gridLine == (object)newLine)
                    return;
                this.gridLine = newLine;
                this.NotifyOnAnyPropertyChange((object)newLine);
            }
        }

        /// <summary>
        /// Gets or sets the Tick Step in current units.
        /// </summary>
        [LocalizedDescription("Description_Tick_Step")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(1d)]
        [TypeConverterAttribute(typeof(GrapeCity.ActiveReports.Chart.DoubleConverter))]
        public double Step
        {
            get { return this.step; }
            // Zero is allowed and negative values throw. Checking before the equality test means
            // even an unchanged negative value is rejected.
            set
            {
                var min = 0.0;
                if (value < min)
                    throw new ArgumentException(string.Format(GrapeCity.ActiveReports.Chart.Globalization.strings.bodu, (object)value, (object)ResourceStringTable.GetResourceString(22743)), ResourceStringTable.GetResourceString(22743));
                if (this.step == value)
                    return;
                this.step = value;
                this.NotifyOnAnyPropertyChange((object)value);
            }
        }

        /// <summary>
        /// Gets or sets the tick length in points. 
        /// This value should be in the range from 0 to 20 inclusive.
        /// </summary>
        [LocalizedDescription("Description_Tick_Length")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(5.0f)]
        public float Length
        {
            get
            {
                return this.length;
            }
            // Accepts 0 to 20 inclusive. For example, 20 is stored while 20.5 or -0.1 throws
            // ArgumentException.
            set
            {
                if (value < MIN_TICKLEN_VALUE)
                    throw new ArgumentException(
                        string.Format(GrapeCity.ActiveReports.Chart.Globalization.strings.bodt, value, ResourceStringTable.GetResourceString(22760), MIN_TICKLEN_VALUE, MAX_TICKLEN_VALUE), ResourceStringTable.GetResourceString(22760));

                if (value > MAX_TICKLEN_VALUE)
                    throw new ArgumentException(
                        string.Format(GrapeCity.ActiveReports.Chart.Globalization.strings.bodt, value, ResourceStringTable.GetResourceString(22760), MIN_TICKLEN_VALUE, MAX_TICKLEN_VALUE), ResourceStringTable.GetResourceString(22760));

                if (this.length == value)
                    return;

                this.length = value;
                this.NotifyOnAnyPropertyChange((object)value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether value should displays ticks.
        /// </summary>
        [LocalizedDescription("Description_Tick_Visible")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return this.visible; }
            set
            {
                if (this.visible == value)
                    return;

                this.visible = value;
                this.NotifyOnAnyPropertyChange((object)value);
            }
        }

        /// <summary>
        /// Rebuilds the cached settings when the tick is dirty, when there is no cache yet, or when
        /// a nonzero key differs from the cached one. A key of 0 reuses any existing cache.
        /// TickLine receives GridLine and GridLine receives Line, exactly as assigned below.
        /// </summary>
        internal LineSettings GetGraphData(int key)
        {
            if (
                ((IGraphItem)this).IsDirty || this.cachedSettings == null || (key != 0 && key != this.cachedKey))
            {
                this.cachedSettings = new LineSettings();
                this.cachedSettings.TickLine = this.GridLine;
                this.cachedSettings.GridLine = this.Line;
                this.cachedSettings.Tolerance = this.Step;
                this.cachedSettings.LineWidth = this.Length;
                this.cachedSettings.IsVisible = this.Visible;
                ((IGraphItem)this).IsDirty = false;
                this.cachedKey = key;
            }

            return this.cachedSettings;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Tick"/> class.
        /// </summary>
        public Tick()
            : this(new GrapeCity.ActiveReports.Chart.Graphics.Line(),
                    new GrapeCity.ActiveReports.Chart.Graphics.Line(),
                    1,
                    5,
                    true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Tick"/> class with specified step size.
        /// </summary>
        public Tick(double step) : this(new GrapeCity.ActiveReports.Chart.Graphics.Line(), step, 3.0f)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Tick"/> class 
        /// with specified line, step, length, tick style.
        /// </summary>
        /// <param name="line">The tick <see cref="Line"/> object.</param>
        /// <param name="step">Step in current units.</param>
        /// <param name="length">Tick length in pixels.</param>
        public Tick(GrapeCity.ActiveReports.Chart.Graphics.Line line, double step, float length)
            : this(line, new GrapeCity.ActiveReports.Chart.Graphics.Line(), step, length, true)
        {
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="Tick"/> class 
        /// with specified line, gridline, step, length, tick style.
        /// </summary>
        /// <param name="line">The tick <see cref="Line"/> object.</param>
        /// <param name="gridLine">
        /// The tick <see cref="Line"/> object that represents an axis in the plot area.</param>
        /// <param name="step">Step in current units.</param>
        /// <param name="length">Tick length in pixels.</param>
        /// <param name="visible">Specifies whether display ticks or not.</param>
        public Tick(GrapeCity.ActiveReports.Chart.Graphics.Line line,
            GrapeCity.ActiveReports.Chart.Graphics.Line gridLine,
            double step, float length, bool visible)
        {
            this.Line = line;
            this.GridLine = gridLine;
            this.Step = step;
            this.Length = length;
            this.visible = visible;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Tick"/> class 
        /// with the xml string.
        /// </summary>
        public Tick(string xml)
            : this(xml, (GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Tick"/> class 
        /// with the xml string and context.
        /// </summary>
        public Tick(string xml, GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext context)
            : this()
        {
            var doc = new System.Xml.XmlDocument();
            doc.XmlResolver = null;
            doc.Load(new System.IO.StringReader(xml));
            this.FromXml(doc.FirstChild, context ?? new GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext(GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
        }

        /// <summary>
        /// Determines whether two objects are equal.
        /// </summary>
        /// <param name="obj">Object to compare.</param>
        /// <returns>True if objects are equal.</returns>
        public override bool Equals(object obj)
        {
            if (obj is Tick eq)
            {
                Tick tick = (Tick)obj;
                // Compares the lines by Equals and the step, length and visibility by value. The
                // cache fields take no part.
                if (
                    !this.Line.Equals((object)tick.Line) ||
                    !this.GridLine.Equals((object)tick.GridLine) ||
                    !this.Step.Equals(tick.Step) ||
                    !this.Length.Equals(tick.Length) ||
                    !this.Visible.Equals(tick.Visible))
                    return false;
                return true;
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Creates hash code for the object.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            return this.Line.GetHashCode() ^ this.GridLine.GetHashCode() ^ this.Step.GetHashCode() ^ this.Length.GetHashCode() ^ this.Visible.GetHashCode();
        }

        [Browsable(false)]
        internal sealed class TickConverter : TxExpandableObjectConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                {
                    return true;
                }
                return base.CanConvertFrom(context, sourceType);
            }

            /// <summary>
            /// A string is taken as a style name and resolved through StyleManager, and conversion
            /// back to string returns the style name of the value.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (value is string)
                {
                    return GrapeCity.ActiveReports.Chart.Styling.StyleManager.GetValue(typeof(Tick), (string)value);
                }
                return base.ConvertFrom(context, culture, value);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(InstanceDescriptor))
                    return true;
                return base.CanConvertTo(context, destinationType);
            }
            /// <summary>
            /// A null value never returns a name or a descriptor here. It falls through to the base
            /// converter instead.
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == null)
                    throw new ArgumentNullException(ResourceStringTable.GetResourceString(22755));
                if (destinationType == typeof(string))
                {
                    if (value != null)
                    {
                        return GrapeCity.ActiveReports.Chart.Styling.StyleManager.GetName(value, null);
                    }
                }
                if (destinationType == typeof(InstanceDescriptor))
                {
                    if (value != null)
                    {
                        InstanceDescriptor id = ChartUtilities.CreateInstanceDescriptor(value, typeof(Tick));
                        if (id != null)
                        {
                            return id;
                        }
                    }
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        private Graphics.Line line;
        private Graphics.Line gridLine;
        private double step;
        private float length;
        private bool visible;

        [NonSerialized]
        private LineSettings cachedSettings;
        [NonSerialized]
        private int cachedKey;

        /// <summary>
        /// Every public instance property without GraphXmlNonSerializableAttribute, gathered once
        /// per type for XML serialization.
        /// </summary>
        private static readonly System.Reflection.PropertyInfo[] AllProperties = typeof(Tick).GetProperties(
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
        )
          .Where(r => System.Attribute.GetCustomAttribute(r, typeof(GrapeCity.ActiveReports.Chart.GraphXmlNonSerializableAttribute)) == null)
          .ToArray();

        internal override System.Reflection.PropertyInfo[] __n7251274eafa01bbf49e54d46(GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext context)
        {
            return AllProperties;
        }
    }
}
