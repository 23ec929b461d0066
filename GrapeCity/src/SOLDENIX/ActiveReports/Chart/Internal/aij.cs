/*
 * Holds the chart layer that draws a group of series and their point labels, the collection of
 * such layers, and a base element hierarchy that wraps drawing in before and after render events.
 * LabelLayer.Render places the layer in depth and along its axes on the graphics state, has its
 * SeriesRenderer draw the series, then lays out labels. DrawLabel and FormatLabel turn one data
 * point into text by mapping named placeholders in a format string onto string.Format arguments.
 * RenderElementBase applies its anti-alias mode before rendering and restores it afterwards, and
 * StyleMap resolves a per-index style slot through an optional resolver, falling back to a default
 * slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Chart.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    // Represents a chart layer
    internal class LabelLayer : RenderElementBase
    {
        // Returns if series can be draw on the layer
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }

        // Returns mapping for X axis
        public Axis2 HorizontalAxis
        {
            get
            {
                return horizontalAxis;
            }
        }

        // Returns mapping for Y axis
        public Axis2 VerticalAxis
        {
            get
            {
                return verticalAxis;
            }
        }

        // Returns series interior
        public GrapeCity.ActiveReports.Chart.Graphics.Line BaseLine
        {
            get
            {
                return baseLine;
            }
        }

        /// <summary>
        /// Stores the axes, base line, position and format provider as given. The provider is
        /// readonly, so every label this layer formats uses the culture chosen here.
        /// </summary>
        public LabelLayer(Axis2 xAxis, Axis2 yAxis, float position, System.IFormatProvider provider, Line line)
        {
            horizontalAxis = xAxis;
            verticalAxis = yAxis;
            baseLine = line;
            layerPosition = position;
            formatProvider = provider;
        }

        // Returns layer thickness [0..1]
        public float Position
        {
            get
            {
                return layerPosition;
            }
            set
            {
                layerPosition = value;
            }
        }

        // Returns series collection of the layer
        public SeriesDescriptorCollection Series
        {
            get
            {
                // Created on first read and bound to this layer, so the getter never returns null.
                if (series == null)
                    series = new SeriesDescriptorCollection(this);
                return series;
            }
        }

        // Renders the series of the layer
        public SeriesRenderer SeriesIndexMap
        {
            get
            {
                return seriesIndexMap;
            }
            set
            {
                seriesIndexMap = value;
            }
        }

        /// <summary>
        /// Draws chart layer on device
        /// </summary>
        /// <param name="data"> Rendering data </param>
        public void Render(ref SeriesData data)
        {
            // The finally block runs RaiseAfterRender even when drawing throws, so the anti-alias
            // mode applied by RaiseBeforeRender is restored.
            try
            {
                GraphicsStateBase context = data.context;
                RaiseBeforeRender(context);

                // Without a renderer, or when the layer is hidden, nothing is drawn, but both
                // render events still fire.
                if (SeriesIndexMap != null)
                {
                    SeriesRenderer renderer = SeriesIndexMap;
                    if (Visible)
                    {
                        LabelLayer layer = this;
                        float offset = data.offset;
                        layer.StartX = offset;
                        // data.index is kept as Scale and also multiplies Position to give the
                        // layer's depth: Position 0.25 with index 4 puts the layer's origin at z =
                        // 1.
                        Scale = data.index;
                        data.context.SetVectors(new Vector3(0.0f, 0.0f, Position * data.index), horizontalAxis.Orientation, verticalAxis.Orientation);
                        bool useMapper = data.context.UseMapper;
                        // The mapper is forced on only while the series are drawn, and the
                        // caller's setting is written back afterwards.
                        data.context.UseMapper = true;
                        renderer.DrawSeries(data.context, ref data);
                        data.context.UseMapper = useMapper;
                        if (LabelRenderer != null)
                        {
                            // Opacity is zeroed while the labels are laid out against both axes,
                            // and the previous value is put back after.
                            float opacity = data.context.Opacity;
                            data.context.Opacity = 0.0f;
                            LabelRenderer.RenderItems(data.context, HorizontalAxis, VerticalAxis);
                            data.context.Opacity = opacity;
                        }
                    }
                }
            }
            finally
            {
                RaiseAfterRender(data.context);
            }
        }

        // Draws the data point label
        internal bool DrawLabel(GraphicsStateBase graphics)
        {
            // The caller sets SeriesData, SeriesIndex, ItemRenderer and LabelLocation before this
            // call. With SeriesData null the method returns false and leaves graphics untouched.
            bool drawn = false;
            if (SeriesData != null)
            {
                float opacity = graphics.Opacity;
                graphics.Opacity = 0.0f;
                string text = null;

                // FormatLabel turns exceptions into a message string, so text may be that message.
                // Null or empty text skips drawing and leaves the result false.
                text = FormatLabel(SeriesData, SeriesIndex, ItemRenderer.LabelFormat);
                if (text != null && text.Length > 0)
                {
                    using (new GraphicsStateBase.RenderScope(graphics))
                    {
                        graphics.Opacity = 0.0f;
                        // Moves the clip to the origin while keeping its size, then puts the
                        // origin at the clip height with the Y direction reversed. A label y
                        // therefore maps to height minus y: with height 200, y = 0 lands at 200
                        // and y = 200 lands at 0.
                        graphics.ClipBounds = new System.Drawing.Rectangle(System.Drawing.Point.Empty, graphics.ClipBounds.Size);
                        graphics.SetVectors(
                            Vector3.OrtY * graphics.ClipBounds.Height, Vector3.OrtX, -Vector3.OrtY);
                        ItemRenderer.DrawText(graphics, LabelLocation, text, 0.0f);
                    }
                    // True means non-empty text was handed to the item renderer.
                    drawn = true;
                }
                graphics.Opacity = opacity;
            }
            return drawn;
        }

        private readonly System.IFormatProvider formatProvider;
        /// <summary>
        /// Layers are drawn by default.
        /// </summary>
        private bool visible = true;
        /// <summary>
        /// Stays -1 until a caller picks the data point that DrawLabel formats.
        /// </summary>
        internal int SeriesIndex = -1;

        internal ChartPlotArea Owner;
        private GrapeCity.ActiveReports.Chart.Graphics.Line baseLine;
        private Axis2 horizontalAxis; // mapping X
        private Axis2 verticalAxis; // mapping Y
        /// <summary>
        /// Also acts as a depth factor in Render. NaN marks a layer that SpaceUnpositionedLayers
        /// will give an even share of [0..1].
        /// </summary>
        private float layerPosition;
        private SeriesDescriptorCollection series;
        private SeriesRenderer seriesIndexMap;
        public ChartItemLayout LabelRenderer;
        /// <summary>
        /// StartX and Scale are written by Render from data.offset and data.index on every visible
        /// draw.
        /// </summary>
        internal float StartX;
        internal float Scale;
        internal System.Drawing.PointF LabelLocation;
        internal SeriesDescriptor SeriesData;
        internal IItemRenderer ItemRenderer;
        // Returns string for datapoint tooltip 

        /// <param name="series"> series </param>
        /// <param name="pointIndex"> datapoint index </param>
        /// <param name="format"> string format for datapoint </param>
        public string FormatLabel(SeriesDescriptor series, int pointIndex, string format)
        {
            // A null series is the only input reported as an exception. Any other failure in
            // FormatLabelText, such as a point index out of range or a format string.Format
            // rejects, becomes a resource message that includes the exception text.
            if (series == null)
                throw new ArgumentNullException(ResourceStringTable.GetResourceString(26199));
            try
            {
                return FormatLabelText(series, pointIndex, format);
            }
            catch (Exception anEx)
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    ResourceStringTable.GetResourceString(26225), anEx.Message);
            }
        }

        /// <summary>
        /// Builds the label by turning each named placeholder in the template into a positional
        /// argument for string.Format. The argument array holds the per-entry values at
        /// [0..entryCount), followed by the named values. Those are the point index, the optional
        /// interaction value, value, X, Y, two sum/percent pairs, and one slot per element. That
        /// makes 9 fixed slots at most. For example, 3 entries and 2 elements give 14 slots, with
        /// the point index at slot 3.
        /// </summary>
        private string FormatLabelText(SeriesDescriptor series, int pointIndex, string format)
        {
            // No format means no label, before any series data is read.
            if (format == null || format.Length == 0)
                return string.Empty;

            // Avoid processing when point index bigger or equal than tooltip series elements count,
            // but chart have no any interior annotaions
            if (SeriesIndexMap != null && pointIndex >= series.MinimumGap &&
                series.Entries.Count < SeriesIndexMap.GetSeriesIndex(SeriesIndexes.Count))
                return string.Empty;

            // names[i] holds the placeholder name for arguments[i]. Placeholders are looked up by
            // name, so the optional interaction slot can shift the later indexes without breaking
            // anything.
            var names = new ChartHelpers.StringCollection2();
            int entryCount = series.Entries.Count;
            // The 9 covers the most named values that can be set after the entries: index,
            // interaction, value, X, Y and the two sum/percent pairs. Adding another named value
            // here requires raising this count.
            object[] arguments = new object[entryCount + 9 + (series.Elements == null ? 0 : series.Elements.Length)];
            var usedNames = new ChartHelpers.StringCollection2();
            // The pattern comes from the resource table and its first group captures a placeholder
            // name. The same matches are reused for the replacement pass below.
            MatchCollection matches = new Regex(ResourceStringTable.GetResourceString(26067)).Matches(format);

            // Collects the distinct names in the format, so the costlier sum and percent values
            // are computed only when the format asks for them.
            for (int m = matches.Count; --m >= 0;)
            {
                string usedName = matches[m].Groups[1].Value;
                if (usedNames.IndexOf(usedName) < 0)
                    usedNames.Add(usedName);
            }

            {
                // Named values start right after the per-entry slots. With 3 entries the point
                // index goes to slot 3, the interaction (if any) to slot 4, and the value to slot
                // 5.
                int argIndex = entryCount;
                // valueIndex selects the entry that holds the main value. It feeds the value slot,
                // the Y fallback and both percent pairs.
                int valueIndex = SeriesIndexMap.GetSeriesIndex(SeriesIndexes.Value);
                object value;
                SetArgument(arguments, names, argIndex++, ResourceStringTable.GetResourceString(26100), (double)pointIndex);
                if (series.Interaction != null)
                    SetArgument(arguments, names, argIndex++, ResourceStringTable.GetResourceString(26006), series.Interaction.GetValue(pointIndex));
                // Entries flagged IsDateTime store OLE Automation dates as doubles.
                // DateTime.FromOADate turns them back into dates, so date format specifiers apply
                // to them.
                if (series.Entries[valueIndex].IsDateTime)
                    SetArgument(arguments, names, argIndex++, ResourceStringTable.GetResourceString(26044), System.DateTime.FromOADate(series.Entries[valueIndex][pointIndex]));
                else
                    SetArgument(arguments, names, argIndex++, ResourceStringTable.GetResourceString(26044), series.Entries[valueIndex][pointIndex]);
                // Without a mapped X entry (a negative index), X falls back to the point index, so
                // points read as 0, 1, 2 and so on.
                if (SeriesIndexMap.GetSeriesIndex(SeriesIndexes.XValue) >= 0)
                {
                    double x = series.Entries[SeriesIndexMap.GetSeriesIndex(SeriesIndexes.XValue)][pointIndex];
                    value = series.Entries[SeriesIndexMap.GetSeriesIndex(SeriesIndexes.XValue)].IsDateTime
                        ? (object)System.DateTime.FromOADate(x)
                        : x;
                }

                else
                    value = (double)pointIndex;

                SetArgument(arguments, names, argIndex++, ResourceStringTable.GetResourceString(25946), value);
                // Without a mapped Y entry, Y falls back to the main value from valueIndex.
                if (SeriesIndexMap.GetSeriesIndex(SeriesIndexes.YValue) >= 0)
                {
                    double y = series.Entries[SeriesIndexMap.GetSeriesIndex(SeriesIndexes.YValue)][pointIndex];
                    value = series.Entries[SeriesIndexMap.GetSeriesIndex(SeriesIndexes.YValue)].IsDateTime
                        ? (object)System.DateTime.FromOADate(y)
                        : y;
                }

                else
                {
                    double y = series.Entries[valueIndex][pointIndex];

                    value = series.Entries[valueIndex].IsDateTime
                        ? (object)System.DateTime.FromOADate(y)
                        : y;
                }

                SetArgument(arguments, names, argIndex++, ResourceStringTable.GetResourceString(25957), value);

                // The sum runs across every series of this layer at the same point and skips
                // series too short to have it. Values 2, 3 and 5 give a sum of 10, so this series'
                // 3 is 30 percent. A zero sum yields PositiveInfinity instead of a division.
                if (usedNames.IndexOf(ResourceStringTable.GetResourceString(25880)) >= 0 || usedNames.IndexOf(ResourceStringTable.GetResourceString(25918)) >= 0)
                {
                    value = 0d;
                    foreach (SeriesDescriptor other in Series)
                        if (pointIndex < other.Entries[valueIndex].Length)
                            value = (double)value + other.Entries[valueIndex][pointIndex];
                    SetArgument(arguments, names, argIndex++, ResourceStringTable.GetResourceString(25880), value);
                    SetArgument(arguments, names, argIndex++, ResourceStringTable.GetResourceString(25918),
                        (double)value == 0d ? double.PositiveInfinity : series.Entries[valueIndex][pointIndex] * 100 / (double)value);
                }

                // This pair sums all points of this series alone. Points 1, 4 and 5 give a total
                // of 10, so point 1 is 40 percent. A zero total again yields PositiveInfinity.
                if (usedNames.IndexOf(ResourceStringTable.GetResourceString(25831)) >= 0 || usedNames.IndexOf(ResourceStringTable.GetResourceString(25752)) >= 0)
                {
                    value = series.Entries[valueIndex].Aggregate(AggregateFunc.Sum);
                    SetArgument(arguments, names, argIndex++, ResourceStringTable.GetResourceString(25831), value);
                    SetArgument(arguments, names, argIndex++, ResourceStringTable.GetResourceString(25752),
                        (double)value == 0d ? double.PositiveInfinity : series.Entries[valueIndex][pointIndex] * 100 / (double)value);
                }

                // Adds one slot per element, named with the element's position appended, and
                // converts date-flagged elements the same way as entries.
                if (series.Elements != null)
                    for (int el = 0; el < series.Elements.Length; el++)
                    {
                        double element = series.Elements[el][pointIndex];
                        value = series.Elements[el].HasDateValues ? (object)System.DateTime.FromOADate(element) : element;
                        SetArgument(arguments, names, argIndex++, ResourceStringTable.GetResourceString(25674) + el, value);
                    }

                // Fills slots 0 to entryCount-1, naming each after the value name plus its entry
                // number. They are written last, but their indexes are fixed, so the order does
                // not matter.
                for (int entry = 0; entry < entryCount; entry++)
                    if (series.Entries[entry].IsDateTime)
                        SetArgument(arguments, names, entry, ResourceStringTable.GetResourceString(26044) + entry, System.DateTime.FromOADate(series.Entries[entry][pointIndex]));
                    else
                        SetArgument(arguments, names, entry, ResourceStringTable.GetResourceString(26044) + entry, series.Entries[entry][pointIndex]);

                string text = format;

                // Works from the last match to the first, so the positions of earlier matches
                // still point into text that has not changed. A known name keeps the match's first
                // and last characters and puts the argument index between them. An unknown name is
                // wrapped in two resource strings, and the match's last character is kept.
                for (int m = matches.Count; --m >= 0;)
                {
                    string name = matches[m].Groups[1].Value;
                    int argumentIndex = names.IndexOf(name);
                    text = argumentIndex >= 0 ? (text.Substring(0, matches[m].Index + 1) + argumentIndex.ToString(System.Globalization.CultureInfo.InvariantCulture) + text.Substring(matches[m].Length + matches[m].Index - 1)) : (text.Substring(0, matches[m].Index) + ResourceStringTable.GetResourceString(25721) + name + ResourceStringTable.GetResourceString(25606) + text.Substring(matches[m].Length + matches[m].Index - 1));
                }

                // Slots left unfilled, such as a percent pair the format did not request, stay
                // null, and string.Format renders null arguments as empty text.
                return string.Format(formatProvider, text, arguments);
            }
        }

        /// <summary>
        /// Writes the value and its name at the same index, which keeps the two lists aligned for
        /// the name lookup.
        /// </summary>
        private static void SetArgument(object[] arguments, ChartHelpers.StringCollection2 names, int index, string name, object value)
        {
            arguments[index] = value;
            names[index] = name;
        }

        // Sort layers comparer class
        internal class LayerOrderComparer : IComparer
        {
            /// <summary>
            /// 1 for ascending order, -1 for descending. Compare multiplies the position order by
            /// this value.
            /// </summary>
            private int direction = 1;

            public LayerOrderComparer(bool ascending)
            {
                if (ascending) direction = 1; else direction = -1;
            }

            /// <summary>
            /// A non-layer x sorts first even when y is also not a layer; otherwise a non-layer y
            /// sorts last. Equal positions compare as 0. A NaN position makes Math.Sign throw
            /// ArithmeticException, and SpaceUnpositionedLayers is the step that replaces NaN
            /// positions.
            /// </summary>
            public int Compare(object x, object y)
            {
                LabelLayer first = x as LabelLayer;
                if (first == null)
                    return -1;
                LabelLayer second = y as LabelLayer;
                if (second == null)
                    return 1;
                return direction * System.Math.Sign(first.Position - second.Position);
            }
        }
    }

    // Layer collection
    internal sealed class LayerCollection2 : System.Collections.CollectionBase
    {
        /// <summary>
        /// Given to each layer as it is inserted, so every layer knows its plot area.
        /// </summary>
        private ChartPlotArea owner;

        public LayerCollection2(ChartPlotArea plotArea)
        {
            owner = plotArea;
        }

        public int Add(LabelLayer
            newLayer)
        {
            return List.Add(newLayer);
        }

        public void Remove(LabelLayer layer)
        {
            List.Remove(layer);
        }

        public LabelLayer GetAt(int index)
        {
            return (LabelLayer)List[index];
        }

        public int IndexOf(LabelLayer layer)
        {
            return List.IndexOf(layer);
        }

        /// <summary>
        /// CollectionBase calls this after each insert made through List, so every added layer gets
        /// the owner. Removing a layer does not clear its Owner.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            LabelLayer layer = value as LabelLayer;
            if (layer != null)
                layer.Owner = owner;
        }

        // Spreads the layers that have no position evenly over [0..1]
        public void SpaceUnpositionedLayers()
        {
            // Unpositioned layers are gathered first and then numbered in collection order. Layers
            // that already have a position keep it.
            var unpositioned = new System.Collections.ArrayList();
            foreach (LabelLayer layer in this)
                if (float.IsNaN(layer.Position))
                    unpositioned.Add(layer);
            if (unpositioned.Count == 0)
                return;
            // Each layer takes the middle of an equal share: 4 unpositioned layers get a step of
            // 0.25 and positions 0.125, 0.375, 0.625 and 0.875.
            float step = 1.0f / unpositioned.Count;
            for (int i = 0; i < unpositioned.Count; i++)
                ((LabelLayer)unpositioned[i]).Position = step * (i + .5f);
        }
    }

    // Label style class
    internal class LabelStyle2
    {
        // Returns text style
        public GrapeCity.ActiveReports.Chart.Graphics.TextStyle ToTextStyle()
        {
            // Builds a new TextStyle on every call from the current angle, font and color.
            return new GrapeCity.ActiveReports.Chart.Graphics.TextStyle()
            {
                Angle = angle,
                Font = Font,
                Color = color
            };
        }

        // Rotation in degrees
        public float Angle
        {
            get
            {
                return angle;
            }
            set
            {
                angle = value;
            }
        }

        // Returns label color
        public System.Drawing.Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        private float angle;
        /// <summary>
        /// New styles start at angle 0 in black.
        /// </summary>
        private System.Drawing.Color color = System.Drawing.Color.Black;
        // Font
        public GrapeCity.ActiveReports.Chart.Drawing.Font Font;

        public LabelStyle2()
        {
            // Every new style gets its own generic sans-serif font at size 8.
            Font = new GrapeCity.ActiveReports.Chart.Drawing.Font(DefaultFontNames.GenericSansSerif, 8.0f);
        }
    }

    // Base SW renderer object
    internal abstract class ElementBase
    {
    }

    // Base rendering object
    internal abstract class RenderElementBase : ElementBase, IDataEvents
    {
        /// <summary>
        /// The add and remove accessors update the delegate field without locks. They combine or
        /// remove against a snapshot and retry until no other thread has changed the field in
        /// between.
        /// </summary>
        public event ItemEventHandler BeforeRender
        {
            add
            {
                ItemEventHandler current = beforeRender;
                ItemEventHandler previous;
                ItemEventHandler updated;
                do
                {
                    previous = current;
                    updated = (ItemEventHandler)System.Delegate.Combine(previous, value);
                    // CompareExchange stores the new delegate only if the field still holds
                    // previous. Otherwise it returns the newer value, and the loop tries again
                    // with it.
                    current = System.Threading.Interlocked.CompareExchange(ref beforeRender, updated, previous);
                } while (current != previous);
            }
            remove
            {
                ItemEventHandler current = beforeRender;
                ItemEventHandler previous;
                ItemEventHandler updated;
                do
                {
                    previous = current;
                    updated = (ItemEventHandler)System.Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref beforeRender, updated, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Same lock-free update scheme as BeforeRender, applied to the after-render handlers.
        /// </summary>
        public event ItemEventHandler AfterRender
        {
            add
            {
                ItemEventHandler current = afterRender;
                ItemEventHandler previous;
                ItemEventHandler updated;
                do
                {
                    previous = current;
                    updated = (ItemEventHandler)System.Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref afterRender, updated, previous);
                } while (current != previous);
            }
            remove
            {
                ItemEventHandler current = afterRender;
                ItemEventHandler previous;
                ItemEventHandler updated;
                do
                {
                    previous = current;
                    updated = (ItemEventHandler)System.Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref afterRender, updated, previous);
                } while (current != previous);
            }
        }

        //Returns anti aliasing mode
        public GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode AntiAlias
        {
            get
            {
                return AntiAliasSetting;
            }
            set
            {
                AntiAliasSetting = value;
            }
        }

        // Applies the anti aliasing mode and raises the before render event
        protected void RaiseBeforeRender(GraphicsStateBase graphics)
        {
            GraphicsStateBase target = graphics;
            GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode mode = AntiAliasSetting;
            // The mode is applied before the handlers run, so anything they draw already uses it.
            target.ApplyAntiAliasMode(mode);
            if (beforeRender != null)
                beforeRender(this, graphics);
        }

        protected void RaiseAfterRender(GraphicsStateBase graphics)
        {
            try
            {
                if (afterRender != null)
                    afterRender(this, graphics);
            }
            finally
            {
                // Restores the mode in finally, so the graphics state is reset even when an
                // after-render handler throws.
                graphics.RestoreAntiAliasMode(AntiAliasSetting);
            }
        }

        private ItemEventHandler beforeRender;
        private ItemEventHandler afterRender; // Render checkpoints serve to globally set chart antialiasing modes
        /// <summary>
        /// The same value is applied by RaiseBeforeRender and restored by RaiseAfterRender.
        /// </summary>
        protected GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode AntiAliasSetting;
    }

    // Base interractive rendering object
    internal abstract class InteractiveElementBase : RenderElementBase
    {
        // Mouse event processing object
        public GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler MouseHandler
        {
            get
            {
                return mouseHandler;
            }
            set
            {
                mouseHandler = value;
            }
        }

        private GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler mouseHandler;
    }

    // Base legend object
    internal abstract class PaintableElementBase : InteractiveElementBase
    {
        public abstract void Draw(GraphicsStateBase
            graphics);
        protected abstract void DrawContent(GraphicsStateBase
            graphics);
        protected virtual void Prepare(GraphicsStateBase
            graphics)
        {
        }

        /// <summary>
        /// Fixed order: Prepare, before-render event (which applies anti-aliasing), DrawContent,
        /// then after-render event.
        /// </summary>
        public void Paint(GraphicsStateBase graphics)
        {
            PaintableElementBase element = this;
            GraphicsStateBase target = graphics;
            element.Prepare(target);
            element.RaiseBeforeRender(graphics);
            element.DrawContent(graphics);
            RaiseAfterRender(graphics);
        }

        // Determines legend item client area
        public virtual void SetBounds(GraphicsStateBase graphics, System.Drawing.RectangleF bounds)
        {
            // Only stores the bounds. Subclasses read clientBounds when DrawContent runs.
            clientBounds = bounds;
        }

        public System.Drawing.RectangleF CurrentBounds
        {
            get
            {
                return clientBounds;
            }
        }

        public bool Enabled = true;
        protected System.Drawing.RectangleF clientBounds = new System.Drawing.RectangleF(0, 0, 0, 0);
    }

    // Base legend cell class
    internal abstract class StyledElementBase : PaintableElementBase
    {
        protected StyledElementBase()
        {
            // Every styled element starts with its own LabelStyle2, so LabelStyle is not null
            // unless it is set to null later.
            LabelStyle = new LabelStyle2();
        }

        // Label style
        public LabelStyle2 LabelStyle
        {
            get
            {
                return labelStyle;
            }
            set
            {
                labelStyle = value;
            }
        }

        private LabelStyle2 labelStyle;
    }

    // Legend cell collection class
    internal class StyledElementCollection : System.Collections.CollectionBase
    {
        public int Add(StyledElementBase
            anObject)
        {
            return List.Add(anObject);
        }

        public void Remove(StyledElementBase element)
        {
            List.Remove(element);
        }

        public StyledElementBase GetAt(int index)
        {
            return (StyledElementBase)List[index];
        }

        public int IndexOf(StyledElementBase element)
        {
            return List.IndexOf(element);
        }
    }

    // Legend cell
    internal class RectangleInsetAdjuster : BoundsElement
    {
        private IRegionLayout layout;
        private RectangleInsetAdjuster()
        {
        }

        public RectangleInsetAdjuster(IRegionLayout regionLayout)
        {
            layout = regionLayout;
        }

        // Lays out the region in the client area
        protected override void DrawContent(GraphicsStateBase
            graphics)
        {
            // Lays out the region inside the bounds last passed to SetBounds.
            layout.Layout(clientBounds, graphics);
        }

        /// <summary>
        /// Shrinking moves the corner in by the left and top insets and cuts width and height by
        /// both insets; growing does the reverse. Insets 10, 5, 10, 5 turn a 100 by 50 rectangle at
        /// 0,0 into an 80 by 40 one at 10,5. The insets are created afresh on each call.
        /// </summary>
        public override void AdjustBounds(ref System.Drawing.RectangleF bounds, bool shrink)
        {
            PlotInsets insets = layout.CreateContext();
            int sign = shrink ? 1 : -1;
            bounds.Offset(insets.Left * sign, insets.Top * sign);
            bounds.Width -= (insets.Left + insets.Right) * sign;
            bounds.Height -= (insets.Top + insets.Bottom) * sign;
        }
    }

    // Predefined legend items class
    internal class LegendEntry : System.ICloneable
    {
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        // Returns standard legend markers
        public GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers Markers
        {
            get
            {
                return markers;
            }
            set
            {
                markers = value;
            }
        }

        // Returns line
        public GrapeCity.ActiveReports.Chart.Graphics.Line Line
        {
            get
            {
                return line;
            }
            set
            {
                line = value;
            }
        }

        // Returns label
        public BackdropElement Symbol
        {
            get
            {
                return symbol;
            }
            set
            {
                symbol = value;
            }
        }

        // Returns user marker
        public LineBorderElement Fill
        {
            get
            {
                return fill;
            }
            set
            {
                fill = value;
            }
        }

        // Returns user marker
        public SeriesMarker Style
        {
            get
            {
                return style;
            }
            set
            {
                style = value;
            }
        }

        private string text = string.Empty;
        private GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers markers;
        private GrapeCity.ActiveReports.Chart.Graphics.Line line;
        private BackdropElement symbol;
        private LineBorderElement fill;
        private SeriesMarker style;
        public LegendEntry()
        {
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the line, symbol, fill, style and
        /// markers objects with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    // Predefined legend items collection class
    internal class LegendEntryCollection : System.Collections.CollectionBase
    {
        public int Add(LegendEntry
            anObject)
        {
            return List.Add(anObject);
        }

        public void Remove(LegendEntry entry)
        {
            List.Remove(entry);
        }

        public LegendEntry GetAt(int index)
        {
            return (LegendEntry)List[index];
        }

        public int IndexOf(LegendEntry entry)
        {
            return List.IndexOf(entry);
        }
    }

    // Base collection serie used to held strings of different type (values, labels, tooltips)
    internal class DefaultValueProvider : IValueSource
    {
        /// <summary>
        /// Returns the same resource string for every index and ignores the index.
        /// </summary>
        public object GetValue(int index)
        {
            return ResourceStringTable.GetResourceString(28439);
        }
    }

    // Defines the marker and style used for an index
    internal class StyleSlot
    {
        public StyleSlot()
        {
        }

        public StyleSlot(ElementStyle elementStyle, SeriesMarker marker) : this()
        {
            this.elementStyle = elementStyle;
            seriesMarker = marker;
        }

        // Series marker
        public SeriesMarker Style
        {
            get
            {
                return seriesMarker;
            }
            set
            {
                seriesMarker = value;
            }
        }

        // Element style
        public ElementStyle Marker
        {
            get
            {
                return elementStyle;
            }
            set
            {
                elementStyle = value;
            }
        }

        // Returns if this instance is undefined instance
        public bool IsEmpty
        {
            get
            {
                // StyleMap treats an empty slot as absent and falls back to its default slot.
                return seriesMarker == null && elementStyle == null;
            }
        }

        private SeriesMarker seriesMarker;
        private ElementStyle elementStyle;
    }

    // Table cells layout manager
    internal class StyleMap
    {
        public StyleMap()
        {
            // The setter swaps null for a new empty slot, so defaultSlot is never null and the
            // Style and Marker accessors can use it directly.
            DefaultSlot = null;
        }

        // Slot used as default if no other one is provided for an index
        public StyleSlot DefaultSlot
        {
            set
            {
                defaultSlot = value == null ? new StyleSlot() : value;
            }
            get
            {
                return defaultSlot;
            }
        }

        // Series marker of the default slot
        public SeriesMarker Style
        {
            set
            {
                // Writes into the default slot itself, so a slot object handed to DefaultSlot is
                // changed too.
                defaultSlot.Style = value;
            }
            get
            {
                return defaultSlot.Style;
            }
        }

        // Element style of the default slot
        public ElementStyle Marker
        {
            set
            {
                defaultSlot.Marker = value;
            }
            get
            {
                return defaultSlot.Marker;
            }
        }

        // Returns the slot for the specified index,
        //   or the default slot when no defined slot is provided for it.
        [System.Runtime.CompilerServices.IndexerName("Slot")]
        public StyleSlot this[int i]
        {
            get
            {
                // Uses the resolver's slot only when the resolver returns one that is not empty.
                // With no resolver, a null slot or an empty slot, the default slot is returned.
                StyleSlot found = FindSlot(i);
                StyleSlot slot;
                if (found != null)
                    if (!(slot = found).IsEmpty)
                        return slot;
                return DefaultSlot;
            }
        }

        /// <summary>
        /// Checks only the resolver's slot and never the default slot, so it returns false whenever
        /// there is no resolver.
        /// </summary>
        public bool HasMarker(int index)
        {
            StyleSlot slot = FindSlot(index);
            if (slot != null)
                return slot.Marker != null;
            return false;
        }

        public ISlotProvider Resolver
        {
            get
            {
                return resolver;
            }
            set
            {
                resolver = value;
            }
        }

        public bool HasResolver
        {
            get
            {
                return resolver != null;
            }
        }

        private StyleSlot defaultSlot;

        private StyleSlot FindSlot(int index)
        {
            // Without a resolver, every index falls back to the default slot.
            if (resolver != null)
                return resolver.GetSlot(index);
            return null;
        }

        private ISlotProvider resolver;
    }

    // Table cells layout manager
    internal class DefaultStyleMap : StyleMap
    {
        /// <summary>
        /// Adds nothing to StyleMap; a new instance starts with an empty default slot and no
        /// resolver.
        /// </summary>
        public DefaultStyleMap()
        {
        }
    }
}
