using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Internal;

using System.Collections;
using System.Collections.Generic;
using System.Xml;


namespace GrapeCity.ActiveReports.Chart
{
	public sealed class GraphXmlSerializationContext
	{
		private XmlDocument mDoc;
		/// <summary>
		/// Null when component references are not used; callers must check before use.
		/// </summary>
		private Hashtable mRegisteredComponents;
		private bool mStrictImport = false;
		private DirectionType mDirection;

		private IDictionary<string, Font> mFontCollection = null;
		private bool mIncludeData = true;
		private ISharpGraph _ownSharpGraph;

		/// <summary>
		/// Gets dictionary where (name, font) pair is stored.
		/// </summary>
		public IDictionary<string, Font> Fonts
		{
			get
			{
				// Created on first access, so contexts that never touch fonts allocate nothing.
				if (mFontCollection == null)
				{
					mFontCollection = new Dictionary<string, Font>();
				}
				return mFontCollection;
			}
		}

		/// <summary>
		/// Gets XmlDocument being used for serialization.
		/// </summary>
		public XmlDocument Doc
		{
			get { return mDoc; }
		}

		/// <summary>
		/// Gets referenced components dictionary.
		/// </summary>
		public Hashtable RegisteredComponents
		{
			get { return mRegisteredComponents; }
		}

		/// <summary>
		/// Gets flag indicating if data should be serialized. 
		/// </summary>
		public bool IncludeData
		{
			get { return mIncludeData; }
		}

		/// <summary>
		/// Gets or sets the value whether the FromXml(XmlNode, GraphXmlSerializationContext) method
		/// should throw exceptions during import process or it should try to recover from
		/// errors and proceed with loading. The default value is false which means that
		/// exceptions are ignored.
		/// </summary>
		public bool StrictImport
		{
			get { return mStrictImport; }
			set { mStrictImport = value; }
		}

		/// <summary>
		/// Gets direction of serialization, (Export or Import)
		/// - we need to convert references to components into references
		/// to their names for serialization and vice versa for deserialization.
		/// </summary>
		public DirectionType Direction
		{
			get { return mDirection; }
		}

		internal ISharpGraph SharpGraph
		{
			get { return _ownSharpGraph; }
			private set { _ownSharpGraph = value; }
		}
		private GraphXmlSerializationContext()
		{
		}

		/// <summary>
		/// This form always uses component references and keeps the chart for later lookups.
		/// </summary>
		public GraphXmlSerializationContext(ISharpGraph sharpGraph, DirectionType direction, XmlDocument doc, bool includeData) : this(direction, doc, includeData, true)
		{
			SharpGraph = sharpGraph;
		}

		/// <summary>
		/// Without a chart, SharpGraph stays null.
		/// </summary>
		public GraphXmlSerializationContext(DirectionType direction, XmlDocument doc, bool includeData, bool useComponentReferences)
		{
			mDoc = doc;
			mIncludeData = includeData;
			if (useComponentReferences)
			{
				mRegisteredComponents = new Hashtable();
			}
			mDirection = direction;
		}

		/// <summary>
		/// Represents Import or Export modes.
		/// </summary>
		public enum DirectionType
		{
			/// <summary>
			/// Export is performed.
			/// </summary>
			ToXml,
			/// <summary>
			/// Import is performed.
			/// </summary>
			FromXml
		}
	}
}
