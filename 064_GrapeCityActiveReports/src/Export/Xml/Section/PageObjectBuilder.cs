using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.Document.Filters;

namespace GrapeCity.ActiveReports.Export.Xml.Section
{
	/// <summary>
	/// Turns a page's text items into the text export's page objects: each text item's bounds in twips (moved by the
	/// context's offset), its font, colours, alignment and the text that it shows; a table's cells are pages of their
	/// own, placed at the cell.
	/// </summary>
	internal static class PageObjectBuilder
	{
		private const float TwipsPerInch = 1440f;

		internal sealed class PageContext
		{
			public PageContext(IFilteredPage page, PointF pageObjectOffset, ITextLayoutService textLayout)
			{
				CurrentPage = page;
				PageObjectOffset = pageObjectOffset;
				TextLayout = textLayout;
			}

			public IFilteredPage CurrentPage { get; }

			/// <summary>
			/// Where the page's origin lies on the exported page, in inches.
			/// </summary>
			public PointF PageObjectOffset { get; }

			public ITextLayoutService TextLayout { get; }
		}

		public static IList<PageObject> BuildPageObjects(PageContext context, IFontResolver fontResolver, CompatibilityModes compatibilityMode, PreserveHiddenText preserveHiddenText)
		{
			var pageObjects = new List<PageObject>();
			var state = new TextRenderState(context.CurrentPage, fontResolver, compatibilityMode);
			foreach (var item in context.CurrentPage.CanvasItems)
			{
				state.Render(item);
				switch (item)
				{
					case DrawText text:
						AddText(context, state, pageObjects, text.Text, text.Bounds, null, preserveHiddenText);
						break;
					case DrawText2 text2:
						AddText(context, state, pageObjects, text2.Text, text2.Bounds, null, preserveHiddenText);
						break;
					case DrawTextLink link:
						AddText(context, state, pageObjects, link.Text, link.Bounds, link.Link, preserveHiddenText);
						break;
					case Table table:
						pageObjects.AddRange(TableHandler.PageObjectsFromTable(table, context, fontResolver, compatibilityMode, preserveHiddenText));
						break;
				}
			}
			return pageObjects;
		}

		/// <summary>
		/// The text is cut to the lines that its bounds show, unless hidden text is preserved.
		/// </summary>
		private static void AddText(PageContext context, TextRenderState state, IList<PageObject> pageObjects, string text, RectangleF bounds, string hyperlink, PreserveHiddenText preserveHiddenText)
		{
			if (string.IsNullOrEmpty(text) || state.Font == null)
				return;
			if (preserveHiddenText != PreserveHiddenText.True)
			{
				var layoutParams = new TextLayoutParams
				{
					Padding = state.Padding,
					TextAngle = state.TextAngle,
					WrapMode = state.WrapMode,
					EnableKinsoku = state.EnableKinsoku,
					HorizontalAlignment = state.TextAlignment,
					VerticalAlignment = state.VerticalTextAlignment,
					IsRtl = state.RightToLeft,
					CharacterSpacing = state.CharacterSpacing,
					LineSpacing = state.LineSpacing,
					IsVertical = state.VerticalText,
					MultiLine = true
				};
				var scaleX = state.ScaleX <= float.Epsilon ? 1 : state.ScaleX;
				var strings = context.TextLayout.TrimTextLines(text, state.Font, bounds.Width / scaleX, bounds.Height, layoutParams).Strings;
				text = strings == null ? string.Empty : string.Concat(strings.Select(s => s.TrimEnd('\r', '\n')));
			}
			bounds.Offset(context.PageObjectOffset);
			pageObjects.Add(new PageObject
			{
				Rect = InchesBoundsToTwipsBounds(bounds),
				FontIndex = (short)state.CurrentFontIndex,
				Font = state.Font,
				ForeColor = state.ForeColor,
				BackColor = state.BackColor,
				Alignment = state.TextAlignment,
				Text = text,
				Length = text.Length,
				Hyperlink = hyperlink
			});
		}

		public static Rectangle InchesBoundsToTwipsBounds(RectangleF bounds)
		{
			return Rectangle.FromLTRB(InchesToTwips(bounds.Left), InchesToTwips(bounds.Top), InchesToTwips(bounds.Right), InchesToTwips(bounds.Bottom));
		}

		public static int InchesToTwips(float inches)
		{
			return (int)Math.Round(inches * TwipsPerInch);
		}
	}
}
