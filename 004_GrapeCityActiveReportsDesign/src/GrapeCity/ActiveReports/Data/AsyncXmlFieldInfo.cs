using GrapeCity.ActiveReports.Design.ReportExplorer;
using GrapeCity.ActiveReports.Design.ReportExplorer.ARFields;
using GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Provides Asynchronous access to Fields from an XMLDataSource Document
	/// </summary>
	internal class AsyncXmlFieldInfo
	{
		/// <summary>
		/// Creates a new Task to Async Get the Fields from an XmlDataSource
		/// </summary>
		/// <param name="dataSource"></param>
		/// <param name="resourceLocator"></param>
		/// <param name="owner"></param>
		/// <returns></returns>
		public static AsyncFieldsTask Create(DataSource dataSource, ResourceLocator resourceLocator, Control owner)
		{
			// The returned task runs the field reader against the owner control.
			return new AsyncFieldsTask(owner, GetFieldsFn(dataSource, resourceLocator));
		}

		private static Func<List<FieldInfo>> GetFieldsFn(DataSource dataSource, ResourceLocator resourceLocator)
		{
			//return a FieldInfo List of a Document Element with Children Nodes
			var xmlDataSource = new XMLDataSource(dataSource.XmlFileUrl, dataSource.XmlPath);
			if (resourceLocator != null)
			{
				// Links are resolved through the designer's locator when one is supplied.
				xmlDataSource.ResourceLocator = r => resourceLocator.GetResource(new ResourceInfo(r, ResourceType.Links)).Value;
			}
			return () =>
				{
					var f = new XmlFieldTreeBuilder(xmlDataSource.RecordsetPattern);
					if (xmlDataSource.Document == null)
					{
						f.BuildFieldTree(xmlDataSource.NodeList);
					}
					else
					{
						//resolve namespaces
						var xmlns = new XmlNamespaceManager(xmlDataSource.Document.NameTable);
						if (xmlDataSource.Document.DocumentElement != null)
							foreach (XmlAttribute attrib in xmlDataSource.Document.DocumentElement.Attributes.Cast<XmlAttribute>().Where(attrib => attrib.Prefix == "xmlns"))
								xmlns.AddNamespace(attrib.LocalName, attrib.Value);

						var xmlNodeList = xmlDataSource.Document.SelectNodes(xmlDataSource.RecordsetPattern, xmlns);

						f.BuildFieldTree(xmlNodeList);
						return GetFields(f);
					}
					// Reached only when there is no document. The node list is walked and its field
					// list is returned.
					return GetFields(f);
				};
		}

		/// <summary>
		/// Builds a single document root whose children mirror the builder's tree. A field nests
		/// under an earlier field whose full path equals its parent's path.
		/// </summary>
		private static List<FieldInfo> GetFields(XmlFieldTreeBuilder xmlTreeBuilder)
		{
			var root = new FieldInfo
			{
				Name = Design.Resources.CommonResources.ReportExplorerXmlDocument,
				Type = FieldInfoType.Document
			};

			var fieldList = root.Children;

			var nameLookup = new Dictionary<string, FieldInfo>();

			foreach (var xmlField in xmlTreeBuilder.Items)
			{
				//No fullpath for the nodes entering in the design window
				//relative path should be given instead of full path 
				var fieldInfo = new FieldInfo
				{
					Name = (xmlField.Name),
					DataField = (xmlTreeBuilder.GetRelativePath(xmlField)),
					Type = (xmlField.IsAttribute && !xmlField.IsIterator
								? FieldInfoType.Attribute
								: FieldInfoType.Element)
				};

				var fullpath = xmlField.Parent == null ? null : xmlField.Parent.GetFullPath();

				// Fields are listed parents first, so the parent's entry is already in the lookup
				// when its child arrives.
				if (fullpath != null && nameLookup.ContainsKey(fullpath))
				{
					nameLookup[fullpath].Children.Add(fieldInfo);
				}
				else
				{
					// Fields without a known parent become top-level nodes directly under the
					// document.
					fieldList.Add(fieldInfo);
					fieldInfo.Type = FieldInfoType.Node;
				}

				if (xmlField.IsIterator)
				{
					fieldInfo.Type = FieldInfoType.Iterator;
				}

				// Registered after placement so that this field's descendants can find it.
				nameLookup[xmlField.GetFullPath()] = fieldInfo;
			}

			return new List<FieldInfo>(1) { root };
		}
	}
}
