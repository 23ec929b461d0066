/*
 * Pairs a data value with a symbol definition and also acts as a symbol definition itself. Its
 * type and createSymbol forward to the wrapped definition, so it can be used wherever an
 * ISymbolDefinition is expected while still carrying the value.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class SymbolWithDataDefinition : ISymbolWithDataDefinition, ISymbolDefinition
	{
		private DataValueType dataValue;

		private ISymbolDefinition definition;

		public DataValueType value
		{
			get
			{
				return dataValue;
			}
			// Both setters are private, so the pairing is fixed once constructed.
			private set
			{
				dataValue = value;
			}
		}

		public ISymbolDefinition symbolDefinition
		{
			get
			{
				return definition;
			}
			private set
			{
				definition = value;
			}
		}

		public SymbolWithDataDefinition(DataValueType value, ISymbolDefinition symbolDefinition)
		{
			this.value = value;
			this.symbolDefinition = symbolDefinition;
		}

		public string type
		{
			get
			{
				// A null definition given to the constructor makes this throw a
				// NullReferenceException.
				return symbolDefinition.type;
			}
		}

		public ISymbol createSymbol(IRectangle rectangle, IStyle style, double? angle = default(double?), SymbolLayout? symbolLayout = default(SymbolLayout?))
		{
			return symbolDefinition.createSymbol(rectangle, style, angle, symbolLayout);
		}
	}
}
