/*
 * Pairs a web API property with an integer position; both can be changed after construction.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class WebApiPropertyBinding
	{
		public WebApiPropertyBinding(int position, WebApiProperties property)
		{
			Position = position;
			WebApiProperty = property;
		}

		public int Position { get; set; }

		public WebApiProperties WebApiProperty { get; set; }
	}
}
