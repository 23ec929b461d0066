/*
 * Exposes the nodes of an XPath node iterator as DbDataReader rows, one row per node, with columns
 * described by FieldMap entries held in a FieldCollection. Read advances the iterator and
 * remembers the current node, and GetValue then evaluates the column's XPath against that node,
 * returning a string array, a scalar or a nested XPathDataReader for child datasets. Column names
 * not known at construction are mapped on demand through XmlFieldMapper and appended, so the
 * ordinals can grow as lookups occur. An optional dispose callback runs when the reader is
 * disposed.
 */
using GrapeCity.BI.Data.DataProviders.DataProviders;
using GrapeCity.BI.Data.DataProviders.Xml;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data.Common;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    internal sealed class XPathDataReader : TextDbDataReader
    {
        private readonly XPathNodeIterator _iterator;
        private Action _dispose;
        private readonly XmlNamespaceManager _xmlNamespaceManager;
        private readonly bool hasRows;
        private XPathNavigator _currentNavigator;
        private FieldCollection _dataMaps;

        internal XPathDataReader(XPathNodeIterator iterator, XmlNamespaceManager manager, IEnumerable<FieldMap> fieldMappings, Action dispose = null)
        {
            _iterator = iterator ?? throw new ArgumentNullException(nameof(iterator));
            // Checks for rows on a clone, so the real iterator is still before the first node when
            // Read is first called.
            hasRows = _iterator.Clone().MoveNext();
            _dispose = dispose;
            if (manager != null)
            {
                _xmlNamespaceManager = manager;
                Trace.TraceInformation("XmlDataReader using manager");
            }

            // Without field mappings _dataMaps stays null, and the reader then reports zero
            // fields, null values, empty names and -1 ordinals.
            if (fieldMappings != null)
            {
                _dataMaps = new FieldCollection();
                foreach (var map in fieldMappings)
                {
                    _dataMaps.AddItem(map);
                }
            }
        }

        public override bool Read()
        {
            bool result = _iterator.MoveNext();
            // _currentNavigator changes only on success, so it stays null until the first
            // successful Read, which GetValue and GetDbDataReader check.
            if (result) _currentNavigator = _iterator.Current;
            return result;
        }

        private FieldMap GetFieldDataMap(int index)
        {
            return _dataMaps[index];
        }

        public override Type GetFieldType(int fieldIndex)
        {
            if (_dataMaps == null)
                return typeof(object);
            return GetFieldDataMap(fieldIndex).DataType;
        }

        public override string GetName(int fieldIndex)
        {
            if (_dataMaps == null)
                return string.Empty;
            return GetFieldDataMap(fieldIndex).FullFieldName;
        }

        public override int GetOrdinal(string fieldName)
        {
            if(_dataMaps == null)
            {
                Trace.TraceInformation("The navigator for this reader is empty");
                return -1;
            }
            if (fieldName == null)
                throw new ArgumentNullException(nameof(fieldName));
            // The indexer yields a negative number when the name is not registered.
            int index = _dataMaps[fieldName];
            if (index >= 0)
                return index;

            //required for subdata sets at least a slower name lookup in case this is a subdataset (or the field does not exist)
            return GetDynamicOrdinal(fieldName);
        }

        /// <summary>
        /// Builds a FieldMap for a name the mappings did not contain, using the current node as
        /// context or, before the first Read, the first node of a cloned iterator; nav stays null
        /// when there are no rows. The new map is appended to the collection, and AddItem's result
        /// becomes the ordinal.
        /// </summary>
        private int GetDynamicOrdinal(string fieldName)
        {
            XPathNavigator nav = _currentNavigator;
            if(nav == null)
            {
                var iterator = _iterator.Clone();
                if (iterator.MoveNext())
                {
                    nav = iterator.Current;
                }
            }
            var map = XmlFieldMapper.MapExpression(fieldName, nav, _xmlNamespaceManager);
            return _dataMaps.AddItem(map);
        }

        /// <summary>
        /// Zero when constructed without mappings; grows as GetOrdinal registers new names.
        /// </summary>
        public override int FieldCount => _dataMaps?.Count ?? 0;
        public override bool HasRows => hasRows;

        /// <summary>
        /// Only ChildDataSet columns can be opened as nested readers, and the row must already be
        /// positioned by Read.
        /// </summary>
        protected override DbDataReader GetDbDataReader(int ordinal)
        {
            if (_dataMaps == null)
                return null;
            var map = GetFieldDataMap(ordinal);
            if (_currentNavigator == null)
                throw new InvalidOperationException("Read data first.");
            if (map.MapKind != NodeKind.ChildDataSet)
                throw new InvalidOperationException("In order for a child dataset to be used it must contain children");
            return CreateSubReader(map);
        }

        public override object GetValue(int fieldIndex)
        {
            if (_dataMaps == null)
                return null;

            var map = GetFieldDataMap(fieldIndex);
            if (_currentNavigator == null)
                throw new InvalidOperationException("Read data first.");

            object value;
            switch (map.MapKind)
            {
                case NodeKind.ChildDataSet:
                    value = CreateSubReader(map);
                    break;
                case NodeKind.ArrayOfValues:
                    value = GetArrayOfValues(map.Expression);
                    break;
                default:
                    value = EvaluateValue(map.Expression);
                    break;
            }
            return value;
        }

        /// <summary>
        /// Collects the string value of every node the expression selects from the current node;
        /// the array is sized from iterator.Count before the loop, and an empty selection gives an
        /// empty array.
        /// </summary>
        private string[] GetArrayOfValues(XPathExpression expression)
        {
            var iterator = _currentNavigator.Select(expression);
            var values = new string[iterator.Count];
            var index = 0;
            while (iterator.MoveNext())
            {
                values[index] = iterator.Current.Value;
                index++;
            }
            return values;
        }

        private DbDataReader CreateSubReader(FieldMap map)
        {
            // The nested reader iterates nodes selected relative to the current row, reuses the
            // namespace manager, takes the map's Children as its columns and has no dispose
            // callback.
            return new XPathDataReader(_currentNavigator.Select(map.Expression), _xmlNamespaceManager, map.Children);
        }

        /// <summary>
        /// When the expression text equals the current node's local name, the node's own value is
        /// returned instead of searching for a child of that name: field price on a price node
        /// yields its text. Otherwise scalar XPath results such as count(item) come back as their
        /// number, string or boolean, and a node set gives its first node's value, or null when it
        /// is empty.
        /// </summary>
        private object EvaluateValue(XPathExpression expression)
        {
            if (expression.Expression == _currentNavigator.LocalName)
                return _currentNavigator.Value;
            var result = _currentNavigator.Evaluate(expression);
            var nodes = result as XPathNodeIterator;
            if (nodes == null)
                return result;
            if (!nodes.MoveNext())
                return null;
            return nodes.Current.Value;
        }

        /// <summary>
        /// Does nothing; the callback and state are released only by Dispose.
        /// </summary>
        public override void Close()
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The callback is cleared after it runs, so a second Dispose does not invoke it again;
            // clearing the maps makes later field calls behave as for a reader without mappings.
            if (disposing)
            {
                _dispose?.Invoke();
                _dispose = null;
                _dataMaps = null;
                _currentNavigator = null;
            }
        }
    }
}
