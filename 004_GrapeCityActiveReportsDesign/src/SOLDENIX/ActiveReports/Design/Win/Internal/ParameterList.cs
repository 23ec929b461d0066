/*
 * A list that wraps each Parameter in a ParameterItem2 tied to the same component, keeping the
 * input order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ParameterList : List<ParameterItem2>
	{
		public ParameterList(IEnumerable<Parameter> parameters, IComponent component)
		{
			AddRange(parameters.Select(param => new ParameterItem2(param, component)));
		}
	}
}
