/*
 * Paints a text report item on the design surface and turns its style into text layout settings.
 * Paint draws the body through TextItemEditor.PerformPaint, then the selection frame, the borders
 * and the field selector icon, and it saves and restores the Graphics state around these steps.
 * RenderText fills the background and then passes DesignTextRenderer a TextSettings object. That
 * object is built from the designer's computed style, its padding and its evaluated expressions.
 * When a minimum condense rate is set, it overrides both the writing mode and the angle: the
 * writing mode is forced to lr-tb and the angle to zero.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.PageReportModel;
using DesignTextRenderer = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignTextRenderer;
using UprightTextMode = GrapeCity.ActiveReports.Drawing.UprightTextMode;
using static GrapeCity.ActiveReports.Design.Win.Internal.ReportHelper;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	partial class TextItemDesigner
	{
		internal partial class TextItemBodyGlyph : FieldSelectorGlyph, IDisposable
		{
			/// <summary>
			/// Writing-mode strings are compared case-insensitively. Only tb-rl makes the text
			/// vertical and also switches on right-to-left layout.
			/// </summary>
			private const string TbRl = "tb-rl";
			private const string LrTb = "lr-tb";

			private bool _disposed;
			/// <summary>
			/// Built once from the configuration's line-breaking and TrueType hinting settings, and
			/// reused by every RenderText call.
			/// </summary>
			private readonly DesignTextRenderer.GcDrawingFactory _drawingFactory;

			public TextItemBodyGlyph(BehaviorService behaviorService, TextItemDesigner textBoxDesigner)
				: base(behaviorService, textBoxDesigner)
			{
				// The designer must already hold its CoreUIService, so Initialize has to resolve
				// _uiService before it creates this glyph.
				if (textBoxDesigner == null || textBoxDesigner._uiService == null)
				{
					throw new InvalidOperationException("Invalid textbox designer");
				}

				Behavior = new TextBoxBehavior(textBoxDesigner);
				var config = GlobalServices.Instance.EnsureConfigurationManager(null);
				_drawingFactory = new DesignTextRenderer.GcDrawingFactory(textBoxDesigner.FontsFactory
					, textBoxDesigner.MetricsProvider, config.GetLineBreaking(), config.IsTrueTypeFontHinting() ? FontHinting.Enabled : FontHinting.Disabled);
			}
			private TextItemDesigner ComponentDesigner => base.ComponentDesigner as TextItemDesigner;
			/// <summary>
			/// True when the computed MinCondenseRate is non-empty and not exactly 100. For
			/// example, "80" gives true, "100" gives false and an empty value gives false. A
			/// non-numeric string gives true, because it is non-empty and does not parse.
			/// </summary>
			private bool IsMinCondenseRateSet
			{
				get
				{
					var minCondenseRate = ComponentDesigner.StyleDesigner.ComputedStyle.MinCondenseRate.ToString();
					var isMinCondenseRateSet = !string.IsNullOrEmpty(minCondenseRate);
					if (float.TryParse(minCondenseRate, out var minCondenseRateValue))
					{
						isMinCondenseRateSet = minCondenseRateValue != 100f;
					}
					return isMinCondenseRateSet;
				}
			}

			/// <summary>
			/// With a condense rate set, the style's writing mode is not evaluated and lr-tb is
			/// returned, so IsVertical becomes false.
			/// </summary>
			private string WritingMode
			{
				get
				{
					return IsMinCondenseRateSet
						? LrTb
						: ComponentDesigner.Evaluator.EvaluateAsString(ComponentDesigner.StyleDesigner.ComputedStyle.WritingMode);
				}
			}

			private string UprightInVerticalText
			{
				get
				{
					return ComponentDesigner.Evaluator.EvaluateAsString(ComponentDesigner.StyleDesigner.ComputedStyle.UprightInVerticalText);
				}
			}

			/// <summary>
			/// Either the control's RightToLeft setting or a tb-rl writing mode switches on
			/// right-to-left layout.
			/// </summary>
			private bool IsRightToLeft => ComponentDesigner.RightToLeft == RightToLeft.Yes ||
				String.Equals(WritingMode, TbRl, StringComparison.InvariantCultureIgnoreCase);

			private bool IsVertical
			{
				get
				{
					return String.Equals(WritingMode, TbRl, StringComparison.InvariantCultureIgnoreCase);
				}
			}

			/// <summary>
			/// A bound control reports its parent glyph's UI context. It falls back to the text box
			/// context when any link in that chain is null.
			/// </summary>
			public override Guid UIContext
			{
				get
				{
					if (ControlIsBound)
					{
						return ComponentDesigner?.Parent?.ControlGlyph?.UIContext ?? UIContexts.TextboxUIContext;
					}

					return UIContexts.TextboxUIContext;
				}
			}

			public override void Paint(PaintEventArgs pe)
			{
				// One saved state restores the Graphics after the body paint and again in finally,
				// so clipping set below is not left on the Graphics when Paint returns.
				var gState = pe.Graphics.Save();

				try
				{
					if (!PaintSelectionOnly(pe))
					{
						// Body text and background are painted first, so the selection frame and
						// borders are drawn on top of them.
						TextItemEditor.PerformPaint(ComponentDesigner, pe.Graphics, true, false);
						pe.Graphics.Restore(gState);
					}

					if (ComponentDesigner.IsComponentSelected)
					{
						DrawSelectionFrame(pe.Graphics);
					}
					if (!PaintSelectionOnly(pe))
					{
						if (ComponentDesigner.IsComponentSelected)
						{
							if (ControlIsBound)
							{
								// For a bound control, the frame region is excluded from the clip
								// so the borders do not paint over the frame. The path is disposed
								// immediately afterwards.
								using (var boundsGp = GetSelectionFrameBounds())
								{
									pe.Graphics.SetClip(boundsGp, CombineMode.Exclude);
								}
							}
							else
							{
								// Otherwise the clip is grown by one pixel in width and height, so
								// border lines on the right and bottom edges still fall inside it.
								var rect = Bounds;
								rect.Width += 1;
								rect.Height += 1;
								pe.Graphics.SetClip(rect, CombineMode.Intersect);
							}
						}

						RenderBorders(pe.Graphics, 1);
					}

					if (((IFieldSelectorDesigner)ComponentDesigner).ShowFieldSelector)
					{
						pe.Graphics.DrawImage(FieldSelectorBitmap, FieldSelectorBounds.X, FieldSelectorBounds.Y);
					}
				}
				finally
				{
					pe.Graphics.Restore(gState);
				}
			}

			internal void RenderText(Graphics graphics)
			{
				// The background cache is refreshed before the old brush is disposed. A new brush
				// is created only on the solid-colour path.
				ComponentDesigner.UpdateBackgroundCache(graphics, Bounds);
				ComponentDesigner.bgBrush?.Dispose();
				if (ComponentDesigner.DesignBackgroundImage != null)
				{
					ReportHelper.FillBackgroundThroughRectangle(graphics, ComponentDesigner.MetricsProvider, ComponentDesigner.DesignBackgroundImage, ClipBounds, Bounds);
				}
				else
				{
					ComponentDesigner.bgBrush = new SolidBrush(ComponentDesigner.GetDesignerBackColor());
					var parentBgBrush = ComponentDesigner.IsParentGrid ? ComponentDesigner.Parent?.BackgroundBrush : null;
					// A transparent item is still filled when its parent is a grid that has a
					// background brush.
					if (!ComponentDesigner.IsTransparent || parentBgBrush != null)
						graphics.FillRectangle(ComponentDesigner.bgBrush, ClipBounds);
				}

				RenderText(graphics, Bounds);
			}

			private void RenderText(Graphics graphics, Rectangle canvasBounds)
			{
				// Text in an open in-place editor takes precedence over the shortened value
				// expression.
				var editor = ComponentDesigner._uiService.GetInPlaceEditor(ComponentDesigner) as TextItemEditor;
				var textToRender = editor != null ? editor.Text : ShortenDisplayText(ComponentDesigner.GetValueExpressionAsString());
				var conversionService = ComponentDesigner.ConversionService;

				var paddingLeft = conversionService.HorizontalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Left);
				var paddingRight = conversionService.HorizontalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Right);
				var paddingBottom = conversionService.VerticalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Bottom);
				var paddingTop = conversionService.VerticalTwipsToFloatDisplayUnits(ComponentDesigner.Padding.Top);

				// Decorations run before the empty-text check, so they still draw for an empty
				// item. They may also enlarge the padding values passed by reference.
				RenderDecorations(graphics, canvasBounds, ref paddingLeft, ref paddingTop, ref paddingRight, ref paddingBottom);

				if (string.IsNullOrEmpty(textToRender))
				{
					return;
				}

				CalculateAlignments(out var horizontalAlignment, out var verticalAlignment, out var textJustify);

				float angle = CalculateAngle();
				// The layout size comes from the report item's width and height converted to
				// display units, not from canvasBounds. Null spacing lengths become 0 twips.
				var textSettings = new TextSettings
				{
					Height = conversionService.VerticalLengthToFloatDisplayUnits(ComponentDesigner.ReportItem.Height),
					Width = conversionService.HorizontalLengthToFloatDisplayUnits(ComponentDesigner.ReportItem.Width),
					ForeColor = ComponentDesigner.ForeColor,
					Angle = angle,
					FontInfo = ComponentDesigner.FontInfo,
					Justify = textJustify,
					HorizontalAlignment = horizontalAlignment,
					VerticalAlignment = verticalAlignment,
					CharacterSpacing = ComponentDesigner.CharacterSpacing?.ToTwips() ?? 0,
					LineSpacing = ComponentDesigner.LineSpacing?.ToTwips() ?? 0,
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
				DesignTextRenderer.RenderText(graphics, canvasBounds, textSettings, textToRender, _drawingFactory);
			}

			/// <summary>
			/// Only TextBoxDesigner items rotate, and only while no condense rate is set. An
			/// expression angle that evaluates to null or to a non-number gives 0. A constant angle
			/// is converted from its string form.
			/// </summary>
			private float CalculateAngle()
			{
				float angle = 0;
				if (ComponentDesigner is TextBoxDesigner)
				{
					if (!IsMinCondenseRateSet)
					{
						if (ComponentDesigner.StyleDesigner.ComputedStyle.Angle.IsExpression)
						{
							var exprResult = ComponentDesigner.Evaluator.Evaluate(ComponentDesigner.StyleDesigner.ComputedStyle.Angle);

							if (exprResult != null && exprResult.IsNumber())
							{
								angle = System.Convert.ToSingle(exprResult);
							}
						}
						else
						{
							angle = System.Convert.ToSingle(ComponentDesigner.StyleDesigner.ComputedStyle.Angle.ToString());
						}
					}
				}

				return angle;
			}

			/// <summary>
			/// Hook for derived glyphs. The base version draws nothing and leaves the padding
			/// unchanged.
			/// </summary>
			protected virtual void RenderDecorations(Graphics graphics, Rectangle bounds, ref float paddingLeft, ref float paddingTop, ref float paddingRight, ref float paddingBottom)
			{
			}

			/// <summary>
			/// Matches "Digits" or "DigitsAndLatinLetters" case-insensitively. Anything else,
			/// including null, gives Disabled.
			/// </summary>
			protected virtual UprightTextMode GetUprightTextMode(string uprightTextMode)
			{
				if (String.Equals(uprightTextMode, "Digits", StringComparison.InvariantCultureIgnoreCase))
				{
					return UprightTextMode.Digits;
				}

				if (String.Equals(uprightTextMode, "DigitsAndLatinLetters", StringComparison.InvariantCultureIgnoreCase))
				{
					return UprightTextMode.DigitsAndLatinLetters;
				}

				return UprightTextMode.Disabled;
			}

			#region IDisposable Members

			/// <summary>
			/// Repeated calls do nothing. Only the behavior is disposed here, and only when it
			/// implements IDisposable.
			/// </summary>
			public void Dispose()
			{
				if (_disposed)
				{
					return;
				}

				(Behavior as IDisposable)?.Dispose();
				_disposed = true;
			}

			#endregion
		}
	}
}
