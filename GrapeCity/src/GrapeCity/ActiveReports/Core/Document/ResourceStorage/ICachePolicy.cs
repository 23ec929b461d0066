namespace GrapeCity.ActiveReports.Core.Document.ResourceStorage
{
	/// <summary>
	/// Tracks cache size for nodes of TCacheNode. Each node passed to Add must later go to
	/// Subtract, or SpaceUsed and ItemCount drift; FitsInCache checks a resource before adding it.
	/// </summary>
	internal interface ICachePolicy<TKey, TValue, TCacheNode> where TCacheNode : CacheNode<TKey, TValue>
	{
		/// <summary>
		/// Resets policy to its initial state.
		/// </summary>
		void Clear();
		/// <summary>
		/// Adds resource to cache and does any cache size recalculations or such.
		/// </summary>
		void Add(TCacheNode value);
		/// <summary>
		/// Removes resource from cache and does any cache size recalculations or such.
		/// </summary>
		void Subtract(TCacheNode value);
		/// <summary>
		/// True if policy exceeded its working limit and some resources must be removed from cache.
		/// </summary>
		bool IsAboveLimit { get; }
		/// <summary>
		/// Checks if resource of size requiredSpace will fit in cache.
		/// </summary>
		/// <param name="requiredSpace">Size of a resource.</param>
		/// <returns>True if resource of provided size can be stored in cache without exceeding cache capacity.</returns>
		bool FitsInCache(long requiredSpace);
		/// <summary>
		/// Returns how much space cache takes.
		/// </summary>
		long SpaceUsed { get; }
		/// <summary>
		/// Returns maximum cache capacity.
		/// </summary>
		long Capacity { get; }
		/// <summary>
		/// Returns count of resources stored in cache.
		/// </summary>
		long ItemCount { get; }
	}
}
