using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart.Exchange
{
	/// <summary>
	/// The whole chart's XML form (written from SharpGraphCore's WriteXml/ReadXml/QuickSave/QuickLoad): each
	/// public property of the chart that is neither [GraphXmlNonSerializable] nor [Browsable(false)] becomes a
	/// child element through <see cref="ChartSerializer"/>, as the chart's items write their own properties.
	/// </summary>
	internal static class Persistence
	{
		public static void ToXml(SharpGraphCore graph, XmlElement node, bool includeData)
		{
			var context = new GraphXmlSerializationContext(graph, GraphXmlSerializationContext.DirectionType.ToXml, node.OwnerDocument, includeData);
			foreach (var property in GetProperties(graph))
				node.AppendChild(ChartSerializer.ToXml(property.GetValue(graph, null), property.Name, context));
		}

		public static void FromXml(SharpGraphCore graph, XmlElement node)
		{
			if (node == null)
				return;
			var context = new GraphXmlSerializationContext(graph, GraphXmlSerializationContext.DirectionType.FromXml, node.OwnerDocument, true);
			foreach (var property in GetProperties(graph))
			{
				var child = node[property.Name];
				if (child == null)
					continue;
				object value = property.GetValue(graph, null);
				object obj = value;
				ChartSerializer.FromXml(ref obj, child, value?.GetType() ?? property.PropertyType, context, property.PropertyType != typeof(string));
				if (property.CanWrite && (!(obj is IList) || obj.GetType().IsArray))
					property.SetValue(graph, obj, null);
			}
			graph.FixReferences();
		}

		private static PropertyInfo[] GetProperties(SharpGraphCore graph)
		{
			return graph.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p =>
				p.CanRead && p.GetIndexParameters().Length == 0
				&& Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null
				&& !(Attribute.GetCustomAttribute(p, typeof(BrowsableAttribute)) is BrowsableAttribute b && !b.Browsable))
				// The areas come first, so that a series' ChartArea, AxisX and AxisY are references to their full
				// definitions (an AxisX element can't be built on its own: AxisBase is abstract).
				.OrderBy(p => p.Name != "ChartAreas").ToArray();
		}
	}
}
