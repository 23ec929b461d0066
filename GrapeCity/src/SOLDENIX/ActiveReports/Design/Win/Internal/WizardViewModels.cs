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
    /// The connection page's settings under 007's name: 077's IConnectionSettings (the same
    /// ConnectionString, ConnectionExpression and CanGoNext, raising PropertyChanged).
    /// </summary>
    internal interface DataSourceModelBase : IConnectionSettings
    {
    }

    /// <summary>
    /// Validation entry points shared by the wizard pages.
    /// </summary>
    internal interface ParentViewModel
    {
        ValidationState ValidationState { get; set; }
        Task ValidateQueryAsync(DataSourceWizard.QueryValidationSettings settings);
        void ValidateDataSet(IDataSetItem dataSet);
        void ValidateParameter(IParameterViewModel parameter, bool force);
        bool ValidateResource(string resource);
    }
}
