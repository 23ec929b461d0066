/*
 * Reads and writes the RDL Action element of a report model. Reading matches each child element by
 * its local name and stores it in the Action's bookmark link, hyperlink, drillthrough, slice or
 * apply-parameters part, and nested readers build parameter and slicer lists whose Name comes from
 * an attribute. Writing follows the same layout: an Action that ActionExtensions.IsEmpty reports
 * as empty is skipped, and each part is written only when it holds data. A parameter or slicer
 * list that is empty, or in which every entry has no name, is left out of the output.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal sealed class ActionSerializer : ElementSerializer<Action>
	{
		public ActionSerializer(SerializationContext manager) : base(manager, "Action")
		{
		}

		protected override void ReadItem(RdlXmlReader reader, Action info)
		{
			// Each callback returns true when it handled the current child element and false for a
			// name it does not know, so unknown children fall through to the default handling
			// instead of being stored.
			blu(reader, info, (sinfo, r, item) =>
			{
				switch(r.LocalName)
				{
					case "BookmarkLink":
						sinfo.BookmarkLink = blr(r);
						break;
					case "Drillthrough":
						// Drillthrough is filled in place on the existing object rather than
						// replaced, unlike Slice and ApplyParameters, which get new objects.
						ReadDrillthrough(r, sinfo.Drillthrough);
						break;
					case "Hyperlink":
						sinfo.Hyperlink = blr(r);
						break;
					case "Slice":
						sinfo.Slice = ReadSlice(reader);
						break;
					case "ApplyParameters":
						sinfo.ApplyParameters = ReadApply(reader);
						break;
					default:
						return false;
				}
				return true;
			}, null);
		}

		private ApplyParametersAction ReadApply(RdlXmlReader reader)
		{
			return blu(reader, new ApplyParametersAction(), (info, r, item) =>
			{
				switch(r.LocalName)
				{
					case "Parameters":
						info.Parameters.AddRange(ReadApplyParameters(r));
						break;
					case "TargetBookmark":
						info.TargetBookmark = blr(r);
						break;
					default:
						return false;
				}
				return true;
			}, null);
		}

		private ICollection<ApplyParameter> ReadApplyParameters(RdlXmlReader reader)
		{
			return
				bmd(reader, new List<ApplyParameter>(), "Parameter", (info, r, item) =>
				{
					switch(r.LocalName)
					{
						case "Type":
							// A Type that cannot be read falls back to ApplyParameterType.Set,
							// which is also the value the writer leaves out, so a missing Type and
							// an explicit Set round-trip the same way.
							info.Type = ReaderExtensions.ReadEnum<ApplyParameterType>(r, ApplyParameterType.Set, false);
							break;
						case "Value":
							info.Value = blr(r);
							break;
						default:
							return false;
					}
					return true;
				}, (info, r) =>
				{
					// The parameter name comes from the Name attribute of each Parameter element,
					// not from a child element.
					info.Name = r.GetAttribute("Name");
				}, false);
		}

		private SliceAction ReadSlice(RdlXmlReader reader)
		{
			return blu(reader, new SliceAction(), (info, r, item) =>
			{
				if(r.LocalName == "Slicers")
				{
					info.Slicers.AddRange(ReadSlicers(r));
					return true;
				}
				return false;
			}, null);
		}

		private ICollection<Slicer> ReadSlicers(RdlXmlReader reader)
		{
			return
				bmd(reader, new List<Slicer>(), "Slicer", (info, r, item) =>
				{
					switch(r.LocalName)
					{
						case "Type":
							// As with apply parameters, SliceType.Set is both the read fallback
							// and the default that the writer omits.
							info.Type = ReaderExtensions.ReadEnum<SliceType>(r, SliceType.Set, false);
							break;
						case "Value":
							info.Value = blr(r);
							break;
						default:
							return false;
					}
					return true;
				}, (info, r) =>
				{
					info.Name = r.GetAttribute("Name");
				}, false);
		}

		private void ReadDrillthrough(RdlXmlReader reader, Drillthrough drillthrough)
		{
			blu(reader, drillthrough, (info, r, item) =>
			{
				switch(r.LocalName)
				{
					case "ReportName":
						info.ReportName = blr(r);
						break;
					case "Parameters":
						info.Parameters.AddRange(ReadDrillthroughParameters(r));
						break;
					default:
						return false;
				}
				return true;
			}, null);
		}

		private ICollection<Parameter> ReadDrillthroughParameters(RdlXmlReader reader)
		{
			return bmd(reader, new List<Parameter>(), "Parameter",
					(info, r, item) =>
					{
						switch(r.LocalName)
						{
							case "Omit":
								info.Omit = blq(r);
								break;
							case "Value":
								info.Value = blr(r);
								break;
							default:
								return false;
						}

						return true;
					}, (info, r) =>
					{
						info.Name = r.GetAttribute("Name");
					}, false);
		}

		private static bool IsEmptyAction(Action info)
		{
			return ActionExtensions.IsEmpty(info);
		}

		protected override void WriteItem(XmlWriter writer, Action info)
		{
			// An empty Action produces no element at all, not even an empty Action tag.
			if(IsEmptyAction(info))
			{
				return;
			}

			writer.WriteStartElement("Action");

			// Child elements are written in a fixed order: BookmarkLink, Drillthrough, Hyperlink,
			// Slice, then ApplyParameters.
			bmp(writer, "BookmarkLink", info.BookmarkLink, new System.Predicate<ExpressionInfo>[] { bmm });
			// A drillthrough without a report name is dropped entirely, together with any
			// parameters it holds.
			if(!info.Drillthrough.ReportName.IsEmptyString)
			{
				WriteDrillthrough(info.Drillthrough, writer);
			}
			bmp(writer, "Hyperlink", info.Hyperlink, new System.Predicate<ExpressionInfo>[] { bmm });
			if(info.Slice != null)
			{
				WriteSlice(info.Slice, writer);
			}
			if(info.ApplyParameters!=null)
			{
				WriteApplyParameters(info.ApplyParameters, writer);
			}

			writer.WriteEndElement();
		}

		private void WriteApplyParameters(ApplyParametersAction info, XmlWriter writer)
		{
			ApplyParametersCollection parameters = info.Parameters;
			if(parameters == null || parameters.Count == 0)
			{
				return;
			}
			// If every parameter lacks a name, the whole ApplyParameters element is skipped,
			// including TargetBookmark.
			if(info.Parameters.All(x => string.IsNullOrEmpty(x.Name)))
			{
				return;
			}

			bmb(writer, "ApplyParameters", info, (innerWriter, inf, serializer) =>
			{
				WriteApplyParameters(inf.Parameters, innerWriter);
				bmp(innerWriter, "TargetBookmark", inf.TargetBookmark, new System.Predicate<ExpressionInfo>[] { bmm });
			});
		}

		private void WriteApplyParameters(ApplyParametersCollection parameters, XmlWriter writer)
		{
			// Parameters without a name are filtered out, because each written Parameter needs a
			// Name attribute.
			List<ApplyParameter> applyParameterList = parameters.Where(x => !string.IsNullOrEmpty(x.Name)).ToList();
			bmf(writer, "Parameters", "Parameter", applyParameterList, (innerWriter, info) =>
			{
				innerWriter.WriteAttributeString("Name", info.Name); 
				bmp(writer, "Value", info.Value, new System.Predicate<ExpressionInfo>[] { bmm });
				bmp(writer, "Type", info.Type, new[] { bmn(ApplyParameterType.Set) });
			});
		}

		private void WriteSlice(SliceAction info, XmlWriter writer)
		{
			// The Slice element is written even when it has no slicers, so a non-null Slice always
			// appears in the output.
			bmb(writer, "Slice", info, (innerWriter, inf, serializer) =>
			{
				if(inf.Slicers!=null)
				{
					WriteSlicers(inf.Slicers, innerWriter);
				}
			});
		}

		private void WriteSlicers(SlicersCollection slicers, XmlWriter writer)
		{
			if(slicers == null || slicers.Count == 0)
			{
				return;
			}
			// Slicers are skipped as a group only when all of them are unnamed.
			if(slicers.All(x => string.IsNullOrEmpty(x.Name)))
			{
				return;
			}
			bmf(writer, "Slicers", "Slicer", slicers, (innerWriter, info) =>
			{
				innerWriter.WriteAttributeString("Name", info.Name);
				bmp(writer, "Value", info.Value, new System.Predicate<ExpressionInfo>[] { bmm });
				bmp(writer, "Type", info.Type, new[] { bmn(SliceType.Set) });
			});
		}

		private void WriteDrillthrough(Drillthrough drillthrough, XmlWriter writer)
		{
			bma(writer, "Drillthrough", drillthrough, (innerWriter, info, serializer) =>
			{
				if(info.Parameters != null)
				{
					WriteParameters(info.Parameters, innerWriter);
				}

				// ReportName is written after Parameters. Its value is not empty here, because
				// WriteItem checked it before calling this method.
				innerWriter.WriteElementString("ReportName", (string)info.ReportName);
			});
		}

		private void WriteParameters(ParameterCollection parameters, XmlWriter writer)
		{
			if(parameters == null || parameters.Count == 0)
			{
				return;
			}
			// For example, with two parameters named "" and "Year", only "Year" is written. With
			// names "" and "", the Parameters element is not written at all.
			if(parameters.All(x => string.IsNullOrEmpty(x.Name)))
			{
				return;
			}
			List<Parameter> parameterList = parameters.Where(x => !string.IsNullOrEmpty(x.Name)).ToList();
			bmf(writer, "Parameters", "Parameter", parameterList, (innerWriter, info) =>
			{
				innerWriter.WriteAttributeString("Name", info.Name);
				// Omit is written only when it has an expression that is not the literal "False".
				// An empty expression or "False" leaves the element out, while any other text,
				// such as "True", is written unchanged.
				if(info.Omit.Expression.Length > 0)
				{
					if(info.Omit.Expression != "False")
					{
						innerWriter.WriteElementString("Omit", (string)info.Omit);
					}
				}

				// Value is always written, so an empty expression becomes an empty Value element
				// rather than a missing one.
				innerWriter.WriteElementString("Value", info.Value != ExpressionInfo.EmptyString ? (string)info.Value : "");
			});
		}
	}
}
