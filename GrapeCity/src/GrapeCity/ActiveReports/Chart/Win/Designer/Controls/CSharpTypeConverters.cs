/*
 * Provides a wizard step button control that paints a vertical gradient background, an optional
 * image on the left, up to two lines of text and its borders, together with a title type whose
 * changes repaint the owning control. Each StepTitle holds text, color and font. WizardStepButton
 * links its title and subtitle back to itself through SetParent, so changing any title property
 * invalidates the button. OnPaint chooses colors from the selection and hover state or from user
 * colors, then draws the image, which sets the left offset for the text, then the titles, then the
 * borders. StepTitle's nested converter lets the designer serialize a title as a call to its
 * three-argument constructor.
 */
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Dpi;
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
    /// <summary>
    /// Represents one text line of a step button: its text, color and font, plus an optional
    /// control to repaint when any of them changes. The type converter makes it expandable in a
    /// property grid.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(StepTitle.Converter))]
    internal class StepTitle
    {
        private string text;
        private Color color;
        private Font font;

        /// <summary>
        /// Stays null until SetParent is called, so changes made before then, including those from
        /// the constructors, trigger no repaint.
        /// </summary>
        private Control parent = null;

        internal void SetParent(Control parent_)
        {
            this.parent = parent_;
        }

        /// <summary>
        /// Invalidates the linked control, if there is one, so the next paint picks up the new
        /// value.
        /// </summary>
        private void orderParentRedraw()
        {
            if (parent != null)
            {
                parent.Invalidate();
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                // Text is never null, which lets drawText compare it with string.Empty without a
                // null check.
                if (value == null)
                    throw new ArgumentNullException("text");

                if (text != value)
                {
                    text = value;
                    orderParentRedraw();
                }
            }
        }

        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                if (color != value)
                {
                    color = value;
                    orderParentRedraw();
                }
            }
        }

        public Font Font
        {
            get
            {
                return font;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("font");

                // Compared by reference, so assigning a different Font instance with identical
                // settings still causes a repaint.
                if (!ReferenceEquals(font, value))
                {
                    font = value;
                    orderParentRedraw();
                }
            }
        }

        /// <summary>
        /// The default title has empty text, black color and an 8-point generic sans-serif font.
        /// Because the text is empty, drawText skips this line.
        /// </summary>
        public StepTitle() : this(string.Empty, Color.Black, new Font(FontFamily.GenericSansSerif, 8.0f)) { }

        /// <summary>
        /// Runs through the property setters, so a null text or font throws ArgumentNullException
        /// here as well.
        /// </summary>
        public StepTitle(string text, Color color, Font font)
        {
            Text = text;
            Color = color;
            Font = font;
        }

        /// <summary>
        /// Adds InstanceDescriptor support to the expandable converter so designer code
        /// serialization can recreate a title as new StepTitle(text, color, font).
        /// </summary>
        internal sealed class Converter : ExpandableObjectConverter
        {
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(InstanceDescriptor))
                    return true;

                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == null)
                    throw new ArgumentNullException("destinationType");

                if (destinationType == typeof(InstanceDescriptor) && value != null)
                {
                    // The wrapper reads Text, Color and Font by name on the runtime type of value,
                    // so any object with such properties can be converted. Missing properties come
                    // back as their default values.
                    var wrapper = new StepTitleWrapper(value);

                    // Looked up by signature. If no such constructor is found, the method falls
                    // through to the base conversion.
                    ConstructorInfo ctor = typeof(StepTitle).GetConstructor(new Type[] 
                    { 
                        typeof(string), typeof(Color), typeof(Font)
                    });

                    if (ctor != null)
                    {
                        return new InstanceDescriptor(ctor, new object[]
                        {
                            wrapper.Text, wrapper.Color, wrapper.Font
                        });
                    }
                }

                return base.ConvertTo(context, culture, value, destinationType);
            }

            private abstract class WrapperBase
            {
                /// <summary>
                /// Reads the property named by the lambda from component by reflection. It returns
                /// default(TProperty) when component is null or has no public property of that
                /// name. The lambda is only inspected as an expression tree and is never compiled
                /// or run.
                /// </summary>
                public static TProperty GetPropertyValue<TSource, TProperty>(
                   object component,
                   Expression<Func<TSource, TProperty>> propertyLambda)
                {
                    if (component != null)
                    {
                        var propInfo = GetPropertyInfo(component, propertyLambda);
                        if (propInfo != null)
                        {
                            return (TProperty)propInfo.GetValue(component);
                        }
                    }
                    return default(TProperty);
                }

                private static PropertyInfo GetPropertyInfo<TSource, TProperty>(
                   object component,
                   Expression<Func<TSource, TProperty>> propertyLambda)
                {
                    // Example: for st => st.Text the body is a member access whose Member is the
                    // Text property, so the first pass of the loop returns that property. Members
                    // that are not properties, such as fields, are skipped by walking outward
                    // through the chain.
                    var member = propertyLambda.Body as MemberExpression;

                    MemberExpression memberExpr = member;
                    while (memberExpr != null)
                    {
                        var accessProp = memberExpr.Member as PropertyInfo;
                        if (accessProp != null)
                        {
                            // Looked up by name on the component's actual type, not on TSource, so
                            // the result belongs to the object being read.
                            return component.GetType().GetProperty(accessProp.Name);
                        }

                        memberExpr = memberExpr.Expression as MemberExpression;
                    }

                    return null;
                }
            }
            
            private class StepTitleWrapper : WrapperBase
            {
                private readonly object _wrapper;

                public StepTitleWrapper(object wrapper)
                {
                    _wrapper = wrapper;
                }

                public string Text
                {
                    get
                    {
                        // The null local is only referenced inside the expression tree. It is
                        // never dereferenced, because the tree is examined and not invoked.
                        var st = (StepTitle)null;
                        return GetPropertyValue<StepTitle, string>(_wrapper, (tp) => st.Text);
                    }
                }

                public Color Color
                {
                    get
                    {
                        var st = (StepTitle)null;
                        return GetPropertyValue<StepTitle, Color>(_wrapper, (t1) => st.Color);
                    }
                }

                public Font Font
                {
                    get
                    {
                        var st = (StepTitle)null;
                        return GetPropertyValue<StepTitle, Font>(_wrapper, (t1) => st.Font);
                    }
                }
            }
        }
    } // class StepTitle


    /// <summary>
    /// Represents control with content used as a step button in Wizard designer dialog.
    /// </summary>
    [Serializable]
    internal class WizardStepButton : Control
    {
        /// <summary>
        /// Horizontal gap in pixels, used to the left of the image and between the image area and
        /// the text.
        /// </summary>
        private const int IMG_DX = 2;

        private System.ComponentModel.Container components = null;
        private Image image = null;
        private bool isSelected = false;
        /// <summary>
        /// Set by the first mouse move over the control and cleared when the mouse leaves. OnPaint
        /// uses it to choose the hover colors.
        /// </summary>
        private bool isHovering = false;

        // titles
        private StepTitle[] titles = new StepTitle[2];

        /// <summary>
        /// All draws a full rectangle, None draws nothing, and any other value draws only the top
        /// line.
        /// </summary>
        private BordersSet bordersSet = BordersSet.All;

        /// <summary>
        /// When true, OnPaint uses the ChartColors palette and ignores BackColor, BackColor2 and
        /// BorderColor.
        /// </summary>
        private bool isAutoColors = true;
        private Color borderColor = Color.Black;
        private Color backColor2 = Color.White; // background is BackColor

        /// <summary>
        /// Constructs WizardStepButton instance with default values and without content.
        /// </summary>
        public WizardStepButton()
        {
            InitializeComponent();

            this.Font = DefaultFontFactory.DefaultWinFormsFont;

            // UserPaint and AllPaintingInWmPaint route all drawing through OnPaint. Double
            // buffering avoids flicker, and ResizeRedraw repaints the whole control whenever its
            // size changes.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.DoubleBuffer, true);

            // Assigned through the setters so both titles are linked back to this control before
            // any change is made to them.
            this.Title = new StepTitle();
            this.SubTitle = new StepTitle();
        } // WizardStepButton()

        /// <summary>
        /// Gets or sets color of the line separating bounds of the button.
        /// </summary>
        [DefaultValue(typeof(Color), "Black")]
        public Color BorderColor
        {
            get
            {
                return this.borderColor;
            }
            set
            {
                if (this.borderColor != value)
                {
                    this.borderColor = value;
                    // Repaints only when custom colors are active, since auto mode does not read
                    // this value.
                    if (!this.isAutoColors)
                    {
                        this.Invalidate();
                    }
                }
            }
        } // BorderColor

        /// <summary>
        /// Gets or sets color of the second stripe of background of the button.
        /// </summary>
        [DefaultValue(typeof(Color), "White")]
        public Color BackColor2
        {
            get
            {
                return backColor2;
            }
            set
            {
                if (this.backColor2 != value)
                {
                    this.backColor2 = value;
                    if (!this.isAutoColors)
                    {
                        this.Invalidate();
                    }
                }
            }
        } // BackColor2

        /// <summary>
        /// Gets or sets value indicating whether automatic drawing of the button is enabled.
        /// </summary>
        [DefaultValue(true)]
        public bool IsAutoColors
        {
            get
            {
                return isAutoColors;
            }
            set
            {
                if (isAutoColors != value)
                {
                    isAutoColors = value;
                    this.Invalidate();
                }
            }
        } // IsAutoColors

        /// <summary>
        /// Gets or sets value indicating whether the button is selected by user.
        /// </summary>
        [DefaultValue(false)]
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    this.Invalidate();
                }
            }
        } // IsSelected

        /// <summary>
        /// Gets or sets borders that will be drawn for the button.
        /// </summary>
        [DefaultValue(BordersSet.All)]
        public BordersSet BordersSet
        {
            get
            {
                return bordersSet;
            }
            set
            {
                BordersSet before = bordersSet;
                if (before != value)
                {
                    bordersSet = value;
                    this.Invalidate();
                }
            }
        } // BordersSet

        /// <summary>
        /// Gets or sets image that will be paint at the left of the button.
        /// </summary>
        public Image Image
        {
            get
            {
                return this.image;
            }
            set
            {
                Image before = this.image;
                if (before != value)
                {
                    this.image = value;
                    this.Invalidate();
                }
            }
        } // Image

        /// <summary>
        /// Gets or sets title for the button.
        /// </summary>
        public StepTitle Title
        {
            get
            {
                return this.titles[0];
            }
            set
            {
                // Index 0 is drawn first, above the subtitle. SetParent makes later changes to the
                // title's text, color or font repaint this button. Assigning a new title does not
                // itself cause a repaint.
                this.titles[0] = value;
                this.titles[0].SetParent(this);
            }
        } // Title

        /// <summary>
        /// Gets or sets subtitle for the button.
        /// Subtitle is optional. It is not painted when its text is empty.
        /// </summary>
        public StepTitle SubTitle
        {
            get
            {
                return this.titles[1];
            }
            set
            {
                this.titles[1] = value;
                this.titles[1].SetParent(this);
            }
        } // SubTitle

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Only the first move after entering changes the state, so ordinary mouse movement
            // does not cause repeated repaints.
            if (!this.isHovering)
            {
                this.isHovering = true;
                this.Invalidate();
            }
        } // OnMouseMove

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (this.isHovering)
            {
                this.isHovering = false;
                this.Invalidate();
            }
        } // OnMouseLeave

        protected override void OnPaint(PaintEventArgs pe)
        {
            // Hovering over a selected button reverses its hot gradient. An unselected button
            // under the mouse gets the same colors as a selected button that is not hovered, and
            // an idle unselected button uses the normal pair.
            Color TopColor = this.IsSelected
                ? (this.isHovering ? ChartColors.HotStartColor : ChartColors.HotEndColor)
                : (this.isHovering ? ChartColors.HotEndColor : ChartColors.NormalEndColor);

            Color BottomColor = this.IsSelected
                ? (this.isHovering ? ChartColors.HotEndColor : ChartColors.HotStartColor)
                : (this.isHovering ? ChartColors.HotStartColor : ChartColors.NormalStartColor);

            Color BorderColor = ChartColors.BorderColor;

            if (!this.isAutoColors)
            {
                TopColor = this.BackColor;
                BottomColor = this.BackColor2;
                BorderColor = this.BorderColor;
            }

            // In vertical mode the first color fills the top edge, so BottomColor appears at the
            // top and TopColor at the bottom.
            using (Brush brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                       this.ClientRectangle, BottomColor, TopColor, System.Drawing.Drawing2D.LinearGradientMode.Vertical))
            {
                pe.Graphics.FillRectangle(brush, this.ClientRectangle);
            }

            // drawImage moves leftOffset past the image, and IMG_DX then adds a gap. Without an
            // image, the text starts at x = 2.
            int leftOffset = 0;
            drawImage(pe, ref leftOffset);
            leftOffset += IMG_DX;

            drawText(pe, leftOffset);

            if (this.BordersSet != BordersSet.None)
            {
                // Paint borders
                using (Pen borderPen = new Pen(BorderColor))
                {
                    Rectangle borderedBounds = this.ClientRectangle;
                    // DrawRectangle with a one-pixel pen covers Width+1 by Height+1 pixels, so
                    // shrinking by one keeps the right and bottom lines inside the client area.
                    borderedBounds.Width--;
                    borderedBounds.Height--;
                    // Paint all borders
                    if (this.BordersSet == BordersSet.All)
                    {
                        pe.Graphics.DrawRectangle(borderPen, borderedBounds);
                    }
                    // Paint only top border
                    else
                    {
                        // Any value other than None and All draws only the top edge.
                        pe.Graphics.DrawLine(borderPen, borderedBounds.Location, new Point(borderedBounds.Right, borderedBounds.Top));
                    }
                }
            }

            // Called last so that Paint event handlers draw over the button's own content.
            base.OnPaint(pe); // To raise the Paint event
        } // OnPaint

        private void drawImage(PaintEventArgs pe, ref int leftOffset)
        {
            // The loop always exits after its first pass, so at most one image is drawn.
            if (this.image != null)
            {
                int imgWidth = this.image.Width;
                for (int i = 0; i < imgWidth; ++i)
                {
                    // The image is drawn only when the control is at least 4 pixels larger than it
                    // in both directions. Otherwise leftOffset is left unchanged and the text
                    // starts 2 pixels from the left.
                    if (this.Bounds.Width >= 4 + this.image.Width && this.image.Height > 0 &&
                        this.Bounds.Height >= 4 + this.image.Height)
                    {
                        // Placed IMG_DX from the left and centred vertically: a 16-pixel image in
                        // a 40-pixel-high button starts at y = 12.
                        Rectangle rect = new Rectangle(IMG_DX,
                                                       (this.Bounds.Height - this.image.Height) / 2,
                                                       this.image.Width,
                                                       this.image.Height);
                        // For a 16-pixel-wide image this adds 16 + 4 - 2 = 18. OnPaint then adds
                        // IMG_DX, so the text begins at x = 20.
                        leftOffset += (this.image.Width + IMG_DX * 2 - 2); // 2 is size of border
                        System.Drawing.Imaging.ImageAttributes ia = null;

                        pe.Graphics.DrawImage(this.image, rect, 0, 0,
                                              rect.Width, rect.Height, GraphicsUnit.Pixel, ia);
                    }
                    break;
                }
            }
        } // drawImage

        private void drawText(PaintEventArgs pe, int leftOffset)
        {
            // The first pass measures the non-empty titles to find their total height and the last
            // one that fits. The second pass draws only up to that index.
            int totalTextHeight = 0;
            int lastValidTitleIndex = -1;
            for (int i = 0; i < titles.Length; i++)
            {
                if (titles[i].Text != string.Empty)
                {
                    // Each line takes the font height rounded up plus 2 pixels, so a 13.4-pixel
                    // font gives 16.
                    int lineHeight = 2 + (int)Math.Ceiling(titles[i].Font.GetHeight(pe.Graphics));
                    int tempTotalTextHeight = totalTextHeight + lineHeight;
                    // Measuring stops at the first line that would push the total past the control
                    // height plus 4. Later titles are then not drawn, even if they would fit.
                    if (tempTotalTextHeight > this.Bounds.Height + 4)
                    {
                        break; // skip other lines because we have no space for them
                    }

                    totalTextHeight += lineHeight;
                    lastValidTitleIndex = i;
                }
            }

            StringFormat strFormat = new StringFormat();
            strFormat.Alignment = strFormat.LineAlignment = StringAlignment.Near;
            // Text that does not fit the width is cut off with an ellipsis.
            strFormat.Trimming = StringTrimming.EllipsisCharacter;

            if (RightToLeft == RightToLeft.Yes)
            {
                strFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            }

            // Centres the text block vertically: two 16-pixel lines in a 40-pixel button give y =
            // (40 - 32 + 2) / 2 = 5. The width leaves a 2-pixel margin on the right.
            Rectangle rect = new Rectangle(
                leftOffset,
                (Bounds.Height - totalTextHeight + 2) / 2,
                Bounds.Width - leftOffset - 2,
                0);

            for (int i = 0; i <= lastValidTitleIndex; ++i)
            {
                StepTitle title = titles[i];
                // Empty titles are skipped here as well, so they take no vertical space. When
                // every title is empty, lastValidTitleIndex is -1 and nothing is drawn.
                if (title.Text != string.Empty)
                {
                    // Here the font height is truncated instead of rounded up, so a 13.4-pixel
                    // font gives rows of 15 pixels.
                    rect.Height = 2 + (int)title.Font.GetHeight(pe.Graphics);

                    using (Brush brush = new SolidBrush(title.Color))
                    {
                        pe.Graphics.DrawString(
                            title.Text,
                            title.Font,
                            brush,
                            rect,
                            strFormat);
                    }

                    // Moves down one row so the subtitle is drawn below the title.
                    rect.Y += rect.Height;
                }
            }
        } // drawText
    } // class WizardStepButton
}
