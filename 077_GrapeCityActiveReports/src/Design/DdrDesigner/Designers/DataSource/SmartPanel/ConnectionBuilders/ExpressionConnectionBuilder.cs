/*
 * Exposes a connection string through a custom connection-string builder created in the
 * constructor, passing strings in and rebuilt strings out. Setting the string hands it to that
 * builder and raises ConnectionStringChanged every time. The base type's advanced-property
 * callback is turned into ConnectionPropertyChanged. After Dispose the builder reference is
 * cleared, so the getter returns an empty expression and setting does nothing.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal sealed class ExpressionConnectionBuilder : BaseCustomTypeDescriptor, IConnectionBuilder
    {
        #region Fields

        private ICustomConnectionStringBuilder _customConnectionStringBuilder;

        #endregion

        #region Constructors

        public ExpressionConnectionBuilder(ExpressionInfo expressionInfo)
            : this()
        {
            SetConnectionString(expressionInfo);
        }

        public ExpressionConnectionBuilder()
        {
            _customConnectionStringBuilder = new CustomExpressionConnectionStringBuilder();
        }

        #endregion

        #region Properties

        public ExpressionInfo ConnectionString
        {
            // The value is rebuilt by the builder on every read rather than cached.
            get => _customConnectionStringBuilder == null
                ? ExpressionInfo.EmptyString
                : (ExpressionInfo)_customConnectionStringBuilder.BuildConnectionString();
            set => SetConnectionString(value);
        }

        #endregion

        #region Events

        public event EventHandler ConnectionStringChanged;

        public event EventHandler ConnectionPropertyChanged;

        #endregion

        #region Methods
        public void Dispose()
        {
            _customConnectionStringBuilder = null;
        }

        public void SetConnectionString(ExpressionInfo connectionString)
        {
            if (_customConnectionStringBuilder == null)
                return;

            // There is no equality check, so assigning the current value still raises
            // ConnectionStringChanged.
            _customConnectionStringBuilder.SetConnectionString(connectionString);

            OnConnectionStringChanged();
        }

        private void OnConnectionPropertyChanged()
        {
            ConnectionPropertyChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnConnectionStringChanged()
        {
            ConnectionStringChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void AdvancedConnectionPropertyValueChanged(object sender, EventArgs e)
        {
            OnConnectionPropertyChanged();
        }

        #endregion
    }
}
