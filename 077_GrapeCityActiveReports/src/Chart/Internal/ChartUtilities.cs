using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    ///     Extra helper methods for library code
    /// </summary>
    internal static partial class ChartUtilities
    {
        /// <summary>
        /// Half-open range: min is included and max is excluded, whichever bound is smaller. With
        /// bounds 10 and 0, a value of 0 returns true and 10 returns false.
        /// </summary>
        public static bool IsValueBetween(double value, double min, double max)
        {
            return Math.Min(min, max) <= value && value < Math.Max(min, max);
        }

        /// <summary>
        ///     Extension method for IEnumerable that performs specified action on each element
        /// </summary>
        /// <typeparam name="T">The type of enumerable data</typeparam>
        /// <param name="source">The enumerable data source</param>
        /// <param name="action">An action to perform on each element</param>
        /// <exception cref="ArgumentNullException">Thrown when action is null</exception>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // Only the action is checked here. A null source throws when the foreach starts.
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            foreach (T element in source)
                action(element);
        }

        /// <summary>
        ///     Converts polar coordinates to decart coordinates
        /// </summary>
        /// <param name="r">Radius</param>
        /// <param name="a">Angle</param>
        /// <returns></returns>
        public static SizeF PolarToDec(double r, double a)
        {
            // The angle is in radians and measured from the positive x axis. For example, r = 2
            // and a = π/2 gives roughly (0, 2). The doubles are narrowed to float.
            return new SizeF((float) (Math.Cos(a)*r), (float) (Math.Sin(a)*r));
        }

        /// <summary>
        /// The value paired with a flag telling whether it was derived.
        /// </summary>
        internal struct DerivedValue
        {
            public bool IsDerived;
            public double Value;

            public DerivedValue(bool isDerived, double val)
            {
                IsDerived = isDerived;
                Value = val;
            }
        }

        /// <summary>
        /// Holds a list of item labels
        /// </summary>
        internal sealed class StringList : System.Collections.CollectionBase
        {
            /// <summary>
            /// Default constructor
            /// </summary>
            public StringList()
            {
            }

            /// <summary>
            /// Constructs a StringList object from an array
            /// </summary>
            /// <param name="initialValues">The array</param>
            public StringList(string[] initialValues)
            {
                CopyFrom(initialValues);
            }

            /// <summary>
            /// Adds one more item
            /// </summary>
            /// <param name="value">The new item</param>
            public int Add(string value)
            {
                return List.Add(value);
            }

            /// <summary>
            /// Clears the collection and copies all items from an array
            /// </summary>
            /// <param name="initialValues">The array</param>
            public void CopyFrom(string[] initialValues)
            {
                // CopyFrom replaces the contents; it never appends.
                Clear();
                // Null entries are stored as empty strings, so reads through the indexer never
                // return null for copied items. CopyFrom throws if the array itself is null.
                foreach (var value in initialValues)
                    List.Add(value ?? string.Empty);
            }

            /// <summary>
            /// Gets or sets an item (by its index)
            /// </summary>
            /// <param name="index">The item index</param>
            /// <returns></returns>
            public string this[int index]
            {
                get
                {
                    // An out-of-range read returns an empty string instead of throwing, so callers
                    // can ask for labels past the end.
                    if (index < 0 || index >= List.Count)
                        return string.Empty;
                    return (string) List[index];
                }
                set
                {
                    // Writing past the end pads the gaps with empty strings. Setting index 3 on an
                    // empty list gives three blanks and then the value.
                    while (List.Count <= index)
                        List.Add(string.Empty);
                    List[index] = value;
                }
            }

            /// <summary>
            /// Finds an item (by its value) and returns its index
            /// </summary>
            /// <param name="val">The item value</param>
            /// <returns></returns>
            public int IndexOf(string val)
            {
                return List.IndexOf(val);
            }
        }

        /// <summary>
        /// Custom formats string arguments
        /// </summary>
        internal sealed class PropertyFormatProvider : IFormatProvider, ICustomFormatter
        {
            private readonly SharpGraphPropertyHolder propertyHolder;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="caller">The property holder supplying the culture</param>
            public PropertyFormatProvider(SharpGraphPropertyHolder caller)
            {
                propertyHolder = caller;
            }

            /// <summary>
            /// A null property holder falls back to the thread's current culture, so formatting
            /// never needs a holder.
            /// </summary>
            private System.Globalization.CultureInfo Culture
            {
                get
                {
                    if (propertyHolder != null)
                        return propertyHolder.Culture;
                    return System.Globalization.CultureInfo.CurrentCulture;
                }
            }
            /// <summary>
            /// Returns this formatter if service refers to ICustomFormatter, otherwise null
            /// </summary>
            /// <param name="service">The service, properly a type that refers to ICustomFormatter</param>
            /// <returns></returns>
            public object GetFormat(System.Type service)
            {
                if (service == typeof(ICustomFormatter))
                    return this;
                return null;
            }

            /// <summary>
            /// Converts an object into its string representation
            /// </summary>
            /// <param name="format">Format specifier: if it starts with '!' treated as a date format, else cast to IFormattable and convert</param>
            /// <param name="arg">Data to convert</param>
            /// <param name="provider"></param>
            /// <returns>String representation of the arg got formatted in a culture-sensitive way</returns>
            public string Format(string format, object arg, IFormatProvider provider)
            {
                // With a null format, the value goes through composite formatting in the chart
                // culture. Null arg gives an empty string here as in the other branches.
                if (format == null)
                    return string.Format(Culture, "{0}", arg);
                // A format without a leading '!' is a number or general format. IFormattable
                // values use it directly. Other values are tried as dates in the chart culture,
                // and their plain text is the fallback.
                if (!format.StartsWith("!"))
                {
                    if (arg is IFormattable)
                        return ((IFormattable) arg).ToString(format, Culture);
                    if (arg != null)
                    {
                        if (DateTime.TryParse(arg.ToString(), Culture, System.Globalization.DateTimeStyles.None, out DateTime result))
                            return result.ToString(format, Culture);
                        else
                            return arg.ToString();
                    }
                    return string.Empty;
                }
                // A leading '!' marks a date format. The marker is stripped before use, and a
                // second '!' is also stripped, so "!!d" and "!d" both format with "d".
                format = format.Substring(1);
                if (format.StartsWith("!")) //Elim first ! if there are two
                    format = format.Substring(1);
                if (arg != null)
                {
                    // A value that reads as a double is taken as an OLE Automation date. For
                    // example, 2.5 is noon on 1 January 1900. This parse uses the current thread
                    // culture, not the chart culture.
                    if (double.TryParse(arg.ToString(), out double d))
                    {
                        DateTime dt = DateTime.FromOADate(d);
                        return dt.ToString(format, Culture);
                    }
                    // Text that is not numeric is parsed as a date in the chart culture. When that
                    // fails too, the raw text is returned unformatted.
                    if (DateTime.TryParse(arg.ToString(), Culture, System.Globalization.DateTimeStyles.None, out DateTime result))
                        return result.ToString(format, Culture);
                    else
                        return arg.ToString();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// IDisposable helper class for invoking and allowing a child chart item - data label or title cell - to perform drawing
        /// This class exists explicitly for the purpose of abstracting some calls from user classes
        /// </summary>
        internal sealed class MouseHandlerScope : IDisposable
        {
            GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler mouseHandler;
            ProjectionRenderer renderer;
            GrapeCity.ActiveReports.Chart.Graphics.DrawParams drawParams;
            int itemIndex;
            bool hasItemIndex;

            public MouseHandlerScope(GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler handler, ProjectionRenderer device)
            {
                mouseHandler = handler;
                renderer = device;
                // Rendering is ended only when both a handler and a renderer exist. Dispose
                // registers under the same condition, so the two stay paired.
                if(mouseHandler != null)
                    if (renderer != null)
                        device.EndRender();
            }
            public MouseHandlerScope(GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler handler, ProjectionRenderer device, int itemIndex) : this(handler, device)
            {
                this.itemIndex = itemIndex;
                hasItemIndex = true;
            }
            public MouseHandlerScope(GrapeCity.ActiveReports.Chart.Graphics.IMouseHandler handler, ProjectionRenderer device, GrapeCity.ActiveReports.Chart.Graphics.DrawParams drawParams) : this(handler, device)
            {
                this.drawParams = drawParams;
            }

            /// <summary>
            /// A null element passes a null handler, so the scope neither ends rendering nor
            /// registers anything.
            /// </summary>
            public MouseHandlerScope(InteractiveElement drawnObject, ProjectionRenderer device) : this(drawnObject?.ControlMouseHandler, device)
            {

            }
            public MouseHandlerScope(InteractiveElement drawnObject, ProjectionRenderer device, GrapeCity.ActiveReports.Chart.Graphics.DrawParams drawParams) : this(drawnObject, device)
            {
                this.drawParams = drawParams;
            }
            public MouseHandlerScope(InteractiveElement drawnObject, ProjectionRenderer device, int itemIndex) : this(drawnObject, device)
            {
                this.itemIndex = itemIndex;
                hasItemIndex = true;
            }

            /// <summary>
            /// The disposing
            /// </summary>
            public void Dispose()
            {
                // Registration happens when the scope ends, after the child item has drawn. When
                // several options are set, draw parameters win over an item index, and the plain
                // handler is the last resort.
                if (mouseHandler != null && renderer != null)
                {
                    if (drawParams != null)
                        renderer.RegisterMouseHandler(mouseHandler, drawParams);
                    else if (hasItemIndex)
                        renderer.RegisterMouseArea(mouseHandler, itemIndex);
                    else
                        renderer.RegisterMouseHandler(mouseHandler);
                }
            }
        }
    }
}
