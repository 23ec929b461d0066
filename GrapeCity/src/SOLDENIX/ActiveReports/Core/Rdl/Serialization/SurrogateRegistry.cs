/*
 * Looks up object serializers in two maps: by XML element name plus namespace, and by object type.
 * Registering a serializer stores it under its namespaced key and also under a namespace-less key,
 * which serves as the fallback for name lookups. Type lookups match the exact runtime type, and a
 * type keeps the first serializer registered for it.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal sealed class SurrogateRegistry
    {
        private readonly Hashtable surrogatesByName;
        private readonly Hashtable surrogatesByType = new Hashtable();
        private readonly RdlSerializationContext owner;

        public  SurrogateRegistry( RdlSerializationContext owner )
        {
            if ( owner == null ) throw new ArgumentNullException( "owner" );
            this.owner = owner;
            surrogatesByName = new Hashtable();
        }

        public ObjectSerializer GetSurrogate( string xmlElementName, string xmlNamespaceURI, bool useFallback = true )
        {
            string key = MakeKey( xmlElementName, xmlNamespaceURI );
            ObjectSerializer surrogate = surrogatesByName[ key ] as ObjectSerializer;
            // When the exact namespace has no entry, the empty-namespace key is tried; it holds
            // the most recent serializer registered under that element name in any namespace.
            if ( surrogate == null & useFallback )
            {
                key = MakeKey( xmlElementName, "" );
                surrogate = surrogatesByName[ key ] as ObjectSerializer;
            }

            return surrogate;
        }

        public ObjectSerializer GetSurrogate( ReportItem reportItem )
        {
            if ( reportItem == null ) return null;
            // Matching is by exact runtime type, so a serializer registered for a base type is not
            // found for a derived item.
            return GetSurrogate( reportItem.GetType() );
        }

        public ObjectSerializer GetSurrogate( Type type )
        {
            return surrogatesByType[ type ] as ObjectSerializer;
        }

        public void SetSurrogate( ObjectSerializer surrogate )
        {
            SetSurrogate( surrogate, surrogate.ElementName, surrogate.NamespaceURI );
        }

        public void SetSurrogate( ObjectSerializer surrogate, string name, string ns )
        {
            surrogatesByName[ MakeKey( name, ns ) ] = surrogate;
            // A later registration under the same name in another namespace overwrites this
            // fallback entry.
            surrogatesByName[ MakeKey( name, "" ) ] = surrogate;

            // The first serializer registered for a type stays; later ones only update the name
            // maps.
            if ( surrogatesByType.ContainsKey( surrogate.ObjectType ) ) return;
            surrogatesByType.Add( surrogate.ObjectType, surrogate );
        }

        private static string MakeKey( string name, string ns )
        {
            // For example, namespace "urn:r" and name "Top" give "urn:r/Top", and an empty
            // namespace gives "/Top".
            return ns + "/" + name;
        }
    }
}
