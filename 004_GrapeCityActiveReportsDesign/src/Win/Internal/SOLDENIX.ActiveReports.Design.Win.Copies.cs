// Split out of SOLDENIX.ActiveReports.Design.Win.cs (designer4): the older wizard family's interfaces, copies of the kept
/// DataBindingWizard ones (IValidator, IReportWizardService, IWizardViewModel, IWizardManager): in Copies.props.
/// IGridController (design6) is the built IGridDesigner under an older name (the same members on HeaderImageInfo,
/// TableCellCollection and TableCell2, which are ImageWithText, CellRangeList and CellRange2 there); IConnectionViewModel
/// (design6) is DataBindingWizard.ViewModels' IConnectionViewModel again (the same three members).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
    internal interface IValidationService
    {
        ValidationState ValidationState { get; set; }
        Task ValidateQueryAsync(WizardSteps.QueryValidationSettings settings);
        void ValidateDataSet(IDataSetReference dataSet);
        void ValidateParameter(INamedParameter parameter, bool displayAlert);
        bool ValidateResource(string uri);
    }
    internal interface IConnectionWizardServices : IWizardServices
    {
        System.Data.Common.DbProviderFactory GetFactory(string providerName);
        Task<ConnectionTestResult> TestConnectionAsync(string providerName, string connectionString);
        Task<ConnectionTestResult> ValidateAsync(WizardSteps.QueryValidationSettings queryValidationSettings, IExpressionEvaluatorService eval, bool isIntegratedSecurity);
        SchemaProvider SchemaProvider { get; }
        ISampleReportsProvider SampleReportsProvider { get; }
        GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage.IOcrReportImageAnalyzer ReportImageAnalyzerService { get; }
        Task<SchemaInfo> GetSchemaAsync(DataSource dataSource, Query query, CredentialInfo credentials, IEnumerable<ReportParameter2> parameters);
        Task<GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DataSchema> GetSchemaAsync(DataSource dataSource, CredentialInfo credentials, IEnumerable<ReportParameter2> parameters);
        GrapeCity.ActiveReports.ResourceLocator ResourceLocator { get; }
        IObjectDataSourceProvider ObjectDataSourceProvider { get; }
        IReadOnlyCollection<ConnectionStringSettings> GetConnectionStringSettings();
    }
    internal interface IWizardStepViewModel
    {
        WizardSteps.WizardStep<INotifyPropertyChanged> FirstStep { get; }
        IReportWizardModel Model { get; }
        string GetFormTitle();
        Task<bool> BeforeNextAsync();
        void BeforeGoBack(WizardSteps.WizardStep<INotifyPropertyChanged> previousStep, WizardSteps.WizardStep<INotifyPropertyChanged> currentStep);
        void BeforeCancel(WizardSteps.WizardStep<INotifyPropertyChanged> currentStep);
        bool TryGetNextStep(out WizardSteps.WizardStep<INotifyPropertyChanged> nextStep);
    }
    internal interface IWizardManager : INotifyPropertyChanged
    {
        IWizardStepViewModel RootViewModel { get; }
        IWizardStepViewModel ActiveViewModel { get; }
        WizardSteps.WizardStep<INotifyPropertyChanged> CurrentStep { get; }
        InfoViewModel InfoViewModel { get; }
        WizardSteps.FinishState CurrentFinishState { get; }
        string Title { get; }
        bool InProgressToPreviousStep { get; }
        bool IsBusy { get; }
        event Action<bool> BeforeBusyStateChanged;
        bool SuppessBusyState { get; set; }
        string HelpButtonLink { get; }
        bool HelpButtonVisible { get; }
        bool BackButtonVisible { get; }
        bool SkipAndCreateVisible { get; }
        bool NextButtonVisible { get; }
        GrapeCity.Viewer.Common.IDelegateCommand CancelCmd { get; }
        GrapeCity.ActiveReports.Viewer.Common.IAsyncCommand FinishCmd { get; }
        GrapeCity.Viewer.Common.IDelegateCommand BackCmd { get; }
        GrapeCity.Viewer.Common.IDelegateCommand SkipAndCreateCmd { get; }
        GrapeCity.ActiveReports.Viewer.Common.IAsyncCommand NextCmd { get; }
        Task<bool> BeforeNextAsync();
        void AddViewModel(IWizardStepViewModel viewModel);
    }
    internal interface IGridController
    {
        GridController GridUI { get; }
        IList<PageReportModel.Length> RowHeights { get; }
        IList<PageReportModel.Length> ColumnWidths { get; }
        HeaderImageInfo GetRowHeaderImage(int row);
        TableCellCollection Cells { get; }
        void Update();
        object GetComponentForColumn(int columnIndex);
        object GetComponentForRow(int rowIndex);
        GridSelection GetSelection();
        Guid GetUIContext();
        /// <summary>
        /// rowsIndex is a non-generic collection, so the type of its elements is not checked at
        /// compile time.
        /// </summary>
        void IncreaseRowsHeight(ICollection rowsIndex, PageReportModel.Length heightIncrease, PageReportModel.Length minRowSize);
        /// <summary>
        /// As with rows, the element type of columnsIndex is not checked at compile time.
        /// </summary>
        void IncreaseColumnsWidth(ICollection columnsIndex, PageReportModel.Length widthIncrease, PageReportModel.Length minColumnSize);
        bool CanSizeColumn(int columnIndex);
        bool CanSizeRow(int rowIndex);
        bool AssignReportItemToCell(PageReportModel.ReportItem reportItem, TableCell2 cell);
        bool AssignDataToCell(DataObjectNavigator dataNavigator, TableCell2 cell, TableCell2.DropInsertDirection direction);
        TableCell2.DropInsertDirection GetDropInsertDirection(TableCell2 cell, Point point, Point prevPoint);
        bool MoveSelection(KeyEventArgs e);
    }
    internal interface IConnectionViewModel : INotifyPropertyChanged
    {
        string ConnectionString { get; }
        ExpressionInfo ConnectionExpression { get; }
        bool CanGoNext { get; }
    }
}
