/*
 * Keeps a connection string in step between a connection builder, a bound editing surface and a
 * report data source. The builder's expression is the source of truth, and the class caches its
 * display text in `_connectionString`. Builder events refresh that text, raise property
 * notifications and write the expression back to the data source. Every write goes through the
 * update action as a callback, so the `OnConnectionStringSet` and `OnSave` hooks let derived
 * models add their own state within the same change.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Viewer.Common.Model;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
    using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
    internal class BaseConnectionViewModel : ActiveModel, IConnectionViewModel
    {
        protected readonly IConnectionBuilder ConnectionBuilder;
        private readonly DataSource _dataSource;
        private readonly Action<Action<DataSource>> _updateDataSourceAction;

        /// <summary>
        /// When `updateDataSourceAction` is null, the fallback runs each change directly against
        /// the data source passed here, so saving still reaches it.
        /// </summary>
        public BaseConnectionViewModel(IConnectionBuilder connectionStringBuilder, DataSource dataSource, Action<Action<DataSource>> updateDataSourceAction)
        {
            ConnectionBuilder = connectionStringBuilder;
            _dataSource = dataSource;
            _updateDataSourceAction = updateDataSourceAction
                                      ?? (changeAction =>
                                      {
                                          changeAction(_dataSource);
                                      });

            // A builder property change rebuilds the cached text from the builder, notifies the
            // view and saves to the data source, in that order.
            ConnectionBuilder.ConnectionPropertyChanged += (_, __) =>
            {
                _connectionString = ExpressionToString(ConnectionBuilder.ConnectionString);
                RaisePropertyChanged(nameof(ConnectionString));
                SaveConnectionStringToDataSource();
            };
            ConnectionBuilder.ConnectionStringChanged += (_, __) => { RaisePropertyChanged(nameof(ValidateButtonEnabled)); };

            _connectionString = ExpressionToString(ConnectionBuilder.ConnectionString);
        }
        /// <summary>
        /// Invalid or real expressions return their source text. An empty string or a
        /// non-expression constant is evaluated, so a constant is shown as plain text rather than
        /// in expression form.
        /// </summary>
        internal static string ExpressionToString(ExpressionInfo expressionInfo)
        {
            if (!expressionInfo.Validate().IsValid)
            {
                return expressionInfo.ToString();
            }

            if (expressionInfo.IsEmptyString)
            {
                return expressionInfo.EvalConstString();
            }

            if (!expressionInfo.IsExpression)
            {
                return expressionInfo.EvalConstString();
            }

            return expressionInfo.ToString();
        }
        private string _connectionString;
        public string ConnectionString
        {
            get => _connectionString;
            set
            {
                // The equality guard stops a view that echoes the same value back from pushing it
                // into the builder again and raising another notification.
                if (Equals(_connectionString, value))
                {
                    return;
                }

                _connectionString = value;
                ConnectionBuilder.ConnectionString = value;
                OnConnectionStringSet();
                RaisePropertyChanged(nameof(ConnectionString));
            }
        }

        /// <summary>
        /// Unlike the setter, this normalizes the text through the builder, writes it to the data
        /// source and raises no property notification.
        /// </summary>
        public void SaveConnectionString(string connectionString)
        {
            ConnectionBuilder.ConnectionString = connectionString;
            _connectionString = ExpressionToString(ConnectionBuilder.ConnectionString);
            OnConnectionStringSet();
            SaveConnectionStringToDataSource();
        }

        protected virtual void OnConnectionStringSet()
        {
        }

        public DataSource DataSource => _dataSource;
        public bool ValidateButtonEnabled => ConnectionBuilder.ConnectionString.IsConstant;

        private void SaveConnectionStringToDataSource()
        {
            SaveConnectionStringToDataSource(ConnectionBuilder.ConnectionString);
        }
        /// <summary>
        /// `OnSave` runs inside the same callback, so overrides change the same item in one update.
        /// </summary>
        private void SaveConnectionStringToDataSource(ExpressionInfo connectionString)
        {
            _updateDataSourceAction?.Invoke(item =>
            {
                item.ConnectionProperties.ConnectString = connectionString;
                OnSave(item);
            });
        }

        protected virtual void OnSave(DataSource item)
        {
        }

        public bool IsConnectionStringConstant => ConnectionBuilder.ConnectionString.IsConstant;
    }
}
