/*
 * Reads and writes the ActionInfo element and its list of Action children. Reading clears the list
 * first, fills it from an "Actions" child and then makes sure it holds at least one Action.
 * Writing emits nothing when the list is empty, so an empty list never produces an ActionInfo
 * element.
 */
using System;
using GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.PageReportModel;
using System.Xml;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
  /// <inheritdoc />
  internal class ActionInfoSerializer : ReportElementSerializer<ActionInfo>
  {
    ///<inheritdoc />
    public ActionInfoSerializer(RdlSerializationContext manager) : base(manager, "ActionInfo")
    { }

    ///<inheritdoc />
    protected override void ReadProperties2(RdlXmlReader reader, ActionInfo actionInfo)
    {
      //Clear the list so that a new empty Action doesn't get added later
      actionInfo.Actions.Clear();

      // The lambda claims only the "Actions" child. Returning false means the current element was
      // not handled here.
      ReadChildElements(reader, ElementName,
        () =>
        {
          if (reader.LocalName != "Actions") return false;

          // Each item is read as an Action surrogate under the element name "Action" and appended
          // to the cleared list.
          ReadCollectionItems(reader, actionInfo.Actions, "Action",
            (itemReader, serializer) => serializer.ReadSurrogateNamed<Action>("Action", itemReader),
            false);

          return true;
        }
      );

      //If no Actions specified, treat as if empty action present
      if (actionInfo.Actions.Count == 0)
        actionInfo.Actions.Add(new Action());
    }

    ///<inheritdoc />
    protected override void WriteProperties2(System.Xml.XmlWriter w, ActionInfo val)
    {
      // A null or empty ActionInfo produces no XML at all, not even an empty element.
      if (val == null || val.Actions.Count == 0)
        return;
      //write as ActionInfo
      WriteObjectElement(w, "ActionInfo", val, (w2, ai, serializer) =>
      {
        serializer.WriteElementCollection<Action>(w2, "Actions", ai.Actions, a =>
        {
          // Null entries are skipped, so fewer Action elements can be written than the list holds.
          if (a != null)
            serializer.WriteSurrogateNamed(a, "Action", w2);
        });
      });
    }
  }
}
