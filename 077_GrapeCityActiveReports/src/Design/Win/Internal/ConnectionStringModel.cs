using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Model holding a connection string.
	/// </summary>
	internal class ConnectionStringModel : ActiveModel
	{
		#region fields
		/// <summary>
		/// This holds either one connection string for the model or none. Setting the same value
		/// again raises no notification.
		/// </summary>
		private string _conectionString;
		#endregion

		#region ctor
		static ConnectionStringModel()
		{
		}
		#endregion

		#region property
		/// <summary>
		/// Gets the ConnectionString.
		/// </summary>
		public string ConnectionString
		{
			get => _conectionString;
			set => SetProperty(ref _conectionString, value);
		}
		#endregion
	}
}
