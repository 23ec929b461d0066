/*
 * Draws a text item on the report design surface and supplies its input behavior. Construction
 * needs a designer with a UI service, attaches a TextBoxBehavior and builds a drawing factory from
 * the designer's fonts, metrics and configured line breaking. Paint lays down the item content
 * through the editor's paint routine, then the selection frame, then borders under a clip, then
 * the field-selector image. RenderText fills the background and lays out the text with settings
 * evaluated from the designer's computed style. A set minimum condense rate forces the LrTb
 * writing mode and a zero angle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    partial class TextItemDesigner
    {
        #region Nested classes
        internal partial class TextItemBodyGlyph : FieldSelectorGlyph, IDisposable
        {
            public TextItemBodyGlyph(Behavior.BehaviorService behaviorService, TextItemDesigner designer)
                : base(behaviorService, designer)
            {
                // The UI service is required because RenderText reads the in-place editor through
                // it without checking for null.
                if ((designer == null) || (designer._uiService == null))
                    throw new InvalidOperationException("Invalid textbox designer");

                // This glyph owns the behavior and disposes it in Dispose.
                Behavior = new TextBoxBehavior(designer);

                var configurationManager = Design.GlobalServices.Instance.EnsureConfigurationManager(null);
                // The factory is built once per glyph, so the line-breaking setting is read at
                // construction time only.
                _drawingFactory = new Tools.DesignTextRenderer.GcDrawingFactory(designer.FontsFactory,
                    designer.MetricsProvider, configurationManager.GetLineBreaking());
            }

            /// <value>Textbox designer of textbox item, which is also control for this glyph.</value>
            private TextItemDesigner ComponentDesigner
            {
                get { return base.ComponentDesigner as TextItemDesigner; }
            }

#pragma warning disable CA1822 // Can be made static.
            // The MinCondenseRate is a localized styling property and is stored in computed style as a string
            private bool IsMinCondenseRateSet
            {
                get
                {
                    // The rate is kept as a string. For example, "100" parses to 100 and counts as
                    // unset, "80" counts as set, and an empty string counts as unset. A non-empty
                    // string that does not parse counts as set, because hasValue keeps its true.
                    var value = ComponentDesigner.StyleDesigner.ComputedStyle.MinCondenseRate.ToString();
                    var hasValue = !string.IsNullOrEmpty(value);
                    if (float.TryParse(value, out var rate))
                        hasValue = rate != 100;

                    return hasValue;
                }
            }
#pragma warning restore CA1822

            /// <summary>
            /// A set condense rate overrides the style's writing mode with LrTb. Otherwise the
            /// style's writing-mode expression is evaluated to a string.
            /// </summary>
            private string WritingMode =>
                IsMinCondenseRateSet ?
                    LrTb : ComponentDesigner.Evaluator.EvaluateAsString(ComponentDesigner.StyleDesigner.ComputedStyle.WritingMode);

            /// <summary>
            /// The raw evaluated string is mapped to a mode later by GetUprightTextMode.
            /// </summary>
            private string UprightInVerticalText =>
                ComponentDesigner.Evaluator.EvaluateAsString(ComponentDesigner.StyleDesigner.ComputedStyle.UprightInVerticalText);

            /// <summary>
            /// Right-to-left holds when the designer's RightToLeft is Yes or when the writing mode
            /// is TbRl, compared without regard to case.
            /// </summary>
            private bool IsRightToLeft =>
                ComponentDesigner.RightToLeft == RightToLeft.Yes || string.Equals(WritingMode, TbRl, StringComparison.InvariantCultureIgnoreCase);


            /// <summary>
            /// Vertical layout is the TbRl case only. A set condense rate therefore always gives
            /// horizontal text.
            /// </summary>
            private bool IsVertical =>
                string.Equals(WritingMode, TbRl, StringComparison.InvariantCultureIgnoreCase);

            public override Guid UIContext
            {
                get
                {
                    // A bound item inside a parent that has a glyph reports that parent glyph's UI
                    // context. Otherwise, or with no parent glyph, the text box context is used.
                    if (ControlIsBound)
                    {
                        if (ComponentDesigner != null)
                        {
                            var parent = ComponentDesigner.Parent;
                            if (parent != null && parent.ControlGlyph != null)
                                return parent.ControlGlyph.UIContext;
                        }
                    }
                    return DvChartUIContexts.TextboxUIContext;
                }
            }

            public override void Paint(PaintEventArgs pe)
            {
                // The state saved here is restored in finally, so clip changes below never leak
                // into later glyph painting.
                System.Drawing.Drawing2D.GraphicsState saveState = pe.Graphics.Save();
                try
                {
                    if (!PaintSelectionOnly(pe))
                    {
                        // Need todo first as a Textbox can have 'transparent' background therefore selection frame would
                        // overwrite underlying component.
                        EditorForm.PerformPaint(ComponentDesigner, pe.Graphics, true, false);
                        // Restoring and then saving again throws away whatever the editor paint
                        // left on the graphics, and keeps a fresh state to restore at the end.
                        pe.Graphics.Restore(saveState);
                        saveState = pe.Graphics.Save();
                    }

                    // The selection frame is drawn only while the component is selected.
                    if (ComponentDesigner.IsComponentSelected)
                        DrawSelectionFrame(pe.Graphics);

                    // PaintSelectionOnly gates both content and borders, so a selection-only pass
                    // draws just the frame and the field selector.
                    if (!PaintSelectionOnly(pe))
                    {
                        if (ComponentDesigner.IsComponentSelected)
                        {
                            // ds555495 calculate clipping region for the boundary of control adornments + selection frame.
                            if (ControlIsBound)
                            {
                                // Bound items exclude the selection frame from the clip so the
                                // borders do not paint over it.
                                var selection = GetSelectionFrameBounds();
                                pe.Graphics.SetClip(selection, CombineMode.Exclude);
                            }
                            else
                            {
                                // When the border is drawn, it goes beyond the sizing handles. We need to restrict the clip rect.
                                var selection = Bounds;
                                // Width and height each grow by one so the right and bottom border
                                // lines stay inside the clip. For example, 100×20 bounds clip to
                                // 101×21.
                                selection.Width++;
                                selection.Height++;
                                pe.Graphics.SetClip(selection, CombineMode.Intersect);
                            }
                        }
                        RenderBorders(pe.Graphics, 1);
                    }

                    // Drawn last so it sits on top of the text and borders. Any clip set above
                    // still applies to it.
                    if (((IFieldSelectorDesigner)ComponentDesigner).ShowFieldSelector)
                        pe.Graphics.DrawImage(FieldSelectorBitmap, FieldSelectorBounds.X, FieldSelectorBounds.Y);
                }
                finally
                {
                    pe.Graphics.Restore(saveState);
                }
            }

            internal void RenderText(Graphics graphics)
            {
                // The background cache is refreshed first, and the previous brush is disposed
                // before a new fill brush is chosen.
                ComponentDesigner.UpdateBackgroundCache(graphics, Bounds);
                if (ComponentDesigner.bgBrush != null)
                    ComponentDesigner.bgBrush.Dispose();

                if (ComponentDesigner.DesignBackgroundImage != null)
                {
                    // With a design background image, the image is drawn through ClipBounds,
                    // placed relative to the full Bounds.
                    DesignerUtilities.FillBackgroundThroughRectangle(graphics, ComponentDesigner.MetricsProvider, ComponentDesigner.DesignBackgroundImage, ClipBounds, Bounds);
                }
                else
                {
                    ComponentDesigner.bgBrush = new SolidBrush(ComponentDesigner.GetDesignerBackColor());
                    // Only the visible clip area is filled. The text that follows is still laid
                    // out against the full Bounds.
                    graphics.FillRectangle(ComponentDesigner.bgBrush, ClipBounds);
                }

                RenderText(graphics, Bounds);
            }

            private void RenderText(Graphics graphics, Rectangle bounds)
            {
                // While an editor exists, its live text is drawn, so typing shows before it is
                // committed. Otherwise the value expression is shortened for display.
                var editor = ComponentDesigner._uiService.GetInPlaceEditor(ComponentDesigner) as EditorForm;
                var renderText = editor != null ? editor.Text :
                    DesignerUtilities.ShortenDisplayText(ComponentDesigner.GetValueExpressionAsString());

                var conversionService = ComponentDesigner.ConversionService;
                // Padding is cached in twips and converted here. Left and right use the horizontal
                // conversion, top and bottom the vertical one.
                float paddingLeft = 0, paddingRight = 0, paddingBottom = 0, paddingTop = 0;
                paddingLeft = conversionService.HorizontalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Left);
                paddingRight = conversionService.HorizontalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Right);
                paddingBottom = conversionService.VerticalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Bottom);
                paddingTop = conversionService.VerticalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Top);

                // Decorations are drawn even when there is no text, and through ref they may widen
                // the padding the text is laid out with. The base implementation draws nothing.
                RenderDecorations(graphics, bounds, ref paddingLeft, ref paddingTop, ref paddingRight, ref paddingBottom);

                // With no text, painting stops after the background and decorations.
                if (string.IsNullOrEmpty(renderText))
                    return;

                CalculateAlignments(out var horizontalAlignment, out var verticalAlignment, out var justify);
                var angle = CalculateAngle();

                // Width and height come from the report item's size rather than from bounds.
                // Character and line spacing fall back to 0 twips when the designer gives null.
                var settings = new DdrDesigner.Tools.TextSettings
                {
                    Height = conversionService.VerticalLengthToFloatDisplayUnits(ComponentDesigner.ReportItem.Height),
                    Width = conversionService.HorizontalLengthToFloatDisplayUnits(ComponentDesigner.ReportItem.Width),
                    CharacterSpacing = ComponentDesigner.CharacterSpacing?.ToTwips() ?? 0,
                    LineSpacing = ComponentDesigner.LineSpacing?.ToTwips() ?? 0,
                    ForeColor = ComponentDesigner.ForeColor,
                    Angle = angle,
                    FontInfo = ComponentDesigner.FontInfo,
                    Justify = justify,
                    HorizontalAlignment = horizontalAlignment,
                    VerticalAlignment = verticalAlignment,
                    IsVertical = IsVertical,
                    IsRightToLeft = IsRightToLeft,
                    PaddingBottom = paddingBottom,
                    PaddingLeft = paddingLeft,
                    PaddingRight = paddingRight,
                    PaddingTop = paddingTop,
                    Background = ComponentDesigner.BackgroundBrush.Color,
                    WrapMode = ComponentDesigner.WrapMode,
                    UprightInVerticalText = GetUprightTextMode(UprightInVerticalText)
                };

                Tools.DesignTextRenderer.RenderText(graphics, bounds, settings, renderText, _drawingFactory);
            }

            private float CalculateAngle()
            {
                // Only TextBoxDesigner items get a nonzero angle. For example, a literal "45"
                // gives 45, an expression that evaluates to a non-number gives 0, and a set
                // condense rate gives 0.
                float angle = 0;

                // Set text angle.
                if (ComponentDesigner is TextBoxDesigner)
                {
                    // The shrink property overrides the angle property.
                    if (!IsMinCondenseRateSet)
                    {
                        if (ComponentDesigner.StyleDesigner.ComputedStyle.Angle.IsExpression)
                        {
                            object result = ComponentDesigner.Evaluator.Evaluate(ComponentDesigner.StyleDesigner.ComputedStyle.Angle);
                            if (result != null && result.IsNumber())
                                angle = Convert.ToSingle(result);
                        }
                        else
                            angle = Convert.ToSingle(ComponentDesigner.StyleDesigner.ComputedStyle.Angle.ToString());
                    }
                }

                return angle;
            }

#pragma warning disable CA1822 // Can be made static.
            /// <summary>
            /// Hook for derived glyphs to draw extras and reserve space by growing the padding
            /// values.
            /// </summary>
            protected virtual void RenderDecorations(Graphics graphics, Rectangle bounds, ref float paddingLeft, ref float paddingTop, ref float paddingRight, ref float paddingBottom)
            {
            }

            protected virtual Drawing.UprightTextMode GetUprightTextMode(string value)
            {
                // Matches without regard to case. Any other value, including null, maps to None.
                if (string.Equals(value, "Digits", StringComparison.InvariantCultureIgnoreCase))
                    return Drawing.UprightTextMode.Digits;
                if (string.Equals(value, "DigitsAndLatinLetters", StringComparison.InvariantCultureIgnoreCase))
                    return Drawing.UprightTextMode.DigitsAndLatinLetters;
                return Drawing.UprightTextMode.None;
            }
#pragma warning restore CA1822 

            public void Dispose()
            {
                // Repeated calls return early. Only the behavior is released, and only when it is
                // disposable.
                if (_disposed)
                    return;

                if (Behavior is IDisposable b)
                    b.Dispose();

                _disposed = true;
            }
        }
        #endregion
    }
}
