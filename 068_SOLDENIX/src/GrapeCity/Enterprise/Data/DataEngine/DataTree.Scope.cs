/*
 * Holds the core nodes of the data tree. A Scope carries an id, an array of T values and a set of
 * data regions, and each DataRegion points back to one Scope, so scopes and regions nest inside
 * each other. Regions can be passed in or built by a factory on the first read of Regions. Missing
 * arguments are replaced by empty arrays or the shared Scope.Null, and the ShouldSerialize methods
 * let serializers drop empty parts. Snapshot pairs a report definition with the root scope.
 */
using System;
using GrapeCity.Enterprise.Data.DataEngine.Collections;
using ComponentModel = System.ComponentModel;
using Serialization = System.Runtime.Serialization;

namespace GrapeCity.Enterprise.Data.DataEngine
{
    public static partial class DataTree<T>
    {
        /// <summary>Represents a named data region.</summary>
        [Serialization.DataContract]
        public abstract class DataRegion
        {
            /// <summary>
            /// A null argument is stored as Scope.Null rather than null, so IsNull can always be
            /// called.
            /// </summary>
            [Serialization.DataMember]
            public readonly Scope Scope;

            /// <summary>
            /// Not a DataMember, so the name is left out of data contract serialization.
            /// </summary>
            [NonSerialized]
            public readonly string Name;

            protected DataRegion(Scope scope, string name = null)
            {
                Scope = scope ?? Scope.Null;
                Name = name;
            }

            [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
            public bool ShouldSerializeScope() => !Scope.IsNull;
        }

        [Serialization.DataContract]
        public class Scope
        {
            /// <summary>
            /// Emptiness is judged by content, while IsNull is judged by identity. A new scope with
            /// no values and no regions is empty but not null. Reading Regions here runs any
            /// pending factory.
            /// </summary>
            public bool IsEmpty => Regions.Length == 0 && Values.Length == 0;
            public bool IsNull => ReferenceEquals(this, Scope.Null);

            [Serialization.DataMember(EmitDefaultValue = true)]
            public int Id { get; private set; }

            /// <summary>
            /// Serialized under the short member name "@".
            /// </summary>
            [Serialization.DataMember(Name = "@")]
            public T[] Values { get; private set; }
            private DataRegion[] _regions;
            private Func<DataRegion[]> _makeRegions;

            [Serialization.DataMember]
            public DataRegion[] Regions
            {
                get
                {
                    if (_regions == null)
                    {
                        // A factory that returns null counts as no regions, so Regions is never
                        // null after the first read.
                        _regions = _makeRegions() ?? EmptyRegions;
                        _makeRegions = null;
                    }
                    return _regions;
                }
            }

            /// <summary>
            /// Delegates to the array constructor with the shared empty region array.
            /// </summary>
            public Scope(T[] values, int id = 0) : this(values, EmptyRegions, id) { }

            public Scope(T[] values, DataRegion[] regions, int id = 0)
            {
                Id = id;
                _regions = regions ?? EmptyRegions;
                // Null values become a zero-length array, so Values.Length can be used in IsEmpty
                // and ShouldSerializeValues.
                Values = values ?? new T[0];
            }

            public Scope(T[] values,
              Func<DataRegion[]> makeRegions,
              int id = 0)
            {
                Id = id;
                _regions = null;
                // The factory is checked here because Regions calls it directly.
                _makeRegions = makeRegions ?? throw new ArgumentNullException(nameof(makeRegions));
                Values = values ?? Array.Empty<T>();
            }

            [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
            public bool ShouldSerializeValues() => Values.Length != 0;

            /// <summary>
            /// Like IsEmpty, this forces a pending regions factory to run.
            /// </summary>
            [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
            public bool ShouldSerializeRegions() => Regions.Length != 0;

            /// <summary>
            /// Declared before Null because static initializers run in text order. Otherwise Null
            /// would be built while this array is still null, and its Regions getter would later
            /// call a null factory.
            /// </summary>
            private static readonly DataRegion[] EmptyRegions = Array.Empty<DataRegion>();
            /// <summary>
            /// There is one shared null scope for each T, and IsNull is true only for this exact
            /// instance.
            /// </summary>
            public static readonly Scope Null = new Scope(Array.Empty<T>(), EmptyRegions);
        }

        /// <summary>
        /// Pairs a report definition with its root data scope. Neither argument is checked for
        /// null.
        /// </summary>
        public sealed class Snapshot
        {
            public readonly Def.Report Definition;
            public readonly Scope Data;

            public Snapshot(Def.Report definition, Scope data)
            {
                Definition = definition;
                Data = data;
            }
        }
    }
}
