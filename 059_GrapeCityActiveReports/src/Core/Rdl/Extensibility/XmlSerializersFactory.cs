/*
 * Collects factories for custom XML item serializers and, under one lock, wraps each as an
 * XmlItemSurrogate in an ImportManager's surrogate table, in registration order. Registering a
 * factory twice adds it twice. Each factory runs at most once.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;

namespace GrapeCity.ActiveReports.Core.Rdl.Extensibility
{
	public static class XmlSerializersFactory
	{
		private static readonly List<Lazy<IXmlItemSerializer>> Serializers = new List<Lazy<IXmlItemSerializer>>();
		private static readonly object Lock = new object();

		public static void Register(Func<IXmlItemSerializer> getXmlSerializer)
		{
			lock (Lock) Serializers.Add(new Lazy<IXmlItemSerializer>(getXmlSerializer, true));
		}

		internal static void InitManager(ImportManager manager)
		{
			lock (Lock)
			{
				foreach (var serializer in Serializers)
				{
					manager.Surrogates.SetSurrogate(new XmlItemSurrogate(manager, serializer.Value));
				}
			}
		}

		internal static void Clear()
		{
			lock (Lock)
			{
				Serializers.Clear();
			}
		}
	}
}
