/*
 * Reads and writes a map report item and its whole tree of parts (viewport, layers, legends,
 * titles, scales, rules, spatial elements, data regions) to and from RDL XML. Reading is done by
 * callbacks of the form (reader, item) => bool. Each one handles the child element it knows and
 * returns false for any other. Readers for derived types first offer the element to the reader for
 * their base type, so ReadTitle tries ReadDockableSubItem, which tries ReadSubItem. ReadObject and
 * ReadCollection create the objects and drive these callbacks. Writing mirrors the same tree,
 * leaves out many values that equal their defaults, and takes element names from property or type
 * names, so those names must match the RDL element names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using MapCoordinateSystem = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapCoordinateSystem;
using MapProjection = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapProjection;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
   internal sealed partial class MapReportSerializer : ReportItemSerializerBase<Map>
   {
      /// <summary>
      /// The base serializer gets the context returned by manager.Fork2010(), not manager itself,
      /// along with Map as the element name it handles.
      /// </summary>
      public MapReportSerializer(RdlSerializationContext manager)
         : base(manager.Fork2010(), "Map")
      {
      }

      protected override void ReadProperties2(RdlXmlReader reader, Map map)
      {
         // ReadMapElement handles the map-specific children and ReadReportItemName is passed as
         // the second callback; both run inside the shared ReadItemProperties loop of the base
         // class.
         ReadItemProperties(reader, map, ReadMapElement, ReadReportItemName);
         // Set after every child has been read, so any map loaded from XML ends with InWizardMode
         // false, whatever the document contained.
         map.InWizardMode = false;
      }

      private bool ReadMapElement(Map map, RdlXmlReader reader, ReportElementSerializer<Map> serializer)
      {
         // Properties shared with other report items are offered to ReadReportItemAttribute first,
         // and the map-specific switch runs only when it declines the element.
         if (ReadReportItemAttribute(reader, map, serializer))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "LayerName":
               map.LayerName = reader.ReadString();
               break;
            case "MapLayers":
               // ReadLayers picks the concrete layer class from each child element's name and
               // returns them in document order; they are appended to any layers already present.
               map.MapLayers.AddRange(ReadLayers(reader));
               break;
            case "MapTitles":
               // Titles, legends and data regions pass a name setter, so the Name attribute of
               // each item element is copied into item.Name before its child properties are read.
               map.MapTitles.AddRange(this.ReadCollection<MapTitle>(reader, "MapTitle", (item, itemName) => item.Name = itemName, ReadTitle));
               break;
            case "PageBreak":
               // PageBreak and ActionInfo go through the serializer's surrogate reader rather than
               // through a property callback of this class.
               map.PageBreak = serializer.ReadSurrogateNamed<PageBreak>("PageBreak", reader);
               break;
            case "ActionInfo":
               map.ActionInfo = serializer.ReadSurrogateNamed<ActionInfo>("ActionInfo", reader);
               break;
            case "MapLegends":
               map.MapLegends.AddRange(this.ReadCollection<MapLegend>(reader, "MapLegend", (item, itemName) => item.Name = itemName, ReadLegend));
               break;
            case "AntiAliasing":
               map.AntiAliasing = ReadExpression(reader);
               break;
            case "TileLanguage":
               map.TileLanguage = ReadExpression(reader);
               break;
            case "DocumentMapLabel":
               map.DocumentMapLabel = ReadExpression(reader);
               break;
            case "MapDistanceScale":
               // ReadObject always builds a new MapDistanceScale, so a second MapDistanceScale
               // element in the same map replaces the first one instead of merging with it.
               map.MapDistanceScale = this.ReadObject<MapDistanceScale>(reader, ReadDistanceScale);
               break;
            case "MapBorderSkin":
               map.MapBorderSkin = this.ReadObject<MapBorderSkin>(reader, ReadBorderSkin);
               break;
            case "MapColorScale":
               map.MapColorScale = this.ReadObject<MapColorScale>(reader, ReadColorScale);
               break;
            case "MapDataRegions":
               map.MapDataRegions.AddRange(this.ReadCollection<MapDataRegion>(reader, "MapDataRegion", (item, itemName) => item.Name = itemName, ReadDataRegion));
               break;
            case "MapViewport":
               map.MapViewport = this.ReadObject<MapViewport>(reader, ReadViewport);
               break;
            case "MaximumSpatialElementCount":
               // The count is read through ReadZIndex with the bounds 0 and int.MaxValue;
               // MaximumTotalPointCount just below uses the same call and bounds.
               map.MaximumSpatialElementCount = ReadZIndex(reader, 0, int.MaxValue);
               break;
            case "MaximumTotalPointCount":
               map.MaximumTotalPointCount = ReadZIndex(reader, 0, int.MaxValue);
               break;
            case "ShadowIntensity":
               // ShadowIntensity is parsed with the Float result type, unlike the ReadExpression
               // calls around it. On writing, the value is left out when it matches the default of
               // 25.
               map.ShadowIntensity = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "TextAntiAliasingQuality":
               map.TextAntiAliasingQuality = ReadExpression(reader);
               break;
            case "PageName":
               map.PageName = ReadExpression(reader);
               break;
            case "AccessibleDescription":
               map.AccessibleDescription = ReadExpression(reader);
               break;
            // Returning false tells the caller this element was not consumed here, so the caller
            // decides what happens to it.
            default:
               return false;
         }

         return true;
      }

      protected override void WriteProperties2(XmlWriter writer, Map map)
      {
         // Elements come out in the order of the calls below. The Name attribute is written first
         // because XmlWriter accepts attributes only before an element has any child content.
         writer.WriteStartElement("Map");
         writer.WriteAttributeString("Name", map.Name);
         WriteReportItemAttributes(writer, map);
         // WriteTypedElement names the element after the static type argument, here MapViewport,
         // and writes nothing when the value is null.
         this.WriteTypedElement<MapViewport>(writer, map.MapViewport, WriteViewport);
         // WriteCollection appends an s to the item name, so MapDataRegion items land inside a
         // MapDataRegions wrapper, which is the name ReadMapElement switches on.
         this.WriteCollection<MapDataRegion>(writer, "MapDataRegion", map.MapDataRegions, WriteDataRegion);
         // Layers need their own writer because each entry is written under the name of its
         // concrete layer type.
         WriteLayers(writer, map.MapLayers);
         this.WriteCollection<MapLegend>(writer, "MapLegend", map.MapLegends, WriteLegend);
         this.WriteCollection<MapTitle>(writer, "MapTitle", map.MapTitles, WriteTitle);
         this.WriteTypedElement<MapDistanceScale>(writer, map.MapDistanceScale, WriteDistanceScale);
         this.WriteTypedElement<MapColorScale>(writer, map.MapColorScale, WriteColorScale);

         // Both limits are written only when they differ from 20000 and 1000000. XmlConvert gives
         // culture-independent digits, so a map still at 20000 produces no element and a limit of
         // 5000 is written as 5000.
         if (map.MaximumSpatialElementCount != 20000)
         {
            writer.WriteElementString("MaximumSpatialElementCount", XmlConvert.ToString(map.MaximumSpatialElementCount));
         }

         if (map.MaximumTotalPointCount != 1000000)
         {
            writer.WriteElementString("MaximumTotalPointCount", XmlConvert.ToString(map.MaximumTotalPointCount));
         }

         // The default is formatted with the invariant culture, giving the text 25, so an
         // unchanged ShadowIntensity is dropped however the machine formats numbers.
         this.WriteExpressionIfNotDefault(writer, map, m => m.ShadowIntensity, 25.0.ToString(CultureInfo.InvariantCulture));
         // Enum defaults are compared by name: a TextAntiAliasingQuality holding High, in any
         // letter case, is left out.
         this.WriteExpressionIfNotDefault(writer, map, m => m.TextAntiAliasingQuality, TextAntiAliasingQuality.High.ToString());
         this.WriteExpressionProperty(writer, map, m => m.ToolTip);
         this.WriteTypedElement<MapBorderSkin>(writer, map.MapBorderSkin, WriteBorderSkin);
         this.WriteNonEmpty<PageBreak>(writer, map.PageBreak);
         this.WriteExpressionProperty(writer, map, m => m.PageName);
         // AntiAliasing follows the same rule, with the enum name All as the default.
         this.WriteExpressionIfNotDefault(writer, map, m => m.AntiAliasing, AntiAliasing.All.ToString());

         // TileLanguage is written only when it has text.
         if (!string.IsNullOrEmpty(map.TileLanguage))
         {
            this.WriteExpressionProperty(writer, map, m => m.TileLanguage);
         }

         this.WriteNonEmpty<ActionInfo>(writer, map.ActionInfo);
         this.WriteStringProperty(writer, map, m => m.DataElementName);
         this.WriteExpressionProperty(writer, map, m => m.Label);
         this.WriteExpressionProperty(writer, map, m => m.DocumentMapLabel);

         // DataElementOutput is left out while it holds Output and otherwise written as the enum
         // name. Layers, spatial element templates and appearance rules use the same pattern.
         if (map.DataElementOutput != DataElementOutput.Output)
         {
            writer.WriteElementString("DataElementOutput", map.DataElementOutput.ToString());
         }

         // AccessibleDescription goes through WriteValue, guarded by IsNotNullOrEmptyExpression,
         // so that predicate decides whether the element appears.
         WriteValue(writer, "AccessibleDescription", map.AccessibleDescription, new Predicate<ExpressionInfo>[] { IsNotNullOrEmptyExpression });
         writer.WriteEndElement();
      }

      private bool ReadDistanceScale(RdlXmlReader reader, MapDistanceScale item)
      {
         // ReadDockableSubItem falls back to ReadSubItem, so a distance scale also accepts
         // margins, style, location, size and z-order before its own two colors are tried.
         if (ReadDockableSubItem(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "ScaleColor":
               item.ScaleColor = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "ScaleBorderColor":
               item.ScaleBorderColor = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteDistanceScale(XmlWriter writer, MapDistanceScale item)
      {
         WriteDockableSubItem(writer, item);
         // The scale colors default to White and DarkGray; a ScaleColor of white in any letter
         // case is not written.
         this.WriteExpressionIfNotDefault(writer, item, m => m.ScaleColor, "White");
         this.WriteExpressionIfNotDefault(writer, item, m => m.ScaleBorderColor, "DarkGray");
      }

      /// <summary>
      /// Left and Top are parsed as Float expressions, while Unit stays general text so it can hold
      /// a unit name.
      /// </summary>
      private bool ReadLocation(RdlXmlReader reader, MapLocation item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "Left":
               item.Left = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "Top":
               item.Top = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "Unit":
               item.Unit = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteLocation(XmlWriter writer, MapLocation item)
      {
         // The defaults are 0, 0 and the Percentage unit, the same values WriteViewport compares
         // before it decides to emit a MapLocation at all.
         this.WriteExpressionIfNotDefault(writer, item, m => m.Left, "0");
         this.WriteExpressionIfNotDefault(writer, item, m => m.Top, "0");
         this.WriteExpressionIfNotDefault(writer, item, m => m.Unit, MapUnit.Percentage);
      }

      private bool ReadSize(RdlXmlReader reader, MapSize item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "Width":
               item.Width = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "Height":
               item.Height = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "Unit":
               item.Unit = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteSize(XmlWriter writer, MapSize item)
      {
         // Width and Height are written whenever they have text; only Unit is compared with its
         // Percentage default.
         this.WriteExpressionProperty(writer, item, m => m.Width);
         this.WriteExpressionProperty(writer, item, m => m.Height);
         this.WriteExpressionIfNotDefault(writer, item, m => m.Unit, "Percentage");
      }

      private bool ReadBorderSkin(RdlXmlReader reader, MapBorderSkin item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "MapBorderSkinType":
               // MapBorderSkinType goes through ReadExpression, while Style is read by the
               // surrogate reader under the element name Style.
               item.MapBorderSkinType = ReadExpression(reader);
               break;
            case "Style":
               item.Style = this.ReadSurrogateNamed<Style>("Style", reader);
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteBorderSkin(XmlWriter writer, MapBorderSkin item)
      {
         this.WriteExpressionProperty(writer, item, m => m.MapBorderSkinType);
         this.WriteNonEmpty<Style>(writer, item.Style);
      }

      private bool ReadViewport(RdlXmlReader reader, MapViewport item)
      {
         // A viewport is a sub-item, so margins, style, location, size and z-order are handled by
         // ReadSubItem before the viewport-specific switch.
         if (ReadSubItem(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "MapProjection":
               item.MapProjection = ExpressionInfo.Parse(reader.ReadString());
               break;
            // MapCustomView, MapDataBoundView and MapElementView all assign the one MapView
            // property, so when a document holds several of them, the last one read is kept.
            case "MapCustomView":
               item.MapView = this.ReadObject<MapCustomView>(reader, ReadCustomView);
               break;
            case "ContentMargin":
               item.ContentMargin = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "ProjectionCenterX":
               // The projection centres, the zoom limits and SimplificationResolution are parsed
               // as Float expressions; the other viewport values stay general text.
               item.ProjectionCenterX = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "ProjectionCenterY":
               item.ProjectionCenterY = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "MaximumZoom":
               item.MaximumZoom = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "MinimumZoom":
               item.MinimumZoom = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "MapDataBoundView":
               item.MapView = this.ReadObject<MapDataBoundView>(reader, ReadDataBoundView);
               break;
            case "GridUnderContent":
               item.GridUnderContent = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "MapMeridians":
               // Meridians and parallels share the MapGridLines type and the ReadGridLines
               // callback, and differ only in the element name that selects the target property.
               item.MapMeridians = this.ReadObject<MapGridLines>(reader, ReadGridLines);
               break;
            case "MapParallels":
               item.MapParallels = this.ReadObject<MapGridLines>(reader, ReadGridLines);
               break;
            case "MapCoordinateSystem":
               item.MapCoordinateSystem = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "MapLimits":
               // ReadObject creates a new MapLimits, and WriteViewport later omits it again when
               // every bound is unset or NaN.
               item.MapLimits = this.ReadObject<MapLimits>(reader, ReadLimits);
               break;
            case "MapElementView":
               item.MapView = this.ReadObject<MapElementView>(reader, ReadElementView);
               break;
            case "SimplificationResolution":
               item.SimplificationResolution = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// Writes the properties shared by every map sub-item. Margins default to 0in and ZIndex to
      /// 0, so an untouched sub-item contributes only a non-empty Style. MapLocation and MapSize
      /// are left to the callers, which treat them differently.
      /// </summary>
      private void WriteSubItem(XmlWriter writer, MapSubItem item)
      {
         this.WriteNonEmpty<Style>(writer, item.Style);
         this.WriteExpressionIfNotDefault(writer, item, m => m.LeftMargin, "0in");
         this.WriteExpressionIfNotDefault(writer, item, m => m.RightMargin, "0in");
         this.WriteExpressionIfNotDefault(writer, item, m => m.TopMargin, "0in");
         this.WriteExpressionIfNotDefault(writer, item, m => m.BottomMargin, "0in");
         this.WriteExpressionIfNotDefault(writer, item, m => m.ZIndex, "0");
      }

      private void WriteViewport(XmlWriter writer, MapViewport item)
      {
         // The sub-item part comes first, so the margins and style precede the viewport-specific
         // elements in the output.
         WriteSubItem(writer, item);

         // MapLocation is skipped only when all three parts match 0, 0 and Percentage, compared as
         // text ignoring case. EqualsIgnoreCase returns false for a null part, so a location with
         // Left unset is still written, and WriteLocation then leaves that part out.
         if (item.MapLocation != null)
         {
            if (!EqualsIgnoreCase(item.MapLocation.Left, "0")
                || !EqualsIgnoreCase(item.MapLocation.Top, "0")
                || !EqualsIgnoreCase(item.MapLocation.Unit, MapUnit.Percentage.ToString()))
            {
               this.WriteTypedElement<MapLocation>(writer, item.MapLocation, WriteLocation);
            }
         }

         // MapSize follows the same rule with 100, 100 and Percentage. A size of 100 by 50 percent
         // fails the Height test and is written; WriteSize then emits Width and Height and omits
         // the default Unit.
         if (item.MapSize != null)
         {
            if (!EqualsIgnoreCase(item.MapSize.Width, "100")
                || !EqualsIgnoreCase(item.MapSize.Height, "100")
                || !EqualsIgnoreCase(item.MapSize.Unit, "Percentage"))
            {
               this.WriteTypedElement<MapSize>(writer, item.MapSize, WriteSize);
            }
         }

         // Enum defaults pass through Convert.ToString, so they compare by name, for example
         // Planar and Equirectangular.
         this.WriteExpressionIfNotDefault(writer, item, m => m.MapCoordinateSystem, MapCoordinateSystem.Planar);
         this.WriteExpressionIfNotDefault(writer, item, m => m.MapProjection, MapProjection.Equirectangular);
         // The projection centres default to NaN, so a centre whose text is NaN in any letter case
         // is omitted.
         this.WriteExpressionIfNotDefault(writer, item, m => m.ProjectionCenterX, double.NaN);
         this.WriteExpressionIfNotDefault(writer, item, m => m.ProjectionCenterY, double.NaN);

         // Writing MapLimits only when IsDefaultLimits says no keeps all-NaN limits out of the
         // output, even when a MapLimits object exists.
         if (!IsDefaultLimits(item.MapLimits))
         {
            this.WriteTypedElement<MapLimits>(writer, item.MapLimits, WriteLimits);
         }

         // Zoom limits default to 20000 and 20. A MaximumZoom whose text is 20000 matches the
         // invariant text of 20000.0 and is dropped, while 15000 is written.
         this.WriteExpressionIfNotDefault(writer, item, m => m.MaximumZoom, 20000.0);
         this.WriteExpressionIfNotDefault(writer, item, m => m.MinimumZoom, 20.0);
         this.WriteExpressionIfNotDefault(writer, item, m => m.ContentMargin, "10pt");
         this.WriteExpressionIfNotDefault(writer, item, m => m.GridUnderContent, false.ToString());
         // SimplificationResolution defaults to 0.0, which Convert.ToString turns into the text 0.
         this.WriteExpressionIfNotDefault(writer, item, m => m.SimplificationResolution, 0.0);
         // A cast that fails gives null and WriteTypedElement then writes nothing, so each of
         // these three lines emits only when MapView is of its type, and names the element after
         // that type.
         this.WriteTypedElement<MapCustomView>(writer, item.MapView as MapCustomView, WriteCustomView);
         this.WriteTypedElement<MapElementView>(writer, item.MapView as MapElementView, WriteElementView);
         this.WriteTypedElement<MapDataBoundView>(writer, item.MapView as MapDataBoundView, WriteDataBoundView);
         // Meridians and parallels share the MapGridLines type, so WriteWrapped is given explicit
         // names; a name taken from the type could not tell the two apart.
         this.WriteWrapped<MapGridLines>(writer, "MapMeridians", item.MapMeridians, WriteGridLines);
         this.WriteWrapped<MapGridLines>(writer, "MapParallels", item.MapParallels, WriteGridLines);
      }

      /// <summary>
      /// A missing MapLimits counts as default. Each of the four bounds counts as default when it
      /// is null, empty, or equal to NaN ignoring case. For example, MinimumX of nan with the other
      /// three unset gives true, while a single bound of 10 gives false and the whole MapLimits
      /// element is written.
      /// </summary>
      private static bool IsDefaultLimits(MapLimits limits)
      {
         if (limits == null)
         {
            return true;
         }
         // NaN is formatted with the invariant culture, so the text compared against is NaN on
         // every machine.
         string defaultLimit = double.NaN.ToString(CultureInfo.InvariantCulture);
         Func<ExpressionInfo, bool> isDefault = limit =>
                                 {
                                    if (!(limit == null || limit == ExpressionInfo.EmptyString))
                                    {
                                       return EqualsIgnoreCase(limit, defaultLimit);
                                    }
                                    return true;
                                 };
         // All four bounds must pass. The && chain stops at the first bound that is not default.
         return isDefault(limits.MinimumX) && isDefault(limits.MaximumX) && isDefault(limits.MinimumY) && isDefault(limits.MaximumY);
      }

      /// <summary>
      /// Zoom is the only property shared by all view kinds; each specific view reader calls this
      /// first and parses Zoom as a Float expression.
      /// </summary>
      private bool ReadView(RdlXmlReader reader, MapView item)
      {
         if (reader.LocalName == "Zoom")
         {
            item.Zoom = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
         }
         else
         {
            return false;
         }

         return true;
      }

      /// <summary>
      /// A custom view adds a centre point, read as Float expressions, on top of the shared Zoom.
      /// </summary>
      private bool ReadCustomView(RdlXmlReader reader, MapCustomView item)
      {
         if (ReadView(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "CenterX":
               item.CenterX = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "CenterY":
               item.CenterY = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// Writes any non-empty Zoom, with no default check; element and data-bound views use it.
      /// </summary>
      private void WriteView(XmlWriter writer, MapView item)
      {
         this.WriteExpressionProperty(writer, item, m => m.Zoom);
      }

      private void WriteCustomView(XmlWriter writer, MapCustomView item)
      {
         // Custom views write Zoom themselves with a default of 100 instead of calling WriteView,
         // so a zoom of 100 is left out here but kept in the other view kinds. CenterX and CenterY
         // default to 50.
         this.WriteExpressionIfNotDefault(writer, item, m => m.Zoom, 100.0);
         this.WriteExpressionIfNotDefault(writer, item, m => m.CenterX, 50.0);
         this.WriteExpressionIfNotDefault(writer, item, m => m.CenterY, 50.0);
      }

      private bool ReadElementView(RdlXmlReader reader, MapElementView item)
      {
         if (ReadView(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "LayerName":
               item.LayerName = reader.ReadString();
               break;
            case "MapBindingFieldPairs":
               // Binding field pairs pass a null name setter, so no Name attribute is read for
               // them; only their child elements fill them.
               item.MapBindingFieldPairs.AddRange(this.ReadCollection<MapBindingFieldPair>(reader, "MapBindingFieldPair", null, ReadBindingFieldPair));
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteElementView(XmlWriter writer, MapElementView item)
      {
         // The shared Zoom comes first, then the layer name and the binding pairs inside a
         // MapBindingFieldPairs wrapper.
         WriteView(writer, item);
         this.WriteExpressionProperty(writer, item, m => m.LayerName);
         this.WriteCollection<MapBindingFieldPair>(writer, "MapBindingFieldPair", item.MapBindingFieldPairs, WriteBindingFieldPair);
      }

      private bool ReadDataBoundView(RdlXmlReader reader, MapDataBoundView item)
      {
         // A data-bound view carries nothing beyond the shared Zoom, so any other child element is
         // reported as unknown.
         return ReadView(reader, item);
      }

      private void WriteDataBoundView(XmlWriter writer, MapDataBoundView item)
      {
         WriteView(writer, item);
      }

      /// <summary>
      /// Interval is parsed as a Float expression, while the flags and the label position stay
      /// general text.
      /// </summary>
      private bool ReadGridLines(RdlXmlReader reader, MapGridLines item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "Hidden":
               item.Hidden = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "Style":
               item.Style = this.ReadSurrogateNamed<Style>("Style", reader);
               break;
            case "Interval":
               item.Interval = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "ShowLabels":
               item.ShowLabels = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "LabelPosition":
               item.LabelPosition = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteGridLines(XmlWriter writer, MapGridLines item)
      {
         // The defaults are not hidden, interval NaN, labels off and label position Near. Style
         // comes last and only when it is not empty.
         this.WriteExpressionIfNotDefault(writer, item, m => m.Hidden, false.ToString());
         this.WriteExpressionIfNotDefault(writer, item, m => m.Interval, double.NaN);
         this.WriteExpressionIfNotDefault(writer, item, m => m.ShowLabels, false.ToString());
         this.WriteExpressionIfNotDefault(writer, item, m => m.LabelPosition, MapGridLines.LabelPositionType.Near);
         this.WriteNonEmpty<Style>(writer, item.Style);
      }

      /// <summary>
      /// All four bounds are parsed as Float expressions. Any bound that is absent stays unset,
      /// which IsDefaultLimits treats as default.
      /// </summary>
      private bool ReadLimits(RdlXmlReader reader, MapLimits item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "MinimumX":
               item.MinimumX = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "MinimumY":
               item.MinimumY = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "MaximumX":
               item.MaximumX = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "MaximumY":
               item.MaximumY = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteLimits(XmlWriter writer, MapLimits item)
      {
         // Each bound is left out when its text is NaN. With the Min bounds set to 0 and the Max
         // bounds to NaN, only MinimumX and MinimumY are written.
         this.WriteExpressionIfNotDefault(writer, item, m => m.MinimumX, double.NaN);
         this.WriteExpressionIfNotDefault(writer, item, m => m.MinimumY, double.NaN);
         this.WriteExpressionIfNotDefault(writer, item, m => m.MaximumX, double.NaN);
         this.WriteExpressionIfNotDefault(writer, item, m => m.MaximumY, double.NaN);
      }

      /// <summary>
      /// Dockable sub-items add action, position, visibility, tooltip and docking to the sub-item
      /// properties. ReadSubItem is tried first, so any element name it knows is handled there.
      /// </summary>
      private bool ReadDockableSubItem(RdlXmlReader reader, MapDockableSubItem item)
      {
         if (ReadSubItem(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "ActionInfo":
               // ActionInfo is read by the surrogate reader under its own element name, like the
               // Style elements elsewhere in this class.
               item.ActionInfo = this.ReadSurrogateNamed<ActionInfo>("ActionInfo", reader);
               break;
            case "Position":
               item.Position = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "Hidden":
               item.Hidden = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "ToolTip":
               item.ToolTip = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "DockOutsideViewport":
               item.DockOutsideViewport = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// This is the lowest reader in the sub-item chain. MapLocation and MapSize come from
      /// ReadObject, which creates new objects that replace whatever the item held before.
      /// </summary>
      private bool ReadSubItem(RdlXmlReader reader, MapSubItem item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "RightMargin":
               item.RightMargin = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "MapLocation":
               item.MapLocation = this.ReadObject<MapLocation>(reader, ReadLocation);
               break;
            case "Style":
               item.Style = this.ReadSurrogateNamed<Style>("Style", reader);
               break;
            case "LeftMargin":
               item.LeftMargin = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "TopMargin":
               item.TopMargin = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "BottomMargin":
               item.BottomMargin = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "MapSize":
               item.MapSize = this.ReadObject<MapSize>(reader, ReadSize);
               break;
            case "ZIndex":
               // ZIndex is parsed with the Integer result type. The margins are kept as general
               // text so they can carry units such as 0in.
               item.ZIndex = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Integer);
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// The color scale is a dockable sub-item; the inherited properties are tried before the
      /// scale's own labels, colors and title.
      /// </summary>
      private bool ReadColorScale(RdlXmlReader reader, MapColorScale item)
      {
         if (ReadDockableSubItem(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "TickMarkLength":
               item.TickMarkLength = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "ColorBarBorderColor":
               item.ColorBarBorderColor = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "LabelInterval":
               // LabelInterval is parsed with the Integer result type, while the other label
               // settings stay general text.
               item.LabelInterval = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Integer);
               break;
            case "LabelFormat":
               item.LabelFormat = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "LabelPlacement":
               item.LabelPlacement = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "LabelBehavior":
               item.LabelBehavior = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "HideEndLabels":
               item.HideEndLabels = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "RangeGapColor":
               item.RangeGapColor = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "MapColorScaleTitle":
               item.MapColorScaleTitle = this.ReadObject<MapColorScaleTitle>(reader, ReadColorScaleTitle);
               break;
            case "NoDataText":
               item.NoDataText = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteColorScale(XmlWriter writer, MapColorScale item)
      {
         // Unlike titles and legends, the color scale writes its own properties first and the
         // dockable sub-item ones last, so its child elements come out in a different order from
         // theirs.
         this.WriteTypedElement<MapColorScaleTitle>(writer, item.MapColorScaleTitle, WriteColorScaleTitle);
         this.WriteExpressionIfNotDefault(writer, item, m => m.TickMarkLength, "2.25pt");
         this.WriteExpressionIfNotDefault(writer, item, m => m.ColorBarBorderColor, "Black");
         // The LabelInterval default is the integer 1, compared as the text 1; an interval of 2 is
         // written.
         this.WriteExpressionIfNotDefault(writer, item, m => m.LabelInterval, 1);
         this.WriteExpressionIfNotDefault(writer, item, m => m.LabelFormat, "#,##0.##");
         // LabelPlacement and LabelBehavior compare against enum names, Alternate and Auto.
         this.WriteExpressionIfNotDefault(writer, item, m => m.LabelPlacement, MapColorScale.MapLabelPlacement.Alternate);
         this.WriteExpressionIfNotDefault(writer, item, m => m.LabelBehavior, MapColorScale.MapLabelBehavior.Auto);
         this.WriteExpressionIfNotDefault(writer, item, m => m.HideEndLabels, "False");
         this.WriteExpressionIfNotDefault(writer, item, m => m.RangeGapColor, "White");
         // NoDataText has no default and is written whenever it has text.
         this.WriteExpressionProperty(writer, item, m => m.NoDataText);
         WriteDockableSubItem(writer, item);
      }

      private bool ReadColorScaleTitle(RdlXmlReader reader, MapColorScaleTitle item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "Caption":
               item.Caption = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "Style":
               item.Style = this.ReadSurrogateNamed<Style>("Style", reader);
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteColorScaleTitle(XmlWriter writer, MapColorScaleTitle item)
      {
         // Passing true writes an empty Caption element when the caption is null or empty, so the
         // title always carries a Caption child.
         this.WriteExpressionProperty(writer, item, m => m.Caption, true);
         this.WriteNonEmpty<Style>(writer, item.Style);
      }

      /// <summary>
      /// Titles go through ReadDockableSubItem and then ReadSubItem before their own text, angle
      /// and shadow are tried.
      /// </summary>
      private bool ReadTitle(RdlXmlReader reader, MapTitle item)
      {
         if (ReadDockableSubItem(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "Text":
               item.Text = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "Angle":
               // Angle is parsed as a Float expression; TextShadowOffset stays text so it can
               // carry a unit such as 0pt.
               item.Angle = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "TextShadowOffset":
               item.TextShadowOffset = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteTitle(XmlWriter writer, MapTitle item)
      {
         // The Name attribute must come before WriteDockableSubItem adds child elements. The
         // enclosing MapTitle element has already been opened by WriteWrapped inside
         // WriteCollection.
         writer.WriteAttributeString("Name", item.Name);
         WriteDockableSubItem(writer, item);
         this.WriteExpressionProperty(writer, item, m => m.Text);
         // The 0.0 default compares as the text 0, so a title angle of 0 is dropped and an angle
         // of 90 is written.
         this.WriteExpressionIfNotDefault(writer, item, m => m.Angle, 0.0);
         this.WriteExpressionIfNotDefault(writer, item, m => m.TextShadowOffset, "0pt");
      }

      /// <summary>
      /// Legends follow the same dockable chain as titles before their layout, font and row
      /// settings.
      /// </summary>
      private bool ReadLegend(RdlXmlReader reader, MapLegend item)
      {
         if (ReadDockableSubItem(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "MapLegendTitle":
               item.MapLegendTitle = this.ReadObject<MapLegendTitle>(reader, ReadLegendTitle);
               break;
            case "Layout":
               item.Layout = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "AutoFitTextDisabled":
               item.AutoFitTextDisabled = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "MinFontSize":
               item.MinFontSize = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "InterlacedRows":
               item.InterlacedRows = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "InterlacedRowsColor":
               item.InterlacedRowsColor = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "EquallySpacedItems":
               item.EquallySpacedItems = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "TextWrapThreshold":
               // TextWrapThreshold is parsed with the Integer result type; the other legend
               // settings stay general text.
               item.TextWrapThreshold = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Integer);
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// Writes the dockable properties, then the shared sub-item ones through WriteSubItem. Unlike
      /// WriteViewport, it writes MapLocation and MapSize whenever they are not null, with no
      /// comparison to defaults. Position defaults to TopCenter.
      /// </summary>
      private void WriteDockableSubItem(XmlWriter writer, MapDockableSubItem item)
      {
         this.WriteNonEmpty<ActionInfo>(writer, item.ActionInfo);
         this.WriteExpressionIfNotDefault(writer, item, m => m.Position, MapDockableSubItem.MapPosition.TopCenter);
         this.WriteExpressionIfNotDefault(writer, item, m => m.DockOutsideViewport, false.ToString());
         this.WriteExpressionIfNotDefault(writer, item, m => m.Hidden, false.ToString());
         this.WriteExpressionProperty(writer, item, m => m.ToolTip);
         WriteSubItem(writer, item);
         this.WriteTypedElement<MapLocation>(writer, item.MapLocation, WriteLocation);
         this.WriteTypedElement<MapSize>(writer, item.MapSize, WriteSize);
      }

      private void WriteLegend(XmlWriter writer, MapLegend item)
      {
         // As with titles, the Name attribute is written before any child content of the MapLegend
         // element.
         writer.WriteAttributeString("Name", item.Name);
         WriteDockableSubItem(writer, item);
         // Layout defaults to AutoTable; the boolean flags compare against the text produced by
         // false.ToString().
         this.WriteExpressionIfNotDefault(writer, item, m => m.Layout, MapLegend.LegendLayout.AutoTable);
         this.WriteExpressionIfNotDefault(writer, item, m => m.AutoFitTextDisabled, false.ToString());
         this.WriteExpressionIfNotDefault(writer, item, m => m.MinFontSize, "7pt");
         this.WriteExpressionIfNotDefault(writer, item, m => m.InterlacedRows, false.ToString());
         this.WriteExpressionIfNotDefault(writer, item, m => m.InterlacedRowsColor, "LightGray");
         this.WriteExpressionIfNotDefault(writer, item, m => m.EquallySpacedItems, false.ToString());
         // The int default 25 compares as the text 25, so a threshold of 25 is omitted.
         this.WriteExpressionIfNotDefault(writer, item, m => m.TextWrapThreshold, 25);
         // The legend title comes last, after all legend-level elements.
         this.WriteTypedElement<MapLegendTitle>(writer, item.MapLegendTitle, WriteLegendTitle);
      }

      /// <summary>
      /// Caption, separator and separator color are kept as general text; Style goes through the
      /// surrogate reader.
      /// </summary>
      private bool ReadLegendTitle(RdlXmlReader reader, MapLegendTitle item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "Style":
               item.Style = this.ReadSurrogateNamed<Style>("Style", reader);
               break;
            case "Caption":
               item.Caption = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "TitleSeparator":
               item.TitleSeparator = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "TitleSeparatorColor":
               item.TitleSeparatorColor = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteLegendTitle(XmlWriter writer, MapLegendTitle item)
      {
         this.WriteExpressionProperty(writer, item, m => m.Caption);
         // TitleSeparator defaults to the enum name None and its color to Gray.
         this.WriteExpressionIfNotDefault(writer, item, m => m.TitleSeparator, MapLegendTitle.LegendTitleSeparator.None);
         this.WriteExpressionIfNotDefault(writer, item, m => m.TitleSeparatorColor, "Gray");
         this.WriteNonEmpty<Style>(writer, item.Style);
      }

      /// <summary>
      /// This is the base reader for every layer kind: visibility mode as text, and the zoom range
      /// and transparency as Float expressions.
      /// </summary>
      private bool ReadLayer(RdlXmlReader reader, MapLayer item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "VisibilityMode":
               item.VisibilityMode = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "MinimumZoom":
               item.MinimumZoom = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "MaximumZoom":
               item.MaximumZoom = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "Transparency":
               item.Transparency = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// Vector layers add data binding and a spatial source on top of the base layer properties,
      /// which ReadLayer handles first.
      /// </summary>
      private bool ReadVectorLayer(RdlXmlReader reader, MapVectorLayer item)
      {
         if (ReadLayer(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "MapDataRegionName":
               item.MapDataRegionName = reader.ReadString();
               break;
            case "DataElementName":
               item.DataElementName = reader.ReadString();
               break;
            // MapShapefile, MapSpatialDataSet and MapSpatialDataRegion all assign MapSpatialData,
            // so only the last of them in the document is kept.
            case "MapShapefile":
               item.MapSpatialData = this.ReadObject<MapShapefile>(reader, ReadShapefile);
               break;
            case "MapSpatialDataSet":
               item.MapSpatialData = this.ReadObject<MapSpatialDataSet>(reader, ReadSpatialDataSet);
               break;
            case "DataElementOutput":
               // DataElementOutput is parsed by ReaderExtensions.ReadEnum, which is given the
               // property's current value as well.
               item.DataElementOutput = ReaderExtensions.ReadEnum<DataElementOutput>(reader, item.DataElementOutput, false);
               break;
            case "MapBindingFieldPairs":
               item.MapBindingFieldPairs.AddRange(this.ReadCollection<MapBindingFieldPair>(reader, "MapBindingFieldPair", null, ReadBindingFieldPair));
               break;
            case "MapSpatialDataRegion":
               item.MapSpatialData = this.ReadObject<MapSpatialDataRegion>(reader, ReadSpatialDataRegion);
               break;
            case "MapFieldDefinitions":
               // Field definitions pass a name setter, so a Name attribute on each
               // MapFieldDefinition is read before its children; a Name child element is read by
               // ReadFieldDefinition too.
               item.MapFieldDefinitions.AddRange(this.ReadCollection<MapFieldDefinition>(reader, "MapFieldDefinition", (definition, definitionName) => definition.Name = definitionName, ReadFieldDefinition));
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// Polygon layers chain through ReadVectorLayer and ReadLayer before their templates, rules
      /// and polygons.
      /// </summary>
      private bool ReadPolygonLayer(RdlXmlReader reader, MapPolygonLayer item)
      {
         if (ReadVectorLayer(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "MapPolygonTemplate":
               item.MapPolygonTemplate = this.ReadObject<MapPolygonTemplate>(reader, ReadPolygonTemplate);
               break;
            case "MapPolygons":
               item.MapPolygons.AddRange(this.ReadCollection<MapPolygon>(reader, "MapPolygon", null, ReadPolygon));
               break;
            case "MapPolygonRules":
               item.MapPolygonRules = this.ReadObject<MapPolygonRules>(reader, ReadPolygonRules);
               break;
            // In a polygon layer the MapMarkerTemplate element fills MapCenterPointTemplate.
            // WritePolygonLayer writes it back under the same name, because WriteTypedElement
            // names the element after the MapMarkerTemplate type.
            case "MapMarkerTemplate":
               item.MapCenterPointTemplate = this.ReadObject<MapMarkerTemplate>(reader, ReadMarkerTemplate);
               break;
            case "MapCenterPointRules":
               item.MapCenterPointRules = this.ReadObject<MapPointRules>(reader, ReadPointRules);
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// Reads the children of a MapLayers wrapper and picks the layer class from each child
      /// element's name. The Name attribute is read before parsing and applied afterwards. Child
      /// elements with other names produce no layer. The loop ends at the end tag whose name
      /// matches the wrapper, and an empty wrapper returns an empty list at once.
      /// </summary>
      private IEnumerable<MapLayer> ReadLayers(RdlXmlReader reader)
      {
         string elementName = reader.LocalName;
         var layers = new List<MapLayer>();

         if (reader.IsEmptyElement)
         {
            return layers;
         }

         while (reader.Read())
         {
            var nodeType = reader.NodeType;

            if (nodeType == XmlNodeType.Element)
            {
               MapLayer layer = null;
               string layerName = null;

               if (reader.AttributeCount > 0)
               {
                  // The attribute lookup happens before ReadObject parses the element;
                  // MoveToElement makes sure the reader is back on the element itself.
                  layerName = reader.GetAttribute("Name");
                  reader.MoveToElement();
               }

               switch (reader.Name)
               {
                  case "MapPolygonLayer":
                     layer = this.ReadObject<MapPolygonLayer>(reader, ReadPolygonLayer);
                     break;
                  case "MapPointLayer":
                     layer = this.ReadObject<MapPointLayer>(reader, ReadPointLayer);
                     break;
                  case "MapLineLayer":
                     layer = this.ReadObject<MapLineLayer>(reader, ReadLineLayer);
                     break;
                  case "MapTileLayer":
                     layer = this.ReadObject<MapTileLayer>(reader, ReadTileLayer);
                     break;
               }

               if (layer != null)
               {
                  // A layer without a Name attribute ends up with a null name, because layerName
                  // starts as null.
                  layer.Name = layerName;
                  layers.Add(layer);
               }
            }
            else if (nodeType == XmlNodeType.EndElement
                     && reader.LocalName == elementName)
            {
               break;
            }
         }

         return layers;
      }

      /// <summary>
      /// A null or empty sequence produces no MapLayers element at all.
      /// </summary>
      private void WriteLayers(XmlWriter writer, IEnumerable<MapLayer> layers)
      {
         if (layers == null)
         {
            return;
         }
         // The sequence is turned into an array once, or reused when it already is one, so Any and
         // the loop do not enumerate it twice.
         var layerArray = layers as MapLayer[] ?? layers.ToArray();

         if (!layerArray.Any())
         {
            return;
         }
         writer.WriteStartElement("MapLayers");

         foreach (var layer in layerArray)
         {
            // Each line writes only when the layer is of its type, under that type's name, so a
            // point layer yields a single MapPointLayer element.
            this.WriteTypedElement<MapPolygonLayer>(writer, layer as MapPolygonLayer, WritePolygonLayer);
            this.WriteTypedElement<MapPointLayer>(writer, layer as MapPointLayer, WritePointLayer);
            this.WriteTypedElement<MapLineLayer>(writer, layer as MapLineLayer, WriteLineLayer);
            this.WriteTypedElement<MapTileLayer>(writer, layer as MapTileLayer, WriteTileLayer);
         }

         writer.WriteEndElement();
      }

      /// <summary>
      /// The defaults are Visible, 50, 200 and 0; they are compared as text ignoring case.
      /// </summary>
      private void WriteLayer(XmlWriter writer, MapLayer item)
      {
         this.WriteExpressionIfNotDefault(writer, item, m => m.VisibilityMode, "Visible");
         this.WriteExpressionIfNotDefault(writer, item, m => m.MinimumZoom, "50");
         this.WriteExpressionIfNotDefault(writer, item, m => m.MaximumZoom, "200");
         this.WriteExpressionIfNotDefault(writer, item, m => m.Transparency, "0");
      }

      private void WriteVectorLayer(XmlWriter writer, MapVectorLayer item)
      {
         WriteLayer(writer, item);
         // Both names are plain strings, written through WriteElement, so an empty or null name
         // produces no element.
         this.WriteStringProperty(writer, item, m => m.MapDataRegionName);
         this.WriteStringProperty(writer, item, m => m.DataElementName);
         this.WriteCollection<MapBindingFieldPair>(writer, "MapBindingFieldPair", item.MapBindingFieldPairs, WriteBindingFieldPair);
         this.WriteCollection<MapFieldDefinition>(writer, "MapFieldDefinition", item.MapFieldDefinitions, WriteFieldDefinition);
         // As with views, the cast picks which spatial-data element appears, named after the
         // runtime type's matching type argument.
         this.WriteTypedElement<MapSpatialDataSet>(writer, item.MapSpatialData as MapSpatialDataSet, WriteSpatialDataSet);
         this.WriteTypedElement<MapSpatialDataRegion>(writer, item.MapSpatialData as MapSpatialDataRegion, WriteSpatialDataRegion);
         this.WriteTypedElement<MapShapefile>(writer, item.MapSpatialData as MapShapefile, WriteShapefile);

         // This check runs after the spatial source, so DataElementOutput comes last among the
         // vector-layer elements.
         if (item.DataElementOutput != DataElementOutput.Output)
         {
            writer.WriteElementString("DataElementOutput", item.DataElementOutput.ToString());
         }
      }

      /// <summary>
      /// The Name attribute comes first because attributes must precede content. The
      /// polygon-specific elements are then written before the shared vector-layer ones from
      /// WriteVectorLayer.
      /// </summary>
      private void WritePolygonLayer(XmlWriter writer, MapPolygonLayer item)
      {
         writer.WriteAttributeString("Name", item.Name);
         this.WriteTypedElement<MapPolygonTemplate>(writer, item.MapPolygonTemplate, WritePolygonTemplate);
         WritePolygonRules(item.MapPolygonRules, writer);
         this.WriteTypedElement<MapMarkerTemplate>(writer, item.MapCenterPointTemplate, WriteMarkerTemplate);
         // The center-point rules reuse the MapPointRules type, so they are wrapped under the
         // explicit name MapCenterPointRules, which is the element ReadPolygonLayer switches on.
         this.WriteWrapped<MapPointRules>(writer, "MapCenterPointRules", item.MapCenterPointRules, WritePointRules);
         this.WriteCollection<MapPolygon>(writer, "MapPolygon", item.MapPolygons, WritePolygon);
         WriteVectorLayer(writer, item);
      }

      private bool ReadPointLayer(RdlXmlReader reader, MapPointLayer item)
      {
         if (ReadVectorLayer(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "MapMarkerTemplate":
               // In a point layer the MapMarkerTemplate element fills MapPointTemplate, which
               // WritePointLayer writes back under the same type-derived name.
               item.MapPointTemplate = this.ReadObject<MapMarkerTemplate>(reader, ReadMarkerTemplate);
               break;
            case "MapPoints":
               // Points pass no name setter, so they are identified only by their child elements.
               item.MapPoints.AddRange(this.ReadCollection<MapPoint>(reader, "MapPoint", null, ReadPoint));
               break;
            case "MapPointRules":
               item.MapPointRules = this.ReadObject<MapPointRules>(reader, ReadPointRules);
               break;
            default:
               return false;
         }

         return true;
      }

      private void WritePointLayer(XmlWriter writer, MapPointLayer item)
      {
         writer.WriteAttributeString("Name", item.Name);
         this.WriteTypedElement<MapMarkerTemplate>(writer, item.MapPointTemplate, WriteMarkerTemplate);
         this.WriteWrapped<MapPointRules>(writer, "MapPointRules", item.MapPointRules, WritePointRules);
         this.WriteCollection<MapPoint>(writer, "MapPoint", item.MapPoints, WritePoint);
         WriteVectorLayer(writer, item);
      }

      private bool ReadLineLayer(RdlXmlReader reader, MapLineLayer item)
      {
         if (ReadVectorLayer(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "MapLineTemplate":
               // The line template and the line rules go through ReadObject, which gives each
               // occurrence a fresh object.
               item.MapLineTemplate = this.ReadObject<MapLineTemplate>(reader, ReadLineTemplate);
               break;
            case "MapLines":
               item.MapLines.AddRange(this.ReadCollection<MapLine>(reader, "MapLine", null, ReadLine));
               break;
            case "MapLineRules":
               item.MapLineRules = this.ReadObject<MapLineRules>(reader, ReadLineRules);
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteLineLayer(XmlWriter writer, MapLineLayer item)
      {
         writer.WriteAttributeString("Name", item.Name);
         this.WriteTypedElement<MapLineTemplate>(writer, item.MapLineTemplate, WriteLineTemplate);
         this.WriteWrapped<MapLineRules>(writer, "MapLineRules", item.MapLineRules, WriteLineRules);
         this.WriteCollection<MapLine>(writer, "MapLine", item.MapLines, WriteLine);
         WriteVectorLayer(writer, item);
      }

      /// <summary>
      /// Tile layers share only the base layer properties, not the vector-layer ones, so ReadLayer
      /// is the only fallback here.
      /// </summary>
      private bool ReadTileLayer(RdlXmlReader reader, MapTileLayer item)
      {
         if (ReadLayer(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "Provider":
               // Provider and TileStyle are taken as plain strings rather than parsed expressions.
               item.Provider = reader.ReadString();
               break;
            case "TileStyle":
               item.TileStyle = reader.ReadString();
               break;
            case "MapTiles":
               // Tiles pass a name setter, so each MapTile element's Name attribute becomes the
               // tile name before its children are read.
               item.MapTiles.AddRange(this.ReadCollection<MapTile>(reader, "MapTile", (tile, tileName) => tile.Name = tileName, ReadTile));
               break;
            case "UseSecureConnection":
               item.UseSecureConnection = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteTileLayer(XmlWriter writer, MapTileLayer item)
      {
         writer.WriteAttributeString("Name", item.Name);
         WriteLayer(writer, item);
         // TileStyle defaults to Road, and UseSecureConnection below defaults to the text False.
         this.WriteExpressionIfNotDefault(writer, item, m => m.TileStyle, "Road");
         this.WriteCollection<MapTile>(writer, "MapTile", item.MapTiles, WriteTile);
         this.WriteExpressionIfNotDefault(writer, item, m => m.UseSecureConnection, "False");

         // Provider is left out only while it equals one fixed provider name. Any other value,
         // null included, is handed to WriteDDElementString together with Manager2.
         if (item.Provider != "Bing")
         {
            WriterExtensions.WriteDDElementString(writer, "Provider", (string)item.Provider, Manager2);
         }
      }

      /// <summary>
      /// All three tile properties are read as raw strings, and TileData keeps whatever text the
      /// element holds.
      /// </summary>
      private bool ReadTile(RdlXmlReader reader, MapTile item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "Name":
               item.Name = reader.ReadString();
               break;
            case "MIMEType":
               item.MIMEType = reader.ReadString();
               break;
            case "TileData":
               item.TileData = reader.ReadString();
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// Name, MIMEType and TileData are written as child elements. On reading, ReadCollection also
      /// accepts a Name attribute, so either form sets the tile name.
      /// </summary>
      private void WriteTile(System.Xml.XmlWriter writer, MapTile item)
      {
         this.WriteStringProperty(writer, item, m => m.Name);
         this.WriteStringProperty(writer, item, m => m.MIMEType);
         this.WriteStringProperty(writer, item, m => m.TileData);
      }

      /// <summary>
      /// Points take VectorData and MapFields from ReadSpatialElement, then their own template
      /// settings.
      /// </summary>
      private bool ReadPoint(RdlXmlReader reader, MapPoint item)
      {
         if (ReadSpatialElement(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "UseCustomPointTemplate":
               item.UseCustomPointTemplate = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "MapMarkerTemplate":
               item.MapPointTemplate = this.ReadObject<MapMarkerTemplate>(reader, ReadMarkerTemplate);
               break;
            default:
               return false;
         }

         return true;
      }

      private void WritePoint(XmlWriter writer, MapPoint item)
      {
         // The spatial element data comes first, then the custom-template flag, which has no
         // default check, and the marker template.
         WriteSpatialElement(writer, item);
         this.WriteExpressionProperty(writer, item, m => m.UseCustomPointTemplate);
         this.WriteTypedElement<MapMarkerTemplate>(writer, item.MapPointTemplate, WriteMarkerTemplate);
      }

      /// <summary>
      /// Line templates fall back to ReadSpatialElementTemplate for style, action, labels and data
      /// element settings.
      /// </summary>
      private bool ReadLineTemplate(RdlXmlReader reader, MapLineTemplate item)
      {
         if (ReadSpatialElementTemplate(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "Width":
               item.Width = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "LabelPlacement":
               item.LabelPlacement = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteLineTemplate(XmlWriter writer, MapLineTemplate item)
      {
         WriteSpatialElementTemplate(writer, item);
         // Width defaults to 3.75pt and LabelPlacement to the enum name Above.
         this.WriteExpressionIfNotDefault(writer, item, m => m.Width, "3.75pt");
         this.WriteExpressionIfNotDefault(writer, item, m => m.LabelPlacement, MapLineTemplate.LineLabelPlacement.Above);
      }

      /// <summary>
      /// Marker templates chain through ReadPointTemplate and ReadSpatialElementTemplate before
      /// looking for the MapMarker child.
      /// </summary>
      private bool ReadMarkerTemplate(RdlXmlReader reader, MapMarkerTemplate item)
      {
         if (ReadPointTemplate(reader, item))
         {
            return true;
         }

         if (reader.LocalName == "MapMarker")
         {
            item.MapMarker = this.ReadObject<MapMarker>(reader, ReadMarker);
         }
         else
         {
            return false;
         }

         return true;
      }

      /// <summary>
      /// Size and LabelPlacement are kept as general text; everything else is delegated to the
      /// shared template reader.
      /// </summary>
      private bool ReadPointTemplate(RdlXmlReader reader, MapPointTemplate item)
      {
         if (ReadSpatialElementTemplate(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "Size":
               item.Size = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "LabelPlacement":
               item.LabelPlacement = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      private void WritePointTemplate(XmlWriter writer, MapPointTemplate item)
      {
         WriteSpatialElementTemplate(writer, item);
         // Size defaults to 5.25pt and LabelPlacement to Bottom, compared as text ignoring case.
         this.WriteExpressionIfNotDefault(writer, item, m => m.Size, "5.25pt");
         this.WriteExpressionIfNotDefault(writer, item, m => m.LabelPlacement, MapPointTemplate.MapPointLabelPlacement.Bottom);
      }

      private void WriteMarkerTemplate(XmlWriter writer, MapMarkerTemplate item)
      {
         // The point-template properties come first, then the optional MapMarker element named
         // after its type.
         WritePointTemplate(writer, item);
         this.WriteTypedElement<MapMarker>(writer, item.MapMarker, WriteMarker);
      }

      /// <summary>
      /// Both parts of a pair are parsed as general expressions.
      /// </summary>
      private bool ReadBindingFieldPair(RdlXmlReader reader, MapBindingFieldPair item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "FieldName":
               item.FieldName = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "BindingExpression":
               item.BindingExpression = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteBindingFieldPair(XmlWriter writer, MapBindingFieldPair item)
      {
         this.WriteExpressionProperty(writer, item, m => m.FieldName);
         // FieldName is dropped when empty, but BindingExpression is written even then, so every
         // pair carries a BindingExpression element.
         this.WriteExpressionProperty(writer, item, m => m.BindingExpression, true);
      }

      private bool ReadFieldDefinition(RdlXmlReader reader, MapFieldDefinition item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "Name":
               item.Name = reader.ReadString();
               break;
            case "DataType":
               // DataType is parsed by ReaderExtensions.ReadEnum, which is given the current
               // DataType as well.
               item.DataType = ReaderExtensions.ReadEnum<MapDataType>(reader, item.DataType, false);
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteFieldDefinition(XmlWriter writer, MapFieldDefinition item)
      {
         this.WriteStringProperty(writer, item, m => m.Name);
         // DataType is always written as its enum name, with no default check.
         writer.WriteElementString("DataType", item.DataType.ToString());
      }

      /// <summary>
      /// Range, palette and custom color rules all assign the single MapColorRule property, so the
      /// last one read wins; size and marker rules have properties of their own.
      /// </summary>
      private bool ReadPointRules(RdlXmlReader reader, MapPointRules item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "MapColorRangeRule":
               item.MapColorRule = this.ReadObject<MapColorRangeRule>(reader, ReadColorRangeRule);
               break;
            case "MapColorPaletteRule":
               item.MapColorRule = this.ReadObject<MapColorPaletteRule>(reader, ReadColorPaletteRule);
               break;
            case "MapSizeRule":
               item.MapSizeRule = this.ReadObject<MapSizeRule>(reader, ReadSizeRule);
               break;
            case "MapCustomColorRule":
               item.MapColorRule = this.ReadObject<MapCustomColorRule>(reader, ReadCustomColorRule);
               break;
            case "MapMarkerRule":
               item.MapMarkerRule = this.ReadObject<MapMarkerRule>(reader, ReadMarkerRule);
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// At most the cast that matches MapColorRule's type writes a color rule; marker and size
      /// rules follow whenever they are not null.
      /// </summary>
      private void WritePointRules(XmlWriter writer, MapPointRules item)
      {
         this.WriteTypedElement<MapColorRangeRule>(writer, item.MapColorRule as MapColorRangeRule, WriteColorRangeRule);
         this.WriteTypedElement<MapCustomColorRule>(writer, item.MapColorRule as MapCustomColorRule, WriteCustomColorRule);
         this.WriteTypedElement<MapColorPaletteRule>(writer, item.MapColorRule as MapColorPaletteRule, WriteColorPaletteRule);
         this.WriteTypedElement<MapMarkerRule>(writer, item.MapMarkerRule, WriteMarkerRule);
         this.WriteTypedElement<MapSizeRule>(writer, item.MapSizeRule, WriteSizeRule);
      }

      /// <summary>
      /// This is the base reader for every rule type: legend links, data element settings, buckets,
      /// value range, data value and distribution.
      /// </summary>
      private bool ReadAppearanceRule(RdlXmlReader reader, MapAppearanceRule item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "LegendName":
               // LegendName is parsed as an expression and then cast to string to fit the string
               // property.
               item.LegendName = (string)ExpressionInfo.Parse(reader.ReadString());
               break;
            case "LegendText":
               item.LegendText = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "DataElementName":
               item.DataElementName = reader.ReadString();
               break;
            case "DataElementOutput":
               item.DataElementOutput = ReaderExtensions.ReadEnum<DataElementOutput>(reader, item.DataElementOutput, false);
               break;
            case "MapBuckets":
               item.MapBuckets.AddRange(this.ReadCollection<MapBucket>(reader, "MapBucket", null, ReadBucket));
               break;
            case "StartValue":
               item.StartValue = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "EndValue":
               item.EndValue = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "DataValue":
               item.DataValue = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "BucketCount":
               // BucketCount is parsed with the Integer result type; the start, end and data
               // values stay general text.
               item.BucketCount = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Integer);
               break;
            case "DistributionType":
               item.DistributionType = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      private bool ReadMarkerRule(RdlXmlReader reader, MapMarkerRule item)
      {
         if (ReadAppearanceRule(reader, item))
         {
            return true;
         }

         if (reader.LocalName == "MapMarkers")
         {
            // Markers pass no name setter; each MapMarker child becomes a new MapMarker filled by
            // ReadMarker.
            item.MapMarkers.AddRange(this.ReadCollection<MapMarker>(reader, "MapMarker", null, ReadMarker));
         }
         else
         {
            return false;
         }

         return true;
      }

      private void WriteMarkerRule(XmlWriter writer, MapMarkerRule item)
      {
         // The shared rule elements come first and the MapMarkers wrapper last.
         WriteAppearanceRule(writer, item);
         this.WriteCollection<MapMarker>(writer, "MapMarker", item.MapMarkers, WriteMarker);
      }

      private bool ReadBucket(RdlXmlReader reader, MapBucket item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "StartValue":
               item.StartValue = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "EndValue":
               item.EndValue = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteBucket(XmlWriter writer, MapBucket item)
      {
         // Each bound is written only when it has text, so a bucket with only a StartValue
         // produces just that element.
         this.WriteExpressionProperty(writer, item, m => m.StartValue);
         this.WriteExpressionProperty(writer, item, m => m.EndValue);
      }

      private bool ReadMarker(RdlXmlReader reader, MapMarker item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "MapMarkerStyle":
               item.MapMarkerStyle = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "MapMarkerImage":
               item.MapMarkerImage = this.ReadObject<MapMarkerImage>(reader, ReadMarkerImage);
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteMarker(XmlWriter writer, MapMarker item)
      {
         // MapMarkerStyle defaults to the enum name None; the image follows only when it is set.
         this.WriteExpressionIfNotDefault(writer, item, m => m.MapMarkerStyle, MapMarker.MarkerStyle.None);
         this.WriteTypedElement<MapMarkerImage>(writer, item.MapMarkerImage, WriteMarkerImage);
      }

      /// <summary>
      /// Every image property is kept as a general expression, including Source and ResizeMode.
      /// </summary>
      private bool ReadMarkerImage(RdlXmlReader reader, MapMarkerImage item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "Source":
               item.Source = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "Value":
               item.Value = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "MIMEType":
               item.MIMEType = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "ResizeMode":
               item.ResizeMode = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "TransparentColor":
               item.TransparentColor = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteMarkerImage(XmlWriter writer, MapMarkerImage item)
      {
         // Source defaults to Embedded, TransparentColor to White and ResizeMode to AutoFit; Value
         // and MIMEType have no default.
         this.WriteExpressionIfNotDefault(writer, item, m => m.Source, ImageSource.Embedded);
         this.WriteExpressionProperty(writer, item, m => m.Value);
         this.WriteExpressionProperty(writer, item, m => m.MIMEType);
         this.WriteExpressionIfNotDefault(writer, item, m => m.TransparentColor, "White");
         this.WriteExpressionIfNotDefault(writer, item, m => m.ResizeMode, ResizeModes.AutoFit);
      }

      private bool ReadSizeRule(RdlXmlReader reader, MapSizeRule item)
      {
         if (ReadAppearanceRule(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "StartSize":
               item.StartSize = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "EndSize":
               item.EndSize = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// The size range is written before the shared rule elements, the reverse of the order used
      /// for marker rules.
      /// </summary>
      private void WriteSizeRule(XmlWriter writer, MapSizeRule item)
      {
         this.WriteExpressionProperty(writer, item, m => m.StartSize);
         this.WriteExpressionProperty(writer, item, m => m.EndSize);
         WriteAppearanceRule(writer, item);
      }

      /// <summary>
      /// Line rules accept the three color rule kinds and a size rule but no marker rule.
      /// </summary>
      private bool ReadLineRules(RdlXmlReader reader, MapLineRules item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "MapColorRangeRule":
               item.MapColorRule = this.ReadObject<MapColorRangeRule>(reader, ReadColorRangeRule);
               break;
            case "MapColorPaletteRule":
               item.MapColorRule = this.ReadObject<MapColorPaletteRule>(reader, ReadColorPaletteRule);
               break;
            case "MapSizeRule":
               item.MapSizeRule = this.ReadObject<MapSizeRule>(reader, ReadSizeRule);
               break;
            case "MapCustomColorRule":
               item.MapColorRule = this.ReadObject<MapCustomColorRule>(reader, ReadCustomColorRule);
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteLineRules(XmlWriter writer, MapLineRules item)
      {
         this.WriteTypedElement<MapColorRangeRule>(writer, item.MapColorRule as MapColorRangeRule, WriteColorRangeRule);
         this.WriteTypedElement<MapCustomColorRule>(writer, item.MapColorRule as MapCustomColorRule, WriteCustomColorRule);
         this.WriteTypedElement<MapColorPaletteRule>(writer, item.MapColorRule as MapColorPaletteRule, WriteColorPaletteRule);
         this.WriteTypedElement<MapSizeRule>(writer, item.MapSizeRule, WriteSizeRule);
      }

      private bool ReadSpatialDataSet(RdlXmlReader reader, MapSpatialDataSet item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "DataSetName":
               // DataSetName and SpatialField are parsed as expressions; the field names are
               // collected by ReadFieldNames.
               item.DataSetName = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "SpatialField":
               item.SpatialField = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "MapFieldNames":
               item.MapFieldNames.AddRange(this.ReadFieldNames(reader));
               break;
            default:
               return false;
         }

         return true;
      }

      private bool ReadSpatialDataRegion(RdlXmlReader reader, MapSpatialDataRegion item)
      {
         if (reader.LocalName == "VectorData")
         {
            // VectorData is the only property of a spatial data region and is kept as a raw
            // string.
            item.VectorData = reader.ReadString();
         }
         else
         {
            return false;
         }

         return true;
      }

      private void WriteSpatialDataRegion(XmlWriter writer, MapSpatialDataRegion item)
      {
         this.WriteExpressionProperty(writer, item, m => m.VectorData);
      }

      private bool ReadShapefile(RdlXmlReader reader, MapShapefile item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "Source":
               // Source is taken as a plain string, while WriteShapefile writes it back through
               // WriteExpressionProperty.
               item.Source = reader.ReadString();
               break;
            case "MapFieldNames":
               item.MapFieldNames.AddRange(this.ReadFieldNames(reader));
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteShapefile(XmlWriter writer, MapShapefile item)
      {
         this.WriteExpressionProperty(writer, item, m => m.Source);

         // The field-name list is written only when it exists and is not empty;
         // WriteExpressionList also drops null and empty names.
         if (item.MapFieldNames != null)
         {
            if (item.MapFieldNames.Any())
            {
               this.WriteExpressionList(writer, "MapFieldNames", "MapFieldName", item.MapFieldNames);
            }
         }
      }

      /// <summary>
      /// Collects the text of every child element inside the wrapper, whatever its name, until the
      /// wrapper's end tag. Unlike ReadCustomColors, it does not check for a MapFieldName name. An
      /// empty wrapper yields an empty list.
      /// </summary>
      private IEnumerable<ExpressionInfo> ReadFieldNames(RdlXmlReader reader)
      {
         string elementName = reader.LocalName;
         var fieldNames = new List<ExpressionInfo>();

         if (reader.IsEmptyElement)
         {
            return fieldNames;
         }

         while (reader.Read())
         {
            var nodeType = reader.NodeType;

            if (nodeType == XmlNodeType.Element)
            {
               fieldNames.Add(ExpressionInfo.Parse(reader.ReadString()));
            }
            else if (nodeType == XmlNodeType.EndElement
                     && reader.LocalName == elementName)
            {
               break;
            }
         }

         return fieldNames;
      }

      private void WriteSpatialDataSet(XmlWriter writer, MapSpatialDataSet item)
      {
         this.WriteExpressionProperty(writer, item, m => m.DataSetName);
         this.WriteExpressionProperty(writer, item, m => m.SpatialField);

         if (item.MapFieldNames != null)
         {
            if (item.MapFieldNames.Any())
            {
               this.WriteExpressionList(writer, "MapFieldNames", "MapFieldName", item.MapFieldNames);
            }
         }
      }

      /// <summary>
      /// Polygon templates add scale, center-point offsets and label options on top of the shared
      /// template properties.
      /// </summary>
      private bool ReadPolygonTemplate(RdlXmlReader reader, MapPolygonTemplate item)
      {
         if (ReadSpatialElementTemplate(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "ScaleFactor":
               item.ScaleFactor = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "LabelPlacement":
               item.LabelPlacement = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "CenterPointOffsetX":
               item.CenterPointOffsetX = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "CenterPointOffsetY":
               item.CenterPointOffsetY = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "ShowLabel":
               item.ShowLabel = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// This is the shared template reader for lines, points, markers and polygons. Offsets are
      /// Float expressions and DataElementName is a plain string.
      /// </summary>
      private bool ReadSpatialElementTemplate(RdlXmlReader reader, MapSpatialElementTemplate item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "Style":
               item.Style = this.ReadSurrogateNamed<Style>("Style", reader);
               break;
            case "ActionInfo":
               item.ActionInfo = this.ReadSurrogateNamed<ActionInfo>("ActionInfo", reader);
               break;
            case "Hidden":
               item.Hidden = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "OffsetX":
               item.OffsetX = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "OffsetY":
               item.OffsetY = ExpressionInfo.Parse(reader.ReadString(), ExpressionResultType.Float);
               break;
            case "Label":
               item.Label = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "ToolTip":
               item.ToolTip = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "DataElementName":
               item.DataElementName = reader.ReadString();
               break;
            case "DataElementLabel":
               item.DataElementLabel = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "DataElementOutput":
               item.DataElementOutput = ReaderExtensions.ReadEnum<DataElementOutput>(reader, item.DataElementOutput, false);
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// Writes the shared template properties in a fixed order; offsets default to 0.
      /// DataElementOutput appears only when it is not Output, and DataElementLabel comes after it.
      /// </summary>
      private void WriteSpatialElementTemplate(XmlWriter writer, MapSpatialElementTemplate item)
      {
         this.WriteNonEmpty<Style>(writer, item.Style);
         this.WriteNonEmpty<ActionInfo>(writer, item.ActionInfo);
         this.WriteExpressionProperty(writer, item, m => m.Hidden);
         this.WriteExpressionIfNotDefault(writer, item, m => m.OffsetX, 0.0);
         this.WriteExpressionIfNotDefault(writer, item, m => m.OffsetY, 0.0);
         this.WriteExpressionProperty(writer, item, m => m.Label);
         this.WriteExpressionProperty(writer, item, m => m.ToolTip);
         this.WriteStringProperty(writer, item, m => m.DataElementName);

         if (item.DataElementOutput != DataElementOutput.Output)
         {
            writer.WriteElementString("DataElementOutput", item.DataElementOutput.ToString());
         }
         this.WriteExpressionProperty(writer, item, m => m.DataElementLabel);
      }

      /// <summary>
      /// The polygon-specific values come before the shared template ones. ScaleFactor defaults to
      /// 1, the offsets to 0, and ShowLabel and LabelPlacement to Auto and MiddleCenter.
      /// </summary>
      private void WritePolygonTemplate(XmlWriter writer, MapPolygonTemplate item)
      {
         this.WriteExpressionIfNotDefault(writer, item, m => m.ScaleFactor, 1.0);
         this.WriteExpressionIfNotDefault(writer, item, m => m.CenterPointOffsetX, 0.0);
         this.WriteExpressionIfNotDefault(writer, item, m => m.CenterPointOffsetY, 0.0);
         this.WriteExpressionIfNotDefault(writer, item, m => m.ShowLabel, MapPolygonTemplate.PolygonShowLabel.Auto);
         this.WriteExpressionIfNotDefault(writer, item, m => m.LabelPlacement, MapPolygonTemplate.PolygonLabelPlacement.MiddleCenter);
         WriteSpatialElementTemplate(writer, item);
      }

      /// <summary>
      /// Polygon rules carry only a color rule; size and marker rule elements return false here.
      /// </summary>
      private bool ReadPolygonRules(RdlXmlReader reader, MapPolygonRules item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "MapColorRangeRule":
               item.MapColorRule = this.ReadObject<MapColorRangeRule>(reader, ReadColorRangeRule);
               break;
            case "MapColorPaletteRule":
               item.MapColorRule = this.ReadObject<MapColorPaletteRule>(reader, ReadColorPaletteRule);
               break;
            case "MapCustomColorRule":
               item.MapColorRule = this.ReadObject<MapCustomColorRule>(reader, ReadCustomColorRule);
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// The MapPolygonRules wrapper is written by hand, so a non-null rules object without a color
      /// rule still produces an empty MapPolygonRules element.
      /// </summary>
      private void WritePolygonRules(MapPolygonRules rules, XmlWriter writer)
      {
         if (rules == null)
         {
            return;
         }
         writer.WriteStartElement("MapPolygonRules");
         this.WriteTypedElement<MapColorRangeRule>(writer, rules.MapColorRule as MapColorRangeRule, WriteColorRangeRule);
         this.WriteTypedElement<MapCustomColorRule>(writer, rules.MapColorRule as MapCustomColorRule, WriteCustomColorRule);
         this.WriteTypedElement<MapColorPaletteRule>(writer, rules.MapColorRule as MapColorPaletteRule, WriteColorPaletteRule);
         writer.WriteEndElement();
      }

      /// <summary>
      /// Range rules chain through ReadColorRule and ReadAppearanceRule before their three colors.
      /// </summary>
      private bool ReadColorRangeRule(RdlXmlReader reader, MapColorRangeRule item)
      {
         if (ReadColorRule(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "StartColor":
               item.StartColor = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "MiddleColor":
               item.MiddleColor = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "EndColor":
               item.EndColor = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// Shared by every rule writer. DistributionType defaults to Optimal and BucketCount to 5.
      /// StartValue and EndValue are written even when empty. Buckets go inside a MapBuckets
      /// wrapper, the name ReadAppearanceRule switches on.
      /// </summary>
      private void WriteAppearanceRule(XmlWriter writer, MapAppearanceRule item)
      {
         this.WriteExpressionProperty(writer, item, m => m.DataValue);
         this.WriteExpressionIfNotDefault(writer, item, m => m.DistributionType, MapRuleDistributionType.Optimal);
         this.WriteExpressionIfNotDefault(writer, item, m => m.BucketCount, 5);
         this.WriteExpressionProperty(writer, item, m => m.StartValue, true);
         this.WriteExpressionProperty(writer, item, m => m.EndValue, true);
         this.WriteStringProperty(writer, item, m => m.LegendName);
         this.WriteExpressionProperty(writer, item, m => m.LegendText);
         this.WriteStringProperty(writer, item, m => m.DataElementName);
         this.WriteNamedCollection<MapBucket>(writer, "MapBuckets", "MapBucket", item.MapBuckets, WriteBucket);

         // DataElementOutput comes last, and only when it is not Output.
         if (item.DataElementOutput != DataElementOutput.Output)
         {
            writer.WriteElementString("DataElementOutput", item.DataElementOutput.ToString());
         }
      }

      private void WriteColorRule(XmlWriter writer, MapColorRule item)
      {
         // ShowInColorScale is written before the shared appearance elements, with no default
         // check.
         this.WriteExpressionProperty(writer, item, m => m.ShowInColorScale);
         WriteAppearanceRule(writer, item);
      }

      private void WriteColorRangeRule(XmlWriter writer, MapColorRangeRule item)
      {
         // The range defaults to Green, Yellow and Red; the colors come before the color rule and
         // appearance elements.
         this.WriteExpressionIfNotDefault(writer, item, m => m.StartColor, "Green");
         this.WriteExpressionIfNotDefault(writer, item, m => m.MiddleColor, "Yellow");
         this.WriteExpressionIfNotDefault(writer, item, m => m.EndColor, "Red");
         WriteColorRule(writer, item);
      }

      /// <summary>
      /// Color rules add only ShowInColorScale to the appearance rule properties.
      /// </summary>
      private bool ReadColorRule(RdlXmlReader reader, MapColorRule item)
      {
         if (ReadAppearanceRule(reader, item))
         {
            return true;
         }

         if (reader.LocalName == "ShowInColorScale")
         {
            item.ShowInColorScale = ExpressionInfo.Parse(reader.ReadString());
         }
         else
         {
            return false;
         }

         return true;
      }

      private bool ReadColorPaletteRule(RdlXmlReader reader, MapColorPaletteRule item)
      {
         if (ReadColorRule(reader, item))
         {
            return true;
         }

         // Palette is the only property a palette rule adds, and it is kept as a general
         // expression.
         if (reader.LocalName == "Palette")
         {
            item.Palette = ExpressionInfo.Parse(reader.ReadString());
         }
         else
         {
            return false;
         }

         return true;
      }

      private void WriteColorPaletteRule(XmlWriter writer, MapColorPaletteRule item)
      {
         // Palette defaults to Random and is written before the shared color rule elements.
         this.WriteExpressionIfNotDefault(writer, item, m => m.Palette, "Random");
         WriteColorRule(writer, item);
      }

      private bool ReadCustomColorRule(RdlXmlReader reader, MapCustomColorRule item)
      {
         if (ReadColorRule(reader, item))
         {
            return true;
         }

         if (reader.LocalName == "MapCustomColors")
         {
            // The custom colors are appended to any colors already in the list.
            item.MapCustomColors.AddRange(this.ReadCustomColors(reader));
         }
         else
         {
            return false;
         }

         return true;
      }

      private void WriteCustomColorRule(XmlWriter writer, MapCustomColorRule item)
      {
         WriteColorRule(writer, item);
         // The color list comes after the shared rule elements, and each color is written as a
         // MapCustomColor item.
         this.WriteExpressionList(writer, "MapCustomColors", "MapCustomColor", item.MapCustomColors);
      }

      /// <summary>
      /// Collects only MapCustomColor children of the wrapper and ignores other element names,
      /// stopping at the wrapper's end tag. An empty wrapper returns an empty list.
      /// </summary>
      private IEnumerable<ExpressionInfo> ReadCustomColors(RdlXmlReader reader)
      {
         string elementName = reader.LocalName;
         var colors = new List<ExpressionInfo>();

         if (reader.IsEmptyElement)
         {
            return colors;
         }

         while (reader.Read())
         {
            var nodeType = reader.NodeType;

            if (nodeType == XmlNodeType.Element)
            {
               if (reader.LocalName == "MapCustomColor")
               {
                  colors.Add(ExpressionInfo.Parse(reader.ReadString()));
               }
            }
            else if (nodeType == XmlNodeType.EndElement
                     && reader.LocalName == elementName)
            {
               break;
            }
         }

         return colors;
      }

      /// <summary>
      /// Polygons take VectorData and fields from ReadSpatialElement, then their template flags and
      /// templates.
      /// </summary>
      private bool ReadPolygon(RdlXmlReader reader, MapPolygon item)
      {
         if (ReadSpatialElement(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "UseCustomPolygonTemplate":
               item.UseCustomPolygonTemplate = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "MapPolygonTemplate":
               item.MapPolygonTemplate = this.ReadObject<MapPolygonTemplate>(reader, ReadPolygonTemplate);
               break;
            case "UseCustomCenterPointTemplate":
               item.UseCustomCenterPointTemplate = ExpressionInfo.Parse(reader.ReadString());
               break;
            case "MapMarkerTemplate":
               // On a single polygon the MapMarkerTemplate element fills MapCenterPointTemplate,
               // the same mapping as on polygon layers.
               item.MapCenterPointTemplate = this.ReadObject<MapMarkerTemplate>(reader, ReadMarkerTemplate);
               break;
            default:
               return false;
         }

         return true;
      }

      private void WritePolygon(XmlWriter writer, MapPolygon item)
      {
         WriteSpatialElement(writer, item);
         this.WriteTypedElement<MapMarkerTemplate>(writer, item.MapCenterPointTemplate, WriteMarkerTemplate);
         // Both custom-template flags default to the text False, compared ignoring case.
         this.WriteExpressionIfNotDefault(writer, item, m => m.UseCustomPolygonTemplate, "False");
         this.WriteExpressionIfNotDefault(writer, item, m => m.UseCustomCenterPointTemplate, "False");
         this.WriteTypedElement<MapPolygonTemplate>(writer, item.MapPolygonTemplate, WritePolygonTemplate);
      }

      /// <summary>
      /// Lines add only a template and its flag to the spatial element properties.
      /// </summary>
      private bool ReadLine(RdlXmlReader reader, MapLine item)
      {
         if (ReadSpatialElement(reader, item))
         {
            return true;
         }
         string name = reader.LocalName;

         switch (name)
         {
            case "MapLineTemplate":
               item.MapLineTemplate = this.ReadObject<MapLineTemplate>(reader, ReadLineTemplate);
               break;
            case "UseCustomLineTemplate":
               item.UseCustomLineTemplate = ExpressionInfo.Parse(reader.ReadString());
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// This is the base reader for points, polygons and lines. VectorData is a raw string, and
      /// fields are read with their Name attribute.
      /// </summary>
      private bool ReadSpatialElement(RdlXmlReader reader, MapSpatialElement item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "VectorData":
               item.VectorData = reader.ReadString();
               break;
            case "MapFields":
               item.MapFields.AddRange(this.ReadCollection<MapField>(reader, "MapField", (field, fieldName) => field.Name = fieldName, ReadField));
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteSpatialElement(XmlWriter writer, MapSpatialElement item)
      {
         // VectorData goes through WriteElement, so empty data writes nothing. The fields pass
         // through GetFieldsWithValue before they are written.
         WriteElement(writer, "VectorData", item.VectorData);
         this.WriteCollection<MapField>(writer, "MapField", item.MapFields.GetFieldsWithValue(), WriteField);
      }

      private void WriteLine(XmlWriter writer, MapLine item)
      {
         WriteSpatialElement(writer, item);
         // UseCustomLineTemplate is written whenever it has text, with no default check, unlike
         // the polygon flags that omit False.
         WriteElement(writer, "UseCustomLineTemplate", item.UseCustomLineTemplate);
         this.WriteTypedElement<MapLineTemplate>(writer, item.MapLineTemplate, WriteLineTemplate);
      }

      /// <summary>
      /// Name can come from a child element here as well as from the attribute read by
      /// ReadCollection.
      /// </summary>
      private bool ReadField(RdlXmlReader reader, MapField item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "Name":
               item.Name = reader.ReadString();
               break;
            case "Value":
               item.Value = reader.ReadString();
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteField(XmlWriter writer, MapField item)
      {
         // Both elements are always written, even when empty, because WriteElementString is called
         // directly.
         writer.WriteElementString("Name", item.Name);
         writer.WriteElementString("Value", item.Value);
      }

      private bool ReadDataRegion(RdlXmlReader reader, MapDataRegion item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "DataSetName":
               // DataSetName is a plain string; filters are read by the surrogate reader as a
               // list.
               item.DataSetName = reader.ReadString();
               break;
            case "MapMember":
               item.MapMember = this.ReadObject<MapMember>(reader, ReadMember);
               break;
            case "Filters":
               // The filters read are appended to any already in the region's list.
               item.Filters.AddRange(this.ReadSurrogateNamed<IList<Filter>>("Filters", reader));
               break;
            default:
               return false;
         }

         return true;
      }

      private void WriteDataRegion(XmlWriter writer, MapDataRegion item)
      {
         // The Name attribute precedes the children, and filters are written only when at least
         // one exists.
         writer.WriteAttributeString("Name", item.Name);
         this.WriteStringProperty(writer, item, m => m.DataSetName);
         this.WriteTypedElement<MapMember>(writer, item.MapMember, WriteMember);

         if (item.Filters.Count > 0)
         {
            this.WriteSurrogateNamed(item.Filters, "Filters", writer);
         }
      }

      /// <summary>
      /// Both Grouping and Group are accepted and stored in Group. A nested MapMember recurses into
      /// this method and becomes ChildMember, so each nesting level adds one member to a chain.
      /// </summary>
      private bool ReadMember(RdlXmlReader reader, MapMember item)
      {
         string name = reader.LocalName;

         switch (name)
         {
            case "Grouping":
            case "Group":
               item.Group = this.ReadSurrogateNamed<Grouping>("Grouping", reader);
               break;
            case "MapMember":
               item.ChildMember = this.ReadObject<MapMember>(reader, ReadMember);
               break;
            default:
               return false;
         }

         return true;
      }

      /// <summary>
      /// The chain is written back recursively, each child inside its parent's MapMember element,
      /// and stops at the first null ChildMember.
      /// </summary>
      private void WriteMember(XmlWriter writer, MapMember item)
      {
         this.WriteNonEmpty<Grouping>(writer, item.Group);

         if (item.ChildMember != null)
         {
            this.WriteTypedElement<MapMember>(writer, item.ChildMember, WriteMember);
         }
      }

      /// <summary>
      /// Reads a wrapper element and turns each child element into a new T, whatever the child's
      /// name. The name setter, when given, takes the Name attribute. Properties are fed to
      /// readProperty until the end tag named itemName. Unknown properties are skipped whole. The
      /// loop stops at the wrapper's end tag, and an empty wrapper yields an empty list.
      /// </summary>
      private IEnumerable<T> ReadCollection<T>(RdlXmlReader reader, string itemName, Action<T, string> nameSetter, Func<RdlXmlReader, T, bool> readProperty)
         where T : new()
      {
         string collectionName = reader.LocalName;
         var items = new List<T>();

         if (reader.IsEmptyElement)
         {
            return items;
         }

         while (reader.Read())
         {
            var nodeType = reader.NodeType;

            if (nodeType == XmlNodeType.Element)
            {
               var item = new T();

               if (nameSetter != null)
               {
                  // Called before the property loop, so a Name child element read later by
                  // readProperty replaces the attribute value.
                  ReadNameAttribute(reader, name => nameSetter(item, name));
               }

               // A self-closing item has no children, so it is added with only its default values
               // and its name.
               if (!reader.IsEmptyElement)
               {
                  while (reader.Read())
                  {
                     nodeType = reader.NodeType;

                     if (nodeType == XmlNodeType.Element)
                     {
                        if (!readProperty(reader, item))
                        {
                           // An unknown child is skipped up to its end tag, so its nested elements
                           // are not mistaken for properties of the item.
                           SkipElement(itemName, reader);
                        }
                     }
                     else if (nodeType == XmlNodeType.EndElement
                              && reader.LocalName == itemName)
                     {
                        break;
                     }
                  }
               }

               // The item is added even when none of its children were recognised.
               items.Add(item);
            }
            else if (nodeType == XmlNodeType.EndElement
                     && reader.LocalName == collectionName)
            {
               break;
            }
         }

         return items;
      }

      /// <summary>
      /// With no attributes the setter is not called and the name stays as it was. Otherwise the
      /// Name attribute value is passed on, which is null when that attribute is missing.
      /// </summary>
      private void ReadNameAttribute(RdlXmlReader reader, Action<string> setName)
      {
         if (reader.AttributeCount <= 0)
         {
            return;
         }
         setName(reader.GetAttribute("Name"));
         // Puts the reader back on the element so that IsEmptyElement and the child loop that
         // follow see the element itself.
         reader.MoveToElement();
      }

      /// <summary>
      /// The element name is not used. The reader is left on the element's end tag (on the element
      /// itself when it is empty), not past it, so the caller's next Read reaches the next sibling.
      /// </summary>
      private void SkipElement(string elementName, RdlXmlReader reader)
      {
         if (reader.IsEmptyElement)
         {
            return;
         }
         // Example: on a start tag at depth 3, the reads pass its children at depth 4 and deeper
         // and stop on the matching end tag at depth 3.
         int depth = reader.Depth;
         while (reader.Read() && reader.Depth > depth)
         {
         }
      }

      /// <summary>
      /// Null and empty strings write nothing, so optional text properties drop out of the output
      /// instead of appearing as empty elements.
      /// </summary>
      public void WriteElement(XmlWriter writer, string name, string value)
      {
         if (!(string.IsNullOrEmpty(value)))
         {
            writer.WriteElementString(name, value);
         }
      }

      /// <summary>
      /// A null value writes nothing; otherwise write runs between the start and end tags, so it
      /// may add attributes first and then children.
      /// </summary>
      private void WriteWrapped<T>(XmlWriter writer, string elementName, T value, Action<XmlWriter, T> write)
         where T : class
      {
         if (value == null)
         {
            return;
         }
         writer.WriteStartElement(elementName);
         write(writer, value);
         writer.WriteEndElement();
      }

      /// <summary>
      /// The element name is taken from the selected member, so m =&gt; m.DataSetName writes a
      /// DataSetName element. The lambda body must be a plain member access or the cast throws
      /// InvalidCastException. The expression is compiled on every call to read the value.
      /// </summary>
      private void WriteStringProperty<T>(XmlWriter writer, T owner, Expression<Func<T, string>> property)
      {
         string value = property.Compile()(owner);
         string name = ((MemberExpression)property.Body).Member.Name;
         WriteElement(writer, name, value);
      }

      private void WriteExpressionProperty<T>(XmlWriter writer, T owner, Expression<Func<T, ExpressionInfo>> property, bool writeEmpty = false)
      {
         // A null default means only the null and empty checks apply, so any value with text is
         // written.
         this.WriteExpressionPropertyCore(writer, owner, property, writeEmpty, null);
      }

      /// <summary>
      /// Writes the value unless it equals the default, compared as invariant text ignoring case,
      /// so 100.0 is "100", NaN is "NaN" and an enum is its name.
      /// </summary>
      private void WriteExpressionIfNotDefault<T>(XmlWriter writer, T owner, Expression<Func<T, ExpressionInfo>> property, object defaultValue)
      {
         this.WriteExpressionPropertyCore(writer, owner, property, false, Convert.ToString(defaultValue, CultureInfo.InvariantCulture));
      }

      /// <summary>
      /// Like WriteStringProperty, this takes the element name from the member access and compiles
      /// the expression on each call.
      /// </summary>
      private void WriteExpressionPropertyCore<T>(XmlWriter writer, T owner, Expression<Func<T, ExpressionInfo>> property, bool writeEmpty, string defaultValue)
      {
         var value = property.Compile()(owner);
         string name = ((MemberExpression)property.Body).Member.Name;
         WriteExpressionElement(writer, name, value, writeEmpty, defaultValue);
      }

      /// <summary>
      /// Writes when the value is not null, not empty and its text differs from the default,
      /// ignoring case under the invariant culture. With the default Percentage, a Unit of
      /// percentage is dropped and any other unit is written. If nothing is written and writeEmpty
      /// is true, an empty element takes its place.
      /// </summary>
      private static void WriteExpressionElement(XmlWriter writer, string name, ExpressionInfo value, bool writeEmpty, string defaultValue)
      {
         if (value != ExpressionInfo.EmptyString
             && value != (ExpressionInfo) null
             && !StringComparer.InvariantCultureIgnoreCase.Equals(value.ToString(), defaultValue))
         {
            writer.WriteElementString(name, value);
         }
         else if (writeEmpty)
         {
            writer.WriteElementString(name, null);
         }
      }

      /// <summary>
      /// The element name comes from the static type argument, not the runtime type, which is why
      /// callers pick the type with an as cast.
      /// </summary>
      private void WriteTypedElement<T>(XmlWriter writer, T value, Action<XmlWriter, T> write)
         where T : class
      {
         var elementName = typeof(T).Name;
         this.WriteWrapped<T>(writer, elementName, value, write);
      }

      private void WriteCollection<T>(XmlWriter writer, string itemName, ICollection<T> items, Action<XmlWriter, T> write)
         where T : class
      {
         // For example, MapLegend becomes MapLegends, matching the wrapper names the readers
         // switch on.
         string collectionName = itemName + "s";
         this.WriteNamedCollection<T>(writer, collectionName, itemName, items, write);
      }

      /// <summary>
      /// A null or empty collection writes no wrapper. Null items inside a non-empty collection are
      /// skipped by WriteWrapped while the wrapper is still written.
      /// </summary>
      private void WriteNamedCollection<T>(XmlWriter writer, string collectionName, string itemName, ICollection<T> items, Action<XmlWriter, T> write)
         where T : class
      {
         if (items == null || items.Count == 0)
         {
            return;
         }
         writer.WriteStartElement(collectionName);

         foreach (var item in items)
         {
            this.WriteWrapped<T>(writer, itemName, item, write);
         }
         writer.WriteEndElement();
      }

      /// <summary>
      /// The wrapper is written whenever the list has entries, even if every entry is null or empty
      /// and gets skipped.
      /// </summary>
      private void WriteExpressionList(XmlWriter writer, string listName, string itemName, ICollection<ExpressionInfo> values)
      {
         if (values == null || values.Count == 0)
         {
            return;
         }
         writer.WriteStartElement(listName);

         foreach (var value in values)
         {
            if (value != null
                && value != ExpressionInfo.EmptyString)
            {
               writer.WriteElementString(itemName, value);
            }
         }
         writer.WriteEndElement();
      }

      /// <summary>
      /// A null value never matches, which makes WriteViewport treat a null location or size part
      /// as differing from its default.
      /// </summary>
      private static bool EqualsIgnoreCase(ExpressionInfo value, string text)
      {
         if (null == value)
         {
            return false;
         }
         return StringComparer.InvariantCultureIgnoreCase.Equals(value.ToString(), text);
      }

      private T ReadObject<T>(RdlXmlReader reader, Func<RdlXmlReader, T, bool> read)
         where T : new()
      {
         // Creates a fresh T and runs the shared ReadItemProperties loop over its children,
         // adapting the (reader, item) callback to the three-argument form and ignoring the
         // serializer argument.
         return ReadItemProperties<T>(reader, new T(), (item, itemReader, serializer) => read(itemReader, item), null);
      }
   }
}
