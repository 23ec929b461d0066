/*
 * Wraps the framework's CodeDOM component serialization service so that every store it hands out
 * is an XmlSerializationStore around the inner store. Each call unwraps that store, forwards to
 * the inner service, and runs the call through SafeInvoker.SafeInvoke. Stores that did not come
 * from this service are ignored: serializing into one does nothing and deserializing returns an
 * empty collection. A store must therefore come from CreateStore or LoadStore before it is passed
 * to any other method.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    using CodeDodalteVikSerializationService = System.ComponentModel.Design.Serialization.CodeDomComponentSerializationService;
    using SafeInvoker = GrapeCity.ActiveReports.Design.Win.Internal.AssemblyResolveHelper;
	/// <summary>
	/// Provides object serialization and deserialization services by wrapping the CodeDOM component serialization service.
	/// </summary>
	internal sealed class DomainComponentSerializationService : ComponentSerializationService
	{
		/// <summary>
		/// Inner CodeDOM service built from the same service provider. Every public method
		/// delegates its real work to it.
		/// </summary>
		private CodeDodalteVikSerializationService _provider;

		public DomainComponentSerializationService(IServiceProvider provider)
		{
			_provider = new CodeDodalteVikSerializationService(provider);
		}

		public override SerializationStore CreateStore()
		{
			// The inner store is wrapped here, so later calls can recognise the store by its type
			// and reach the inner store through Store.
			return SafeInvoker.SafeInvoke(() => new XmlSerializationStore(_provider.CreateStore()));
		}

		public override SerializationStore LoadStore(Stream stream)
		{
			return SafeInvoker.SafeInvoke(() => new XmlSerializationStore(_provider.LoadStore(stream)));
		}

		public override void Serialize(SerializationStore store, object value)
		{
			// Serialization methods return silently for a null store or one of another type,
			// rather than throwing.
			if (!(store is XmlSerializationStore xmlStore))
				return;

			SafeInvoker.SafeInvoke(() => _provider.Serialize(xmlStore.Store, value));
		}

		public override void SerializeAbsolute(SerializationStore store, object value)
		{
			if (!(store is XmlSerializationStore xmlStore))
				return;

			SafeInvoker.SafeInvoke(() => _provider.SerializeAbsolute(xmlStore.Store, value));
		}

		public override void SerializeMember(SerializationStore store, object owningObject, MemberDescriptor member)
		{
			if (!(store is XmlSerializationStore xmlStore))
				return;

			SafeInvoker.SafeInvoke(() => _provider.SerializeMember(xmlStore.Store, owningObject, member));
		}

		public override void SerializeMemberAbsolute(SerializationStore store, object owningObject, MemberDescriptor member)
		{
			if (!(store is XmlSerializationStore xmlStore))
				return;

			SafeInvoker.SafeInvoke(() => _provider.SerializeMemberAbsolute(xmlStore.Store, owningObject, member));
		}

		public override System.Collections.ICollection Deserialize(SerializationStore store)
		{
			// For a store from elsewhere there is nothing to read back, so an empty array is
			// returned.
			if (!(store is XmlSerializationStore xmlStore))
				return Array.Empty<object>();

			return SafeInvoker.SafeInvoke(() => _provider.Deserialize(xmlStore.Store));
		}

		public override System.Collections.ICollection Deserialize(SerializationStore store, IContainer container)
		{
			if (!(store is XmlSerializationStore xmlStore))
				return Array.Empty<object>();

			return SafeInvoker.SafeInvoke(() => _provider.Deserialize(xmlStore.Store, container));
		}

		public override void DeserializeTo(SerializationStore store, IContainer container, bool validateRecycledTypes,
			bool applyDefaults)
		{
			if (!(store is XmlSerializationStore xmlStore))
				return;

			SafeInvoker.SafeInvoke(() => _provider.DeserializeTo(xmlStore.Store, container, validateRecycledTypes, applyDefaults));
		}

		/// <summary>
		/// Thin holder for the inner store. Close and Save go through SafeInvoke, just like the
		/// outer service's calls.
		/// </summary>
		[Serializable]
		private sealed class XmlSerializationStore : SerializationStore
		{
			public readonly SerializationStore Store;

			internal XmlSerializationStore(SerializationStore store)
			{
				Store = store;
			}

			public override void Close()
			{
				SafeInvoker.SafeInvoke(() => Store.Close());
			}

			public override void Save(Stream stream)
			{
				SafeInvoker.SafeInvoke(() => Store.Save(stream));
			}

			public override System.Collections.ICollection Errors
			{
				// Errors is read straight from the inner store and is not routed through
				// SafeInvoke.
				get { return Store.Errors; }
			}
		}
	}
}
