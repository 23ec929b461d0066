/*
 * Keeps the text of a connection string editor in step with a connection builder and writes the
 * builder's expression into a report data source. User text reaches the builder through the
 * ConnectionString setter or SaveConnectionString. Changes raised by the builder's
 * ConnectionPropertyChanged event refresh the cached text and are saved. Each save hands the
 * update action a callback that sets ConnectString and then calls the OnSave hook;
 * OnConnectionStringSet is the other hook for subclasses.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Expressions.Exceptions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Viewer.Common.Model;
using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
    internal class BaseConnectionViewModel : ActiveModel, IConnectionViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// The builder's ConnectionString is the source of truth; _connectionString only caches its
        /// display text.
        /// </summary>
        protected readonly IConnectionBuilder ConnectionBuilder;
        private readonly DataSource _dataSource;
        private readonly Action<Action<DataSource>> _updateDataSourceAction;

        private string _connectionString;

        public BaseConnectionViewModel(IConnectionBuilder builder,
            DataSource dataSource,
            Action<Action<DataSource>> updateDataSourceAction)
        {
            this.ConnectionBuilder = builder;
            this._dataSource = dataSource;
            // If no update action is supplied, saves are applied directly to the data source
            // passed in here.
            this._updateDataSourceAction = updateDataSourceAction ?? (action => action(this._dataSource));

            // Edits made through the builder re-derive the cached text, notify the view and save,
            // with no call to the setter.
            this.ConnectionBuilder.ConnectionPropertyChanged += (sender, args) =>
            {
                this._connectionString = ExpressionToString(this.ConnectionBuilder.ConnectionString);
                this.RaisePropertyChanged("ConnectionString");
                this.SaveConnectionStringToDataSource();
            };
            this.ConnectionBuilder.ConnectionStringChanged += (sender, args) =>
            {
                this.RaisePropertyChanged("ValidateButtonEnabled");
            };
            this._connectionString = ExpressionToString(this.ConnectionBuilder.ConnectionString);
        }

        /// <summary>
        /// Invalid expressions and real expressions keep their source text, while empty or constant
        /// ones are evaluated to a plain string, so a constant is shown without expression syntax.
        /// </summary>
        internal static string ExpressionToString(ExpressionInfo expr)
        {
            if (!expr.Validate().IsValid)
            {
                return expr.ToString();
            }
            if (expr.IsEmptyString || !expr.IsExpression)
            {
                return expr.EvalConstString();
            }
            return expr.ToString();
        }

        public string ConnectionString
        {
            get => this._connectionString;
            set
            {
                // Assigning the same text again does nothing, so the builder is not updated and no
                // notification is raised.
                if (Equals(this._connectionString, value))
                    return;

                this._connectionString = value;
                this.ConnectionBuilder.ConnectionString = (ExpressionInfo)value;

                this.OnConnectionStringSet();
                this.RaisePropertyChanged("ConnectionString");
            }
        }

        /// <summary>
        /// Unlike the setter, this always pushes the text to the builder, re-derives the cached
        /// text through ExpressionToString and saves, even when nothing changed. It raises no
        /// ConnectionString notification.
        /// </summary>
        public void SaveConnectionString(string connectionString)
        {
            this.ConnectionBuilder.ConnectionString = (ExpressionInfo)connectionString;
            this._connectionString = ExpressionToString(this.ConnectionBuilder.ConnectionString);
            OnConnectionStringSet();
            SaveConnectionStringToDataSource();
        }

        protected virtual void OnConnectionStringSet()
        {
        }

        public DataSource DataSource => this._dataSource;

        public bool ValidateButtonEnabled => this.ConnectionBuilder.ConnectionString.IsConstant;

        private void SaveConnectionStringToDataSource()
        {
            SaveConnectionStringToDataSource(this.ConnectionBuilder.ConnectionString);
        }

        private void SaveConnectionStringToDataSource(ExpressionInfo connectionString)
        {
            // OnSave runs inside the same callback, so fields written by subclasses land in the
            // same update as ConnectString.
            this._updateDataSourceAction?.Invoke(dataSource =>
            {
                dataSource.ConnectionProperties.ConnectString = connectionString;
                OnSave(dataSource);
            });
        }

        protected virtual void OnSave(DataSource dataSource)
        { }

        public bool IsConnectionStringConstant => this.ConnectionBuilder.ConnectionString.IsConstant;
    }
}
