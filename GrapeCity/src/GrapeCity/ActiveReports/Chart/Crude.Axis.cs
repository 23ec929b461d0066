using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Chart {
    /// <summary>
    /// Defines axis for a chart graph.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverterAttribute(typeof(GrapeCity.ActiveReports.Chart.Internal.AxisReferenceConverter))]
    [System.ComponentModel.Design.Serialization.DesignerSerializerAttribute("GrapeCity.ActiveReports.Chart.Win.Serialization.NodeSerializer, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
    public sealed class Axis : GrapeCity.ActiveReports.Chart.AxisBase, GrapeCity.ActiveReports.Chart.IComparableByProperties {

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Axis"/> class.
        /// </summary>
        public Axis() : 
                base() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Axis"/> class.
        /// </summary>
        /// <param name="xml">A xml representation of the new axis.</param>
        public Axis(string xml) : 
                this(xml, ((GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext)(null))) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Axis"/> class.
        /// </summary>
        /// <param name="xml">A xml representation of the new axis.</param>
        /// <param name="context">Specifies a context under which the axis will be deserialized.</param>
        public Axis(string xml, GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext context) : 
                this() {
            System.Xml.XmlDocument axisDocument = new System.Xml.XmlDocument();
            axisDocument.Load(new System.IO.StringReader(xml));
            // FirstChild must be the axis element itself, so the string must not begin with an XML
            // declaration or a comment. A null context is replaced by a new from-XML context for
            // this document.
            this.FromXml(axisDocument.FirstChild, (context ?? 
                    new GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext(GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext.DirectionType.FromXml, axisDocument, true, false)));
        }
        #endregion
        #region Overrides

        /// <summary>
        /// Returns the Axis properties that are serialized to XML.
        /// </summary>
        internal override System.Reflection.PropertyInfo[] GetPropertiesForXmlSerialization(GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext context) {
            return allProperties;
        }

        /// <summary>
        /// Creates a copy of this instance of the <see cref="Axis"/> class.
        /// </summary>
        /// <returns>A copy of this instance of the <see cref="Axis"/> class.</returns>
        public override object Clone() {
            Axis axis = ((Axis)(base.Clone()));
            this.CloneTo(axis);
            // The clone must not share this axis's cached render axis or pane. Clearing both makes
            // the clone's first CreateDrawElement build its own.
            axis.paneHC = 0;
            axis.coreAxis = null;
            return axis;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// A name of the axis.
        /// </summary>
        /// <exception cref="InvalidOperationException">Standard axes cannot be renamed.</exception>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [GrapeCity.ActiveReports.Chart.GraphXmlNonSerializable()]
        public override string Name {
            get {
                return base.Name;
            }
            set {
                // Standard axes are named only by the collection, through SetNameRaw, so public
                // assignment always throws.
                throw new System.InvalidOperationException(GrapeCity.ActiveReports.Chart.Internal.ResourceStringTable.GetResourceString(21534));
            }
        }

        internal void SetNameRaw(string value) {
            base.Name = value;
        }

        /// <summary>
        /// Sets a value indicating whether this instance is dirty.
        /// </summary>
        /// <value><c>true</c> if this instance is dirty; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// When the value changes, the custom axes of the containing collection are marked dirty as well.
        /// </remarks>
        protected override bool IsDirty {
            set {
                // Returning early on an unchanged value keeps the custom-axis propagation below
                // from running again and again. It also ends the loop with CustomAxis.IsDirty,
                // which marks this axis dirty in turn.
                if ((this.IsDirty == value)) {
                    return;
                }
                base.IsDirty = value;
                // Custom axes build their render axis from a standard axis's render axis, so any
                // change in this flag marks every custom axis in the owning collection dirty. This
                // happens for false as well as true.
                GrapeCity.ActiveReports.Chart.AxesCollection parent = (((GrapeCity.ActiveReports.Chart.IGraphItem)(this)).Parent as GrapeCity.ActiveReports.Chart.AxesCollection);
                if ((parent != null)) {
                    parent.MarkAxesDirty();
                }
            }
        }
        #endregion

        #region AxisBase overrides

        /// <summary>
        /// Creates the render axis for the given pane or returns the cached one.
        /// </summary>
        internal override GrapeCity.ActiveReports.Chart.Internal.ElementBase ToCoreObject(int pane) {
            // The render axis is rebuilt when this axis is dirty, when nothing is cached yet, or
            // when a pane other than 0 is requested and differs from the cached pane. A request
            // for pane 0 never forces a rebuild by itself, so it returns whatever axis was cached
            // last, even one built for pane 3.
            if ((((GrapeCity.ActiveReports.Chart.IGraphItem)(this)).IsDirty || ((this.coreAxis == null) || ((pane != 0) && (pane != paneHC))))) {
                this.coreAxis = this.convertToCore(null, pane);
                ((GrapeCity.ActiveReports.Chart.IGraphItem)(this)).IsDirty = false;
                // Records the pane the cached axis was built for; the check above compares against
                // it on the next call.
                this.paneHC = pane;
                this.ApplyAASettingsToCoreObject(this.coreAxis);
            }
            return this.coreAxis;
        }

        /// <summary>
        /// Compares property by property. A non-Axis argument falls back to the base class Equals.
        /// Name and Direction are not part of the comparison.
        /// </summary>
        bool GrapeCity.ActiveReports.Chart.IComparableByProperties.EqualsByProperties(object other) {
            GrapeCity.ActiveReports.Chart.Axis axis2 = (other as GrapeCity.ActiveReports.Chart.Axis);
            if ((axis2 == null)) {
                return base.Equals(other);
            }
            GrapeCity.ActiveReports.Chart.Axis _other = ((GrapeCity.ActiveReports.Chart.Axis)(other));
            if ((Labels != null)) {
                if (_other.Labels == null) {
                    return false;
                }
            }
            if (((Labels == null) && (_other.Labels != null))) {
                return false;
            }
            // Labels must have the same count and equal items at each position. Order matters, and
            // two null lists count as equal.
            if (((Labels != null) 
                        && (_other.Labels != null))) {
                if ((Labels.Count == _other.Labels.Count)) {
                    for (int ii = 0; (ii < Labels.Count); ii = (ii + 1)) {
                        // The items are compared with the != operator of their type, not with
                        // Equals.
                        if ((Labels[ii] != _other.Labels[ii])) {
                            return false;
                        }
                    }
                }
                else {
                    return false;
                }
            }
            if (!AxisType.Equals(_other.AxisType)) {
                return false;
            }
            if (!Min.Equals(_other.Min)) {
                return false;
            }
            if (!Max.Equals(_other.Max)) {
                return false;
            }
            if (!Title.Equals(_other.Title)) {
                return false;
            }
            if (!TitleFont.Equals(_other.TitleFont)) {
                return false;
            }
            if (!MajorTick.Equals(_other.MajorTick)) {
                return false;
            }
            if (!MinorTick.Equals(_other.MinorTick)) {
                return false;
            }
            if (!Line.Equals(_other.Line)) {
                return false;
            }
            if (!LabelFont.Equals(_other.LabelFont)) {
                return false;
            }
            if (!LabelsGap.Equals(_other.LabelsGap)) {
                return false;
            }
            // The label format is compared with the string != operator, so two null formats are
            // equal.
            if ((LabelFormat != _other.LabelFormat)) {
                return false;
            }
            if (!LabelsInside.Equals(_other.LabelsInside)) {
                return false;
            }
            if (!LabelsAtBottom.Equals(_other.LabelsAtBottom)) {
                return false;
            }
            if (!Scale.Equals(_other.Scale)) {
                return false;
            }
            if (!DisplayScale.Equals(_other.DisplayScale)) {
                return false;
            }
            if (!Visible.Equals(_other.Visible)) {
                return false;
            }
            if (!LabelsVisible.Equals(_other.LabelsVisible)) {
                return false;
            }
            return true;
        }
        #endregion
        static Axis() {
            // Runs once per type. Every public instance property without the non-serializable
            // attribute is written to XML, so Name is never serialized here.
            allProperties = typeof(Axis).GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).Where<System.Reflection.PropertyInfo>(delegate (System.Reflection.PropertyInfo p) {
                return (Attribute.GetCustomAttribute(p, typeof(GrapeCity.ActiveReports.Chart.GraphXmlNonSerializableAttribute)) == null);
            }).ToArray<System.Reflection.PropertyInfo>();
        }

        /// <summary>
        /// Holds the public instance properties that are serialized to XML.
        /// </summary>
        private static readonly System.Reflection.PropertyInfo[] allProperties;

        /// <summary>
        /// Holds the pane index the cached render axis was created for.
        /// </summary>
        [NonSerialized()]
        private int paneHC;
    }
}
