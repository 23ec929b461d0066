/*
 * Provides a modal property-grid editor for a plot's action. It returns the base result when there
 * is no context or the instance is not a component. Otherwise it builds a PropertyItemProvider for
 * the instance. If the provider's current component is a PlotDesigner, it runs the data-explorer
 * Edit command on that designer's parent. It returns the instance's Action if the instance is a
 * ReportItem, and otherwise the original value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class PlotConfigDesigner : ItemDesignerBase<PlotConfig>, IReportItemChild
    {
        #region Editor

        private class PlotActionUITypeEditor : UITypeEditor
        {
            /// <inheritdoc />
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                // Modal makes the grid show an ellipsis button that calls EditValue.
                return UITypeEditorEditStyle.Modal;
            }

            /// <inheritdoc />
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                if (context == null)
                    return base.EditValue(context, provider, value);

                // The IComponent check guards the cast used to create the provider.
                if (context.Instance == null || !(context.Instance is IComponent))
                    return base.EditValue(context, provider, value);

                PropertyItemProvider prv = PropertyItemProvider.Create((IComponent)context.Instance);
                ICollection suggestions = null;

                if (prv.CurrentComponent is PlotDesigner designer)
                {
                    // The command targets the plot's parent report item and passes the single
                    // index 0.
                    prv.ExecuteCommand(
                            GrapeCity.ActiveReports.Design.Win.Internal.DataExplorerCommands.Edit,
                            (IComponent)designer.Parent, new[] { 0 }, out suggestions);
                }
                else
                {
                    // Any current component other than a PlotDesigner throws instead of returning
                    // the value unchanged.
                    throw new Exception("Invalid current component.");
                }

                // Action is read after the command has run, so the returned value reflects that
                // later state.
                return context.Instance is ReportItem ri ? ri.Action : value;
            }
        }

        #endregion
    }
}
