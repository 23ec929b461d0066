/*
 * Models chart axes for the user-facing object tree and turns them into render-side objects on
 * demand, rebuilding a cached render object only when it is dirty or a new nonzero generation is
 * asked for. A CustomAxis takes most of its settings from a parent standard Axis. Its ToCoreObject
 * converts the parent's core object and then applies its own min/max derivation and placement
 * values. When AxesCollection controls standard axes, the first five axes added must be standard
 * ones, each named and directed by position, and custom axes may only follow them.
 * LabelsCollection is a string list that marks itself dirty on each change. Both collections
 * forward dirtiness to their parent; AxisScroll holds scrollbar settings, builds a ScrollBar2 with
 * the same caching rule, and writes user scroll moves back into ScrollPosition.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Linq;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart.InternalC;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// A user-defined axis, may be associated with any series.
	/// </summary>
    [Serializable]
    [TypeConverter(typeof(CustomAxisReferenceConverter))]
    [System.ComponentModel.Design.Serialization.DesignerSerializer("GrapeCity.ActiveReports.Chart.Win.Serialization.NodeSerializer, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
    public sealed class CustomAxis : AxisBase
    {
        /// <summary>
        /// Ignores the context and returns the array the static constructor built once: every
        /// public instance property that lacks GraphXmlNonSerializableAttribute.
        /// </summary>
        internal override System.Reflection.PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
        {
            return AllProperties;
        }
        /// <summary>
        /// After the base copy, the cached render axis and its generation are dropped, so the copy
        /// does not share the original's ChartAxis. Because coreAxis is null, the copy's first
        /// ToCoreObject call rebuilds it.
        /// </summary>
        public override object Clone()
        {
            CustomAxis result = (CustomAxis)base.Clone();
            CloneTo(result);
            result.curGeneration = 0;
            result.coreAxis = null;
            return result;
        }
        /// <summary>
        /// Both flags start true and are copied to the core axis as IsMinDerived and IsMaxDerived
        /// each time ToCoreObject rebuilds it.
        /// </summary>
        private bool minDerived = true;
        private bool maxDerived = true;
        /// <summary>
        /// Both placement values start as NaN and are passed to the core axis unchanged.
        /// </summary>
        private double placementLength = double.NaN;
        private double placementLocation = double.NaN;

        /// <summary>
        /// Constructs a new CustomAxis.
        /// </summary>
		public CustomAxis()
        {
        }

        /// <summary>
        /// Delegates with a null serialization context.
        /// </summary>
        public CustomAxis(string xml) : this(xml, (GraphXmlSerializationContext)null) { }

        /// <summary>
        /// Chains to the parameterless constructor so the defaults are in place, then FromXml
        /// applies the values read from the xml on top of them.
        /// </summary>
        public CustomAxis(string xml, GraphXmlSerializationContext context) : this()
        {
            FromXml(xml, context);
        }

        /// <summary>
        /// The parent axis of the CustomAxis instance.  CustomAxis instances
        /// inherit many properties from its parent axis; put simply: all
        /// CustomAxis properties return the value of the corresponding parent 
        /// axis property if the CustomAxis property has not been explicitly set.
        /// The axes of all series not associated with a specific CustomAxis are 
        /// the AxisX, AxisX2, AxisY, AxisY2 or AxisZ parent axes.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(null)]
        public Axis Parent
        {
            get
            {
                return parentMainAxis;
            }
            // Does nothing when the same instance is assigned again. A new non-null parent also
            // gives this axis the parent's Direction, so both run the same way. Assigning null
            // keeps the current Direction.
            set
            {
                if (!ReferenceEquals(parentMainAxis, value))
                {
                    parentMainAxis = value;
                    if (value != null)
                    {
                        Direction = value.Direction;
                    }
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Specifies whether the custom axis will take the minimum of the series bound to it.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool MinDerived
        {
            get { return minDerived; }
            set
            {
                // Notifies only on a real change; assigning the current value again is silent.
                if (minDerived != value)
                {
                    minDerived = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Specifies whether the custom axis will take the maximum of the series bound to it.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool MaxDerived
        {
            get { return maxDerived; }
            set
            {
                if (maxDerived != value)
                {
                    maxDerived = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Distance between axis extremes.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(double.NaN)]
        [TypeConverter(typeof(DoubleConverterWithAuto))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double PlacementLength
        {
            get { return placementLength; }
            set
            {
                // Negative lengths throw ArgumentException. NaN passes, because NaN < 0 is false.
                // For example, -1 throws, while 0 and NaN are stored.
                if (value < 0)
                {
                    throw new ArgumentException(string.Format(Globalization.strings.ExceptionArgumentInvalidValueNegative, value, "PlacementLength"), "PlacementLength");
                }

                // Since NaN != NaN is true, assigning NaN when the length is already NaN still
                // stores it and notifies.
                if (placementLength != value)
                {
                    placementLength = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Distance between the beginning of the axis and the series bound to it.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(double.NaN)]
        [TypeConverter(typeof(DoubleConverterWithAuto))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double PlacementLocation
        {
            get { return placementLocation; }
            set
            {
                // Unlike PlacementLength there is no range check, so negative locations are
                // accepted. Assigning NaN again also notifies here, because NaN never equals
                // itself.
                if (placementLocation != value)
                {
                    placementLocation = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Setting true also marks the parent main axis dirty, which carries the change upward to
        /// the standard axis this one is built from. Setting false clears only this item.
        /// </summary>
        protected override bool IsDirty
        {
            get
            {
                return base.IsDirty;
            }
            set
            {
                base.IsDirty = value;
                if (value)
                {
                    if (parentMainAxis != null)
                    {
                        ((IGraphItem)parentMainAxis).IsDirty = true;
                    }
                }
            }
        }
        /// <summary>
        /// This field is not kept by binary serialization, so a deserialized CustomAxis has no
        /// Parent until one is assigned, and ToCoreObject returns null until then.
        /// </summary>
        [NonSerialized]
        private Axis parentMainAxis;
        /// <summary>
        /// Rebuilds when this item is dirty, when nothing has been built yet, or when a nonzero
        /// generation differs from the one last built for. Generation 0 reuses the cache while the
        /// item is clean. Example: built for generation 3, a call with 3 or 0 reuses the axis,
        /// while a call with 4 rebuilds it.
        /// </summary>
        internal override ElementBase ToCoreObject(int generation)
        {
            if(((IGraphItem)this).IsDirty||coreAxis==null||(generation!=0&&generation!=curGeneration))
            {
                // Without a parent there is nothing to convert from, so null is returned and the
                // cache is left as it was.
                if (Parent == null)
                {
                    return null;
                }
                // The parent's core object is fetched for the same generation first, and
                // convertToCore starts from it; that is how the parent's settings reach this axis.
                var parentAsis = (ChartAxis)Parent.GetCoreObject(generation);
                coreAxis = convertToCore(parentAsis,generation);
                // These own values are applied after conversion, so they replace whatever the
                // parent's settings gave.
                coreAxis.IsMaxDerived = maxDerived;
                coreAxis.IsMinDerived = minDerived;
                coreAxis.PlacementLength = placementLength;
                coreAxis.PlacementLocation = PlacementLocation;
                ((IGraphItem)this).IsDirty = false;
                curGeneration = generation;
            }
            // Anti-aliasing settings are applied on every call, including calls that reuse the
            // cached axis.
            ApplyAASettingsToCoreObject(coreAxis);
            return coreAxis;
        }
        private static readonly PropertyInfo[] AllProperties;
        /// <summary>
        /// Not serialized, so after deserialization it is 0 and the next call with a nonzero
        /// generation rebuilds.
        /// </summary>
        [NonSerialized]
        private int curGeneration;
        /// <summary>
        /// The property list is gathered once per type by reflection and shared by every instance.
        /// </summary>
        static CustomAxis()
        {
            AllProperties = typeof(CustomAxis).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();
        }

        /// <summary>
        /// For each Series among Parents that uses this axis as AxisX or AxisY, the reference is
        /// moved to this axis's parent standard axis. With no Parent, the method returns before
        /// anything is done, including the base call.
        /// </summary>
        internal override void ClearIngoingReferences()
        {
            if (Parent == null) return;
            foreach (IGraphItem parent in Parents)
            {
                Series s = parent as Series;
                if (s != null)
                {
                    // An exception from reassigning one series is swallowed, so the remaining
                    // series are still moved.
                    try
                    {
                        if (s.AxisX == this)
                        {
                            s.AxisX = Parent;
                        }
                        if (s.AxisY == this)
                        {
                            s.AxisY = Parent;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            base.ClearIngoingReferences();

        }
    }

    /// <summary>
    /// Collection of axes
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(StdCollectionTypeConverter))]
    [Editor("GrapeCity.ActiveReports.Chart.Win.Editors.AxesEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public sealed class AxesCollection : System.Collections.CollectionBase, IGraphItem, ICloneable, IDisposable
    {
        /// <summary>
        /// Disposes each contained axis but leaves them in the list.
        /// </summary>
        public void Dispose()
        {
            foreach (AxisBase axis in this)
            {
                axis.Dispose();
            }
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Five standard slots, filled in the order AxisX, AxisX2, AxisY, AxisY2, AxisZ.
        /// </summary>
        const int MAX_STD_AXES_COUNT = 5;
        [NonSerialized]
        private IGraphItem parent;
        /// <summary>
        /// When false, Add accepts any AxisBase with no naming, order or count rules, and the
        /// OnSet, OnRemove and OnInsert guards are skipped.
        /// </summary>
        private bool controlStdAxes = true;
        /// <summary>
        /// Counts standard axes that went through Add, and picks the slot for the next one. It is
        /// reset only by OnClearComplete.
        /// </summary>
        private int curStdAxesCount = 0;
        /// <summary>
        /// When false, AttachParent ignores the call, so the parent stays as it was.
        /// </summary>
        private bool isAttachable = true;

        internal AxesCollection() : this(true)
        {}
        internal AxesCollection(bool controlStdAxes)
        {
            this.controlStdAxes = controlStdAxes;
        }

        #region Misc
        public object Clone()
        {
            // The copy keeps this collection's standard-axis control, so a collection made
            // without it copies any axes in any order.
            var result = new AxesCollection(controlStdAxes);
            foreach (AxisBase item in this)
            {
                result.Add((AxisBase)item.Clone());
            }
            return result;
        }
        #endregion

        #region IGraphItem Members

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool IGraphItem.IsAttachable
        {
            get { return isAttachable; }
            set { isAttachable = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        IGraphItem IGraphItem.Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// True only while MarkAxesDirty walks the list. The finally block resets it even if a
        /// setter throws, so later calls are not skipped.
        /// </summary>
        private bool markingAxes;

        /// <summary>
        /// Marks every custom axis in the collection dirty, so each rebuilds its render axis from the
        /// standard axis it stands on (a standard axis calls this when its flag changes). A custom axis
        /// marks its main axis dirty in turn, which calls back here: that call returns at once.
        /// </summary>
        internal void MarkAxesDirty()
        {
            if (markingAxes) return;
            markingAxes = true;
            try
            {
                foreach (object axis in InnerList)
                    if (axis is CustomAxis)
                        ((IGraphItem)axis).IsDirty = true;
            }
            finally
            {
                markingAxes = false;
            }
        }

        /// <summary>
        /// Stores the parent and then marks this collection dirty, which at once forwards dirtiness
        /// to that parent.
        /// </summary>
        void IGraphItem.AttachParent(IGraphItem parent)
        {
            if (!isAttachable) return;
            this.parent = parent;
            ((IGraphItem)this).IsDirty = true;
        }

        /// <summary>
        /// The collection keeps no flag of its own: the getter always reports dirty. Setting true
        /// forwards to the parent, and setting false does nothing.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool IGraphItem.IsDirty
        {
            get { return true; }
            set
            {
                if (value)
                {
                    if (parent != null)
                    {
                        parent.IsDirty = true;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Setting goes through List, so OnSet can refuse to replace a standard axis and
        /// OnSetComplete attaches the new item.
        /// </summary>
        public AxisBase this[int index]
        {
            get
            {
                return ((AxisBase)(List[index]));
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Gets AxisBase object by specified axis name.
        /// </summary>
        /// <param name="axisName">The specified name of axis.</param>
        /// <returns>AxisBase object is found by specified axis name.
        /// Null if axis is not found.</returns>
        public AxisBase this[string axisName]
        {
            // Returns the first axis whose Name matches with ordinal string equality; the search
            // is linear. A null axisName matches the first axis with no name.
            get
            {
                foreach (AxisBase item in List)
                {
                    if (item.Name == axisName)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// An unnamed axis receives the slot's fixed name. One already carrying that name is
        /// accepted, and any other name throws. Example: a third Axis named "AxisX" throws, because
        /// slot 3 requires "AxisY".
        /// </summary>
        private void assureName(Axis axis, string name)
        {
            var n = axis.Name;
            if (n == null)
            {
                axis.SetNameRaw(name);
            }
            else if (n != name)
            {
                throw new InvalidOperationException("Standard axes may be placed only with fixed indices in collection");
            }
        }

        /// <summary>
        /// When standard axes are controlled, the Axis type decides the slot by arrival order and a
        /// CustomAxis is accepted only after all five. After the checks, the item is appended and
        /// attached to this collection.
        /// </summary>
        public int Add(AxisBase value)
        {
            if (controlStdAxes)
            {
                if (value is Axis)
                {
                    // A sixth standard axis throws before the count changes, so the count stays 5.
                    if (curStdAxesCount >= MAX_STD_AXES_COUNT)
                        throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Can't add standard axis. Only {0} standards axes supported", MAX_STD_AXES_COUNT));
                    curStdAxesCount++;
                    var axis = (Axis)value;
                    // The incremented count picks the slot. Count 1 gives AxisX along X, 2 gives
                    // AxisX2 along X, 3 gives AxisY along Y, 4 gives AxisY2 along Y, and 5 gives
                    // AxisZ along Z.
                    switch (curStdAxesCount)
                    {
                        case 1:
                            assureName(axis, "AxisX");
                            axis.Direction = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.X;
                            break;
                        case 2:
                            assureName(axis, "AxisX2");
                            axis.Direction = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.X;
                            break;
                        case 3:
                            assureName(axis, "AxisY");
                            axis.Direction = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.Y;
                            break;
                        case 4:
                            assureName(axis, "AxisY2");
                            axis.Direction = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.Y;
                            break;
                        case 5:
                            assureName(axis, "AxisZ");
                            axis.Direction = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.AxisDirection.Z;
                            break;
                    }
                }
                else if (value is CustomAxis)
                {
                    // Custom axes need all five standard ones first. Example: with three standard
                    // axes added, adding a CustomAxis throws.
                    if (curStdAxesCount != MAX_STD_AXES_COUNT)
                        throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Can't add custom axes yet. {0} standard axes should be added first", MAX_STD_AXES_COUNT));

                    var axis = (CustomAxis)value;
                    // A custom axis without an explicit Parent is tied to the first item, which is
                    // AxisX at this point.
                    initializeParent(axis);
                }
                else
                {
                    throw new ArgumentException("Only Axis or CustomAxis may be added");
                }
            }

            // List.Add runs the OnInsert and OnInsertComplete hooks. The new index equals Count,
            // which is 5 or more once custom axes are allowed, so the OnInsert guard passes.
            int i = List.Add(value);
            ((IGraphItem)value).AttachParent(this);
            return i;
        }

        /// <summary>
        /// Fills Parent only when it is missing, keeping any parent set before the add. A positive
        /// count means slot 0 holds the first standard axis.
        /// </summary>
        private void initializeParent(CustomAxis customAxis)
        {
            if (!controlStdAxes)
                return;
            if (curStdAxesCount > 0)
            {
                if (customAxis.Parent == null)
                    customAxis.Parent = (Axis)this[0];
            }
        }

        /// <summary>
        /// A null or empty array is ignored. Items are added one at a time, so if one fails, the
        /// items before it stay in the collection.
        /// </summary>
        public void AddRange(AxisBase[] value)
        {
            if (value != null)
            {
                if (value.Length != 0)
                {
                    foreach (AxisBase item in value)
                    {
						Add(item);
					}
                }
            }
        }

        /// <summary>
        /// Returns a new array snapshot in list order; later changes to the collection do not
        /// affect it.
        /// </summary>
        public AxisBase[] ToArray()
        {
            AxisBase[] array = new AxisBase[this.Count];
            List.CopyTo(array, 0);
            return (array);
        }

        public bool Contains(AxisBase value)
        {
            return (List.Contains(value));
        }

        /// <summary>
        /// The Contains check makes removing an absent axis a no-op rather than the exception
        /// CollectionBase raises for a missing item. A present item passes through the OnRemove
        /// guard.
        /// </summary>
        public void Remove(AxisBase value)
        {
            if (List.Contains(value))
            {
                List.Remove(value);
            }
        }

        /// <summary>
        /// Goes through the OnInsert guard, which keeps the five standard slots fixed.
        /// </summary>
        public void Insert(int index, AxisBase value)
        {
            List.Insert(index, value);
        }

		public int IndexOf(AxisBase value)
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// When controlled, replacing a slot that currently holds a standard axis throws; custom
        /// slots can be replaced freely.
        /// </summary>
        protected override void OnSet(int index, object oldValue, object newValue)
        {
            if (controlStdAxes)
            {
                if (List[index] is Axis)
                {
                    throw new InvalidOperationException(string.Format(Globalization.strings.ExceptionCantSetStandardAxis, ((Axis)oldValue).Name));
                }
            }
            base.OnSet(index, oldValue, newValue);
        }

        /// <summary>
        /// The replacement is attached to this collection once the set has completed.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            ((IGraphItem)newValue).AttachParent(this);
        }

        /// <summary>
        /// Clear bypasses OnRemove and removes standard axes too. The count is therefore reset to
        /// 0, and the next standard axis added takes slot 1 as AxisX again.
        /// </summary>
        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            curStdAxesCount = 0;
            ((IGraphItem)this).IsDirty = true;
        }

        /// <summary>
        /// When controlled, standard axes can never be removed; only custom axes pass.
        /// </summary>
        protected override void OnRemove(int index, object value)
        {
            if (controlStdAxes)
            {
                if (value is Axis)
                {
                    throw new InvalidOperationException(string.Format(Globalization.strings.ExceptionCantRemoveStandardAxis, ((Axis)value).Name));
                }
            }
            base.OnRemove(index, value);
        }

        /// <summary>
        /// Hidden from the property grid; it returns the base count.
        /// </summary>
        [Browsable(false)]
        public new int Count
        {
            get
            {
                return base.Count;
            }
        }

        [Browsable(false)]
        public new int Capacity
        {
            get
            {
                return base.Capacity;
            }
            set
            {
                base.Capacity = value;
            }
        }


        /// <summary>
        /// After a removal the parent is marked dirty. When controlled, the removed item (a custom
        /// axis, since standard ones cannot be removed) hands its series back to its parent
        /// standard axis.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            ((IGraphItem)this).IsDirty = true;
            if (controlStdAxes)
                ((Item)value).ClearIngoingReferences();
        }

        /// <summary>
        /// Once five or more items exist, inserting at an index below 5 throws, so the standard
        /// axes keep slots 0 to 4. Example: with Count 5, Insert(2, x) throws and Insert(5, x)
        /// succeeds. With fewer than five items, any index is allowed.
        /// </summary>
        protected override void OnInsert(int index, object value)
        {
            if (controlStdAxes)
            {
                if (Count >= MAX_STD_AXES_COUNT)
                {
                    if (index < MAX_STD_AXES_COUNT)
                    {
                        throw new InvalidOperationException(string.Format(Globalization.strings.ExceptionCantInsertStandardAxis, MAX_STD_AXES_COUNT));
                    }
                }
            }
            base.OnInsert(index, value);
        }

        /// <summary>
        /// The inserted item is attached first, then dirtiness is forwarded to the parent.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            ((IGraphItem)value).AttachParent(this);
            ((IGraphItem)this).IsDirty = true;
        }
        /// <summary>
        /// Builds a new HamCollection on every call, holding each axis's core object in collection
        /// order for the same generation. A CustomAxis with no Parent contributes null.
        /// </summary>
        internal HamCollection getCoreAxesCollection(int generation)
        {
            var result = new HamCollection();
            foreach (AxisBase item in this)
            {
                result.Add((ChartAxis)item.GetCoreObject(generation));
            }
            return result;
        }
        
        /// <summary>
        /// Marks each custom axis dirty, skipping those already dirty. Unlike MarkAxesDirty, it has
        /// no re-entrancy guard.
        /// </summary>
        internal void NotifyAllCustomAxes()
        {
            foreach (IGraphItem ia in this)
            {
                if (!(ia is CustomAxis)) continue;
                if (!ia.IsDirty)
                    ia.IsDirty = true;
            }
        }
    }
    /// <summary>
    /// Allows to set custom axes labels.
    /// </summary>
    [Serializable]
    [Editor("GrapeCity.ActiveReports.Chart.Win.Editors.LabelsCollectionEditor,SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public sealed class LabelsCollection : IList, IGraphItem, ICloneable
    {
        /// <summary>
        /// Make a copy of these labels
        /// </summary>
        public object Clone()
        {
            // String.Clone returns the same immutable instance, so the items are shared. The copy
            // starts with no parent and is attachable.
            var result = new LabelsCollection();
            foreach (string item in this)
            {
                result.Add((string)item.Clone());
            }
            return result;
        }
        /// <summary>
        /// Copies the labels into a new array in list order; changing the array does not change the
        /// collection.
        /// </summary>
        public string[] GetLabels()
        {
            int count = List.Count;
            string[] result = new string[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = (string)List[i];
            }
            return result;
        }
        #region IGraphItem Members

        bool IGraphItem.IsAttachable
        {
            get { return isAttachable; }
            set { isAttachable = value; }
        }

        IGraphItem IGraphItem.Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// Stores the parent unless attaching is disabled, then marks dirty so the parent learns of
        /// the new child at once.
        /// </summary>
        void IGraphItem.AttachParent(IGraphItem parent)
        {
            if (!isAttachable) return;
            this.parent = parent;
            ((IGraphItem)this).IsDirty = true;
        }

        /// <summary>
        /// As in AxesCollection, the getter always reports dirty. Only a true assignment is
        /// forwarded to the parent.
        /// </summary>
        bool IGraphItem.IsDirty
        {
            get { return true; }
            set
            {
                if (value)
                {
                    if (parent != null)
                    {
                        parent.IsDirty = true;
                    }
                }
            }
        }
        #endregion

        [NonSerialized]
        private IGraphItem parent;

        /// <summary>
        /// Backing store for every member below; it accepts null labels and duplicates.
        /// </summary>
        private ArrayList List = new ArrayList();
        private bool isAttachable = true;
        internal LabelsCollection()
        {
        }

        public string this[int index]
        {
            get
            {
                return (string)List[index];
            }
            // Replacing a label marks the collection dirty.
            set
            {
                List[index] = value;
                ((IGraphItem)this).IsDirty = true;
            }
        }

        /// <summary>
        /// Appends the label and marks the collection dirty.
        /// </summary>
        public int Add(string value)
        {
            int i = List.Add(value);
            OnInsert(i, value);
            return i;
        }

        /// <summary>
        /// A null or empty array is ignored; otherwise each label goes through Add.
        /// </summary>
        public void AddRange(string[] value)
        {
            if (value != null)
            {
                if (value.Length != 0)
                {
                    foreach (string item in value)
                    {
                        Add(item);
                    }
                }
            }
        }

        public bool Contains(string value)
        {
            return (List.Contains(value));
        }

        public void CopyTo(string[] array, int index)
        {
            List.CopyTo(array, index);
        }

        public int IndexOf(string value)
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// ArrayList.Insert throws for an index below 0 or above Count, so the collection is marked
        /// dirty only after a successful insert.
        /// </summary>
        public void Insert(int index, string value)
        {
            List.Insert(index,value);
            OnInsert(index, value);
        }

        /// <summary>
        /// Removes the first equal label, if any. The collection is marked dirty even when nothing
        /// matched.
        /// </summary>
        public void Remove(string value)
        {
            List.Remove(value);
            ((IGraphItem)this).IsDirty = true;
        }

        public void Clear()
        {
            ClearLocal();
        }

        [Browsable(false)]
        public int Count
        {
            get
            {
                return List.Count;
            }
        }

        /// <summary>
        /// RemoveAt marks the collection dirty, like Remove and Clear.
        /// </summary>
        public void RemoveAt(int index)
        {
            List.RemoveAt(index);
            ((IGraphItem)this).IsDirty = true;
        }



        /// <summary>
        /// Ignores index and value; it only marks the collection dirty.
        /// </summary>
        private void OnInsert(int index, object value)
        {
            ((IGraphItem)this).IsDirty = true;
        }

        void ICollection.CopyTo(Array array, int index)
        {
            List.CopyTo(array, index);
        }

        int ICollection.Count
        {
            get { return List.Count; }
        }

        /// <summary>
        /// No locking is done. SyncRoot returns the collection itself.
        /// </summary>
        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return List.GetEnumerator();
        }

        private void ClearLocal()
        {
            List.Clear();
            ((IGraphItem)this).IsDirty = true;
        }

        /// <summary>
        /// The cast throws InvalidCastException for a non-string value; null passes through as a
        /// null label.
        /// </summary>
        int IList.Add(object value)
        {
            string str = (string)value;
            return Add(str);
        }

        void IList.Clear()
        {
            ClearLocal();
        }

        /// <summary>
        /// Goes through IndexOf, so the result matches the typed IndexOf.
        /// </summary>
        bool IList.Contains(object value)
        {
            string str = (string)value;
            return IndexOf(str) >= 0;
        }

        int IList.IndexOf(object value)
        {
            string str = (string)value;
            return IndexOf(str);
        }

        void IList.Insert(int index, object value)
        {
            string str = (string)value;
            Insert(index, str);
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        void IList.Remove(object value)
        {
            string str = (string)value;
            Remove(str);
        }

        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                string str = (string)value;
                this[index] = str;
            }
        }
    }
	/// <summary>
	/// Represents a scrollbar associated with an axis.
	/// </summary>
	[Serializable]
    [TypeConverter(typeof(AxisScrollConverter))]
    public sealed class AxisScroll : ItedalteVik
    {
        /// <summary>
        /// Starts at -1 and is not serialized. The first GetCoreScroll call rebuilds anyway,
        /// because coreScroll is null.
        /// </summary>
        [NonSerialized]
        private int curGeneration = -1;
		double scrollStepSize = 1.0;
		/// <summary>
		/// The color of the scrollbar buttons, when they are active.  The active control has the focus.
		/// This simply affects the visual appearance of the control.
		/// </summary>
        [LocalizedDescription("Description_AxisScroll_BackColor")]
		[DefaultValue(typeof(Color),"ControlDark")]
		[RefreshProperties(RefreshProperties.All)]
		public Color BackColor
		{
			get
			{
				return backColor;
			}
			// This and the other scrollbar setters notify on every assignment, even when the value
			// does not change.
			set
			{
				backColor = value;
				NotifyOnAnyPropertyChange(value);
			}
		}

		/// <summary>
		/// The color of the scrollbar buttons, when they are not active.  The active control has the focus.
		/// This simply affects the visual appearance of the control.
		/// </summary>
        [LocalizedDescription("Description_AxisScroll_ButtonColor")]
        [DefaultValue(typeof(Color), "Control")]
		[RefreshProperties(RefreshProperties.All)]
		public Color ButtonColor
		{
			get
			{
				return buttonColor;
			}
			set
			{
				buttonColor = value;
				NotifyOnAnyPropertyChange(value);
			}
		}

        /// <summary>
		/// Gets or Sets whether the scrollbar is enabled.  While a scroll bar that is disabled is still visible,
		/// the user cannot change the <see cref="AxisScroll.ScrollPosition"/> 
		/// by clicking on the scrollbar or the buttons.
		/// </summary>
		[LocalizedDescription("Description_AxisScroll_Enabled")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]		
		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
				NotifyOnAnyPropertyChange(value);
			}
		}


		/// <summary>
		/// The color of the outline of the scrollbar.
		/// </summary>
		[LocalizedDescription("Description_AxisScroll_OutlineColor")]
		[DefaultValue(typeof(Color),"WindowFrame")]
		[RefreshProperties(RefreshProperties.All)]
		public Color OutlineColor
		{
			get
			{
				return outlineColor;
			}
			set
			{
				outlineColor = value;
				NotifyOnAnyPropertyChange(value);
			}
		}
        /// <summary>
		/// The current scroll position (or location).
		/// </summary>
		[LocalizedDescription("Description_AxisScroll_Position")]
		[DefaultValue(0.0)]
		[RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(DoubleConverter))]
		public double ScrollPosition
		{
			get
			{
				return scrollPosition;
			}
			set
			{
				scrollPosition = value;
				NotifyOnAnyPropertyChange(value);
			}
		}

		/// <summary>The length of the scrollbar</summary>
		[LocalizedDescription("Description_AxisScroll_Length")]
		[DefaultValue(0.0)]
		[RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(DoubleConverter))]
		public double ScrollLength
		{
			get
			{
				return scrollLength;
			}
			set
			{
				// Only the magnitude is stored: assigning -5 stores 5.
				scrollLength = Math.Abs(value);
				NotifyOnAnyPropertyChange(value);
			}
		}

		/// <summary>The change in position when a regular scrolling action occurs.</summary>
		[LocalizedDescription("Description_AxisScroll_StepSize")]
		[DefaultValue(1.0)]
		[RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(DoubleConverter))]        
		public double ScrollStepSize
		{
			get
			{
				return scrollStepSize;
			}
			set
			{
				// The magnitude is stored, so a step of -2 becomes 2.
				scrollStepSize = Math.Abs(value) ;
				NotifyOnAnyPropertyChange(value);
			}
		}

		/// <summary>
		/// Gets or Sets whether the scrollbar is visible.
		/// </summary>
		[LocalizedDescription("Description_AxisScroll_Visible")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				visible = value;
				NotifyOnAnyPropertyChange(value);
			}
		}

		/// <summary>
		/// The width of the scrollbar.
		/// </summary>
		[LocalizedDescription("Description_AxisScroll_Width")]
		[DefaultValue(10)]
		[RefreshProperties(RefreshProperties.All)]
		public int Width
		{
			get
			{
				return width;
			}
			set
			{
				// Negative widths are clamped: -3 stores 0.
				width = Math.Max(0, value);
				NotifyOnAnyPropertyChange(value);
			}
		}
        /// <summary>
        /// Re-declared only to hide Name from the property grid; get and set pass through to the
        /// base.
        /// </summary>
        [Browsable(false)]
        public new string Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }

#region Non-public members
		private Color backColor = Color.FromArgb(172,168,153);
		private Color buttonColor=Color.FromArgb(236,233,216);
        private Color outlineColor = System.Drawing.Color.Black;
        private double scrollPosition, scrollLength;
        private bool visible, enabled;
        private int width=10;

        /// <summary>
        /// The cached ScrollBar2, which is not serialized. GetCoreScroll replaces it whenever a
        /// rebuild is needed.
        /// </summary>
        [NonSerialized]
        private ScrollBar2 coreScroll;
        private static readonly PropertyInfo[] AllProperties;

        static AxisScroll()
        {
            AllProperties = typeof(AxisScroll).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();
        }

        /// <summary>
        /// Uses the same rebuild rule as CustomAxis.ToCoreObject: rebuild when dirty, when no
        /// scrollbar exists yet, or when a nonzero generation differs from the cached one. A
        /// rebuild creates a fresh ScrollBar2 and copies every setting into it.
        /// </summary>
        internal ScrollBar2 GetCoreScroll(int generation)
        {
            if (((IGraphItem)this).IsDirty || coreScroll == null || (generation!=0&&generation!=curGeneration))
            {
                coreScroll = new ScrollBar2();
                coreScroll.BackColor = backColor;
                coreScroll.ButtonColor = buttonColor;
                coreScroll.Enabled = enabled;
                coreScroll.OutlineColor = outlineColor;
                coreScroll.ScrollLen = scrollLength;
                coreScroll.ScrollPos = scrollPosition;
				coreScroll.ScrollStepSize = scrollStepSize;
                coreScroll.Visible = visible;
                coreScroll.Width = width;
                // The position handler is attached only when the scrollbar is both enabled and
                // visible; otherwise user scrolling is never written back to ScrollPosition.
                if (enabled && visible)
                {
                    coreScroll.PositionChanged += new ScrollBar2.ScrollPositionChangedHandler(coreScroll_PositionChanged);
                }
                curGeneration = generation;
                ((IGraphItem)this).IsDirty = false;
            }
            return coreScroll;
		}

        internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
        {
            return AllProperties;
        }

        /// <summary>
        /// Compares every stored setting except Name with a newly built instance, so the defaults
        /// live only in the field initializers.
        /// </summary>
        internal bool IsDefault()
        {
            var def = new AxisScroll();
            return backColor == def.backColor && buttonColor == def.buttonColor
                && enabled == def.enabled && outlineColor == def.outlineColor
                && scrollLength == def.scrollLength && scrollPosition == def.scrollPosition
                && scrollStepSize == def.scrollStepSize && visible == def.visible
                && width == def.width;
        }
#region Events

        /// <summary>
        /// Writes the new position through ScrollPosition so the change is notified. If the item
        /// was clean before the write, the dirty flag is set back to false afterwards. That way a
        /// position change coming from the cached ScrollBar2 does not make the next GetCoreScroll
        /// replace the scrollbar that raised the event.
        /// </summary>
        void coreScroll_PositionChanged(object source, ScrollBar2.ScrollPositionEventArgs e)
        {
          bool isDirty = ((IGraphItem)this).IsDirty;
          ScrollPosition = e.NewPosition;
          if (!isDirty)
            ((IGraphItem)this).IsDirty = isDirty;
		}
#endregion
#endregion

        public AxisScroll()
        {
        }

        public AxisScroll(string xml) : this(xml, (GraphXmlSerializationContext)null) { }

        /// <summary>
        /// The parameterless constructor runs first, then FromXml applies the xml values over the
        /// defaults.
        /// </summary>
        public AxisScroll(string xml, GraphXmlSerializationContext context)
            : this()
        {
            FromXml(xml, context);
        }

        /// <summary>
        /// Drops the cached scrollbar, so the copy builds its own ScrollBar2 and handler on its
        /// first GetCoreScroll instead of sharing the original's.
        /// </summary>
        public override object Clone()
        {
            AxisScroll result = (AxisScroll)base.Clone();
            result.coreScroll = null;
            return result;
        }
    }

}
