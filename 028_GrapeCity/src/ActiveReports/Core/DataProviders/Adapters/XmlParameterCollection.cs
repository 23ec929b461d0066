/*
 * List-backed DbParameterCollection. Add, Insert, Remove and IndexOf by object take only
 * XmlDbParameter, while lookups by name compare ParameterName with case-sensitive ordinal equality
 * and act on the first match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
	internal class XmlParameterCollection : DbParameterCollection
	{
		private readonly List<DbParameter> _parameters = new List<DbParameter>();
		private readonly object m_SyncRoot = new object();

		public override int Add(object value)
		{
			// The cast throws InvalidCastException for any other type; the returned index is the
			// new last position, for example 2 after a third parameter is added.
			_parameters.Add((XmlDbParameter)value);
            return Count - 1;
		}

		public override void Clear()
		{
			_parameters.Clear();
		}

		public override bool Contains(object value)
		{
			// Uses default equality through LINQ, so any object can be tested and a non-parameter
			// simply gives false.
			return _parameters.Contains<object>(value);
		}

		public override int IndexOf(object value)
		{
			// Arguments that are not XmlDbParameter, including null, raise ArgumentException.
			return _parameters.IndexOf(value as XmlDbParameter ?? throw new ArgumentException(nameof(value)));
		}

		public override void Insert(int index, object value)
		{
			_parameters.Insert(index, value as XmlDbParameter ?? throw new ArgumentException(nameof(value)));
		}

		public override void Remove(object value)
		{
			_parameters.Remove(value as XmlDbParameter ?? throw new ArgumentException(nameof(value)));
		}


		public override void RemoveAt(int index)
		{
			_parameters.RemoveAt(index);
		}

		public override void RemoveAt(string parameterName)
		{
			// When no parameter has that name, FindIndex returns -1 and RemoveAt throws
			// ArgumentOutOfRangeException; with duplicate names only the first is removed.
			_parameters.RemoveAt(_parameters.FindIndex(p => p.ParameterName == parameterName));
		}

		protected override void SetParameter(int index, DbParameter value)
		{
			_parameters[index] = value;
		}

		protected override void SetParameter(string parameterName, DbParameter value)
		{
			_parameters.Add(value);
		}

		public override int Count => _parameters.Count;
		public override object SyncRoot => m_SyncRoot;

        public override int IndexOf(string parameterName)
		{
			return _parameters.FindIndex(p => p.ParameterName == parameterName);
		}

		public override bool Contains(string value)
		{
			return _parameters.Any(p => p.ParameterName == value);
		}

		public override void CopyTo(Array array, int index)
		{
			// The target must be a DbParameter array; any other array type fails the cast.
			_parameters.CopyTo((DbParameter[])array, index);
		}

		public override IEnumerator GetEnumerator()
		{
			return _parameters.GetEnumerator();
		}

        protected override DbParameter GetParameter(int index)
        {
            return _parameters[index];
        }

        protected override DbParameter GetParameter(string parameterName)
		{
			// Returns null when no name matches.
			return _parameters.FirstOrDefault(p => p.ParameterName == parameterName);
		}

		public override void AddRange(Array values)
		{
			// Elements that are not DbParameter instances are skipped rather than rejected.
			_parameters.AddRange(values.OfType<DbParameter>());
		}

	}
}
