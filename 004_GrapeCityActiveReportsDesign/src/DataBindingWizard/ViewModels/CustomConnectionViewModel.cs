/*
 * Holds a typed-in connection string and raises a change notification when it is set.
 */
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class CustomConnectionViewModel : ActiveModel
	{
		private string _conectionString;

		public string ConnectionString
		{
			get
			{
				return _conectionString;
			}
			set
			{
				SetProperty(() => ConnectionString, ref _conectionString, value);
			}
		}
	}
}
