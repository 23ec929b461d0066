/*
 * Bindable holder for a connection string that raises a change notification through SetProperty
 * when set.
 */
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ConnectionStringViewModel : ActiveModel
	{
		private string _conectionString;

		public string ConnectionString
		{
			get => _conectionString;
			set => SetProperty(() => ConnectionString, ref _conectionString, value);
		}
	}
}
