/*
 * Exposes a Record's values by name as Field objects, converting the stored Variant to a plain
 * object on each access.
 */
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
namespace GrapeCity.Data.DataEngine.Functions2
{
	internal sealed class RecordFieldAccessor
	{
		private readonly Record fields;

		public RecordFieldAccessor(Record fields)
		{
			this.fields = fields ?? Record.Empty;
		}

		public Field this[string name]
		{
			get
			{
				Variant value;
				if (!fields.TryGetValue(name, out value))
				{
					// Unknown names give null rather than throwing.
					return null;
				}
				return new Field(name, value.ToObject());
			}
		}
	}
}
