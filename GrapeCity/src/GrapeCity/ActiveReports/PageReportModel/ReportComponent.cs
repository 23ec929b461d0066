using System.ComponentModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents the base class of the report component.
	/// </summary>
	[System.Serializable()]
	public abstract class ReportComponent : Component, IReportComponent
	{
		IReportComponentContainer _parent;

		/// <summary>
		/// The parent of the report object.
		/// </summary>
		public virtual IReportComponentContainer Parent {
			// Containers set this when they take ownership of a component, for example when it is
			// added to ReportItems or assigned as Body.
			get { return _parent; }
			set { _parent = value; }
		}
	}
}
