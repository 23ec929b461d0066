/*
 * Supplies a modal property-grid editor that does not edit the value directly. It runs the
 * designer's Edit command on the parent of the current component, then returns the report item's
 * Action as it stands afterward. It defers to the base editor when there is no context or no
 * component instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ActionEditor2<T> : UITypeEditor where T : IReportItemChild
	{
		/// <inheritdoc />
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <inheritdoc />
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null)
			{
				return base.EditValue(context, provider, value);
			}

			if (context.Instance == null || !(context.Instance is IComponent))
			{
				return base.EditValue(context, provider, value);
			}

			var propertyProvider = PropertyItemProvider.Create((IComponent) context.Instance);
			var changedIndices = new int[1];
			ICollection changedProperties = null;
			// The cast goes through object because T is generic. A component that is not a T
			// throws InvalidCastException here, and a null component throws just below.
			var currentComponent = (T)(object)propertyProvider.CurrentComponent;
			if (currentComponent == null)
			{
				throw new Exception("Invalid current component.");
			}

			propertyProvider.ExecuteCommand(ReportDesignerCommands.Edit, (IComponent)currentComponent.Parent, changedIndices, out changedProperties);
			// Action is read only after the Edit command has run, so the grid receives the
			// post-edit value. A non-ReportItem instance gets the incoming value back unchanged.
			if (!(context.Instance is ReportItem reportItem))
			{
				return value;
			}

			return reportItem.Action;
		}

	}
}
