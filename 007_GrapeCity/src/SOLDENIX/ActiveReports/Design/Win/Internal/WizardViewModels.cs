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
    internal interface DataSourceModelBase : INotifyPropertyChanged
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
}
