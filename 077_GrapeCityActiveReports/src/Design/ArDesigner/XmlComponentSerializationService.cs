/*
 * Wraps the CodeDom component serialization service behind ComponentSerializationService,
 * forwarding each call to it while a temporary AssemblyResolve handler is attached. Stores it
 * hands out are XmlSerializationStore wrappers around the inner store, and each operation unwraps
 * them; stores of any other type are ignored, with serialize calls returning and deserialize calls
 * giving an empty array. The resolve handler binds a requested assembly to one already loaded in
 * the AppDomain by matching simple name and public key token, so a request differing only in
 * version or culture can resolve to the loaded copy.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.ArDesigner
{
    using CodeDodalteVikSerializationService = System.ComponentModel.Design.Serialization.CodeDomComponentSerializationService;
    internal sealed class XmlComponentSerializationService : ComponentSerializationService
    {
        /// <summary>
        /// Every call is delegated to this inner service.
        /// </summary>
        private readonly CodeDodalteVikSerializationService _provider;

        public XmlComponentSerializationService(IServiceProvider serviceProvider)
        {
            _provider = new CodeDodalteVikSerializationService(serviceProvider);
        }

        public override SerializationStore CreateStore()
        {
            return SafeInvoke(() => new XmlSerializationStore(_provider.CreateStore()));
        }

        public override SerializationStore LoadStore(Stream stream)
        {
            return SafeInvoke(() => new XmlSerializationStore(_provider.LoadStore(stream)));
        }

        public override void Serialize(SerializationStore store, object value)
        {
            // Stores not created by this service are ignored without error.
            if (!(store is XmlSerializationStore xmlStore))
            {
                return;
            }
            SafeInvoke(() =>
            {
                _provider.Serialize(xmlStore.Store, value);
            });
        }

        public override void SerializeAbsolute(SerializationStore store, object value)
        {
            if (!(store is XmlSerializationStore xmlStore))
            {
                return;
            }
            SafeInvoke(() =>
            {
                _provider.SerializeAbsolute(xmlStore.Store, value);
            });
        }

        public override void SerializeMember(SerializationStore store, object owningObject, MemberDescriptor member)
        {
            if (!(store is XmlSerializationStore xmlStore))
            {
                return;
            }
            SafeInvoke(() =>
            {
                _provider.SerializeMember(xmlStore.Store, owningObject, member);
            });
        }

        public override void SerializeMemberAbsolute(SerializationStore store, object owningObject, MemberDescriptor member)
        {
            if (!(store is XmlSerializationStore xmlStore))
            {
                return;
            }
            SafeInvoke(() =>
            {
                _provider.SerializeMemberAbsolute(xmlStore.Store, owningObject, member);
            });
        }

        public override ICollection Deserialize(SerializationStore store)
        {
            if (!(store is XmlSerializationStore xmlStore))
            {
                // A foreign store yields an empty collection rather than null.
                return new object[] { };
            }
            return SafeInvoke(() => _provider.Deserialize(xmlStore.Store));
        }

        public override ICollection Deserialize(SerializationStore store, IContainer container)
        {
            if (!(store is XmlSerializationStore xmlStore))
            {
                return new object[] { };
            }
            return SafeInvoke(() => _provider.Deserialize(xmlStore.Store, container));
        }

        public override void DeserializeTo(SerializationStore store, IContainer container, bool validateRecycledTypes, bool applyDefaults)
        {
            if (!(store is XmlSerializationStore xmlStore))
            {
                return;
            }
            SafeInvoke(() =>
            {
                _provider.DeserializeTo(xmlStore.Store, container, validateRecycledTypes, applyDefaults);
            });
        }

        /// <summary>
        /// The handler is attached only for the call and removed in finally even when the action
        /// throws; nested calls attach and detach it once each.
        /// </summary>
        private static void SafeInvoke(Action action)
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
            try
            {
                action();
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
            }
        }

        private static T SafeInvoke<T>(Func<T> action)
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
            try
            {
                return action();
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
            }
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // A full assembly name splits into simple name, Version, Culture and PublicKeyToken; a
            // name with fewer than four parts cannot be matched and returns null.
            var nameParts = args.Name.Split(',');
            if (nameParts.Length < 4)
            {
                return null;
            }
            var name = nameParts[0];
            var token = nameParts[3];

            foreach (var item in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Compares the simple name and the PublicKeyToken part as text and ignores Version
                // and Culture; the first loaded assembly that matches is returned.
                if (item != null && item.FullName != null && name == item.FullName.Split(',')[0] && token == item.FullName.Split(',')[3])
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Close and Save run through SafeInvoke so the resolver is active; Errors is passed
        /// through directly.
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
                SafeInvoke(() => Store.Close());
            }

            public override void Save(Stream stream)
            {
                SafeInvoke(() => Store.Save(stream));
            }

            public override ICollection Errors
            {
                get { return Store.Errors; }
            }
        }
    }
}
