/*
 * Wraps each dataset parameter, in input order, in a DatasetParameterDesigner bound to the same
 * component, so the parameters can be edited as designers.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design.Designers.Sparkline;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DatasetParameterDesignerList : List<DatasetParameterDesigner>
    {
        public DatasetParameterDesignerList(IEnumerable<Parameter> parameters, IComponent component)
        {
            AddRange(parameters.Select(item => new DatasetParameterDesigner(item, component)));
        }
    }
}
