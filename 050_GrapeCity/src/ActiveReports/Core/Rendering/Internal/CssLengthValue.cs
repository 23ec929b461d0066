/*
 * Turns a parsed CSS numeric or keyword value into a concrete number and unit for one property of
 * one element. The constructor resolves keywords such as font sizes, border widths and font
 * weights to pixels or plain numbers, reading the parent's computed style for relative keywords,
 * and turns vertical-align into a negated offset. GetFloatValue then converts the stored number to
 * a requested unit by way of pixels. GetCssPixels normalizes the stored unit at 96 pixels per
 * inch, and GetRelativeSize supplies the font size that em and ex scale against, using the element
 * and property name kept by the constructor.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class CssLengthValue : CssPrimitiveBase
    {
        #region Constants
        /// <summary>
        /// Pixel size used for 'medium', for every rem, and whenever no element is available to
        /// give a font size.
        /// </summary>
        internal const int DefaultFontSize = 14;
        #endregion

        #region Private Fields

        private string _propertyName;
        /// <summary>
        /// The element this value belongs to. Relative keywords, vertical-align and em or ex
        /// conversions all dereference it, so it must not be null on those paths.
        /// </summary>
        private XmlElement _styleElement;

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// The base receives the original CSS text, and the matching branch below then sets the
        /// number and primitive type. An identifier for a property not listed here sets neither.
        /// </summary>
        public CssLengthValue(CssNumericValue cssValue, string propertyName, XmlElement element)
            : base(cssValue.CssText)
        {
            _styleElement = element;

            if (cssValue.PrimitiveType == CssPrimitiveType.Ident)
            {
                if (propertyName == "font-size")
                {
                    float val;
                    // Absolute size keywords map to fixed pixel sizes, with 'medium' equal to
                    // DefaultFontSize. Unknown identifiers get 14.
                    switch (cssValue.GetStringValue())
                    {
                        case "xx-small":
                            val = 6f;
                            break;
                        case "x-small":
                            val = 7.5f;
                            break;
                        case "small":
                            val = 8.88f;
                            break;
                        case "medium":
                            val = DefaultFontSize;
                            break;
                        case "large":
                            val = 16f;
                            break;
                        case "x-large":
                            val = 18f;
                            break;
                        case "xx-large":
                            val = 20f;
                            break;
                        // Relative keywords scale the parent's computed font size by 1.2 and round
                        // to whole pixels. With a 14px parent, 'larger' gives 14 * 1.2 = 16.8,
                        // rounded to 17, and 'smaller' gives 14 / 1.2 ≈ 11.67, rounded to 12.
                        case "smaller":
                        case "larger":
                            float currentFontSize;
                            // With no parent element, or a parent font-size that is not numeric,
                            // the base size is 14px.
                            if (ParentStyleElement != null)
                            {
                                CssNumericValue parentSizeValue = (MyDefaultView.GetComputedStyle(ParentStyleElement, PseudoSelectors.None)).GetPropertyCssValue("font-size") as CssNumericValue;
                                if (parentSizeValue == null)
                                {
                                    currentFontSize = 14f;
                                }
                                else
                                {
                                    currentFontSize = (float)parentSizeValue.GetFloatValue(CssPrimitiveType.Px);
                                }
                            }
                            else
                            {
                                currentFontSize = DefaultFontSize;
                            }

                            if (cssValue.GetStringValue() == "smaller")
                            {
                                val = currentFontSize / 1.2f;
                            }
                            else
                            {
                                val = currentFontSize * 1.2f;
                            }

                            // Math.Round with one argument rounds halves to even, so 12.5 becomes
                            // 12.
                            val = (float)System.Math.Round(Convert.ToDouble(val));

                            break;
                        default:
                            val = 14f;
                            break;
                    }

                    SetNumericValue(val);
                    SetPrimitiveType(CssPrimitiveType.Px);
                }
                else if (propertyName == "border-top-width" || propertyName == "border-bottom-width" || propertyName == "border-right-width" || propertyName == "border-left-width")
                {
                    float val;
                    // Border keywords become pixel widths: thin 2, medium 4, thick 6. Any other
                    // identifier gets the medium width.
                    switch (cssValue.GetStringValue())
                    {
                        case "thin":
                            val = 2;
                            break;
                        case "medium":
                            val = 4;
                            break;
                        case "thick":
                            val = 6;
                            break;
                        default:
                            val = 4;
                            break;
                    }

                    SetNumericValue(val);
                    SetPrimitiveType(CssPrimitiveType.Px);
                }
                else if (propertyName == "font-weight")
                {
                    float weight;

                    switch (cssValue.GetStringValue())
                    {
                        // Steps 100 from the parent's computed weight, which is 400 with no parent
                        // or a non-numeric value. 'bolder' is raised to at least 700, and
                        // 'lighter' drops to 600 when the step still leaves 700 or more. For
                        // example, parent 400 gives bolder 500, raised to 700, and lighter 300.
                        // Parent 900 gives lighter 800, which becomes 600.
                        case "bolder":
                        case "lighter":
                            float currentWeight;
                            if (ParentStyleElement != null)
                            {
                                CssNumericValue parentWeightValue = (MyDefaultView.GetComputedStyle(ParentStyleElement, PseudoSelectors.None)).GetPropertyCssValue("font-weight") as CssNumericValue;
                                if (parentWeightValue == null)
                                {
                                    currentWeight = 400;
                                }
                                else
                                {
                                    currentWeight = (float)parentWeightValue.GetFloatValue(CssPrimitiveType.Number);
                                }
                            }
                            else
                            {
                                currentWeight = 400;
                            }

                            if (cssValue.GetStringValue() == "lighter")
                            {
                                weight = currentWeight - 100;
                                if (weight >= 700)
                                    weight = 600;
                            }
                            else
                            {
                                weight = currentWeight + 100;
                                if (weight < 700)
                                    weight = 700;
                            }
                            break;
                        case "bold":
                            weight = 700;
                            break;
                        case "normal":
                            weight = 400;
                            break;
                        default:
                            weight = 400;
                            break;
                    }

                    // Clamps to 100..900. 'lighter' from a parent of 100 yields 0 and ends at 100.
                    // 'bolder' from 900 yields 1000 and ends at 900.
                    if (weight < 100)
                    {
                        weight = 100;
                    }
                    else if (weight > 900)
                    {
                        weight = 900;
                    }

                    SetNumericValue(weight);
                    SetPrimitiveType(CssPrimitiveType.Number);
                }
                else if (propertyName == "letter-spacing" || propertyName == "word-spacing")
                {
                    // Any spacing keyword, such as normal, becomes zero.
                    SetNumericValue(0.0);
                    SetPrimitiveType(CssPrimitiveType.Number);
                }
            }
            else if (propertyName == "vertical-align")
            {
                // A percentage is taken as that share of this line-height figure. For example, 50%
                // with a figure of 1.5 gives an offset of -0.75.
                double lineHeight = LineBox.DetermineLineHeight(MyDefaultView.GetComputedStyle(element, PseudoSelectors.None), element, PseudoSelectors.None) / 20f;
                double offset = 0.0;

                if (cssValue.PrimitiveType == CssPrimitiveType.Percentage)
                {
                    offset = -(cssValue.GetFloatValue(cssValue.PrimitiveType) * lineHeight / 100.0);
                }
                else
                {
                    // Other lengths are converted to pixels and negated. The result is stored as a
                    // unitless Number, which GetCssPixels returns unchanged.
                    offset = -cssValue.GetFloatValue(CssPrimitiveType.Px);
                }

                SetNumericValue(offset);
                SetPrimitiveType(CssPrimitiveType.Number);
            }
            else
            {
                SetNumericValue(cssValue.GetFloatValue(cssValue.PrimitiveType));
                SetPrimitiveType(cssValue.PrimitiveType);
            }

            _propertyName = propertyName;
        }

        #endregion

        private XmlElement ParentStyleElement
        {
            get
            {
                return _styleElement.ParentNode as XmlElement;
            }
        }

        /// <summary>
        /// Null when the owner document is not an HtmlDocument. Every computed-style lookup here
        /// calls through it.
        /// </summary>
        private HtmlDocument MyDefaultView
        {
            get { return _styleElement.OwnerDocument as HtmlDocument; }
        }

        /// <summary>
        /// For font-size itself, em and ex refer to the parent's font size, because the element's
        /// own size is the one being computed. Other properties use the element's own computed
        /// size. With no such element the result is DefaultFontSize.
        /// </summary>
        private double GetRelativeSize()
        {
            XmlElement styleElement;

            if ((_propertyName != null) && _propertyName.Equals("font-size"))
            {
                styleElement = ParentStyleElement;
            }
            else
            {
                styleElement = _styleElement;
            }

            if (styleElement == null)
            {
                return DefaultFontSize;
            }

            return LineBox.ElementFontSize(MyDefaultView.GetComputedStyle(styleElement, PseudoSelectors.None), styleElement, PseudoSelectors.None);
        }

        /// <summary>
        /// Normalizes to CSS pixels at 96 per inch: 12pt is 12 / 72 * 96 = 16px, and 2em with a
        /// 14px relative size is 28px. An ex is half an em, and rem ignores the root element and
        /// uses DefaultFontSize. Px, Number and unlisted units return the stored number as is. Zero
        /// returns at once, with no style lookup.
        /// </summary>
        private double GetCssPixels()
        {
            if (_floatValue == 0.0)
            {
                return 0.0;
            }

            switch (PrimitiveType)
            {
                case CssPrimitiveType.In:
                    return _floatValue * (double)96.0F;
                case CssPrimitiveType.Cm:
                    return _floatValue / (double)CmPerIn * (double)96.0F;
                case CssPrimitiveType.Mm:
                    return _floatValue / (double)10.0F / (double)CmPerIn * (double)96.0F;
                case CssPrimitiveType.Pt:
                    return _floatValue / (double)72.0F * (double)96.0F;
                case CssPrimitiveType.Pc:
                    return _floatValue / (double)6.0F * (double)96.0F;
                case CssPrimitiveType.Ems:
                    return _floatValue * GetRelativeSize();
                case CssPrimitiveType.Rems:
                    return _floatValue * DefaultFontSize;
                case CssPrimitiveType.Exs:
                    return _floatValue * GetRelativeSize() * 0.5;
                default:
                    return _floatValue;
            }
        }

        private double GetCssInches()
        {
            return GetCssPixels() / 96.0;
        }

        #region Public Methods
        public string PropertyName
        {
            get { return _propertyName; }
        }

        /// <summary>
        /// Converts the stored value to pixels, then to the requested unit; for example, 16px asked
        /// for in points is 16 / 96 * 72 = 12. Zero gives zero in any unit. A percentage can be
        /// read back only as a percentage; any other request throws, because no reference length is
        /// known here.
        /// </summary>
        public override double GetFloatValue(CssPrimitiveType unitType)
        {
            if (_floatValue == 0.0)
            {
                return 0.0;
            }
            if (PrimitiveType == CssPrimitiveType.Percentage)
            {
                if (unitType == CssPrimitiveType.Percentage)
                {
                    return _floatValue;
                }
                throw new NotImplementedException("Can't get absolute values from percentages");
            }

            double val;

            switch (unitType)
            {
                case CssPrimitiveType.Cm:
                    val = GetCssInches() * CmPerIn;
                    break;
                case CssPrimitiveType.Mm:
                    val = GetCssInches() * CmPerIn * (double)10.0F;
                    break;
                case CssPrimitiveType.In:
                    val = GetCssInches();
                    break;
                case CssPrimitiveType.Pc:
                    val = GetCssInches() * (double)6.0F;
                    break;
                case CssPrimitiveType.Pt:
                    val = GetCssInches() * (double)72.0F;
                    break;
                case CssPrimitiveType.Ems:
                    val = GetCssPixels() / GetRelativeSize();
                    break;
                case CssPrimitiveType.Rems:
                    val = GetCssPixels() / DefaultFontSize;
                    break;
                case CssPrimitiveType.Exs:
                    val = GetCssPixels() / (GetRelativeSize() * 0.5);
                    break;
                default:
                    val = GetCssPixels();
                    break;
            }

            return val;	
        }
        #endregion
    }
}
