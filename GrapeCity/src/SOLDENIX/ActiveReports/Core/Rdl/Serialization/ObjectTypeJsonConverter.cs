/*
 * Converts report items between the page report model and the JSON design classes, choosing the
 * class by a type name. When reading into an abstract type, the value is buffered as a
 * JsonDocument. Its "Type" string picks a design class from _nameToType, the JSON is deserialized
 * into that class, and ReadConverter turns it into a model item; names not in the table go through
 * ReportItemStub, and "partitem" is decoded by PartItemCoders. When writing, a PartItem goes out
 * through PartItemCoders, and any other item is looked up by runtime type in _typeToName, which
 * the constructor builds from the same table.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Json.Converters;
using GrapeCity.ActiveReports.Rdl.Json.Mapper;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization {
  internal class ObjectTypeJsonConverter : JsonConverter<ReportItem> {
    /// <summary>
    /// Reverse index keyed by model type, shared by all instances and replaced on each
    /// construction. Seven names map to CustomReportItem and only one of their entries is kept;
    /// since every one of them uses ReportItemFactory.ToReportItem, writing gives the same result
    /// whichever is kept.
    /// </summary>
    private static IDictionary<Type, TypeInfo> _typeToName;
    /// <summary>
    /// Keys are matched ignoring case, so a "Type" of "TextBox" finds "textbox". Each entry pairs
    /// the design class read from JSON with the model class it becomes, plus a delegate for each
    /// direction; a new item kind added here is known to both reading and writing.
    /// </summary>
    private static readonly IDictionary<string, TypeInfo> _nameToType = new Dictionary<string, TypeInfo>(StringComparer.OrdinalIgnoreCase) {
      {
        "bandedlist", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.BandedList),
          WriteType = typeof(CustomReportItem),
          ReadConverter = o => BandedListMapper.BuildCustomReportItem((GrapeCity.ActiveReports.Rdl.Json.Design.BandedList)o),
          WriteConverter = o => ReportItemFactory.ToReportItem((CustomReportItem)o)
        }
      }, {
        "barcode", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.Barcode),
          WriteType = typeof(CustomReportItem),
          ReadConverter = o => BarcodeMapper.ToCustomReportItem((GrapeCity.ActiveReports.Rdl.Json.Design.Barcode)o),
          WriteConverter = o => ReportItemFactory.ToReportItem((CustomReportItem)o)
        }
      }, {
        "bullet", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.Bullet),
          WriteType = typeof(CustomReportItem),
          ReadConverter = o => BulletMapper.ToCustomReportItem((GrapeCity.ActiveReports.Rdl.Json.Design.Bullet)o),
          WriteConverter = o => ReportItemFactory.ToReportItem((CustomReportItem)o)
        }
      }, {
        "checkbox", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.CheckBox),
          WriteType = typeof(CheckBox),
          ReadConverter = o => CheckBoxConverter.Convert((GrapeCity.ActiveReports.Rdl.Json.Design.CheckBox)o),
          WriteConverter = o => CheckBoxConverter.Convert((CheckBox)o)
        }
      }, {
        "dvchart", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.DVChart),
          WriteType = typeof(GrapeCity.ActiveReports.PageReportModel.DV.Chart),
          ReadConverter = o => ChartMapper.Convert((GrapeCity.ActiveReports.Rdl.Json.Design.DVChart)o),
          WriteConverter = o => ChartMapper.Convert((GrapeCity.ActiveReports.PageReportModel.DV.Chart)o)
        }
      }, {
        "formattedtext", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.FormattedText),
          WriteType = typeof(CustomReportItem),
          ReadConverter = o => FormattedTextMapper.ToCustomReportItem((GrapeCity.ActiveReports.Rdl.Json.Design.FormattedText)o),
          WriteConverter = o => ReportItemFactory.ToReportItem((CustomReportItem)o)
        }
      }, {
        "image", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.Image),
          WriteType = typeof(Image),
          ReadConverter = o => ImageConverter.Convert((GrapeCity.ActiveReports.Rdl.Json.Design.Image)o),
          WriteConverter = o => ImageConverter.Convert((Image)o)
        }
      }, {
        "inputfield", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.InputField),
          WriteType = typeof(CustomReportItem),
          ReadConverter = o => InputFieldMapper.Convert((GrapeCity.ActiveReports.Rdl.Json.Design.InputField)o),
          WriteConverter = o => ReportItemFactory.ToReportItem((CustomReportItem)o)
        }
      }, {
        "line", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.Line),
          WriteType = typeof(Line),
          ReadConverter = o => LineConverter.Convert((GrapeCity.ActiveReports.Rdl.Json.Design.Line)o),
          WriteConverter = o => LineConverter.Convert((Line)o)
        }
      }, {
        "list", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.List),
          WriteType = typeof(List),
          ReadConverter = o => ListConverter.Convert((GrapeCity.ActiveReports.Rdl.Json.Design.List)o),
          WriteConverter = o => ListConverter.Convert((List)o)
        }
      }, {
        "rectangle", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.Rectangle),
          WriteType = typeof(Container),
          ReadConverter = o => RectangleContainerConverter.Convert((GrapeCity.ActiveReports.Rdl.Json.Design.Rectangle)o),
          WriteConverter = o => RectangleContainerConverter.Convert((Container)o)
        }
      }, {
        "shape", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.Shape),
          WriteType = typeof(GrapeCity.ActiveReports.PageReportModel.Shape),
          ReadConverter = o => ShapeConverter2.Convert((GrapeCity.ActiveReports.Rdl.Json.Design.Shape)o),
          WriteConverter = o => ShapeConverter2.Convert((GrapeCity.ActiveReports.PageReportModel.Shape)o)
        }
      }, {
        "tablix", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.Tablix),
          WriteType = typeof(GrapeCity.ActiveReports.PageReportModel.Tablix),
          ReadConverter = o => TablixMapper.Convert((GrapeCity.ActiveReports.Rdl.Json.Design.Tablix)o),
          WriteConverter = o => TablixMapper.Convert((GrapeCity.ActiveReports.PageReportModel.Tablix)o)
        }
      }, {
        "tableofcontents", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.TableOfContents),
          WriteType = typeof(GrapeCity.ActiveReports.PageReportModel.TableOfContents),
          ReadConverter = o => TableOfContentsConverter.Convert((GrapeCity.ActiveReports.Rdl.Json.Design.TableOfContents)o),
          WriteConverter = o => TableOfContentsConverter.Convert((GrapeCity.ActiveReports.PageReportModel.TableOfContents)o)
        }
      }, {
        "textbox", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.TextBox),
          WriteType = typeof(GrapeCity.ActiveReports.PageReportModel.TextBox),
          ReadConverter = o => TextBoxConverter.Convert((GrapeCity.ActiveReports.Rdl.Json.Design.TextBox)o),
          WriteConverter = o => TextBoxConverter.Convert((GrapeCity.ActiveReports.PageReportModel.TextBox)o)
        }
      }, {
        "sparkline", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.Sparkline),
          WriteType = typeof(CustomReportItem),
          ReadConverter = o => SparklineMapper.FromSparkline((GrapeCity.ActiveReports.Rdl.Json.Design.Sparkline)o),
          WriteConverter = o => ReportItemFactory.ToReportItem((CustomReportItem)o)
        }
      }, {
        "subreport", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.SubReport),
          WriteType = typeof(Subreport),
          ReadConverter = o => SubReportConverter.Convert((GrapeCity.ActiveReports.Rdl.Json.Design.SubReport)o),
          WriteConverter = o => SubReportConverter.Convert((Subreport)o)
        }
      }, {
        "table", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.Table),
          WriteType = typeof(GrapeCity.ActiveReports.PageReportModel.Table),
          ReadConverter = o => TableConverter.Convert((GrapeCity.ActiveReports.Rdl.Json.Design.Table)o),
          WriteConverter = o => TableConverter.Convert((GrapeCity.ActiveReports.PageReportModel.Table)o)
        }
      }, {
        "overflowplaceholder", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.OverflowPlaceHolder),
          WriteType = typeof(GrapeCity.ActiveReports.PageReportModel.OverflowPlaceHolder),
          ReadConverter = o => OverflowPlaceHolderConverter.Convert((GrapeCity.ActiveReports.Rdl.Json.Design.OverflowPlaceHolder)o),
          WriteConverter = o => OverflowPlaceHolderConverter.Convert((GrapeCity.ActiveReports.PageReportModel.OverflowPlaceHolder)o)
        }
      }, {
        "contentplaceholder", new TypeInfo() {
          ReadType = typeof(GrapeCity.ActiveReports.Rdl.Json.Design.ContentPlaceHolder),
          WriteType = typeof(CustomReportItem),
          ReadConverter = o => ContentPlaceHolderMapper.Convert((GrapeCity.ActiveReports.Rdl.Json.Design.ContentPlaceHolder)o),
          WriteConverter = o => ReportItemFactory.ToReportItem((CustomReportItem)o)
        }
      }
    };

    /// <summary>
    /// Builds _typeToName from the WriteType of each entry; a model type already present keeps its
    /// first entry, so duplicates do not throw as Dictionary.Add would.
    /// </summary>
    public ObjectTypeJsonConverter() {
      _typeToName = new Dictionary<Type, TypeInfo>();
      foreach (var item in _nameToType) {
        var type = item.Value.WriteType;
        if (!_typeToName.ContainsKey(type)) {
          _typeToName.Add(type, item.Value);
        }
      }
    }

    public override ReportItem Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) {
      // Only an abstract target needs the "Type" property to choose a class; a concrete target is
      // deserialized directly at the end.
      if (typeToConvert.IsAbstract) {
        // ParseValue consumes the whole value, which leaves the reader after it as a converter's
        // Read must.
        using (var document = JsonDocument.ParseValue(ref reader)) {
          // This lookup is case-sensitive, so only "Type" is found; when it is missing, a
          // JsonException is thrown.
          if (!document.RootElement.TryGetProperty("Type", out var property)) {
            throw new JsonException("Cannot find definition type for abstract type");
          }

          // A non-string "Type" makes GetString throw, and a JSON null gives a null key, which the
          // dictionary lookup rejects with ArgumentNullException. For "partitem" the returned stub
          // type goes unused.
          var type = GetReadType(property.GetString(), out var info);
          // Compared exactly, unlike the table lookup: "PartItem" does not match here and is read
          // as a stub.
          if (property.GetString() == "partitem") {
            return document.RootElement.Read<PartItem>(PartItemCoders.Instance);
          }

          // The raw JSON is parsed again into the chosen design class with the same options, so
          // converters registered there apply to its members.
          var data = JsonSerializer.Deserialize(document.RootElement.GetRawText(), type, options);
          data = ConvertItem(data, info);
          return (ReportItem)data;
        }
      }

      return JsonSerializer.Deserialize<ReportItem>(ref reader, options);
    }

    public override void Write(Utf8JsonWriter writer, ReportItem value, JsonSerializerOptions options) {
      // Part items mirror the "partitem" read path: they are encoded to a Value2 bag and written
      // by JsonValueIO rather than through the type table.
      if (value is PartItem part) {
        var serializer = PartItemCoders.Instance;
        var bag = serializer.Encode(part);
        bag.Write(writer);

        return;
      }

      object item = value;
      // Serializing a null object writes a JSON null.
      if (value == null) {
        JsonSerializer.Serialize(writer, item, options);
        return;
      }

      var data = value;
      object converted = ConvertItem(data);
      // Passing the value as object makes the serializer use its runtime type, so the design
      // class's own properties are written.
      JsonSerializer.Serialize(writer, converted, options);
    }

    /// <summary>
    /// Lookup is by exact runtime type, so a subclass of a listed model type is not found and falls
    /// back to ReportItemStubConverter, as does an entry without a WriteConverter.
    /// </summary>
    private object ConvertItem(ReportItem data) {
      object item = data;
      if (_typeToName.TryGetValue(data.GetType(), out var items) && items.WriteConverter != null) {
        item = items.WriteConverter(item);
      }
      else if (item is ReportItem reportItem) {
        item = ReportItemStubConverter.Convert(reportItem);
      }

      return item;
    }

    /// <summary>
    /// A table entry's ReadConverter wins, and its result is cast with as, so a non-ReportItem
    /// result becomes null and Read returns null. Without an entry, a ReportItemStub is converted,
    /// and any other object is returned unchanged.
    /// </summary>
    private object ConvertItem(object item, TypeInfo items) {
      if (items != null && items.ReadConverter != null) {
        return items.ReadConverter(item) as ReportItem;
      }

      if (item is GrapeCity.ActiveReports.Rdl.Json.Design.ReportItemStub stub) {
        return ReportItemStubConverter.Convert(stub);
      }

      return item;
    }

    /// <summary>
    /// An unknown name gives the ReportItemStub design type with items set to null, which sends
    /// ConvertItem down its stub path.
    /// </summary>
    private Type GetReadType(string itemType, out TypeInfo items) {
      if (!_nameToType.TryGetValue(itemType, out items)) {
        return typeof(GrapeCity.ActiveReports.Rdl.Json.Design.ReportItemStub);
      }

      return items.ReadType;
    }
  }
}
