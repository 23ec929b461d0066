using System.Collections.ObjectModel;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Converters
{
	/// <summary>
	/// Converts collection of view models of document page's search results to collection of adapter.
	/// </summary>
	public class SearchResultCollectionConverter : AdapterConverter<ObservableCollection<SearchResultViewModel>, ObservableCollection<SearchResultViewModel>>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SearchResultCollectionConverter"/> class.
		/// </summary>
		public SearchResultCollectionConverter() :
			base(s => s)
		{
			// no initialization needed
		}
	}
}
