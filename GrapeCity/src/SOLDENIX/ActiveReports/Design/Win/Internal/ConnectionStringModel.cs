using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// The model of connection string editor.
    /// </summary>
    internal class ConnectionStringModel : ActiveModel
    {
        private string _conectionString;

        /// <summary>
        /// The setter does not raise PropertyChanged a second time, unlike the properties of the
        /// CSV model.
        /// </summary>
        public string ConnectionString { get => _conectionString; set => SetProperty(() => ConnectionString, ref _conectionString, value); }
    }
}
