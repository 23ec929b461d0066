/*
 * Hands out symbol definitions from the provider by a running index that starts at 0; next(true)
 * returns the current definition and advances, next(false) only peeks, and reset rewinds.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class SymbolDefinitionIterator : ISymbolDefinitionIterator
	{
		private readonly ISymbolDefinitionProvider provider;

		private double index;

		public SymbolDefinitionIterator(ISymbolDefinitionProvider provider)
		{
			this.provider = provider;
			index = 0.0;
		}

		public ISymbolDefinition next(bool take)
		{
			// The index is captured before advancing, so the first taking call still asks the
			// provider for index 0.
			double result = index;
			if (take)
			{
				index += 1.0;
			}
			return provider.getSymbolDefinitionWithIndex(result);
		}

		public void reset()
		{
			index = 0.0;
		}

		public IQueryInterface queryInterface(string name)
		{
			return null;
		}
	}
}
