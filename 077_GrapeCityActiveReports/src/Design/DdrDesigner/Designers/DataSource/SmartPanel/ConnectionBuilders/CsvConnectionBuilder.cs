/*
 * Keeps a CSV connection string as a single opaque expression with no key/value editing: every key
 * reads as empty, writes and removals do nothing, and ContainsKey is always false. Each assignment
 * to ConnectionString raises ConnectionStringChanged, even when the value is unchanged.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal sealed class CsvConnectionBuilder : IConnectionBuilder
    {
        private ExpressionInfo _connectionString;

        /// <inheritdoc />
        public ExpressionInfo ConnectionString
        {
              get => _connectionString;
             set
             {
                _connectionString = value;
                ConnectionStringChanged?.Invoke(this, EventArgs.Empty);
             }
        }

        /// <inheritdoc />
        public event EventHandler ConnectionStringChanged;

        /// <summary>
        /// Declared for the interface but never raised here, because no single key can change.
        /// </summary>
        public event EventHandler ConnectionPropertyChanged;

        /// <inheritdoc />
        public bool ContainsKey(string key) => false;

        /// <inheritdoc />
        public string this[string key]
        {
            get => string.Empty;
            set { }
        }

        /// <inheritdoc />
        public void Remove(string key)
        {
        }

        public void Dispose()
        {
        }

    }
}
