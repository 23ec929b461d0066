/*
 * Converts chart objects and the section-report check box to and from JSON values, one
 * encode/decode pair per value type: fonts, images, padding, custom and style property bags,
 * double arrays and nullable flags. References between chart parts (wall ranges to axes,
 * annotation lines to text bars, titles and legends to chart areas) are written as names, and
 * their setters are left empty. After the objects are built, DecodeChartArea,
 * DecodeSeriesAnnotations and DecodeChartControl run over the same JSON again to resolve those
 * names. CheckBoxMapping composes the shared report-control coders into a single coder for the
 * check box.
 */
using System;
using System.Collections;
using System.Linq;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Annotations;
using GrapeCity.ActiveReports.Chart.Graphics;
using ChartControl = GrapeCity.ActiveReports.SectionReportModel.ChartControl;
using CheckBox = GrapeCity.ActiveReports.SectionReportModel.CheckBox;
using ContentAlignment = System.Drawing.ContentAlignment;
using ImageTypes = GrapeCity.ActiveReports.SectionReportModel.ImageTypes;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	internal static partial class ChartCoders
	{
		#region ChartCoders

		/// <summary>
		/// Adds four keys to an existing JSON object instead of building a new one, so the caller's
		/// other properties stay in place; bold and italic are written as words, e.g. a bold
		/// upright font gives FontWeight "Bold" and FontStyle "Normal".
		/// </summary>
		static void EncodeFont(FontInfo b, JsonValue i)
		{
			var props = (JsonObject)i;
			props.Props.Add("FontFamily", Coders.String.Encode(b.Font.Name));
			props.Props.Add("FontSize", Coders.Float.Encode(b.Font.Size));
			props.Props.Add("FontWeight", Coders.BoolAsString("Normal", "Bold").Encode(b.Font.Bold));
			props.Props.Add("FontStyle", Coders.BoolAsString("Normal", "Italic").Encode(b.Font.Italic));
		}

		static void DecodeFont(FontInfo b, JsonValue i)
		{
			var p = (JsonObject)i;
			var family = Coders.String.Decode(p["FontFamily"]);
			var size = Coders.Float.Decode(p["FontSize"]);
			// Any FontWeight other than exactly "Bold" counts as not bold, and the same holds for
			// "Italic" below.
			var bold = Coders.String.Decode(p["FontWeight"]) == "Bold";
			var italic = Coders.String.Decode(p["FontStyle"]) == "Italic";

			// The flags are OR-ed, with 0 for a missing style; for "Bold" plus "Normal" only the
			// Bold flag is set.
			b.Font = new GrapeCity.ActiveReports.Chart.Drawing.Font(family, size, (bold ? GrapeCity.ActiveReports.Chart.Drawing.FontStyle.Bold : 0) | (italic ? GrapeCity.ActiveReports.Chart.Drawing.FontStyle.Italic : 0));
		}

		/// <summary>
		/// Saves the image in its own raw format, so the Base64 string holds the same encoding the
		/// image was loaded from.
		/// </summary>
		static JsonValue EncodeImage(GrapeCity.ActiveReports.Chart.Drawing.Image b)
			{
				var ms = new System.IO.MemoryStream();
				b.Save(ms, b.RawFormat);
				ms.Flush();

				return JsonValue.String(Convert.ToBase64String(ms.ToArray()));
			}

		static GrapeCity.ActiveReports.Chart.Drawing.Image DecodeImage(JsonValue b)
			{
				// The value must be a JsonString holding Base64; the cast fails for any other JSON
				// type.
				return GrapeCity.ActiveReports.Chart.Drawing.Image.FromStream(new System.IO.MemoryStream(Convert.FromBase64String(((JsonString)b).Value)));
			}

		static JsonValue EncodePadding(Padding b)
		{
			var props = JsonValue.Object(null);
			props.Props.Add(nameof(b.Left), Coders.Default(Coders.Int32, 0).Encode(b.Left));
			props.Props.Add(nameof(b.Top), Coders.Default(Coders.Int32, 0).Encode(b.Top));
			props.Props.Add(nameof(b.Right), Coders.Default(Coders.Int32, 0).Encode(b.Right));
			props.Props.Add(nameof(b.Bottom), Coders.Default(Coders.Int32, 0).Encode(b.Bottom));
			return props;
		}

		/// <summary>
		/// Padding takes its sides in the order left, top, right, bottom, which differs from the
		/// order the JSON keys are read in.
		/// </summary>
		static Padding DecodePadding(JsonValue b)
		{
			var p = (JsonObject)b;
			var l = Coders.Default(Coders.Int32, 0).Decode(p["Left"]);
			var r = Coders.Default(Coders.Int32, 0).Decode(p["Right"]);
			var t = Coders.Default(Coders.Int32, 0).Decode(p["Top"]);
			var bt = Coders.Default(Coders.Int32, 0).Decode(p["Bottom"]);

			return new Padding(l, t, r, bt);
		}

		/// <summary>
		/// Axes are written as names only and ignored when the object is read back; ChartAreaCoder
		/// restores them once the area's axes exist.
		/// </summary>
		// An axis goes by its name, which wall ranges refer to (written: ChartCoders.2.cs' axis coder calls them).
		static string GetAxisBaseName(AxisBase m) => m.Name;
		static void SetAxisBaseName(AxisBase m, string name) => m.Name = name;

		/// <summary>
		/// Only entries of type Axis are named; a null AdjacentAxes list gives null rather than an
		/// empty list.
		/// </summary>
		static IEnumerable GetAdjacentAxisNames(WallRange m) => m.AdjacentAxes?.OfType<Axis>().Select(x => x.Name).ToArray();
		static void SetWallRangeAxes(WallRange b, IEnumerable a) { }
		static string GetPrimaryAxisName(WallRange m) => ((MouseEnabledComponent)m.PrimaryAxis)?.Name;
		static void SetPrimaryAxisName(WallRange b, string a) { }

		static IEnumerable GetChartAreaAxes(ChartArea m) => m.Axes;
		static void SetChartAreaAxes(ChartArea b, IEnumerable a) { }
		static void SetChartAreaAxesSerialized(ChartArea b, JsonValue i) { }

		/// <summary>
		/// Resolution step for the axes: axes are decoded and added first, so the name lookups
		/// below can find them.
		/// </summary>
		static void DecodeChartArea(ChartArea b, JsonValue i)
			{
				var axes = ((JsonObject)i)["Axes"] as JsonArray;
				if (axes != null)
				{
					foreach (JsonObject axis in axes.Value)
					{
						b.Axes.Add(AxisBaseCoder.Decode(axis));
					}
				}

				var wallRanges = ((JsonObject)i)["WallRanges"] as JsonArray;
				if (wallRanges != null)
				{
					// Wall ranges are matched with JSON entries by position; a name with no
					// matching axis sets null.
					for (int k = 0; k < b.WallRanges.Count; k++)
					{
						if (wallRanges[k] is JsonObject range)
						{
							if (range["PrimaryAxis"] is JsonString primary)
							{
								b.WallRanges[k].PrimaryAxis = b.Axes.OfType<AxisBase>().FirstOrDefault(x => x.Name == primary.Value);
							}

							if (range["AdjacentAxes"] is JsonArray adjacent)
							{
								foreach (JsonString name in adjacent.Value)
								{
									b.WallRanges[k].AdjacentAxes.Add(b.Axes.OfType<AxisBase>().FirstOrDefault(x => x.Name == name.Value));
								}
							}
						}
					}
				}
			}

		/// <summary>
		/// Only the Marker and Tooltip entries are carried; any other entry in the bag is dropped,
		/// and an entry of an unexpected type is skipped by the pattern check.
		/// </summary>
		static JsonValue EncodeCustomProperties(CustomProperties b)
		{
			var p = JsonValue.Object(null);
			if (b["Marker"] is Marker m) p.Props.Add("Marker", MarkerCoder.Encode(m));
			if (b["Tooltip"] is LabelInfo t) p.Props.Add("Tooltip", LabelInfoCoder.Encode(t));
			return p;
		}

		static CustomProperties DecodeCustomProperties(JsonValue b)
		{
			var props = new CustomProperties();
			var p = (JsonObject)b;
			if (p.Props.TryGetValue("Marker", out var m)) props["Marker"]=MarkerCoder.Decode(m);
			if (p.Props.TryGetValue("Tooltip", out var t)) props["Tooltip"]=LabelInfoCoder.Decode(t);

			return props;
		}

		/// <summary>
		/// The style bag carries five known keys, each written only when its stored value has the
		/// expected type.
		/// </summary>
		static JsonValue EncodeStyleProperties(CustomProperties b)
		{
			var p = JsonValue.Object(null);
			if (b["Backdrop"] is Backdrop bd) p.Props.Add("Backdrop", BackdropCoder.Encode(bd));
			if (b["BarType"] is BarType bt) p.Props.Add("BarType", Coders.Enum<BarType>().Encode(bt));
			if (b["BorderLine"] is Line l) p.Props.Add("BorderLine", LineCoder.Encode(l));
			if (b["Marker"] is Marker m) p.Props.Add("Marker", MarkerCoder.Encode(m));
			if (b["Tooltip"] is LabelInfo t) p.Props.Add("Tooltip", LabelInfoCoder.Encode(t));
			return p;
		}

		static CustomProperties DecodeStyleProperties(JsonValue b)
		{
			var props = new CustomProperties();
			var p = (JsonObject)b;
			if (p.Props.TryGetValue("Backdrop", out var bd)) props["Backdrop"] = BackdropCoder.Decode(bd);
			if (p.Props.TryGetValue("BarType", out var bt)) props["BarType"] = Coders.Enum<BarType>().Decode(bt);
			if (p.Props.TryGetValue("BorderLine", out var l)) props["BorderLine"] = LineCoder.Decode(l);
			if (p.Props.TryGetValue("Marker", out var m)) props["Marker"] = MarkerCoder.Decode(m);
			if (p.Props.TryGetValue("Tooltip", out var t)) props["Tooltip"] = LabelInfoCoder.Decode(t);

			return props;
		}

		static JsonValue EncodeDoubleArray(DoubleArray arr)
		{
			var items = new JsonValue[arr.Length];
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = Coders.Double.Encode(arr[i]);
			}
			return JsonValue.Array(items);
		}

		/// <summary>
		/// Decodes through the generic collection coder for doubles, then copies the items into a
		/// new DoubleArray.
		/// </summary>
		static DoubleArray DecodeDoubleArray(JsonValue a) => new DoubleArray(Coders.GenericCollection(Coders.Double).Decode(a).ToArray());

		/// <summary>
		/// Unset and false both encode as nothing, so decoding an unset value gives false: unset
		/// becomes Nothing, which decodes to false.
		/// </summary>
		static JsonValue EncodeNullableBool(NullableBoolean b) => !b.HasValue || !b.Value ? JsonValue.Nothing : JsonValue.Bool(true);
		static NullableBoolean DecodeNullableBool(JsonValue b) => (NullableBoolean)(b is JsonBool v && v.Value);

		static string GetStartConnectionName(AnnotationLine m) => ((MouseEnabledComponent)m.StartConnection)?.Name;
		static void SetStartConnectionName(AnnotationLine b, string a) { }
		static string GetEndConnectionName(AnnotationLine m) => ((MouseEnabledComponent)m.EndConnection)?.Name;
		static void SetEndConnectionName(AnnotationLine b, string a) { }

		static void SetSeriesAnnotations(Series m, JsonValue v) { }

		/// <summary>
		/// Pairs each annotation with the JSON entry at the same index; only AnnotationLine entries
		/// are handled, and their ends are looked up by name among the AnnotationTextBar items of
		/// the same series, giving null when no name matches.
		/// </summary>
		static void DecodeSeriesAnnotations(Series m, JsonValue v)
				  {
					  var anns = (JsonArray)((JsonObject)v)[nameof(m.Annotations)];

					  for(int i = 0; i < m.Annotations.Count; i++)
					  {
						  var ann = m.Annotations[i];
						  if (ann is AnnotationLine l)
						  {
							  var dict = (JsonObject)anns[i];
							  var jStart = dict[nameof(l.StartConnection)];
							  if (jStart is JsonString start)
							  {
								  l.StartConnection = m.Annotations.OfType<AnnotationTextBar>().FirstOrDefault(b => b.Name == start.Value);
							  }

							  var jEnd = dict[nameof(l.EndConnection)];
							  if (jEnd is JsonString end)
							  {
								  l.EndConnection = m.Annotations.OfType<AnnotationTextBar>().FirstOrDefault(b => b.Name == end.Value);
							  }
						  }

					  }
				  }

		static string GetTitleDockAreaName(Title m) => ((DrawCustomizableComponent)m.DockArea)?.Name;
		static void SetTitleDockAreaName(Title d, string a) { }
		static string GetLegendDockAreaName(Legend m) => ((DrawCustomizableComponent)m.DockArea)?.Name;
		static void SetLegendDockAreaName(Legend d, string a) { }

		#endregion ChartCoders

		#region ChartControlCoders

		/// <summary>
		/// Always returns null, so no name is written for the chart control here.
		/// </summary>
		static string GetChartControlName(ChartControl m) => null;
		/// <summary>
		/// Ignores the decoded string and always sets the image type to PNG.
		/// </summary>
		static void SetChartControlImageType(ChartControl d, string a) => d.ImageType = ImageTypes.PNG;

		static void ApplyChartControlSettings(ChartControl d, JsonValue a) { }

		/// <summary>
		/// Titles and legends are matched with their JSON entries by position, and each DockArea
		/// name is resolved against the control's chart areas, the first match by name winning.
		/// </summary>
		static void DecodeChartControl(ChartControl d, JsonValue a)
			{
				var json = (JsonObject)a;
				var jTitles = json[nameof(ChartControl.Titles)] as JsonArray;
				if (jTitles != null)
				{
					for (var i = 0; i < d.Titles.Count; i++)
					{
						if (jTitles[i] is JsonObject jTitle)
						{
							var jArea = jTitle[nameof(Title.DockArea)];
							if (jArea is JsonString area)
							{
								d.Titles[i].DockArea = d.ChartAreas.OfType<ChartArea>().FirstOrDefault(b => b.Name == area.Value);
							}
						}
					}
				}

				var jLegends = json[nameof(ChartControl.Legends)] as JsonArray;
				if (jLegends != null)
				{
					for (var i = 0; i < d.Legends.Count; i++)
					{
						if (jLegends[i] is JsonObject jLegend)
						{
							var jArea = jLegend[nameof(Legend.DockArea)];
							if (jArea is JsonString area)
							{
								d.Legends[i].DockArea = d.ChartAreas.OfType<ChartArea>().FirstOrDefault(b => b.Name == area.Value);
							}
						}
					}
				}
			}
				
		#endregion ChartControlCoders
	}

	internal static class CheckBoxMapping
	{
		/// <summary>
		/// Layers the shared report-control coders: the class base is wrapped with control,
		/// location and border handling, then the check box's own properties are added (Checked
		/// defaulting to false, optional Text, CheckAlignment defaulting to MiddleLeft). Padding is
		/// added through PaddingConverter, and the outer Style wrapper reads and writes Style and
		/// ClassName.
		/// </summary>
		public static readonly Coder<CheckBox> Instance =
			ReportControlCoders.Style(
				Coders.Pipe(
					ReportControlCoders.Border(ReportControlCoders.Location(ReportControlCoders.Control(JsonCoders.Class<CheckBox>(), nameof(CheckBox)))).
					Prop("Checked", c => c.Checked, Coders.BoolDefFalse).
					Prop("Text", c => c.Text, Coders.OptionalString).
					Prop("CheckAlignment", c => c.CheckAlignment, Coders.Enum(ContentAlignment.MiddleLeft)).
					End(),
					(c, v) => PaddingConverter.Encode(c.Padding, v),
					(c, v) => c.Padding = PaddingConverter.Decode(v)),
				c => (c.Style, c.ClassName),
				(c, style, className) =>
				{
					c.ClassName = className;
					c.Style = style;
				});
	}
}
