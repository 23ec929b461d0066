using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common
{
	/// <summary>
	/// Navigation history with a count and a current position, which can be moved forward or back.
	/// </summary>
	public interface IHistoryApi
	{
		int Count { get; }
		int Position { get; }
		void MoveNext();
		void MovePrev();
		void Clear();
	}
}
