/*
 * Pairs an Item with an item count, set only by the internal constructor and exposed read-only
 * afterwards.
 */
namespace GrapeCity.ActiveReports.Chart.Win
{
	public sealed class HitTest
	{
		private Item item;
		private int itemCount;
		
		/// <summary>
		/// Keeps outside code from making an instance without values.
		/// </summary>
		private HitTest() {}
	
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
