/*
 * A data provider that reports one row and returns the same stored value for any index.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class ConstantDataProvider : IDataCollection
	{
		private object value;

		private ConstantDataProvider()
		{
		}
		public ConstantDataProvider(object value)
		{
			this.value = value;
		}

		public int Count
		{
			get
			{
				return 1;
			}
		}

		public object this[int index]
		{
			get
			{
				return this.value;
			}
		}
	}
}
