/*
 * Maps XML element names and namespaces to serializers, and object types to serializers, so
 * readers can find a serializer from an element and writers from an object. Names registered in an
 * RDL namespace are also stored under an empty namespace, so an element read in another namespace
 * can fall back to them.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class SurrogateRegistry
    {
        /// <summary>
        /// Holds only serializers registered under an RDL namespace, keyed with an empty namespace
        /// such as "/Slider".
        /// </summary>
        private readonly IDictionary<string, SerializerBase> _surrogatesByNameForImplicitRdlNamespace;
        private readonly IDictionary<string, SerializerBase> _surrogatesByName;
        private readonly SerializationContext _owner;
        private readonly IDictionary<Type, SerializerBase> _surrogatesByType;

        public SurrogateRegistry(SerializationContext owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(nameof(owner));
            }
            _owner = owner;
            _surrogatesByNameForImplicitRdlNamespace = new Dictionary<string, SerializerBase>();
            _surrogatesByName = new Dictionary<string, SerializerBase>();
            _surrogatesByType = new Dictionary<Type, SerializerBase>();
        }

        public SerializerBase GetSurrogate(string xmlElementName, string xmlNamespaceURI, bool useFallback = true)
        {
            // An exact namespace match wins. Otherwise the fallback builds a key like "/Slider"
            // and finds only serializers whose namespace passed IsRdlNamespace. It returns null
            // when neither table has a match.
            var pKey = BuildKey(xmlElementName, xmlNamespaceURI);

            if (_surrogatesByName.TryGetValue(pKey, out var result))
            {
                return result;
            }
            else if (useFallback)
            {
                pKey = BuildKey(xmlElementName, "");
                _surrogatesByNameForImplicitRdlNamespace.TryGetValue(pKey, out result);
                return result;
            }
            return result;
        }

        public SerializerBase GetSurrogate(ReportItem reportItem)
        {
            if (reportItem == null)
                return null;
            return GetSurrogate(reportItem.GetType());
        }

        /// <summary>
        /// Matches the exact runtime type only, so a subclass of a registered type gets null.
        /// </summary>
        public SerializerBase GetSurrogate(Type type)
        {
            if (_surrogatesByType.TryGetValue(type, out SerializerBase result))
            {
                return result;
            }
            return null;
        }

        public void SetSurrogate(SerializerBase surrogate)
        {
            SetSurrogate(surrogate, surrogate.ElementName, surrogate.NamespaceURI);
        }

        public void SetSurrogate(SerializerBase surrogate, string name, string ns)
        {
            // Registering the same name and namespace again replaces the earlier serializer in
            // both name tables.
            _surrogatesByName[BuildKey(name, ns)] = surrogate;

            if (NamespaceResolver.IsRdlNamespace(ns))
            {
                _surrogatesByNameForImplicitRdlNamespace[BuildKey(name, "")] = surrogate;
            }

            // The first serializer registered for an ObjectType is kept. Later ones with the same
            // type are still added by name but not by type.
            if (_surrogatesByType.ContainsKey(surrogate.ObjectType))
            {
                return;
            }
            _surrogatesByType[surrogate.ObjectType] = surrogate;
        }

        /// <summary>
        /// A null namespace concatenates as an empty string, so it builds the same key as "".
        /// </summary>
        private static string BuildKey(string name, string ns)
        {
            return ns + "/" + name;
        }
    }
}
