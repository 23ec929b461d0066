/*
 * Holds an Item and a count, set by the internal constructor and exposed only through read-only
 * properties.
 */
namespace GrapeCity.ActiveReports.Chart.Win
{
	public sealed class HitTest
	{
		private Item item;

		private int itemCount;

		/// <summary>
		/// Being private, this constructor keeps code outside the class from creating an empty
		/// instance.
		/// </summary>
		private HitTest()
		{
		}

		internal HitTest(Item item, int itemCount)
		{
			this.item = item;
			this.itemCount = itemCount;
		}

		public Item Item
		{
			get
			{
				return this.item;
			}
		}

		public int ItemCount
		{
			get
			{
				return this.itemCount;
			}
		}
	}
}
