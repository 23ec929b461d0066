/*
 * Declares name creation keyed by a control type, plus a ResetMemory call on the service.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common
{
	internal interface IReportWizardNameCreationService
	{
		string CreateName(Type controlType);

		void ResetMemory();
	}
}
