/*
 * Reads and writes report Action definitions as RDL XML, covering bookmark links, hyperlinks,
 * drillthrough targets, slice actions and apply-parameters actions. Reading goes through the base
 * serializer's ReadItemProperties and ReadNewItemCollection, each given a delegate that switches
 * on the child element's local name and returns true when it consumed that element. The readers
 * call each other down the tree: the Action reader hands Drillthrough, Slice and ApplyParameters
 * elements to their own readers, which in turn read Parameter or Slicer lists. Writing follows the
 * same tree, and each write method decides whether its element would be empty and skips it if so.
 */
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	/// <summary>
	/// Serializer for definition Action
	/// </summary>
	internal sealed class ActionSerializer : ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action>
	{
		#region Constructor
		/// <summary>
		/// Initializes new instance of the <see cref="Action"/> serializer
		/// </summary>
		public ActionSerializer(RdlSerializationContext manager)
			: base(manager, "Action")
		{ }
		#endregion

		#region GetItem
		/// <summary>
		/// Reads and parses item of type Action
		/// </summary>
		/// <param name="reader">Xml reader</param>
		/// <param name="item">Target to populate</param>
		protected override void ReadProperties2(
			RdlXmlReader reader,
			GrapeCity.ActiveReports.PageReportModel.Action item)
		{
			// Each case returns true to mark the child as consumed, and any other element name
			// yields false, which leaves that element to ReadItemProperties.
			ReadItemProperties(
				reader,
				item,
				new System.Func<GrapeCity.ActiveReports.PageReportModel.Action, RdlXmlReader, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action>, bool>(
					delegate(GrapeCity.ActiveReports.PageReportModel.Action target, RdlXmlReader childReader, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action> serializer)
					{
						switch (childReader.LocalName)
						{
							case "BookmarkLink":
								target.BookmarkLink = ReadExpression(childReader);
								return true;

							case "Drillthrough":
								// Drillthrough is filled in place on the object the Action already
								// holds, whereas Slice and ApplyParameters below are replaced by
								// freshly built objects.
								ReadDrillthrough(childReader, target.Drillthrough);
								return true;

							case "Hyperlink":
								target.Hyperlink = ReadExpression(childReader);
								return true;

							case "Slice":
								target.Slice = this.ReadSliceAction(
									childReader);
								return true;
							case "ApplyParameters":
								target.ApplyParameters = this.ReadApplyParametersAction(
									childReader);
								return true;
						}
						return false;
					}
				),
				null);
		}

		/// <summary>
		/// Builds a new ApplyParametersAction from the element and appends the list read from its
		/// Parameters child to the action's own collection.
		/// </summary>
		ApplyParametersAction ReadApplyParametersAction(RdlXmlReader reader)
		{
			return this.ReadItemProperties<ApplyParametersAction>(reader, new ApplyParametersAction(), (GrapeCity.ActiveReports.PageReportModel.ApplyParametersAction target, RdlXmlReader childReader, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action> serializer) =>
			{
				switch (childReader.LocalName)
				{
					case "Parameters":
						target.Parameters.AddRange(this.ReadApplyParameters(childReader));
						return true;
				}
				return false;
			}, null);
		}

		System.Collections.Generic.ICollection<GrapeCity.ActiveReports.PageReportModel.ApplyParameter> ReadApplyParameters(RdlXmlReader reader)
		{
			// Each Parameter element becomes a new ApplyParameter: the second delegate takes Name
			// from the element's attribute, and the first reads the Type and Value children.
			return this.ReadNewItemCollection<ApplyParameter>(reader, new System.Collections.Generic.List<ApplyParameter>(), "Parameter", (GrapeCity.ActiveReports.PageReportModel.ApplyParameter target, RdlXmlReader childReader, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action> serializer) =>
			{
				switch (childReader.LocalName)
				{
					case "Type":
						// Set is passed as the default here, matching the writer, which omits Type
						// when it equals Set.
						target.Type = ReaderExtensions.ReadEnum<ApplyParameterType>(childReader, ApplyParameterType.Set, false);
						return true;

					case "Value":
						target.Value = ReadExpression(childReader);
						return true;
				}
				return false;
			}, (GrapeCity.ActiveReports.PageReportModel.ApplyParameter target, RdlXmlReader childReader) =>
			{
				target.Name = childReader.GetAttribute("Name");
			}, false);
		}

		/// <summary>
		/// Builds a new SliceAction and appends the list read from its Slicers child.
		/// </summary>
		SliceAction ReadSliceAction(RdlXmlReader reader)
		{
			return this.ReadItemProperties<SliceAction>(reader, new SliceAction(), (GrapeCity.ActiveReports.PageReportModel.SliceAction target, RdlXmlReader childReader, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action> serializer) =>
			{
				switch (childReader.LocalName)
				{
					case "Slicers":
						target.Slicers.AddRange(this.ReadSlicers(childReader));
						return true;
				}
				return false;
			}, null);
		}

		System.Collections.Generic.ICollection<GrapeCity.ActiveReports.PageReportModel.Slicer> ReadSlicers(RdlXmlReader reader)
		{
			// Slicer elements are read the same way as apply-parameters: Name comes from the
			// attribute, Type and Value from child elements, and Set is the Type default.
			return this.ReadNewItemCollection<Slicer>(reader, new System.Collections.Generic.List<Slicer>(), "Slicer", (GrapeCity.ActiveReports.PageReportModel.Slicer target, RdlXmlReader childReader, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action> serializer) =>
			{
				switch (childReader.LocalName)
				{
					case "Type":
						target.Type = ReaderExtensions.ReadEnum<SliceType>(childReader, SliceType.Set, false);
						return true;

					case "Value":
						target.Value = ReadExpression(childReader);
						return true;
				}
				return false;
			}, (GrapeCity.ActiveReports.PageReportModel.Slicer target, RdlXmlReader childReader) =>
			{
				target.Name = childReader.GetAttribute("Name");
			}, false);
		}

		void ReadDrillthrough(RdlXmlReader reader, GrapeCity.ActiveReports.PageReportModel.Drillthrough drillthrough)
		{
			// Populates the supplied Drillthrough rather than creating one; the serializer
			// argument is cast back to ActionSerializer to reach ReadParameters.
			this.ReadItemProperties<Drillthrough>(reader, drillthrough, (GrapeCity.ActiveReports.PageReportModel.Drillthrough target, RdlXmlReader childReader, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action> serializer) =>
			{
				switch (childReader.LocalName)
				{
					case "Parameters":
						target.Parameters.AddRange(((ActionSerializer)serializer).ReadParameters(childReader));
						return true;

					case "ReportName":
						target.ReportName = ReadExpression(childReader);
						return true;
				}
				return false;
			}, null);
		}

		System.Collections.Generic.ICollection<GrapeCity.ActiveReports.PageReportModel.Parameter> ReadParameters(RdlXmlReader reader)
		{
			// Drillthrough parameters carry Name as an attribute, plus an Omit child read as a
			// boolean expression and a Value child.
			return this.ReadNewItemCollection<Parameter>(reader, new System.Collections.Generic.List<Parameter>(), "Parameter", (GrapeCity.ActiveReports.PageReportModel.Parameter target, RdlXmlReader childReader, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action> serializer) =>
			{
				switch (childReader.LocalName)
				{
					case "Omit":
						target.Omit = ReadBooleanExpression(childReader);
						return true;

					case "Value":
						target.Value = ReadExpression(childReader);
						return true;
				}
				return false;
			}, (GrapeCity.ActiveReports.PageReportModel.Parameter target, RdlXmlReader childReader) =>
			{
				target.Name = childReader.GetAttribute("Name");
			}, false);
		}
		#endregion

		#region ShouldSerialize
		/// <summary>
		/// An Action that the model reports as empty is not written at all, not even as an empty
		/// Action element.
		/// </summary>
		private static bool ShouldSkip(GrapeCity.ActiveReports.PageReportModel.Action item)
		{
			return item.IsEmpty();
		}
		#endregion

		#region WriteItem
		/// <summary>
		/// Writes item of type Action
		/// </summary>
		/// <param name="writer">Xml writer</param>
		/// <param name="item">Item to write</param>
		protected override void WriteProperties2(
			System.Xml.XmlWriter writer,
			GrapeCity.ActiveReports.PageReportModel.Action item)
		{
			if (ShouldSkip(item)) return;
			// Children are written in a fixed order: BookmarkLink, Drillthrough, Hyperlink, Slice,
			// then ApplyParameters.
			writer.WriteStartElement("Action");
			WriteValue<GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>(writer, "BookmarkLink", item.BookmarkLink,
				ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action>.IsNotNullOrEmptyExpression);
			// A Drillthrough without a report name is dropped entirely, along with any parameters
			// it holds.
			if (!item.Drillthrough.ReportName.IsEmptyString)
				WriteDrillthrough(item.Drillthrough, writer);

			WriteValue<GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>(writer, "Hyperlink", item.Hyperlink,
				ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action>.IsNotNullOrEmptyExpression);
			if (item.Slice != null)
				WriteSliceAction(item.Slice, writer);
			if (item.ApplyParameters != null)
				WriteApplyParametersAction(item.ApplyParameters, writer);

			writer.WriteEndElement();
		}

		void WriteApplyParametersAction(ApplyParametersAction action, System.Xml.XmlWriter writer)
		{
			var parameters = action.Parameters;
			if (parameters == null || parameters.Count == 0)
				return;
			// If every parameter lacks a name, nothing would survive the filter in
			// WriteApplyParameters, so the ApplyParameters element is skipped rather than written
			// empty.
			if (action.Parameters.All(x => string.IsNullOrEmpty(x.Name)))
				return;
			WritePrefixedElement(writer, "ApplyParameters", action, WriteApplyParametersContent);
		}

		void WriteApplyParameters(ApplyParametersCollection collection, System.Xml.XmlWriter writer)
		{
			// Unnamed parameters are dropped one by one; for example, three parameters where one
			// has an empty name produce two Parameter elements.
			var parameters = collection.Where(x => !string.IsNullOrEmpty(x.Name)).ToList();
			WriteCollection(writer, "Parameters", "Parameter", parameters, (itemWriter, parameter) =>
			{
				itemWriter.WriteAttributeString("Name", parameter.Name);
				WriteValue<GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>(writer, "Value", parameter.Value,
					ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action>.IsNotNullOrEmptyExpression);
				// Type is written only when it differs from Set, which is the default the reader
				// passes when reading Type.
				WriteValue<ApplyParameterType>(writer, "Type", parameter.Type,
					ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action>.NotDefault(ApplyParameterType.Set));
			});
		}
		void WriteSliceAction(SliceAction slice, System.Xml.XmlWriter writer)
		{
			WritePrefixedElement(writer, "Slice", slice, WriteSliceContent);
		}

		void WriteSlicers(SlicersCollection slicers, System.Xml.XmlWriter writer)
		{
			// The Slicers element is skipped when there are no slicers or when none of them has a
			// name.
			if (slicers == null || slicers.Count == 0)
				return;
			if (slicers.All(x => string.IsNullOrEmpty(x.Name)))
				return;
			WriteCollection(writer, "Slicers", "Slicer", slicers, (itemWriter, slicer) =>
			{
				itemWriter.WriteAttributeString("Name", slicer.Name);
				WriteValue<GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>(writer, "Value", slicer.Value,
					ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action>.IsNotNullOrEmptyExpression);
				WriteValue<SliceType>(writer, "Type", slicer.Type,
					ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action>.NotDefault(SliceType.Set));
			});
		}

		void WriteApplyParametersContent(System.Xml.XmlWriter writer, ApplyParametersAction action, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action> serializer)
		{
			WriteApplyParameters(action.Parameters, writer);
		}

		void WriteSliceContent(System.Xml.XmlWriter writer, SliceAction slice, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action> serializer)
		{
			if (slice.Slicers != null)
				WriteSlicers(slice.Slicers, writer);
		}

		void WriteDrillthrough(Drillthrough drillthrough, System.Xml.XmlWriter writer)
		{
			WriteObjectElement(writer, "Drillthrough", drillthrough, delegate (System.Xml.XmlWriter itemWriter, Drillthrough target, ReportElementSerializer<GrapeCity.ActiveReports.PageReportModel.Action> serializer)
			{
				// Inside the Drillthrough element, Parameters are written before ReportName.
				if (target.Parameters != null)
					((ActionSerializer)serializer).WriteParameters(target.Parameters, itemWriter);
			    itemWriter.WriteElementString("ReportName", (string)target.ReportName);
            });
		}

		void WriteParameters(ParameterCollection collection, System.Xml.XmlWriter writer)
		{
			if (collection == null || collection.Count == 0)
				return;
			if (collection.All(x => string.IsNullOrEmpty(x.Name)))
				return;
			// After the guard above, at least one parameter is named, so the filtered list handed
			// to WriteCollection is never empty.
			var parameters = collection.Where(x=>!string.IsNullOrEmpty(x.Name)).ToList();
			WriteCollection(writer, "Parameters", "Parameter", parameters, delegate (System.Xml.XmlWriter itemWriter, Parameter parameter)
			{
				itemWriter.WriteAttributeString("Name", parameter.Name);
				// Omit is written only for a non-empty expression other than the literal "false";
				// for example, an Omit of "false" is left out, while "=true" is written.
				if (parameter.Omit.Expression.Length > 0)
					if (parameter.Omit.Expression != "false")
						itemWriter.WriteElementString("Omit", (string)parameter.Omit);
				// Value is always written, as an empty element when the expression equals
				// ExpressionInfo.EmptyString.
				itemWriter.WriteElementString("Value", parameter.Value != GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString ? (string)parameter.Value : "");
			});
		}
		#endregion
	}
}
