/*
 * Reads and writes a report grouping and its variables as XML. Reading runs ReadElement for each
 * child and ReadGroupingName for the Name attribute; some names share a target (Label and
 * DocumentMapLabel both set Label), and the two page break flags are folded into
 * PageBreak.BreakLocation by virtual methods that __TableGrouping overrides. Writing picks Group
 * or Grouping and DocumentMapLabel or Label by IsRdl2008 and hands Custom and Filters to
 * surrogates from Manager.Surrogates. It leaves out values that are empty or equal to their
 * defaults.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
#region Imports...
using System;
using System.Xml;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
#endregion

class __Grouping : ElementReader<Grouping>
{
	public __Grouping(ImportManager manager, string name = "Grouping")
		:
		base(manager, name)
	{
	}

	protected override void __nb79e42a475410b686db8a2fd(RdlXmlReader reader, Grouping output)
	{
		Read(reader, output, ReadElement, ReadGroupingName);
	}

	/// <summary>
	/// Returns true when the element is consumed and false for unknown names; collection elements
	/// add to the existing lists, while scalar elements overwrite whatever an earlier element set.
	/// </summary>
	bool ReadElement(Grouping output, RdlXmlReader reader, ElementReader<GrapeCity.ActiveReports.PageReportModel.Grouping> controller)
	{
		switch (reader.LocalName)
		{
			case ("Custom"):
				output.Custom = controller.ReadChildByType<Custom>(reader);
				return true;
		}
		switch (reader.LocalName)
		{
			case ("Parent"):
				output.Parent = StringExpression(reader);
				return true;
		}
		switch (reader.LocalName)
		{
			case ("Filters"):
				output.Filters.AddRange(controller.ReadChild<IList<Filter>>("Filters", reader));
				return true;
		}
		switch (reader.LocalName)
		{
			case ("Enabled"):
				output.Enabled = ExpressionInfo.FromString(reader.ReadString());
				return true;
		}
		switch (reader.LocalName)
		{
			case ("InteractiveFilters"):
				output.InteractiveFilters.AddRange(controller.ReadChild<IList<InteractiveFilter>>("InteractiveFilters", reader));
				return true;
		}
		switch (reader.LocalName)
		{
			case ("DataCollectionName"):
				output.DataCollectionName = reader.ReadString();
				return true;
		}
		switch (reader.LocalName)
		{
			case ("GroupExpressions"):
				output.GroupExpressions.AddRange(ReadGroupExpressions(reader));
				return true;
		}
		switch (reader.LocalName)
		{
			case ("Label"):
			case ("DocumentMapLabel"):
				output.Label = StringExpression(reader);
				return true;
			case ("PageBreakAtStart"):
				ReadPageBreakAtStart(output, reader);
				return true;
			case ("PageBreakAtEnd"):
				ReadPageBreakAtEnd(output, reader);
				return true;
			case ("PageBreak"):
				// The value ReadChild returns is assigned to PageBreak, the same object whose
				// BreakLocation the two flag readers modify in place.
				output.PageBreak = controller.ReadChild<PageBreak>("PageBreak", reader);
				return true;
			case ("Variables"):
				// ReadVariables is lazy; AddRange enumerates it right away, and that enumeration
				// is what advances the reader over the Variables children.
				output.Variables.AddRange(ReadVariables(reader));
				return true;
			case ("NewSection"):
				output.NewSection = ReaderExtensions.Read(reader, output.NewSection);
				return true;
			case ("PrintFooterAtBottom"):
				output.PrintFooterAtBottom = ReaderExtensions.Read(reader, output.PrintFooterAtBottom);
				return true;
			case ("DataElementName"):
				output.DataElementName = reader.ReadString();
				return true;
			case ("DataElementOutput"):
				output.DataElementOutput = ReaderExtensions.ReadEnum<DataElementOutput>(reader, output.DataElementOutput, false);
				return true;
			case ("DomainScope"):
				output.DomainScope = reader.ReadString();
				return true;
			case ("PageName"):
				output.PageName = ExpressionInfo.FromString(reader.ReadString());
				return true;
		}
		return false;
	}

	/// <summary>
	/// Turning a flag off only removes that side: StartAndEnd drops to Start, End to None, and a
	/// break set by the other flag is kept.
	/// </summary>
	protected virtual void ReadPageBreakAtEnd(Grouping output, RdlXmlReader reader)
	{
		// For example, Start with a true flag becomes StartAndEnd, while None or End becomes End;
		// output.PageBreak is dereferenced without a check, so it must be non-null before the
		// flags are read.
		if (ReaderExtensions.Read(reader, false))
			output.PageBreak.BreakLocation = output.PageBreak.BreakLocation == BreakLocation.Start ? BreakLocation.StartAndEnd : BreakLocation.End;
		else
			output.PageBreak.BreakLocation = output.PageBreak.BreakLocation == BreakLocation.StartAndEnd ? BreakLocation.Start : output.PageBreak.BreakLocation == BreakLocation.End ? BreakLocation.None : output.PageBreak.BreakLocation;
	}

	/// <summary>
	/// Mirrors ReadPageBreakAtEnd: a true flag turns End into StartAndEnd and anything else into
	/// Start, and a false flag turns StartAndEnd into End and Start into None, keeping other
	/// values.
	/// </summary>
	protected virtual void ReadPageBreakAtStart(Grouping output, RdlXmlReader reader)
	{
		if (ReaderExtensions.Read(reader, false))
			output.PageBreak.BreakLocation = output.PageBreak.BreakLocation == BreakLocation.End ? BreakLocation.StartAndEnd : BreakLocation.Start;
		else
			output.PageBreak.BreakLocation = output.PageBreak.BreakLocation == BreakLocation.StartAndEnd ? BreakLocation.End : output.PageBreak.BreakLocation == BreakLocation.Start ? BreakLocation.None : output.PageBreak.BreakLocation;
	}

	protected override void __nad17648709a960734596332d(System.Xml.XmlWriter writer, Grouping output)
	{
		// A grouping without a name writes nothing at all, since Name is emitted as the element's
		// attribute.
		if (String.IsNullOrEmpty(output.Name))
			return;
		// IsRdl2008 selects the element names: Group and DocumentMapLabel when true, Grouping and
		// Label otherwise.
		bool rdl = this.IsRdl2008;
		writer.WriteStartElement(rdl ? "Group" : "Grouping");
		writer.WriteAttributeString("Name", output.Name);
		SerializerBase surrogate;
		if (output.Custom != null)
		{
			// The Custom surrogate is looked up under this serializer's NamespaceURI; if none is
			// returned, Custom is not written.
			surrogate = Manager.Surrogates.GetSurrogate("Custom", NamespaceURI, true);
			if (surrogate != null)
				surrogate.Write(output.Custom, writer);
		}
		if (output.Filters != null && output.Filters.Count > 0)
		{
			surrogate = Manager.Surrogates.GetSurrogate("Filters", NamespaceURI, true);
			if (surrogate != null)
				surrogate.Write(output.Filters, writer);
		}
		if (output.InteractiveFilters != null && output.InteractiveFilters.Count > 0)
			this.WriteObject(output.InteractiveFilters, writer);
		WriteGroupExpressions(output.GroupExpressions, writer);
		// Enabled is omitted when empty or equal to the expression built from "True", so the
		// default enabled state produces no element.
		if (!(output.Enabled).IsNullOrEmpty() && output.Enabled != ExpressionInfo.FromString(Boolean.TrueString))
			writer.WriteElementString("Enabled", (string)output.Enabled);
		if (output.Label != ExpressionInfo.EmptyString)
			writer.WriteElementString(rdl ? "DocumentMapLabel" : "Label", (string)output.Label);
		if (output.Parent != ExpressionInfo.EmptyString)
			writer.WriteElementString("Parent", output.Parent.ToString());
		if (output.DataElementOutput != Manager.Defaults.GroupingDataElementOutputDefault)
			writer.WriteElementString("DataElementOutput", output.DataElementOutput.ToString());
		// DataElementName is written only when set and different from Name.
		if (output.DataElementName.Length > 0 && output.DataElementName != output.Name)
			writer.WriteElementString("DataElementName", output.DataElementName);
		if (output.DataCollectionName.Length > 0)
			writer.WriteElementString("DataCollectionName", output.DataCollectionName);
		if (!String.IsNullOrEmpty(output.DomainScope))
			writer.WriteElementString("DomainScope", output.DomainScope);
		if (null != output.PageName && ExpressionInfo.EmptyString != output.PageName)
			writer.WriteElementString("PageName", output.PageName.ToString());
		if (output.PageBreak != null)
			this.WriteChild(output.PageBreak, "PageBreak", writer);
		// Variables is written only when non-empty, since WriteVariables itself would emit an
		// empty wrapper.
		if (output.Variables.Count > 0)
			WriteVariables(output.Variables, writer);
		// NewSection and PrintFooterAtBottom go through WriteDDElementString with the Manager, and
		// only when they differ from Manager.Defaults.
		if (output.NewSection != Manager.Defaults.NewSectionDefault)
			WriterExtensions.WriteDDElementString(writer, "NewSection", XmlConvert.ToString(output.NewSection), Manager);
		if (output.PrintFooterAtBottom != Manager.Defaults.PrintAtBottomDefault)
			WriterExtensions.WriteDDElementString(writer, "PrintFooterAtBottom", XmlConvert.ToString(output.PrintFooterAtBottom), Manager);
		writer.WriteEndElement();
	}

	void WriteGroupExpressions(IList<ExpressionInfo> expressions, XmlWriter writer)
	{
		if (expressions == null || expressions.Count == 0)
			return;
		writer.WriteStartElement("GroupExpressions");
		foreach (ExpressionInfo expression in expressions)
		{
			// Null expressions are skipped, but an empty expression still writes an empty
			// GroupExpression element, so it keeps its place in the list.
			if (expression != null)
			{
				if (expression != ExpressionInfo.EmptyString)
					writer.WriteElementString("GroupExpression", (string)expression);
				else
					writer.WriteElementString("GroupExpression", "");
			}
		}
		writer.WriteEndElement();
	}

	ExpressionInfoCollection ReadGroupExpressions(RdlXmlReader reader)
	{
		string name = reader.LocalName;
		ExpressionInfoCollection expressions = new ExpressionInfoCollection();
		// A self-closing GroupExpressions yields an empty collection; otherwise each child
		// element's text becomes an expression whatever the child's name, until the end tag with
		// the container's local name.
		if (!reader.IsEmptyElement)
		{
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
					expressions.Add(ExpressionInfo.FromString(reader.ReadString()));
				else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == name)
					break;
			}
		}
		return expressions;
	}

	static void WriteVariables(IEnumerable<Variable> variables, XmlWriter writer)
	{
		writer.WriteStartElement("Variables");
		foreach (var variable in variables)
		{
			if (variable == null)
				continue;
			writer.WriteStartElement("Variable");
			if (!String.IsNullOrEmpty(variable.Name))
				writer.WriteAttributeString("Name", variable.Name);
			// Value is omitted when null or empty, and Writable is written only when true.
			if (null != variable.Value && ExpressionInfo.EmptyString != variable.Value)
				writer.WriteElementString("Value", variable.Value.ToString());
			if (variable.Writable)
				writer.WriteElementString("Writable", XmlConvert.ToString(variable.Writable));
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	IEnumerable<Variable> ReadVariables(RdlXmlReader reader)
	{
		string close = reader.LocalName;
		// Loops while IsAtElement reports another child inside the element named close, skipping
		// non-Variable children; as an iterator it reads nothing until the caller enumerates it.
		while (IsAtElement(reader, close))
			if ("Variable" == reader.LocalName)
				yield return Read(reader, new Variable(), ReadVariable, ReadVariableName);
			else
				reader.Skip();
	}

	/// <summary>
	/// Passed to Read as the attribute callback, so the grouping's Name comes from its Name
	/// attribute.
	/// </summary>
	static Action<Grouping, RdlXmlReader> ReadGroupingName = new Action<Grouping, RdlXmlReader>((output, reader) => output.Name = reader.GetAttribute("Name"));

	static Action<Variable, RdlXmlReader> ReadVariableName = new Action<Variable, RdlXmlReader>((output, reader) => output.Name = reader.GetAttribute("Name"));

	bool ReadVariable(Variable output, RdlXmlReader reader, ElementReader<GrapeCity.ActiveReports.PageReportModel.Grouping> controller)
	{
		switch (reader.LocalName)
		{
			case ("Value"):
				output.Value = StringExpression(reader);
				return true;
		}
		switch (reader.LocalName)
		{
			case ("Writable"):
				output.Writable = ReaderExtensions.Read(reader, output.Writable);
				return true;
		}
		return false;
	}
}
}
