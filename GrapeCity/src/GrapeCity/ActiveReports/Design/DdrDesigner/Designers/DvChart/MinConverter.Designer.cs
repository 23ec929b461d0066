using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal class MinConverter : DoubleExpressionInfoConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var minInfo = base.ConvertFrom(context, culture, value) as ExpressionInfo;
            if (minInfo.IsEmptyString)
            {
                return minInfo;
            }
            var maxInfo = (context.Instance as AxisDesigner).Component.Max;
            bool hasMax = maxInfo != null && !maxInfo.IsEmptyString;
            var service = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService), context) as GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService;
            if (hasMax && service != null && minInfo != null && minInfo.IsConstant)
            {
                var min = ReportDesignHelpers.Evaluate<double>(service, minInfo);
                if (ReportDesignHelpers.Evaluate<double>(service, maxInfo) < min)
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
            return minInfo;
        }
    }
}
