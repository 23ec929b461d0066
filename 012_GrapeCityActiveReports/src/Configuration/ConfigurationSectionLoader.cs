/*
 * Loads a named configuration section from XML text supplied by a provider and hands it to the
 * IConfigurationSectionHandler type registered for that name. LoadSection looks up the handler
 * type, GetNode parses the whole content and finds the first element with that name anywhere in
 * the document, and the handler's Create builds the result. An unknown name, empty content, a
 * missing node, malformed XML or a handler exception each yield null.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml;

namespace GrapeCity.ActiveReports.Configuration
{
	internal class ConfigurationSectionLoader
	{
		private readonly IDictionary<string, Type> _sectionHandlers;
		private readonly IConfigurationProvider _provider;

		public ConfigurationSectionLoader(IConfigurationProvider provider, IDictionary<string, Type> sectionHandlers)
		{
			_provider = provider;
			_sectionHandlers = sectionHandlers;
		}

		public object LoadSection(string sectionName)
		{
			if (!_sectionHandlers.TryGetValue(sectionName, out Type handlerType))
			{
				return null;
			}

			XmlNode node = GetNode(sectionName);
			if (node is null)
			{
				return null;
			}

			try
			{
				// Parent and context are passed as null, so the handler sees only the node; a type
				// that does not implement the interface also yields null.
				return (Activator.CreateInstance(handlerType) as IConfigurationSectionHandler)?.Create(null, null, node);
			}
			catch (Exception) { }

			return null;
		}

		private XmlNode GetNode(string nodeName)
		{
			if (_provider == null || string.IsNullOrEmpty(_provider.Content))
			{
				return null;
			}

			try
			{
				XmlDocument doc = new XmlDocument();

				// https://codeql.github.com/codeql-query-help/csharp/cs-xml-bombs/
				XmlReaderSettings xrs = new XmlReaderSettings()
				{
					DtdProcessing = DtdProcessing.Prohibit,
					XmlResolver = null
				};
				using XmlReader reader = XmlReader.Create(new StringReader(_provider.Content), xrs);
				doc.Load(reader);
				return doc.SelectSingleNode("//" + nodeName);
			}
			catch (XmlException) { }

			return null;
		}
	}
}
