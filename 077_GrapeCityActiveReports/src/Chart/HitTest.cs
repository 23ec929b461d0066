namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Result of a hit test: the item that was hit and the item count.
	/// </summary>
	public sealed class HitTest
	{
		private Item item;
		private int itemCount;

		/// <summary>
		/// Parameterless construction is blocked, so every instance is built by the internal
		/// constructor with the hit item and its count.
		/// </summary>
		private HitTest()
		{
		}

		internal HitTest(Item item, int itemCount)
		{
			this.item = item;
			this.itemCount = itemCount;
		}

		/// <summary>
		/// Gets the item that was hit.
		/// </summary>
		public Item Item
		{
			get { return item; }
		}

		/// <summary>
		/// Gets the item count.
		/// </summary>
		public int ItemCount
		{
			get { return itemCount; }
		}
	}
}
