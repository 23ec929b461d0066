/*
 * Describes a value encoding made of several data fields, as used by parallel plots. The
 * identifier and label are built lazily from the field names and labels, joined with hyphens, and
 * cached. Equality runs the base checks first and then compares the field definitions pairwise in
 * order.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ParallelValueEncodingDefinition : _ValueEncodingDefinition, IParallelValueEncodingDefinition
	{
		private readonly IDataFieldDefinition[] _fieldDefinitions;
		private string _label;
		private string _identifier;

		public _ParallelValueEncodingDefinition(IPlotDefinition plotDefinition, List<IDataFieldDefinition> fieldDefinitions, bool excludeNulls, string label) : base(plotDefinition, excludeNulls, null)
		{
			this._label = label;
			this._fieldDefinitions = ArrayExtension.toArray<IDataFieldDefinition>(fieldDefinitions);
			_identifier = null;
		}

		public IDataFieldDefinition[] _getFieldDefinitions()
		{
			return _fieldDefinitions;
		}

		public override string _getIdentifier()
		{
			// Computed once and cached, so for fields named a and b the identifier is "a-b".
			if (_identifier == null)
			{
				List<string> names = ArrayExtension.map<string, IDataFieldDefinition>(_fieldDefinitions, x => x._dataField._name);
				_identifier = ArrayExtension.join<string>(names, "-");
			}
			return _identifier;
		}

		public override string _getLabel()
		{
			// A null label from the constructor falls back to the field labels joined with
			// hyphens, such as "Sales-Profit". A given label is returned unchanged.
			if (_label == null)
			{
				List<string> labels = ArrayExtension.map<string, IDataFieldDefinition>(_fieldDefinitions, x => x._label);
				_label = ArrayExtension.join<string>(labels, "-");
			}
			return _label;
		}

		public override bool equalsWith(IEncodingDefinition definition)
		{
			if ((object)this == (object)definition)
			{
				return true;
			}
			if (!base.equalsWith(definition))
			{
				return false;
			}
			if (!(definition is IParallelValueEncodingDefinition))
			{
				return false;
			}
			IParallelValueEncodingDefinition other = definition as IParallelValueEncodingDefinition;
			if (other == null)
			{
				return false;
			}
			// The same array reference, including both being null, counts as equal without
			// comparing elements.
			if (_getFieldDefinitions() == other._getFieldDefinitions())
			{
				return true;
			}
			if (_getFieldDefinitions() == null)
			{
				return false;
			}
			if (other._getFieldDefinitions() == null)
			{
				return false;
			}
			if (_getFieldDefinitions().Length != other._getFieldDefinitions().Length)
			{
				return false;
			}
			// Field order matters because elements are compared by index, so [a, b] and [b, a] are
			// unequal.
			for (double i = 0d; i < _getFieldDefinitions().Length; i++)
			{
				if (!ArrayExtension.get<IDataFieldDefinition>(_getFieldDefinitions(), i).equalsWith(ArrayExtension.get<IDataFieldDefinition>(other._getFieldDefinitions(), i)))
				{
					return false;
				}
			}
			return true;
		}
	}
}
