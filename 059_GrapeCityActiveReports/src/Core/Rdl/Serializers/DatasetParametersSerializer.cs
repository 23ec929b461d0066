/*
 * Reads and writes the dataset parameters as a DatasetParameters element with one Parameter child
 * per entry, each holding a Name and an optional Value. Writing emits each parameter's name and
 * expression text, and reading fills the supplied list one parameter at a time from the same child
 * elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;


namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	/// <summary>
	///    Class instance parser for the 'DatasetParameters' tag. Implements <see cref="ElementReader{T}"/>
	/// </summary>
	internal sealed class DatasetParametersSerializer : ElementReader<List<Parameter>>
	{
		/// <summary>
		/// Creates a Tag parser for the &lt;DatasetParameters&gt; element. 
		/// </summary>
		/// <param name="manager">The parse context manager.</param>
		public DatasetParametersSerializer(ImportManager manager) : base(manager, "DatasetParameters")
		{
		}

		protected override void WriteCore(System.Xml.XmlWriter writer, List<Parameter> parameters)
		{
			// A null or empty list writes no element at all, so the output has no
			// DatasetParameters.
			if (parameters == null || parameters.Count == 0)
				return;
			
			WriteCollection(writer, (XName)"DatasetParameters", (XName)"Parameter", 
				parameters, (w2, parameter) =>
				{
					w2.WriteElementString("Name", parameter.Name);
					// An empty expression writes no Value child, so only Name appears for that
					// parameter.
					if (!parameter.Value.IsEmptyString)
					{
						w2.WriteElementString("Value", (string)parameter.Value);
					}
				});
		}

		protected override void ReadCore(RdlXmlReader reader, List<Parameter> parameters)
		{
			FillListFromCollection
				(reader, parameters, (XName)"Parameter",
					(param, r) =>
					{
						switch (reader.LocalName)
						{
							case "Name":
								param.Name = r.ReadString();
								break;
							case "Value":
								param.Value = (ExpressionInfo)r.ReadString();
								break;
							default:
								return false;
						}

						return true;
					}, null, false);
		}
	}
}
