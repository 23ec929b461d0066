using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// The base class of all ReportDefinition elements.
	/// </summary>
	[Serializable()]
	public abstract class ReportComponent : Component, IReportComponent
	{
		/// <summary>
		/// Holds the container that owns this component; Report overrides Parent to always return
		/// null.
		/// </summary>
		private IReportComponentContainer _parent;

		/// <summary>
		/// Parent of the component.
		/// </summary>
		public virtual IReportComponentContainer Parent
		{
			get
			{
				return _parent;
			}
			set
			{
				_parent = value;
			}
		}
	}
}
