/*
 * Connection view model for providers that have no dedicated editor. It exposes the builder, and
 * on save it copies the builder's integrated-security setting into the edited data source.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
	using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
	internal sealed class OtherConnectionViewModel : BaseConnectionViewModel
	{
		public OtherConnectionViewModel(IConnectionBuilder connectionBuilder, DataSource connection,
			Action<Action<DataSource>> saveCommand)
			: base(connectionBuilder, connection, saveCommand)
		{
		}

		public IConnectionBuilder Builder => ConnectionBuilder;

		private bool IntegratedSecurity
		{
			get
			{
				// A builder without keys counts as "False". The comparison ignores case, so "true"
				// or "sspi" give true and "yes" gives false.
				var integratedSecurity = ConnectionBuilder is IConnectionBuilderWithKeys connectionBuilderWithKeys
					? connectionBuilderWithKeys["Integrated Security"]
					: bool.FalseString;
				return string.Compare(integratedSecurity, bool.TrueString, true,
						System.Globalization.CultureInfo.InvariantCulture) == 0
					|| string.Compare(integratedSecurity, "SSPI", true, System.Globalization.CultureInfo.InvariantCulture) ==
					0;
			}
		}

		protected override void OnSave(DataSource editedConnection)
		{
			// When the connection string is not constant, the stored IntegratedSecurity flag is
			// left unchanged.
			if (!ConnectionBuilder.ConnectionString.IsConstant)
				return;
			editedConnection.ConnectionProperties.IntegratedSecurity = IntegratedSecurity;
		}
	}
}
