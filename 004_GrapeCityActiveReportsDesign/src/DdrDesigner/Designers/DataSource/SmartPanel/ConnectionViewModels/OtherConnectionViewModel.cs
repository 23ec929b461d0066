/*
 * Connection view model for data sources with no dedicated editor. It exposes the raw connection
 * builder, and on save it sets the data source's integrated-security flag from the builder's
 * "Integrated Security" key. The flag is written only when the connection string is a constant,
 * not an expression.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
    internal sealed class OtherConnectionViewModel : BaseConnectionViewModel
    {
        public OtherConnectionViewModel(IConnectionBuilder builder, DataSource dataSource, Action<Action<DataSource>> update) : base(builder, dataSource, update)
        {
        }

        public IConnectionBuilder Builder => ConnectionBuilder;

        private bool IntegratedSecurity
        {
            get
            {
                // A builder without keyed access, or with no such key, counts as "False".
                var integratedSecurity = (ConnectionBuilder as IConnectionBuilderWithKeys)?["Integrated Security"] ?? "False";
                // Matches "True" or "SSPI" in any letter case, so "true" or "sspi" also turn
                // integrated security on.
                return string.Compare(integratedSecurity, "True", true, CultureInfo.InvariantCulture) == 0
                       || string.Compare(integratedSecurity, "SSPI", true, CultureInfo.InvariantCulture) == 0;
            }
        }

        protected override void OnSave(DataSource dataSource)
        {
            // An expression connection string cannot be read as keys at design time, so the stored
            // flag is left unchanged.
            if (ConnectionBuilder.ConnectionString.IsConstant)
            {
                dataSource.ConnectionProperties.IntegratedSecurity = IntegratedSecurity;
            }
        }
    }
}
