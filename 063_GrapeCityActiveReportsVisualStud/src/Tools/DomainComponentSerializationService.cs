/*
 * Wraps the standard CodeDom component serialization service so that every operation runs inside
 * ArDomainHelper.SafeInvoke, which lets type loads triggered during serialization resolve to the
 * already loaded report assemblies. Stores handed out are wrappers around the inner service's
 * stores. GetStore unwraps each incoming store, so the inner service receives its own store
 * objects whenever it is given stores this service created. Close and Save on a store run under
 * the same hook.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;

namespace GrapeCity.ActiveReports.VisualStudio.Tools;

using CodeDodalteVikSerializationService = System.ComponentModel.Design.Serialization.CodeDomComponentSerializationService;

	public sealed class DomainComponentSerializationService : ComponentSerializationService
	{
		/// <summary>
		/// Close and Save run inside SafeInvoke, while Errors reads through to the inner store
		/// directly.
		/// </summary>
		private sealed class DomainSerializationStore : SerializationStore
		{
			private readonly SerializationStore _store;

			public SerializationStore OriginalStore => _store;

			public DomainSerializationStore(SerializationStore store)
			{
				_store = store;
			}

			public override ICollection Errors => _store.Errors;

			public override void Close()
			{
				ArDomainHelper.SafeInvoke(delegate
				{
					_store.Close();
				});
			}

			public override void Save(Stream stream)
			{
				ArDomainHelper.SafeInvoke(delegate
				{
					_store.Save(stream);
				});
			}
		}

		private readonly CodeDodalteVikSerializationService _provider;

		public DomainComponentSerializationService(IServiceProvider provider)
		{
			// One inner service is created per wrapper and shared by every call on it.
			_provider = new CodeDodalteVikSerializationService(provider);
		}

		public override SerializationStore CreateStore()
		{
			// CreateStore and LoadStore each return a fresh wrapper around the store the inner
			// service just produced.
			return ArDomainHelper.SafeInvoke(() => new DomainSerializationStore(_provider.CreateStore()));
		}

		public override SerializationStore LoadStore(Stream stream)
		{
			return ArDomainHelper.SafeInvoke(() => new DomainSerializationStore(_provider.LoadStore(stream)));
		}

		public override void DeserializeTo(SerializationStore store, IContainer container, bool validateRecycledTypes, bool applyDefaults)
		{
			ArDomainHelper.SafeInvoke(delegate
			{
				_provider.DeserializeTo(GetStore(store), container, validateRecycledTypes, applyDefaults);
			});
		}

		public override void Serialize(SerializationStore store, object value)
		{
			ArDomainHelper.SafeInvoke(delegate
			{
				_provider.Serialize(GetStore(store), value);
			});
		}

		public override void SerializeAbsolute(SerializationStore store, object value)
		{
			ArDomainHelper.SafeInvoke(delegate
			{
				_provider.SerializeAbsolute(GetStore(store), value);
			});
		}

		public override void SerializeMember(SerializationStore store, object owningObject, MemberDescriptor member)
		{
			ArDomainHelper.SafeInvoke(delegate
			{
				_provider.SerializeMember(GetStore(store), owningObject, member);
			});
		}

		public override void SerializeMemberAbsolute(SerializationStore store, object owningObject, MemberDescriptor member)
		{
			ArDomainHelper.SafeInvoke(delegate
			{
				_provider.SerializeMemberAbsolute(GetStore(store), owningObject, member);
			});
		}

		public override ICollection Deserialize(SerializationStore store)
		{
			return ArDomainHelper.SafeInvoke(() => _provider.Deserialize(GetStore(store)));
		}

		public override ICollection Deserialize(SerializationStore store, IContainer container)
		{
			return ArDomainHelper.SafeInvoke(() => _provider.Deserialize(GetStore(store), container));
		}

		private static SerializationStore GetStore(SerializationStore store)
		{
			// Stores of any other type, and null, are passed to the inner service unchanged.
			if (!(store is DomainSerializationStore domainSerializationStore))
			{
				return store;
			}

			return domainSerializationStore.OriginalStore;
		}
	}
