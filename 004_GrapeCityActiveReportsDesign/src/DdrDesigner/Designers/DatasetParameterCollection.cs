/*
 * Builds the editable list of dataset parameters by wrapping the given parameter list; each new
 * item is a fresh Parameter named by GetNextName, which is passed a selector reading each existing
 * designer's parameter name.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DatasetParameterCollection : DesignCollection<Parameter, DatasetParameterDesigner>
	{
		protected override Parameter CreateItem(System.Type type)
		{
			var parameter = new Parameter();
			parameter.Name = GetNextName(designer => designer.Component.Name);
			return parameter;
		}

		public DatasetParameterCollection(IList<Parameter> parameters)
		{
			Initialize(parameters);
		}
	}
}
