namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System;
	using System.Globalization;
	using DocumentFormat.OpenXml.Wordprocessing;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.PageReportModel;
	using TabStop = DocumentFormat.OpenXml.Wordprocessing.TabStop;

	/// <summary>
	/// Report style values (colours, alignments, border styles) as Word's values.
	/// </summary>
	internal static class ColorFormatter
	{
		/// <summary>
		/// "RRGGBB" for a colour name or #RRGGBB (#AARRGGBB loses the alpha); "auto" for none, transparent or an unreadable value.
		/// </summary>
		public static string HexColor(this string color)
		{
			if (string.IsNullOrWhiteSpace(color))
				return "auto";
			color = color.Trim().Trim('"');
			try
			{
				if (color.StartsWith("#") && color.Length == 9)
					color = "#" + color.Substring(3);
				var c = System.Drawing.ColorTranslator.FromHtml(color);
				if (c.A == 0)
					return "auto";
				return c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
			}
			catch (Exception)
			{
				return "auto";
			}
		}

		public static JustificationValues GetJustification(this string textAlign)
		{
			switch ((textAlign ?? string.Empty).Trim('"').ToLowerInvariant())
			{
				case "center":
					return JustificationValues.Center;
				case "right":
					return JustificationValues.Right;
				case "justify":
				case "distributeall":
				case "distribute":
					return JustificationValues.Both;
				default:
					return JustificationValues.Left;
			}
		}

		public static BorderValues BorderStyleToBorderValues(string borderStyle)
		{
			switch ((borderStyle ?? string.Empty).ToLowerInvariant())
			{
				case "dotted":
					return BorderValues.Dotted;
				case "dashed":
					return BorderValues.Dashed;
				case "double":
					return BorderValues.Double;
				case "groove":
					return BorderValues.ThreeDEngrave;
				case "ridge":
					return BorderValues.ThreeDEmboss;
				case "inset":
					return BorderValues.Inset;
				case "outset":
					return BorderValues.Outset;
				case "solid":
					return BorderValues.Single;
				default:
					return BorderValues.None;
			}
		}

		/// <summary>
		/// A right tab at the given width, led by the style's leading character (dots by default), as a table of
		/// contents puts the page numbers.
		/// </summary>
		public static TabStop GetTabStop(IStyle style, Length width)
		{
			TabStopLeaderCharValues leader;
			switch (style.LeadingChar)
			{
				case "-":
					leader = TabStopLeaderCharValues.Hyphen;
					break;
				case "_":
					leader = TabStopLeaderCharValues.Underscore;
					break;
				case " ":
					leader = TabStopLeaderCharValues.None;
					break;
				default:
					leader = TabStopLeaderCharValues.Dot;
					break;
			}
			var position = (int)Math.Round(width.ToTwips() - style.PaddingRight.ToTwips());
			return new TabStop { Val = TabStopValues.Right, Leader = leader, Position = Math.Max(0, position) };
		}
	}
}
