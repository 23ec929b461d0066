/*
 * Edits a connection string one key at a time and keeps it as an ExpressionInfo, switching between
 * two backends behind a common interface. A constant string is parsed by a wrapped
 * DbConnectionStringBuilder, so keys can be read, set and removed. An expression, or text the
 * native builder rejects, goes to a backend that keeps the value verbatim but shows no keys.
 * SetConnectionString picks the backend, then runs the OnConnectionStringSet hook and raises
 * ConnectionStringChanged. UpdateKey edits one key, then runs the OnConnectionPropertyChanged hook
 * and raises ConnectionPropertyChanged; subclasses supply key defaults and react through these
 * hooks.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal class BaseConnectionBuilder : ActiveModel, IConnectionBuilderWithKeys
    {
        #region Fields

        /// <summary>
        /// Created once and reused for every constant connection string set later.
        /// </summary>
        private readonly IConnectionStringBuilder _nativeCsBuilder;
        private readonly IConnectionStringBuilder _noBuilder;
        /// <summary>
        /// Points at either _nativeCsBuilder or _noBuilder; null only after Dispose.
        /// </summary>
        private IConnectionStringBuilder _currentCsBuilder;

        #endregion

        protected BaseConnectionBuilder(DbConnectionStringBuilder nativeConnectionStringBuilder)
        {
            // The builder starts in native mode with whatever keys the passed builder already
            // holds.
            if (nativeConnectionStringBuilder == null)
            {
                throw new ArgumentNullException(nameof(nativeConnectionStringBuilder));
            }

            this._nativeCsBuilder = new ConnectionStringBuilderWrapper(nativeConnectionStringBuilder);
            this._noBuilder = new NoConnectionStringBuilder();
            this._currentCsBuilder = _nativeCsBuilder;
        }

        public event EventHandler ConnectionPropertyChanged;

        public event EventHandler ConnectionStringChanged;

        public string this[string key] => _currentCsBuilder[key];

        /// <summary>
        /// Reads whatever the active backend holds; writes go through SetConnectionString so
        /// backend selection and events happen.
        /// </summary>
        public ExpressionInfo ConnectionString
        {
            get => _currentCsBuilder.ConnectionString;
            set => SetConnectionString(value);
        }

        public bool UpdateKey(string newValue, string key)
        {
            // In verbatim mode no key can be edited, so the stored expression is first replaced by
            // an empty connection string before the key is written.
            if (_currentCsBuilder is NoConnectionStringBuilder)
            {
                SetConnectionString((ExpressionInfo)string.Empty);
            }

            // A missing key reads as "", so setting "" on an absent key counts as no change; a
            // null value is not ordinal-equal to "" and goes on to Remove and raise events.
            string oldValue = _currentCsBuilder[key];
            // An exact match counts as no change: returns false and raises no events.
            if (string.Compare(newValue, oldValue, StringComparison.Ordinal) == 0)
            {
                return false;
            }

            // Example: if a subclass default for a key is "30", setting "30" removes the key
            // rather than writing it, just as an empty value does.
            string defValue = GetKeyDefaultValue(key);
            if (newValue == defValue || string.IsNullOrEmpty(newValue))
            {
                _currentCsBuilder.Remove(key);
            }
            else
            {
                _currentCsBuilder[key] = newValue;
            }

            // The subclass hook runs before external listeners, so property notifications are
            // raised before ConnectionPropertyChanged.
            OnConnectionPropertyChanged(key);
            ConnectionPropertyChanged?.Invoke(this, EventArgs.Empty);

            return true;
        }

        // The interface takes the key first; the class's own callers pass the value first.
        bool IConnectionBuilderWithKeys.UpdateKey(string key, string value) => UpdateKey(value, key);

        /// <summary>
        /// Unlike UpdateKey, this raises no events and leaves verbatim mode unchanged.
        /// </summary>
        public void Remove(string key) => _currentCsBuilder.Remove(key);

        protected virtual void OnConnectionPropertyChanged(string key)
        {
        }

        protected virtual void OnConnectionStringSet(IConnectionStringBuilder connectionStringBuilder)
        {
        }

        /// <summary>
        /// Base default is "", so only empty or null values remove a key unless a subclass
        /// overrides this.
        /// </summary>
        protected virtual string GetKeyDefaultValue(string key) => string.Empty;

        private void SetConnectionString(ExpressionInfo connectionString)
        {
            // The null check lets a connection string be assigned after Dispose; an equal value
            // returns early with no events.
            if (_currentCsBuilder != null && connectionString == _currentCsBuilder.ConnectionString)
            {
                return;
            }

            // Only constant expressions can be handed to the native builder; anything else is kept
            // verbatim.
            _currentCsBuilder = connectionString.IsConstant ? _nativeCsBuilder : _noBuilder;
            try
            {
                // The native builder throws on malformed text, so the value is stored verbatim
                // instead of being lost.
                _currentCsBuilder.ConnectionString = connectionString;
            }
            catch
            {
                _currentCsBuilder = _noBuilder;
                _noBuilder.ConnectionString = connectionString;
            }
            OnConnectionStringSet(_currentCsBuilder);
            ConnectionStringChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Drops the active backend; a later SetConnectionString picks one again.
        /// </summary>
        public void Dispose() => _currentCsBuilder = null;

        #region Nested interface IConnectionStringBuilder

        /// <summary>
        /// Common surface of the native wrapper and the verbatim backend, so callers never check
        /// which one is active.
        /// </summary>
        protected interface IConnectionStringBuilder
        {
            ExpressionInfo ConnectionString { get; set; }

            bool ContainsKey(string key);

            string this[string key] { get; set; }

            void Remove(string key);
        }

        #endregion

        #region Nested class NoConnectionStringBuilder

        /// <summary>
        /// Keeps the assigned connection string as is, reports no keys, reads every key as "" and
        /// ignores writes and removals.
        /// </summary>
        private class NoConnectionStringBuilder : IConnectionStringBuilder
        {
            public ExpressionInfo ConnectionString { get; set; }

            public bool ContainsKey(string key) => false;

            public string this[string key]
            {
                get => string.Empty;
                set { }
            }

            public void Remove(string key) { }
        }

        #endregion

        #region Nested class ConnectionStringBuilderWrapper

        /// <summary>
        /// Adapts a DbConnectionStringBuilder to ExpressionInfo in and out.
        /// </summary>
        private class ConnectionStringBuilderWrapper : IConnectionStringBuilder
        {
            #region Fields

            private DbConnectionStringBuilder _connectionStringBuilder;

            #endregion

            public ConnectionStringBuilderWrapper(DbConnectionStringBuilder builder)
            {
                _connectionStringBuilder = builder;
            }

            public ExpressionInfo ConnectionString
            {
                get => (ExpressionInfo)_connectionStringBuilder.ConnectionString;
                // Evaluates the constant expression to its string before parsing.
                set => _connectionStringBuilder.ConnectionString = value.EvalConstString();
            }

            public bool ContainsKey(string key) => _connectionStringBuilder.ContainsKey(key);

            public string this[string key]
            {
                get
                {
                    // A missing key reads as "", matching the verbatim backend.
                    if (!_connectionStringBuilder.ContainsKey(key))
                    {
                        return string.Empty;
                    }

                    return _connectionStringBuilder[key].ToString();
                }
                set => _connectionStringBuilder[key] = value;
            }

            public void Remove(string key) => _connectionStringBuilder.Remove(key);
        }

        #endregion
    }
}
