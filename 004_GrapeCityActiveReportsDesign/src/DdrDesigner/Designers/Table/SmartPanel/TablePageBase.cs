using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	/// <summary>
	/// Provides a base page for table smart panel form pages
	/// </summary>
	internal partial class TablePageBase : DesignerActionPage
	{
		/// <summary>
		/// Initializes a new instance of a class derived from <see cref="TablePageBase"/>.
		/// </summary>
        protected TablePageBase(TableDesigner tableDesigner, string templateId, bool addResizeToPane = true)
            : base(tableDesigner.Component.Site, templateId)
		{
			_tableDesigner = tableDesigner;
			// The table and its property provider are captured once, so the page does not follow
			// later changes to the designer's ReportItem.
			_table = tableDesigner.ReportItem;
			_properties = PropertyItemProvider.Create(_table);
			if (addResizeToPane)
				ComponentsToDispose.Add(new StackLayoutManager(this, this.ServiceProvider) { Direction = StackLayoutDirection.Vertical });
		}

		/// <summary>
		/// Gets the selected table.
		/// </summary>
		public GrapeCity.ActiveReports.PageReportModel.Table Table
		{
			get
			{
				return _table;
			}
		}
		/// <summary>
		/// Gets the TableDesigner for this smart panel.
		/// </summary>
		protected DdrDesigner.Designers.Table.TableDesigner TableDesigner
		{
			get
			{
				return _tableDesigner;
			}
		}
		/// <summary>
		/// Gets a <see cref="PropertyItemProvider"/> to use when adding a page.
		/// </summary>
        protected PropertyItemProvider Properties
		{
			get
			{
				return _properties;
			}
		}
		/// <summary>
		/// Sets the value of the specified shadow property.
		/// </summary>
		/// <param name="name">Name of the property to set</param>
		/// <param name="value">Value to set</param>
		public void SetShadowProperty(string name, object value)
		{
			// Unknown shadow property names are silently ignored.
			var property = this.TableDesigner.ShadowProperties[name];
			if (property == null)
				return;

			property.SetValue(this.TableDesigner.Component, value);
		}
		/// <summary>
		/// Notifies component that property was changed.
		/// </summary>
		protected void RaiseComponentChanged()
		{
			// A table without a site or without a change service cannot notify the designer, so no
			// notification is sent.
			if (_table == null)
				return;
			if (_table.Site == null)
				return;
			if (!(((IComponent)_table).Site.GetService(typeof(IComponentChangeService)) is IComponentChangeService service))
				return;
			// Passes null for member and values, which signals that the whole component changed.
			service.OnComponentChanged(_table, null, null, null);
		}
	}

}
