/*
 * Adapts one stored conditional-format record (FormatCondition2) to the font, interior, border and
 * formula interfaces used by the range API. The adapter takes a read-only flag from its owning
 * FormatConditionCollection once, at construction. It passes that flag to the font, interior and
 * border wrappers, which it creates on first access and then reuses. Each setter of a stored
 * setting checks that flag and throws NotSupportedException when the flag is set. Formula text is
 * parsed into Formula2 objects against the owner's worksheet and workbook, and colors pass through
 * the workbook's Pictures table, which converts between Color values and stored color indexes.
 */
using System;
using System.Drawing;
using GrapeCity.SharpCells;


namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using BorderLineStyle = GrapeCity.SharpCells.BorderLineStyle;
    internal class FormatConditionAdapter
    {
        /// <summary>
        /// Taken from the owner's mode once, in the constructor; if the owner's mode changes later,
        /// this adapter and any wrappers it has already created keep the old flag.
        /// </summary>
        private bool _isReadOnly;
        /// <summary>
        /// The wrapped record; its Font, Interior and Borders settings are handed to the wrappers
        /// below, and the formula, type and operator members read and write it.
        /// </summary>
        internal FormatCondition2 condition;
        private FormatConditionCollection _owner;
        private IBorders _borders;
        private IFontFormat _font;
        private IInteriorFormat _interior;

        public FormatConditionAdapter(FormatCondition2 impl, FormatConditionCollection parent)
        {
            condition = impl;
            _owner = parent;
            // Only ReadOnly mode blocks edits; the owner is in that mode when its ranges lie
            // inside a larger condition area. Any other mode leaves the adapter writable.
            _isReadOnly = (_owner.Mode == FormatConditionCollection.AccessMode.ReadOnly);
        }

        public IBorders Borders
        {
            get
            {
                // The wrapper is created on first access and cached, so repeated reads return the
                // same object; Font and Interior follow the same pattern.
                if (_borders == null)
                {
                    _borders = new FormatConditionBorders(condition.Borders, _owner.Worksheet.Workbook, _isReadOnly);
                }
                return _borders;
            }
        }

        public IFontFormat Font
        {
            get
            {
                if (_font == null)
                {
                    _font = new FormatConditionFont(condition.Font, _owner.Worksheet.Workbook, _isReadOnly);
                }
                return _font;
            }
        }

        public IInteriorFormat Interior
        {
            get
            {
                if (_interior == null)
                {
                    _interior = new FormatConditionInterior(condition.Interior, _owner.Worksheet.Workbook, _isReadOnly);
                }
                return _interior;
            }
        }

        public string Formula1
        {
            get
            {
                return condition.Formula1.ToString();
            }
            set
            {
                if (_isReadOnly)
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                }
                // The type is qualified with Records because, inside this class, the bare name
                // Formula2 refers to the property. The text is parsed in A1 style against the
                // owner's worksheet, with 0 for both trailing arguments, as AddCondition also
                // does.
                condition.Formula1 = Records.Formula2.Parse(value, _owner.Worksheet.Workbook, _owner.Worksheet, ReferenceStyle.A1, 0, 0);
            }
        }

        public string Formula2
        {
            get
            {
                return condition.Formula2.ToString();
            }
            set
            {
                if (_isReadOnly)
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                }
                condition.Formula2 = Records.Formula2.Parse(value, _owner.Worksheet.Workbook, _owner.Worksheet, ReferenceStyle.A1, 0, 0);
            }
        }

        public FormatConditionType Type
        {
            get
            {
                return condition.Type;
            }
        }

        public FormatConditionOperator Operator
        {
            get
            {
                return condition.CondOperator;
            }
        }

        /// <summary>
        /// The read-only check runs first, so nothing changes in read-only mode. Type and operator
        /// are written before the formulas, and each formula goes through its setter, so if parsing
        /// formula2 throws, the type, the operator and Formula1 have already changed.
        /// </summary>
        public void Modify(FormatConditionType t, FormatConditionOperator o, string formula1, string formula2)
        {
            if (_isReadOnly)
            {
                throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
            }
            condition.Type = t;
            condition.CondOperator = o;
            Formula1 = formula1;
            Formula2 = formula2;
        }

        /// <summary>
        /// Exposes only the font parts that a conditional format stores: weight, color index,
        /// italic, strikethrough, escapement and underline. Background, FontStyle, OutlineFont,
        /// Shadow, Size, Index and Rebind always throw NotSupportedException, whatever the
        /// read-only flag.
        /// </summary>
        private class FormatConditionFont : IFontFormat
        {
            private FormatCondition2.FontSettings _font;
            private bool _isReadOnly = false;
            private Workbook3 _workbook;

            public FormatConditionFont(FormatCondition2.FontSettings font, Workbook3 workbook, bool readOnly)
            {
                _font = font;
                _isReadOnly = readOnly;
                _workbook = workbook;
            }

            public Background Background
            {
                get
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionFont"));
                }
                set
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionFont"));
                }
            }

            public NullableBool Bold
            {
                get
                {
                    // A weight of 400 reads as not bold and any other weight as bold. The setter
                    // writes 700 for true and 400 for false, so a stored weight of 600 reads as
                    // bold but becomes 700 only if Bold is set again.
                    if (_font.Weight == 400)
                        return false;
                    return true;
                }

                set
                {
                    if (_isReadOnly)
                    {
                        throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                    }
                    if ((bool)value)
                    {
                        _font.Weight = 700;
                        return;
                    }
                    _font.Weight = 400;
                }
            }

            public Color Color
            {
                get
                {
                    // Indexing Pictures with the stored color index gives the Color. The setter
                    // converts the other way through GetColorIndex, so only the index is stored.
                    return _workbook.Pictures[_font.ColorIndex];
                }
                set
                {
                    if (_isReadOnly)
                    {
                        throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                    }
                    _font.ColorIndex = _workbook.Pictures.GetColorIndex(value);
                }
            }

            public int ColorIndex
            {
                get
                {
                    return _font.ColorIndex;
                }
                set
                {
                    if (_isReadOnly)
                    {
                        throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                    }
                    _font.ColorIndex = value;
                }
            }

            public string FontStyle
            {
                get
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionFont"));
                }
                set
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionFont"));
                }
            }

            public NullableBool Italic
            {
                get
                {
                    return _font.Italic;
                }

                set
                {
                    if (_isReadOnly)
                    {
                        throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                    }
                    // The NullableBool is cast to bool before it is stored, so the record keeps a
                    // plain true or false.
                    _font.Italic = (bool)value;
                }
            }

            public NullableBool OutlineFont
            {
                get
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionFont"));
                }
                set
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionFont"));
                }
            }

            public NullableBool Shadow
            {
                get
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionFont"));
                }
                set
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionFont"));
                }
            }

            public double Size
            {
                get
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionFont"));
                }
                set
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionFont"));
                }
            }

            public NullableBool Strikethrough
            {
                get
                {
                    // Strikethrough is kept in the record's Cancellation field.
                    return _font.Cancellation;
                }

                set
                {
                    if (_isReadOnly)
                    {
                        throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                    }
                    _font.Cancellation = (bool)value;
                }
            }

            public NullableBool Subscript
            {
                get
                {
                    // Subscript and Superscript share the single Escapement field, so setting one
                    // to true replaces the other: after Superscript is set to true, Subscript
                    // reads false.
                    return (_font.Escapement == FormatCondition2.FontSettings.CfEscapement.Subscript);
                }
                set
                {
                    if (_isReadOnly)
                    {
                        throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                    }
                    if ((bool)value)
                    {
                        _font.Escapement = FormatCondition2.FontSettings.CfEscapement.Subscript;
                    }
                }
            }

            public NullableBool Superscript
            {
                get
                {
                    return (_font.Escapement == FormatCondition2.FontSettings.CfEscapement.Superscript);
                }
                set
                {
                    if (_isReadOnly)
                    {
                        throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                    }
                    if ((bool)value)
                    {
                        _font.Escapement = FormatCondition2.FontSettings.CfEscapement.Superscript;
                    }
                }
            }

            public UnderlineStyle Underline
            {
                get
                {
                    return _font.Underline;
                }
                set
                {
                    if (_isReadOnly)
                    {
                        throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                    }
                    _font.Underline = value;
                }
            }

            public int Index
            {
                get
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionFont"));
                }
            }

            public void Rebind(int index)
            {
                throw new NotSupportedException(ResourceStrings.GetString("FormatConditionFont"));
            }
        }

        /// <summary>
        /// Applies the font wrapper's pattern to fill settings. Color and PatternColor convert
        /// through Pictures, the index properties read and write raw indexes, and InvertIfNegative
        /// always throws.
        /// </summary>
        private class FormatConditionInterior : IInteriorFormat
        {
            private readonly bool _isReadOnly;
            private readonly FormatCondition2.InteriorSettings _interior;
            private readonly Workbook3 _workbook;

            public FormatConditionInterior(FormatCondition2.InteriorSettings impl, Workbook3 workbook, bool readOnly)
            {
                _workbook = workbook;
                _interior = impl;
                _isReadOnly = readOnly;
            }

            public Color Color
            {
                get
                {
                    return _workbook.Pictures[_interior.ColorIndex];
                }
                set
                {
                    if (_isReadOnly)
                    {
                        throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                    }
                    _interior.ColorIndex = _workbook.Pictures.GetColorIndex(value);
                }
            }

            public int ColorIndex
            {
                get
                {
                    return _interior.ColorIndex;
                }
                set
                {
                    if (_isReadOnly)
                    {
                        throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                    }
                    _interior.ColorIndex = value;
                }
            }

            public NullableBool InvertIfNegative
            {
                get
                {
                    // Throws without a message, unlike the other unsupported members, which pass a
                    // resource string.
                    throw new NotSupportedException();
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            public Pattern Pattern
            {
                get
                {
                    return _interior.Pattern;
                }
                set
                {
                    if (_isReadOnly)
                    {
                        throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                    }
                    _interior.Pattern = value;
                }
            }

            public Color PatternColor
            {
                get
                {
                    return _workbook.Pictures[_interior.PatternColorIndex];
                }
                set
                {
                    if (_isReadOnly)
                    {
                        throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                    }
                    _interior.PatternColorIndex = _workbook.Pictures.GetColorIndex(value);
                }
            }

            public int PatternColorIndex
            {
                get
                {
                    return _interior.PatternColorIndex;
                }
                set
                {
                    if (_isReadOnly)
                    {
                        throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                    }
                    _interior.PatternColorIndex = value;
                }
            }
        }

        /// <summary>
        /// Stores per-side colors and styles in the BorderColors and BorderStyles arrays, indexed
        /// by the integer value of BordersIndex. The whole-border properties write one value to
        /// every slot and, on read, report the value that all slots share.
        /// </summary>
        private class FormatConditionBorders : IBorders
        {
            private readonly bool _isReadOnly;
            private readonly Workbook3 _workbook;
            private readonly FormatCondition2.BorderSettings _impl;

            public FormatConditionBorders(FormatCondition2.BorderSettings impl, Workbook3 workbook, bool readOnly)
            {
                _impl = impl;
                _workbook = workbook;
                _isReadOnly = readOnly;
            }

            public Color Color
            {
                get
                {
                    // Uses the combined ColorIndex, so when the sides have different colors the
                    // lookup passes -1 to Pictures.
                    return _workbook.Pictures[ColorIndex];
                }
                set
                {
                    if (_isReadOnly)
                    {
                        throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                    }
                    // Converts the color once; the ColorIndex setter then writes the index to
                    // every side.
                    ColorIndex = _workbook.Pictures.GetColorIndex(value);
                }
            }

            public int ColorIndex
            {
                get
                {
                    // Returns the color index that every slot shares, or -1 when two slots differ.
                    // The first slot seeds the result. For example, slots 5, 5, 5 give 5, and
                    // slots 5, 5, 8 give -1. An empty array also leaves -1.
                    int result = -1;

                    foreach (int item in _impl.BorderColors)
                    {
                        if (result == -1)
                        {
                            result = item;
                        }
                        if (result != item)
                        {
                            return -1;
                        }
                    }
                    return result;
                }
                set
                {
                    if (_isReadOnly)
                    {
                        throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                    }
                    for (int i = 0; i < _impl.BorderColors.Length; i++)
                    {
                        _impl.BorderColors[i] = value;
                    }
                }
            }

            public BorderLineStyle LineStyle
            {
                get
                {
                    // The first slot is the reference; any other slot with a different style makes
                    // the result Undefined.
                    BorderLineStyle right = _impl.BorderStyles[0];

                    for (int i = 1; i < _impl.BorderStyles.Length; i++)
                    {
                        if (_impl.BorderStyles[i] != right)
                        {
                            return BorderLineStyle.Undefined;
                        }
                    }

                    return right;
                }
                set
                {
                    if (_isReadOnly)
                    {
                        throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                    }
                    // Writes only the first eight slots, so BorderStyles must hold at least eight
                    // entries or this loop throws IndexOutOfRangeException.
                    for (int i = 0; i < 8; i++)
                    {
                        _impl.BorderStyles[i] = value;
                    }
                }
            }

            /// <summary>
            /// Weights are not stored: reads always return Undefined and writes are ignored.
            /// </summary>
            public BorderWeight Weight
            {
                get
                {
                    return BorderWeight.Undefined;
                }
                set
                {
                }
            }

            public Color GetColor(BordersIndex index)
            {
                // Reads the side's index and converts it to a Color through Pictures.
                return _workbook.Pictures[GetColorIndex(index)];
            }

            public void SetColor(BordersIndex index, Color color)
            {
                if (_isReadOnly)
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                }
                SetColorIndex(index, _workbook.Pictures.GetColorIndex(color));
            }

            public int GetColorIndex(BordersIndex index)
            {
                // The enum value is used as the array position, so a value outside the array
                // throws IndexOutOfRangeException.
                return _impl.BorderColors[(int)index];
            }

            public void SetColorIndex(BordersIndex index, int colorIndex)
            {
                if (_isReadOnly)
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                }
                _impl.BorderColors[(int)index] = colorIndex;
            }

            public BorderLineStyle GetLineStyle(BordersIndex index)
            {
                return _impl.BorderStyles[(int)index];
            }

            public void SetLineStyle(BordersIndex index, BorderLineStyle lineStyle)
            {
                if (_isReadOnly)
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                }
                _impl.BorderStyles[(int)index] = lineStyle;
            }

            public BorderWeight GetWeight(BordersIndex index)
            {
                return BorderWeight.Undefined;
            }

            /// <summary>
            /// Nothing is stored; the only effect is the exception in read-only mode.
            /// </summary>
            public void SetWeight(BordersIndex index, BorderWeight borderWeight)
            {
                if (_isReadOnly)
                {
                    throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
                }
            }
        }
    }
}
