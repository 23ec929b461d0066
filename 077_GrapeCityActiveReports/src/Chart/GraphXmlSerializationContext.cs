/*
 * Carries the settings and shared state for one chart XML conversion. These are the document, the
 * direction, whether data is included, whether import errors are rethrown, an optional table of
 * registered components and a lazily created font table. Item.ToXml and Item.FromXml take one
 * instance and hand it to ChartSerializer for each property.
 */
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	public sealed class GraphXmlSerializationContext
	{
		public enum DirectionType
		{
			ToXml,
			FromXml
		}

		private System.Xml.XmlDocument doc;

		/// <summary>
		/// Null unless the context was built with useComponentReferences true; the constructor
		/// taking an ISharpGraph always enables it.
		/// </summary>
		private Hashtable registeredComponents;

		private bool includeData = true;

		/// <summary>
		/// When true, Item.FromXml rethrows any exception raised while reading a property instead
		/// of skipping that property.
		/// </summary>
		private bool strictImport;

		private DirectionType direction;

		private IDictionary<string, Drawing.Font> fonts;

		public IDictionary<string, Drawing.Font> Fonts
		{
			get
			{
				if (fonts == null)
				{
					fonts = new Dictionary<string, Drawing.Font>();
				}
				return fonts;
			}
		}

		public System.Xml.XmlDocument Doc
		{
			get
			{
				return doc;
			}
		}

		public Hashtable RegisteredComponents
		{
			get
			{
				return registeredComponents;
			}
		}

		public bool IncludeData
		{
			get
			{
				return includeData;
			}
		}

		public bool StrictImport
		{
			get
			{
				return strictImport;
			}
			set
			{
				strictImport = value;
			}
		}

		public DirectionType Direction
		{
			get
			{
				return direction;
			}
		}

		internal ISharpGraph SharpGraph { get; private set; }

		private GraphXmlSerializationContext()
		{
		}

		public GraphXmlSerializationContext(ISharpGraph sharpGraph, DirectionType direction, System.Xml.XmlDocument doc, bool includeData)
		  : this(direction, doc, includeData, true)
		{
			// SharpGraph is set only by this constructor and stays null for contexts built with
			// the other public one.
			this.SharpGraph = sharpGraph;
		}

		public GraphXmlSerializationContext(DirectionType direction, System.Xml.XmlDocument doc, bool includeData, bool useComponentReferences)
		{
			this.doc = doc;
			this.includeData = includeData;
			if (useComponentReferences)
			{
				registeredComponents = new Hashtable();
			}
			this.direction = direction;
		}
	}
}
