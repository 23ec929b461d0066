/*
 * Small chart utilities: a range test whose bounds may come in either order, a null-checked
 * ForEach extension, polar-to-offset conversion, a flag/value pair, a string list that tolerates
 * bad indexes, a culture-aware formatter that can render numbers as dates, and a disposable scope
 * that draws a mouse handler. The formatter plugs into string.Format through GetFormat, which
 * returns the formatter itself, so every placeholder reaches Format. MouseHandlerScope is meant
 * for a using block: its constructor calls EndDrawing on the graphics state, and Dispose then
 * draws the handler, so whatever is drawn inside the block falls between the two calls.
 */
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Graphics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal static class ChartHelpers
    {
        /// <summary>
        /// min以上，max未満でtrue。
        /// </summary>
        public static bool IsBetween(double value, double min, double max)
        {
            // The bounds may be given in either order. The lower bound is inclusive and the upper
            // one exclusive, so IsBetween(5, 10, 0) is true while IsBetween(10, 0, 10) is false.
            return (Math.Min(min, max) <= value) && (value < Math.Max(min, max));
        }

        public static void ForEach<T>(this System.Collections.Generic.IEnumerable<T> items, Action<T> action)
        {
            // Only the action is checked. The items are enumerated as given, and the action is
            // called once per item in enumeration order.
            if (action == null)
            {
                throw new ArgumentNullException(ResourceStringTable.GetResourceString(32209));
            }

            foreach (T item in items)
            {
                action(item);
            }
        }

        public static SizeF PolarToSize(double radius, double angle)
        {
            // Math.Cos and Math.Sin take radians, so the angle must be in radians. Radius 2 at
            // angle π/2 gives roughly (0, 2).
            return new SizeF((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
        }

        internal struct FlaggedValue
        {
            public bool Flag;
            public double Value;

            public FlaggedValue(bool flag, double value)
            {
                Flag = flag;
                Value = value;
            }
        }

        /// <summary>
        /// A string-only list built on CollectionBase whose indexer never throws on a read and
        /// grows itself on a write.
        /// </summary>
        internal sealed class StringCollection2 : CollectionBase
        {
            public StringCollection2()
            {
            }

            public StringCollection2(string[] values)
            {
                AddRange(values);
            }

            public int Add(string value)
            {
                return List.Add(value);
            }

            public void AddRange(string[] values)
            {
                // AddRange replaces rather than appends: existing entries are cleared first, and
                // null entries are stored as empty strings. The array constructor relies on this.
                Clear();

                for (int i = 0; i < values.Length; i++)
                {
                    string value = values[i];
                    List.Add((value == null) ? string.Empty : value);
                }
            }

            public string this[int index]
            {
                get
                {
                    // Reading a negative or too-large index yields an empty string instead of an
                    // exception.
                    if (index < 0 || index >= List.Count)
                    {
                        return string.Empty;
                    }

                    return (string)List[index];
                }
                set
                {
                    // Writing past the end pads with a resource string until the index exists.
                    // With two entries, setting index 4 appends three padding entries (indexes 2
                    // to 4) and then overwrites index 4.
                    while (List.Count <= index)
                    {
                        List.Add(ResourceStringTable.GetResourceString(2614));
                    }

                    List[index] = value;
                }
            }

            public int IndexOf(string value)
            {
                return List.IndexOf(value);
            }
        }

        internal sealed class ChartFormatProvider : IFormatProvider, ICustomFormatter
        {
            private readonly SharpGraphPropertyHolder propertyHolder;

            public ChartFormatProvider(SharpGraphPropertyHolder propertyHolder)
            {
                this.propertyHolder = propertyHolder;
            }

            /// <summary>
            /// Uses the property holder's culture when one was supplied, otherwise the thread's
            /// current culture.
            /// </summary>
            private CultureInfo Culture
            {
                get
                {
                    if (propertyHolder != null)
                    {
                        return propertyHolder.Culture;
                    }
                    else
                    {
                        return CultureInfo.CurrentCulture;
                    }
                }
            }

            public object GetFormat(Type formatType)
            {
                // formatごとにFormatメソッドが呼ばれるため、
                // CustomFormatterを返してあげるようにしておく。
                // http://msdn.microsoft.com/ja-jp/library/system.iformatprovider.getformat
                if (formatType == typeof(ICustomFormatter))
                {
                    return this;
                }

                return null;
            }

            public string Format(string format, object arg, IFormatProvider formatProvider)
            {
                // With no format string, arg goes through string.Format using a composite format
                // from the resource table and the chosen culture.
                if (format == null)
                {
                    return string.Format(Culture, ResourceStringTable.GetResourceString(32074), arg);
                }

                DateTime date;

                // A leading resource-table prefix marks a date format. One character is removed
                // per prefix found, at most two, before the rest is used as the DateTime format.
                if (format.StartsWith(ResourceStringTable.GetResourceString(32106)))
                {
                    format = format.Substring(1);

                    if (format.StartsWith(ResourceStringTable.GetResourceString(32106)))
                    {
                        format = format.Substring(1);
                    }

                    if (arg == null)
                    {
                        return string.Empty;
                    }

                    double number;
                    // Numeric text is read as an OLE Automation date, where the whole part counts
                    // days and the fraction is the time of day, so .5 is noon. Text that is not
                    // numeric is tried as a date in the chosen culture, and otherwise returned
                    // unchanged.
                    if (double.TryParse(arg.ToString(), out number))
                    {
                        date = DateTime.FromOADate(number);
                        return date.ToString(format, Culture);
                    }

                    if (DateTime.TryParse(arg.ToString(), Culture, DateTimeStyles.None, out date))
                    {
                        return date.ToString(format, Culture);
                    }

                    return arg.ToString();
                }

                // Without the prefix, IFormattable values such as numbers and DateTime use their
                // own formatting with the chosen culture. Other non-null values are tried as date
                // text before falling back to ToString, and null gives an empty string.
                IFormattable formattable = arg as IFormattable;
                if (formattable != null)
                {
                    return formattable.ToString(format, Culture);
                }

                if (arg != null)
                {
                    if (DateTime.TryParse(arg.ToString(), Culture, DateTimeStyles.None, out date))
                    {
                        return date.ToString(format, Culture);
                    }

                    return arg.ToString();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// The scope does nothing, neither at construction nor at Dispose, when either the handler
        /// or the graphics state is null.
        /// </summary>
        internal sealed class MouseHandlerScope : IDisposable
        {
            private IMouseHandler mouseHandler;
            private GraphicsStateBase graphics;
            private DrawParams drawParams;
            private int itemIndex;
            private bool hasItemIndex;

            public MouseHandlerScope(IMouseHandler mouseHandler, GraphicsStateBase graphics)
            {
                this.mouseHandler = mouseHandler;
                this.graphics = graphics;

                if (this.mouseHandler != null && this.graphics != null)
                {
                    graphics.EndDrawing();
                }
            }

            public MouseHandlerScope(IMouseHandler mouseHandler, GraphicsStateBase graphics, int itemIndex)
              : this(mouseHandler, graphics)
            {
                this.itemIndex = itemIndex;
                hasItemIndex = true;
            }

            public MouseHandlerScope(IMouseHandler mouseHandler, GraphicsStateBase graphics, DrawParams drawParams)
                : this(mouseHandler, graphics)
            {
                this.drawParams = drawParams;
            }

            /// <summary>
            /// The element overloads pass the element's MouseHandler, so a null element yields an
            /// inactive scope.
            /// </summary>
            public MouseHandlerScope(InteractiveElementBase element, GraphicsStateBase graphics)
                : this(element != null ? element.MouseHandler : null, graphics)
            {
            }

            public MouseHandlerScope(InteractiveElementBase element, GraphicsStateBase graphics, DrawParams drawParams)
              : this(element, graphics)
            {
                this.drawParams = drawParams;
            }

            public MouseHandlerScope(InteractiveElementBase element, GraphicsStateBase graphics, int itemIndex)
              : this(element, graphics)
            {
                this.itemIndex = itemIndex;
                hasItemIndex = true;
            }

            public void Dispose()
            {
                if (mouseHandler == null || graphics == null)
                {
                    return;
                }

                // drawParams is checked first, then the item index, and with neither the plain
                // DrawMouseHandler overload is used.
                if (drawParams != null)
                {
                    graphics.DrawMouseHandler(mouseHandler, drawParams);
                }
                else if (hasItemIndex)
                {
                    graphics.DrawHandlerItem(mouseHandler, itemIndex);
                }
                else
                {
                    graphics.DrawMouseHandler(mouseHandler);
                }
            }
        }
    }
}
