/*
 * Declares the data binding wizard's service contracts: expression evaluation over parameter view
 * models, connection settings that notify on change, and data set and parameter validation. A data
 * service builds provider factories, tests connections, validates queries and reads schemas
 * asynchronously. IWizardDataService extends IWizardContext, so one object serves both the shared
 * context and the data operations.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Data.Common;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using WizardModel2 = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;
  internal interface IExpressionEvaluatorProvider
  {
    GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService GetExpressionEvaluatorService(IEnumerable<ParameterViewModel2> parameters);
  }

  internal interface ITableLayoutFactory
  {
    System.Windows.Forms.TableLayoutPanel CreateComponent();
  }

  /// <summary>
  /// Implements INotifyPropertyChanged, so a page can react when the connection string, expression
  /// or CanGoNext changes.
  /// </summary>
  internal interface IConnectionSettings : System.ComponentModel.INotifyPropertyChanged
  {
    string ConnectionString { get; }
    GrapeCity.Enterprise.Data.Expressions.ExpressionInfo ConnectionExpression { get; }
    bool CanGoNext { get; }
  }

  internal interface INamedItem
  {
    string Name { get; }
  }

  /// <summary>
  /// ValidationState can be read and set. Query validation is asynchronous, while data set,
  /// parameter and resource checks are synchronous.
  /// </summary>
  internal interface IDataSetValidator
  {
    ValidationState ValidationState { get; set; }
    System.Threading.Tasks.Task ValidateQueryAsync(WizardModel2.QueryValidationSettings query);
    void ValidateDataSet(IDataSetInfo dataSet);
    void ValidateParameter(INamedItem parameter, bool checkValue);
    bool ValidateResource(string resource);
  }

  internal interface IDataSetInfo
  {
    string DataSetName { get; }
  }

  internal interface IWizardContext
  {
    IServiceProvider ServiceProvider { get; }
    WizardManager WizardManager { get; }
    IDataBindingWizardService ReportColorsProvider { get; }
    IExpressionEvaluatorProvider EvaluatorService { get; }
  }

  internal interface IWizardDataService : IWizardContext
  {
    DbProviderFactory GetFactory(string factoryName);
    /// <summary>
    /// The validator argument is optional and defaults to null.
    /// </summary>
    System.Threading.Tasks.Task<OperationResult> TestConnectionAsync(string connectionString, string resourceDir, IDataSetValidator data = null);
    System.Threading.Tasks.Task<OperationResult> ValidateAsync(WizardModel2.QueryValidationSettings vm, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService evaluationSvc, bool stripSourceElements);
    IPackageService PackageService { get; }
    IDataSourceService SchemaProvider { get; }
    ISampleReportsProvider SampleReportsProvider { get; }
    /// <summary>
    /// There are two schema overloads. With a query and parameter values it yields an ISchemaModel,
    /// and with only the data source it yields a DataSchema.
    /// </summary>
    System.Threading.Tasks.Task<ISchemaModel> GetSchemaAsync(DataSource source, Query query, Credentials2 resolver, IEnumerable<ParameterViewModel2> parameterValues);
    System.Threading.Tasks.Task<DataSchema> GetSchemaAsync(
      DataSource source,
      Credentials2 resolver,
      IEnumerable<ParameterViewModel2> parameters);
  }
}
