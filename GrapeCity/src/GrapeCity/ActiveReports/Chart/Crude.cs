using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Chart {
    /// <summary>
    /// Defines a custom axis for a Graph object.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverterAttribute(typeof(GrapeCity.ActiveReports.Chart.Internal.CustomAxisReferenceConverter))]
    [System.ComponentModel.Design.Serialization.DesignerSerializerAttribute("GrapeCity.ActiveReports.Chart.Win.Serialization.NodeSerializer, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
    public sealed class CustomAxis : GrapeCity.ActiveReports.Chart.AxisBase {

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomAxis"/> class.
        /// </summary>
        public CustomAxis() : 
                base() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomAxis"/> class.
        /// </summary>
        /// <param name="xml">An xml representation of the new axis.</param>
        public CustomAxis(string xml) : 
                this(xml, ((GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext)(null))) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomAxis"/> class.
        /// </summary>
        /// <param name="xml">An xml representation of the new axis.</param>
        /// <param name="context">Specifies a context under which the axis will be deserialized.</param>
        public CustomAxis(string xml, GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext context) : 
                this() {
            System.Xml.XmlDocument axisDocument = new System.Xml.XmlDocument();
            axisDocument.Load(new System.IO.StringReader(xml));
            // Same rule as in Axis: the axis element must be the document's first node.
            this.FromXml(axisDocument.FirstChild, (context ?? 
                    new GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext(GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext.DirectionType.FromXml, axisDocument, true, false)));
        }
        #endregion
        #region overrides

        /// <summary>
        /// Returns the CustomAxis properties that are serialized to XML.
        /// </summary>
        internal override System.Reflection.PropertyInfo[] GetPropertiesForXmlSerialization(GrapeCity.ActiveReports.Chart.GraphXmlSerializationContext context) {
            return allProperties;
        }

        /// <summary>
        /// Creates a copy of this instance of the <see cref="CustomAxis"/> class.
        /// </summary>
        /// <returns>A copy of this instance of the <see cref="CustomAxis"/> class.</returns>
        public override object Clone() {
            CustomAxis customAxis = ((CustomAxis)(base.Clone()));
            this.CloneTo(customAxis);
            // Same reset as in Axis.Clone: the clone starts with no cached render axis and pane 0,
            // so it rebuilds on first use.
            customAxis.paneHC = 0;
            customAxis.Renderer = null;
            return customAxis;
        }
        #endregion
        #region  public properties
       
        /// <summary>
        /// Specifies the parent axis for the current one.
        /// </summary>
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DefaultValueAttribute(null)]
        public GrapeCity.ActiveReports.Chart.Axis Parent {
            get {
                return this.parent;
            }
            set {
                if ((this.parent == value)) {
                    return;
                }
                this.parent = value;
                if ((value != null)) {
                    // The direction is copied from the parent once, at assignment. Clearing the
                    // parent (null) keeps the current direction.
                    this.Direction = value.Direction;
                }
                this.NotifyOnAnyPropertyChange(value);
            }
        }
       
        /// <summary>
        /// Gets or sets a value indicating whether the axis value at point 
        /// of coordinates system origin is calculated automatically.
        /// </summary>
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DefaultValueAttribute(true)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public bool MinDerived {
            get {
                return this.minDerived;
            }
            set {
                if ((this.minDerived == value)) {
                    return;
                }
                this.minDerived = value;
                this.NotifyOnAnyPropertyChange(value);
            }
        }
       
        /// <summary>
        /// Gets or sets a value indicating whether the axis value at another point 
        /// that is not the origin of a coordinates system is calculated automatically.
        /// </summary>
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DefaultValueAttribute(true)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public bool MaxDerived {
            get {
                return this.maxDerived;
            }
            set {
                if ((this.maxDerived == value)) {
                    return;
                }
                this.maxDerived = value;
                this.NotifyOnAnyPropertyChange(value);
            }
        }
       
        /// <summary>
        /// Gets or sets the length, in pixels, of the axis.
        /// </summary>
        /// <remarks>
        /// The default value is <c>Double.NaN</c>, which means that
        /// the length will be calculated automatically.
        /// </remarks>
        /// <exception cref="ArgumentException">You can set only non-negative values or <c>Double.NaN</c>.</exception>
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DefaultValueAttribute(double.NaN)]
        [System.ComponentModel.TypeConverterAttribute(typeof(GrapeCity.ActiveReports.Chart.DoubleConverterWithAuto))]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public double PlacementLength {
            get {
                return this.placementLength;
            }
            set {
                // NaN compares false with 0, so NaN passes this check and means automatic. Any
                // negative value, negative infinity included, is rejected.
                if ((value < 0d)) {
                    throw new System.ArgumentException(string.Format(GrapeCity.ActiveReports.Chart.Globalization.strings.bodu, value, GrapeCity.ActiveReports.Chart.Internal.ResourceStringTable.GetResourceString(21464)), GrapeCity.ActiveReports.Chart.Internal.ResourceStringTable.GetResourceString(21464));
                }
                // NaN never equals NaN, so assigning NaN when the value is already NaN still
                // raises a change notification.
                if (this.placementLength == value) {
                    return;
                }
                this.placementLength = value;
                this.NotifyOnAnyPropertyChange(value);
            }
        }
       
        /// <summary>
        /// Gets or sets the location, in pixels, of the beginning of the axis.
        /// </summary>
        [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
        [System.ComponentModel.DefaultValueAttribute(double.NaN)]
        [System.ComponentModel.TypeConverterAttribute(typeof(GrapeCity.ActiveReports.Chart.DoubleConverterWithAuto))]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public double PlacementLocation {
            get {
                return this.placementLocation;
            }
            set {
                // No range check is made here. As with PlacementLength, assigning NaN over NaN
                // always notifies.
                if ((this.placementLocation == value)) {
                    return;
                }
                this.placementLocation = value;
                this.NotifyOnAnyPropertyChange(value);
            }
        }
        #endregion
        #region overrides

        /// <summary>
        /// Sets the IsDirty flag.
        /// </summary>
        protected override bool IsDirty {
            get {
                return base.IsDirty;
            }
            set {
                // This setter has no early return and only passes true upward. Clearing the flag
                // here leaves the parent axis dirty.
                base.IsDirty = value;
                if ((value && (this.parent != null))) {
                    ((GrapeCity.ActiveReports.Chart.IGraphItem)(this.parent)).IsDirty = value;
                }
            }
        }

        /// <summary>
        /// Creates the render axis for the given pane, based on the parent's render axis, or returns the cached one.
        /// </summary>
        /// <returns>The render axis, or <c>null</c> if no parent axis is set.</returns>
        internal override GrapeCity.ActiveReports.Chart.Internal.ElementBase CreateDrawElement(int pane) {
            // Same cache rule as Axis.CreateDrawElement: a request for pane 0 reuses the cached
            // axis whatever pane it was built for.
            if ((((GrapeCity.ActiveReports.Chart.IGraphItem)(this)).IsDirty || ((this.Renderer == null) || ((pane != 0) && (pane != this.paneHC))))) {
                // With no parent axis there is nothing to build on, so null is returned and any
                // previously cached render axis is kept.
                if ((Parent == null)) {
                    return null;
                }
                // The parent's render axis for the same pane is fetched first because the custom
                // render axis is created on top of it. This can itself rebuild the parent's cached
                // axis.
                GrapeCity.ActiveReports.Chart.Internal.Axis2 parentAxis = ((GrapeCity.ActiveReports.Chart.Internal.Axis2)(Parent.GetDrawElement(pane)));
                this.Renderer = this.CreateRenderAxis(parentAxis, pane);
                this.Renderer.HasMaximumOverride = this.maxDerived;
                this.Renderer.HasMinimumOverride = this.minDerived;
                // NaN in PlacementLength and PlacementLocation is passed through as is; by the
                // property docs it means automatic length.
                this.Renderer.RangeSize = this.placementLength;
                this.Renderer.OwnMinimum = this.PlacementLocation;
                ((GrapeCity.ActiveReports.Chart.IGraphItem)(this)).IsDirty = false;
                this.paneHC = pane;
            }
            // Unlike Axis, the anti-alias mode is applied on every call, including when the cached
            // axis is returned.
            this.ApplyAntiAliasMode(this.Renderer);
            return this.Renderer;
        }

        /// <summary>
        /// Clears ingoing references.
        /// </summary>
        internal override void ClearIngoingReferences() {
            // Without a parent axis this returns before the base class clears references, so
            // series keep pointing at this axis.
            if ((Parent == null)) {
                return;
            }
            GrapeCity.ActiveReports.Chart.IGraphItem[] references = this.ParentItems;
            for (int i = 0; (i < references.Length); i = (i + 1)) {
                GrapeCity.ActiveReports.Chart.Series serie = (references[i] as GrapeCity.ActiveReports.Chart.Series);
                if ((serie != null)) {
                    // A failure in one series' setter is swallowed so the remaining series are
                    // still redirected.
                    try {
                        // A series bound to this custom axis is moved to the parent axis, so it
                        // stays on a valid axis after this one is removed.
                        if ((serie.AxisX == this)) {
                            serie.AxisX = Parent;
                        }
                        if ((serie.AxisY == this)) {
                            serie.AxisY = Parent;
                        }
                    }
                    catch {
                    }
                }
            }
            base.ClearIngoingReferences();
        }
        #endregion
        static CustomAxis() {
            // Same selection as for Axis, built from CustomAxis's own public properties.
            allProperties = typeof(CustomAxis).GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).Where<System.Reflection.PropertyInfo>(delegate (System.Reflection.PropertyInfo p) {
                return (Attribute.GetCustomAttribute(p, typeof(GrapeCity.ActiveReports.Chart.GraphXmlNonSerializableAttribute)) == null);
            }).ToArray<System.Reflection.PropertyInfo>();
        }

        /// <summary>
        /// Holds the public instance properties that are serialized to XML.
        /// </summary>
        private static readonly System.Reflection.PropertyInfo[] allProperties;
       
        /// <summary>
        /// Holds a reference to the parent axis.
        /// </summary>
        [NonSerialized()]
        private GrapeCity.ActiveReports.Chart.Axis parent;
       
        /// <summary>
        /// Holds a state of the MinDerived property.
        /// </summary>
        private bool minDerived = true;
       
        /// <summary>
        /// Holds a state of the MaxDerived property.
        /// </summary>
        private bool maxDerived = true;
       
        /// <summary>
        /// Holds a state of the PlacementLength property.
        /// </summary>
        private double placementLength = double.NaN;
       
        /// <summary>
        /// Holds a state of the PlacementLocation property.
        /// </summary>
        private double placementLocation = double.NaN;
       
        /// <summary>
        /// Holds the pane index the cached render axis was created for.
        /// </summary>
        [NonSerialized()]
        private int paneHC;
    }

    /// <summary>
    /// Defines a collection of standard axes for a Graph object.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverterAttribute(typeof(GrapeCity.ActiveReports.Chart.InternalC.StdCollectionTypeConverter))]
    [System.ComponentModel.Editor("GrapeCity.ActiveReports.Chart.Win.Editors.AxesEditor, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public sealed class AxesCollection : System.Collections.CollectionBase, GrapeCity.ActiveReports.Chart.IGraphItem, System.ICloneable, System.IDisposable {

        #region Public properties

        /// <summary>
        /// Gets or sets an axis with a given index.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        /// <exception cref="ArgumentOutOfRangeException" accessor="get|set">Specified index is outside the range of valid indexes for this collection.</exception>
        public GrapeCity.ActiveReports.Chart.AxisBase this[int index] {
            get {
                return ((GrapeCity.ActiveReports.Chart.AxisBase)(this.List[index]));
            }
            set {
                this.List[index] = value;
            }
        }
        /// <summary>
        /// Gets or sets an axis with a given name.
        /// </summary>
        /// <value>
        /// The name of the axis.
        /// </value>
        public GrapeCity.ActiveReports.Chart.AxisBase this[string axisName] {
            get {
                foreach (GrapeCity.ActiveReports.Chart.AxisBase axis in this.List) {
                    // Returns the first axis whose name matches exactly (ordinal, case-sensitive),
                    // or null if none does.
                    if ((axis.Name == axisName)) {
                        return axis;
                    }
                }
                return null;
            }
        }
        #endregion
        #region Public methods

        /// <summary>
        /// Gives a standard axis its name, unless it already has one.
        /// </summary>
        /// <param name="axis">The standard axis.</param>
        /// <param name="name">The name to assign.</param>
        /// <exception cref="InvalidOperationException">The axis already has a different name.</exception>
        private void SetName(GrapeCity.ActiveReports.Chart.Axis axis, string name) {
            string currentName = axis.Name;
            // A null name is replaced by the slot's name. A matching name is kept, which lets axes
            // loaded from XML be re-added. Any other name throws.
            if ((currentName == null)) {
                axis.SetNameRaw(name);
                return;
            }
            if ((currentName != name)) {
                throw new System.InvalidOperationException(GrapeCity.ActiveReports.Chart.Internal.ResourceStringTable.GetResourceString(21402));
            }
        }

        /// <summary>
        /// Adds the specified axis to the collection.
        /// </summary>
        /// <param name="value">The axis to add to the collection.</param>
        /// <returns>Number of elements in the <see cref="AxesCollection"/>.</returns>
        /// <exception cref="ArgumentException" accessor="add">Cannot add this object into collection. Object must be of a <c>Axis</c> or <c>CustomAxis</c> type.</exception>
        /// <exception cref="InvalidOperationException" accessor="add">The <c>Win.Chart.AxesCollection</c> allows you to add only up to 5 standard axes.</exception>
        public int Add(GrapeCity.ActiveReports.Chart.AxisBase value) {
            // Only a collection that controls standard axes enforces the rules below. Otherwise
            // any object is added without type, count or name checks.
            if (this.controlStdAxes) {
                if ((value is GrapeCity.ActiveReports.Chart.Axis)) {
                    // The limit is checked before the counter is incremented, so a rejected sixth
                    // standard axis leaves the count at 5.
                    if ((this.curStdAxesCount >= 5)) {
                        throw new System.InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, GrapeCity.ActiveReports.Chart.Internal.ResourceStringTable.GetResourceString(21336), 5));
                    }
                    this.curStdAxesCount = (this.curStdAxesCount + 1);
                    GrapeCity.ActiveReports.Chart.Axis axis = ((GrapeCity.ActiveReports.Chart.Axis)(value));
                    // The name and direction come from the order of addition: the 1st and 2nd
                    // standard axes are X, the 3rd and 4th are Y, and the 5th is Z. An axis loaded
                    // with a different name than its slot gets is rejected by SetName.
                    switch (this.curStdAxesCount) {
                        case 1:
                            this.SetName(axis, GrapeCity.ActiveReports.Chart.Internal.ResourceStringTable.GetResourceString(21255));
                            axis.Direction = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.X;
                            break;
                        case 2:
                            this.SetName(axis, GrapeCity.ActiveReports.Chart.Internal.ResourceStringTable.GetResourceString(21273));
                            axis.Direction = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.X;
                            break;
                        case 3:
                            this.SetName(axis, GrapeCity.ActiveReports.Chart.Internal.ResourceStringTable.GetResourceString(21264));
                            axis.Direction = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.Y;
                            break;
                        case 4:
                            this.SetName(axis, GrapeCity.ActiveReports.Chart.Internal.ResourceStringTable.GetResourceString(21290));
                            axis.Direction = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.Y;
                            break;
                        case 5:
                            this.SetName(axis, GrapeCity.ActiveReports.Chart.Internal.ResourceStringTable.GetResourceString(21293));
                            axis.Direction = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.Z;
                            break;
                        default:
                            break;
                    }
                }
                else {
                    if ((value is GrapeCity.ActiveReports.Chart.CustomAxis)) {
                        // Custom axes can only be added after all five standard axes. This also
                        // ensures that index 0 holds a standard axis when VerifyCustomAxis picks
                        // the default parent.
                        if ((this.curStdAxesCount != 5)) {
                            throw new System.InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, GrapeCity.ActiveReports.Chart.Internal.ResourceStringTable.GetResourceString(21287), 5));
                        }
                        GrapeCity.ActiveReports.Chart.CustomAxis customAxis = ((GrapeCity.ActiveReports.Chart.CustomAxis)(value));
                        this.VerifyCustomAxis(customAxis);
                    }
                    else {
                        throw new System.ArgumentException(GrapeCity.ActiveReports.Chart.Internal.ResourceStringTable.GetResourceString(21242));
                    }
                }
            }
            // List.Add runs OnInsert and OnInsertComplete, so the index check, the parent
            // attachment and the dirty marking there also apply to every Add.
            int index = this.List.Add(value);
            ((GrapeCity.ActiveReports.Chart.IGraphItem)(value)).AttachParent(this);
            return index;
        }
        /// <summary>
        /// Verifies the custom axis.
        /// </summary>
        /// <param name="axis">The axis.</param>
        private void VerifyCustomAxis(GrapeCity.ActiveReports.Chart.CustomAxis axis) {
            if ((this.controlStdAxes 
                        && ((this.curStdAxesCount > 0) 
                        && (axis.Parent == null)))) {
                // A custom axis without a parent is tied to the first element, which is the first
                // X standard axis when axes were added in order. Assigning Parent also copies its
                // direction.
                axis.Parent = ((GrapeCity.ActiveReports.Chart.Axis)(this[0]));
            }
        }
        /// <summary>
        /// Adds the specified axes to the collection.
        /// </summary>
        /// <param name="value">An array of axes to add to the collection.</param>
        public void AddRange(GrapeCity.ActiveReports.Chart.AxisBase[] value) {
            // A null or empty array is a no-op. If one Add throws, the axes added before it stay
            // in the collection.
            if ((value != null)) {
                if ((value.Length > 0)) {
                    GrapeCity.ActiveReports.Chart.AxisBase[] axes = value;
                    for (int i = 0; (i < axes.Length); i = (i + 1)) {
                        GrapeCity.ActiveReports.Chart.AxisBase axis = axes[i];
                        this.Add(axis);
                    }
                }
            }
        }
        /// <summary>
        /// Converts collection to an array of the <c>Axis</c> objects.
        /// </summary>
        /// <returns>
        /// An array of the <c>Axis</c> objects.
        /// </returns>
        /// <remarks>
        /// Use this method when you want to loop through the collection.
        /// </remarks>
        public GrapeCity.ActiveReports.Chart.AxisBase[] ToArray() {
            GrapeCity.ActiveReports.Chart.AxisBase[] axes = new GrapeCity.ActiveReports.Chart.AxisBase[this.Count];
            this.List.CopyTo(axes, 0);
            return axes;
        }
        /// <summary>
        /// Determines whether the <see cref="AxesCollection"/> contains a specific element.
        /// </summary>
        /// <param name="value">The <see cref="AxisBase"/> object to locate in this <c>AxesCollection</c>.</param>
        /// <returns>
        /// <c>true</c> if the value is found in the collection; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(GrapeCity.ActiveReports.Chart.AxisBase value) {
            return this.List.Contains(value);
        }
        /// <summary>
        /// Removes the first occurrence of a specific object from the collection.
        /// </summary>
        /// <param name="value">The <see cref="AxisBase"/> object to remove from this collection.</param>
        public void Remove(GrapeCity.ActiveReports.Chart.AxisBase value) {
            // The Contains check avoids the ArgumentException that CollectionBase throws when
            // removing an item that is not in the list; a missing value is simply ignored.
            if (this.List.Contains(value)) {
                this.List.Remove(value);
            }
        }
        /// <summary>
        /// Inserts a <see cref="AxisBase"/> object at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index location at which to insert value.</param>
        /// <param name="value">The object to insert.</param>
        public void Insert(int index, GrapeCity.ActiveReports.Chart.AxisBase value) {
            this.List.Insert(index, value);
        }
        /// <summary>
        /// Returns the first zero-based index of a specific <see cref="AxisBase"/> object within the entire collection.
        /// </summary>
        /// <param name="value">The <see cref="AxisBase"/> object being searched for.</param>
        /// <returns>The zero-based index of the object within the entire collection.</returns>
        public int IndexOf(GrapeCity.ActiveReports.Chart.AxisBase value) {
            return this.List.IndexOf(value);
        }
        #endregion
        #region Collection overriden members

        /// <summary>
        /// Restricts any set operations.
        /// </summary>
        /// <param name="index">The index of the element to set.</param>
        /// <param name="oldValue">The value currently at the given index.</param>
        /// <param name="newValue">A value to set at the given index.</param>
        /// <remarks>
        /// You are not allowed to change list by setting its elements.
        /// </remarks>
        /// <exception cref="InvalidOperationException" accessor="set">The standard axes cannot be changed.</exception>
        protected override void OnSet(int index, object oldValue, object newValue) {
            // Replacing a standard axis through the indexer is refused while the count is
            // controlled; custom axes can be replaced.
            if ((this.controlStdAxes && (this.List[index] is GrapeCity.ActiveReports.Chart.Axis))) {
                throw new System.InvalidOperationException(string.Format(GrapeCity.ActiveReports.Chart.Globalization.strings.bodz, ((GrapeCity.ActiveReports.Chart.Axis)(oldValue)).Name));
            }
            base.OnSet(index, oldValue, newValue);
        }
        
        /// <summary>
        /// Attaches parent to the newly set element.
        /// </summary>
        /// <param name="index">Index of the element being set.</param>
        /// <param name="oldValue">The value previously at the given index.</param>
        /// <param name="newValue">Value of the element being set.</param>
        protected override void OnSetComplete(int index, object oldValue, object newValue) {
            base.OnSetComplete(index, oldValue, newValue);
            ((GrapeCity.ActiveReports.Chart.IGraphItem)(newValue)).AttachParent(this);
        }
        
        /// <summary>
        /// Sets IsDirty to true.
        /// </summary>
        protected override void OnClearComplete() {
            // The counter is reset so the next five standard axes added get the names and
            // directions of slots 1 to 5 again.
            this.curStdAxesCount = 0;
            base.OnClearComplete();
            ((GrapeCity.ActiveReports.Chart.IGraphItem)(this)).IsDirty = true;
        }
        
        /// <summary>
        /// Restricts removing any standard axes.
        /// </summary>
        /// <param name="index">Index of the element being removed.</param>
        /// <param name="value">Value of the element being removed.</param>
        /// <exception cref="InvalidOperationException">The standard axes cannot be removed.</exception>
        protected override void OnRemove(int index, object value) {
            // Standard axes can never be removed from a controlled collection, which keeps
            // curStdAxesCount in step with the list.
            if ((this.controlStdAxes && (value is GrapeCity.ActiveReports.Chart.Axis))) {
                throw new System.InvalidOperationException(string.Format(GrapeCity.ActiveReports.Chart.Globalization.strings.bodx, ((GrapeCity.ActiveReports.Chart.Axis)(value)).Name));
            }
            base.OnRemove(index, value);
        }
        
        /// <summary>
        /// Gets the number of elements actually contained in the <see cref="T:System.Collections.CollectionBase"/> instance.
        /// </summary>
        /// <value>The count.</value>
        [System.ComponentModel.BrowsableAttribute(false)]
        public int Count {
            get {
                return base.Count;
            }
        }
        
        /// <summary>
        /// Gets or sets the number of elements that the <see cref="T:System.Collections.CollectionBase"/> instance can contain.
        /// </summary>
        /// <value>The capacity.</value>
        [System.ComponentModel.BrowsableAttribute(false)]
        public int Capacity {
            get {
                return base.Capacity;
            }
            set {
                base.Capacity = value;
            }
        }
        
        /// <summary>
        /// Sets the IsDirty flag.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value) {
            base.OnRemoveComplete(index, value);
            ((GrapeCity.ActiveReports.Chart.IGraphItem)(this)).IsDirty = true;
            // Series that referenced a removed custom axis are redirected to its parent; see
            // CustomAxis.ClearIngoingReferences.
            if (this.controlStdAxes) {
                ((GrapeCity.ActiveReports.Chart.Item)(value)).ClearIngoingReferences();
            }
        }
        /// <summary>
        /// Inserts is called when a new item is added via the <see cref="T:System.Collections.ICollection"/> interface.
        /// </summary>
        protected override void OnInsert(int index, object value) {
            // When five or more items are present, inserting at an index below 5 is refused so the
            // standard axes keep their positions. Add always inserts at Count, so it passes this
            // check once five axes exist.
            if ((this.controlStdAxes 
                        && ((this.Count >= 5) 
                        && (index < 5)))) {
                throw new System.InvalidOperationException(string.Format(GrapeCity.ActiveReports.Chart.Globalization.strings.bodw, 5));
            }
            base.OnInsert(index, value);
        }
        /// <summary>
        /// Attaches parent to the inserted element.
        /// </summary>
        protected override void OnInsertComplete(int index, object value) {
            base.OnInsertComplete(index, value);
            ((GrapeCity.ActiveReports.Chart.IGraphItem)(value)).AttachParent(this);
            ((GrapeCity.ActiveReports.Chart.IGraphItem)(this)).IsDirty = true;
        }
        #endregion
        /// <summary>
        /// Each axis is disposed, but the collection keeps its items.
        /// </summary>
        public void Dispose() {
            foreach (object item in this) {
                GrapeCity.ActiveReports.Chart.AxisBase axis = ((GrapeCity.ActiveReports.Chart.AxisBase)(item));
                axis.Dispose();
            }
            System.GC.SuppressFinalize(this);
        }
        #region Constructors
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AxesCollection"/> class.
        /// </summary>
        internal AxesCollection() : 
                this(true) {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AxesCollection"/> class.
        /// </summary>
        /// <param name="addStdAxes">if set to false, the collection will be able to contain more than 5 standard axes.</param>
        internal AxesCollection(bool addStdAxes) {
            this.controlStdAxes = addStdAxes;
        }
        #endregion
        #region  Private fields

        /// <summary>
        /// A flag that indicates whether the collection controls the number of standard axes.
        /// </summary>
        private bool controlStdAxes = true;
       
        /// <summary>
        /// Holds a reference to the parent of the collection.
        /// </summary>
        [NonSerialized()]
        private GrapeCity.ActiveReports.Chart.IGraphItem parent;
       
        /// <summary>
        /// Holds a flag indicating if item is attachable.
        /// </summary>
        private bool isAttachable = true;
        #endregion
        #region Clonability
        
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>Clones instance.</returns>
        public object Clone() {
            // The clone keeps this collection's standard-axis control setting. When control is on,
            // re-adding the cloned axes in order reapplies the slot names and directions, and
            // custom axes are accepted only if they come after five standard axes.
            GrapeCity.ActiveReports.Chart.AxesCollection clone = new GrapeCity.ActiveReports.Chart.AxesCollection(this.controlStdAxes);
            foreach (GrapeCity.ActiveReports.Chart.AxisBase axis in this) {
                clone.Add(((GrapeCity.ActiveReports.Chart.AxisBase)(axis.Clone())));
            }
            return clone;
        }
        #endregion
        #region IGraphItem
        
        /// <summary>
        /// Gets or sets a value indicating whether [allow parent attachment].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow parent attachment]; otherwise, <c>false</c>.
        /// </value>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        bool GrapeCity.ActiveReports.Chart.IGraphItem.IsAttachable {
            get {
                return this.isAttachable;
            }
            set {
                this.isAttachable = value;
            }
        }
        /// <summary>
        /// The parent item.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        GrapeCity.ActiveReports.Chart.IGraphItem GrapeCity.ActiveReports.Chart.IGraphItem.Parent {
            get {
                return this.parent;
            }
        }
        /// <summary>
        /// Attaches the parent.
        /// </summary>
        /// <param name="newParent">The new parent.</param>
        void GrapeCity.ActiveReports.Chart.IGraphItem.AttachParent(GrapeCity.ActiveReports.Chart.IGraphItem newParent) {
            // When attachment is disabled, the parent is left as it is and no dirty marking
            // happens.
            if ((this.isAttachable == false)) {
                return;
            }
            this.parent = newParent;
            ((GrapeCity.ActiveReports.Chart.IGraphItem)(this)).IsDirty = true;
        }
        /// <summary>
        /// Sets whether this instance is dirty.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        bool GrapeCity.ActiveReports.Chart.IGraphItem.IsDirty {
            get {
                // The getter always reports dirty. Setting false does nothing, and setting true
                // only passes the flag on to the parent.
                return true;
            }
            set {
                if ((value && (this.parent != null))) {
                    this.parent.IsDirty = true;
                }
            }
        }
        #endregion
        #region Render methods
        /// <summary>
        /// Looks through the collection of axes, collecting the render axis of each one for the given pane.
        /// </summary>
        /// <returns>A collection of the render axes.</returns>
        internal GrapeCity.ActiveReports.Chart.Internal.AxisCollection2 GetAxisItems(int pane) {
            GrapeCity.ActiveReports.Chart.Internal.AxisCollection2 axs = new GrapeCity.ActiveReports.Chart.Internal.AxisCollection2();
            foreach (GrapeCity.ActiveReports.Chart.AxisBase axis in this) {
                // A custom axis without a parent yields null, so the returned collection can
                // contain null entries.
                axs.Add(((GrapeCity.ActiveReports.Chart.Internal.Axis2)(axis.GetDrawElement(pane))));
            }
            return axs;
        }
        /// <summary>
        /// Marks the custom axes of the collection dirty.
        /// </summary>
        internal void MarkAxesDirty() {
            foreach (GrapeCity.ActiveReports.Chart.IGraphItem axBase in this) {
                if (!(axBase is GrapeCity.ActiveReports.Chart.CustomAxis)) {
                    continue;
                }
                // Axes that are already dirty are skipped so their setters do not push the flag
                // back up to the standard axis again.
                if (axBase.IsDirty) {
                    continue;
                }
                axBase.IsDirty = true;
            }
        }
        #endregion
        #region Var
        
        /// <summary>
        /// Maximum count of standard axes.
        /// </summary>
        private const int MAX_STD_AXES_COUNT = 5;
        
        /// <summary>
        /// Holds a number of standard axes contained within the collection
        /// at any moment of time.
        /// </summary>
        private int curStdAxesCount;
        #endregion
    }
}
