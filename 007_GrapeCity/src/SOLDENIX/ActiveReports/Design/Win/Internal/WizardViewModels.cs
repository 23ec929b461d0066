using System.ComponentModel;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// A parameter as the wizard sees it; only its name is exposed.
    /// </summary>
    internal interface IParameterItem
    {
        string Name { get; }
    }

    /// <summary>
    /// Raises PropertyChanged so bindings can refresh CanGoNext and the connection values.
    /// </summary>
    internal interface IConnectionPageViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The connection is given both as a plain string and as an expression.
        /// </summary>
        string ConnectionString { get; }
        ExpressionInfo ConnectionExpression { get; }
        bool CanGoNext { get; }
    }

    /// <summary>
    /// Validation entry points shared by the wizard pages.
    /// </summary>
    internal interface ParentViewModel
    {
        ValidationState ValidationState { get; set; }
        Task ValidateQueryAsync(DataSourceWizard.QueryValidationSettings settings);
        void ValidateDataSet(IDataSetItem dataSet);
        void ValidateParameter(IParameterItem parameter, bool force);
        bool ValidateResource(string resource);
    }

    internal interface IExpressionBuilder
    {
        /// <summary>
        /// Quotes is the encoding used when the caller passes none.
        /// </summary>
        ExpressionInfo BuildExpressionValue(string value, EncodingParameters encoding = EncodingParameters.Quotes);
    }

    internal static class ExpressionPatterns
    {
        /// <summary>
        /// string.Format treats doubled braces as literal braces, so "Name" formats to "{Name}".
        /// </summary>
        internal const string UserInterfacePattern = "{{{0}}}";
        /// <summary>
        /// With string.Format, "Region" gives "Parameters!Region.Value".
        /// </summary>
        internal const string CommonParameterPattern = "Parameters!{0}.Value";
    }

    internal interface IConnectionSettings
    {
        bool IsWindowsAuth { get; set; }
    }
}
