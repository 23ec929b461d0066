/*
 * Presents a connection string as editable key/value pairs and keeps one of two inner builders as
 * current: a wrapper around a DbConnectionStringBuilder, or a no-op builder. Setting
 * ConnectionString picks the wrapper for constant values and the no-op builder for expressions or
 * strings the wrapper rejects. It then calls the OnConnectionStringSet hook and raises
 * ConnectionStringChanged. UpdateKey writes one key into the current builder, dropping values that
 * are empty or equal to the key's default, then calls the OnConnectionPropertyChanged hook and
 * raises ConnectionPropertyChanged. Subclasses change behaviour only through these virtual
 * members.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Viewer.Common.Model;
using System.Data.Common;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
    internal class BaseConnectionBuilder : ActiveModel, IConnectionBuilderWithKeys
    {
        #region Fields

        /// <summary>
        /// Wraps the builder passed to the constructor and is reused for every constant connection
        /// string, so each new assignment reparses its keys from scratch.
        /// </summary>
        private readonly IConnectionStringBuilder _nativeCsBuilder;
        /// <summary>
        /// Holds expressions as given and ignores all key reads and writes, so key-based editing is
        /// off while it is current.
        /// </summary>
        private readonly IConnectionStringBuilder _noBuilder;
        private IConnectionStringBuilder _currentCsBuilder;

        #endregion

        #region Constructors

        protected BaseConnectionBuilder(DbConnectionStringBuilder nativeConnectionStringBuilder)
        {
            if (nativeConnectionStringBuilder == null)
                throw new ArgumentNullException(nameof(nativeConnectionStringBuilder));

            _nativeCsBuilder = new ConnectionStringBuilderWrapper(nativeConnectionStringBuilder);
            _noBuilder = new NoConnectionStringBuilder();
            _currentCsBuilder = _nativeCsBuilder;
        }

        #endregion

        #region Properties

        /// <summary>
        /// A missing key reads as an empty string with either builder, so callers cannot tell an
        /// absent key from an empty one.
        /// </summary>
        public string this[string key] => _currentCsBuilder[key];

        /// <inheritdoc />
        public ExpressionInfo ConnectionString
        {
            get => _currentCsBuilder.ConnectionString;
            set => SetConnectionString(value);
        }

        #endregion

        #region Events

        public event EventHandler ConnectionPropertyChanged;

        public event EventHandler ConnectionStringChanged;

        #endregion

        #region Methods

        /// <inheritdoc />
        public bool UpdateKey(string value, string key)
        {
            // Writes to the no-op builder would be lost, so an expression-based string is replaced
            // by an empty one before the key is edited.
            if (_currentCsBuilder is NoConnectionStringBuilder)
            {
                SetConnectionString(string.Empty);
            }

            // The comparison is case-sensitive, so changing only the casing of a value is stored
            // and raises the event.
            var currentValue = _currentCsBuilder[key];
            
            // do not update values if no changes were made
            if (string.Compare(value, currentValue, StringComparison.Ordinal) == 0)
                return false;

            // The default is checked only after the change check, so writing the default value for
            // an absent key still removes nothing, raises the events and returns true.
            var defaultValue = GetKeyDefaultValue(key);

            // Values that are empty or equal to the default are removed rather than stored. For
            // example, the OLE DB subclass's default for "Integrated Security" is "False", so
            // UpdateKey("False", "Integrated Security") removes that key. This comparison is
            // case-sensitive, so "false" is stored.
            if (value == defaultValue || string.IsNullOrEmpty(value))
            {
                _currentCsBuilder.Remove(key);
            }
            else
            {
                _currentCsBuilder[key] = value;
            }
            // The subclass hook runs before the public event, so notifications for the specific
            // property come before ConnectionPropertyChanged.
            OnConnectionPropertyChanged(key);

            ConnectionPropertyChanged?.Invoke(this, EventArgs.Empty);

            return true;
        }

        // The interface takes the key first; the class's own callers pass the value first.
        bool IConnectionBuilderWithKeys.UpdateKey(string key, string value)
        {
            return UpdateKey(value, key);
        }

        /// <inheritdoc />
        public void Remove(string key)
        {
            _currentCsBuilder.Remove(key);
        }

        protected virtual void OnConnectionPropertyChanged(string key)
        {}

        protected virtual void OnConnectionStringSet(IConnectionStringBuilder newBuilder)
        { }

        /// <summary>
        /// The base default is empty, which makes the default check in UpdateKey the same as the
        /// empty check unless a subclass overrides it.
        /// </summary>
        protected virtual string GetKeyDefaultValue(string key) => string.Empty;

        private void SetConnectionString(ExpressionInfo value)
        {
            // Assigning an equal value does nothing: the hook is not called and no event is
            // raised.
            if (_currentCsBuilder != null && value == _currentCsBuilder.ConnectionString)
                return;

            // Non-constant expressions cannot be split into keys, so they go to the no-op builder,
            // which stores them as given.
            _currentCsBuilder = value.IsConstant ? _nativeCsBuilder : _noBuilder;
            
            //recreate connection string if expressions contains error
            try
            {
                _currentCsBuilder.ConnectionString = value;
            }
            catch
            {
                // If the wrapper throws while parsing, the raw value is kept in the no-op builder
                // so it is not lost. Key editing stays off until a new string is set or UpdateKey
                // resets it.
                _currentCsBuilder = _noBuilder;
                _noBuilder.ConnectionString = value;
            }
            // The hook receives the builder that ended up current, so subclasses looking for alias
            // keys find none after a fallback to the no-op builder.
            OnConnectionStringSet(_currentCsBuilder);
            ConnectionStringChanged?.Invoke(this, EventArgs.Empty);
        }

        protected interface IConnectionStringBuilder
        {
            ExpressionInfo ConnectionString { get; set; }
            bool ContainsKey(string key);
            string this[string key] { get; set; }
            void Remove(string key);
        }

        private class NoConnectionStringBuilder: IConnectionStringBuilder
        {
            /// <inheritdoc />
            public ExpressionInfo ConnectionString { get; set; }

            /// <inheritdoc />
            public bool ContainsKey(string key) => false;

            /// <inheritdoc />
            public string this[string key]
            {
                get => string.Empty;
                set { }
            }

            /// <inheritdoc />
            public void Remove(string key){ }
        }

        private class ConnectionStringBuilderWrapper : IConnectionStringBuilder
        {
            private readonly DbConnectionStringBuilder _dbBuilder;
            public ConnectionStringBuilderWrapper(DbConnectionStringBuilder dbBuilder)
            {
                _dbBuilder = dbBuilder;
            }

            /// <inheritdoc />
            public ExpressionInfo ConnectionString
            {
                // Returns the builder's own rebuilt string, which can differ in formatting from
                // the text that was assigned.
                get => (ExpressionInfo)_dbBuilder.ConnectionString;
                // Evaluates the expression to a constant string before parsing; a string the
                // builder cannot parse throws, and SetConnectionString catches that.
                set => _dbBuilder.ConnectionString = value.EvalConstString();
            }
 
            /// <inheritdoc />
            public bool ContainsKey(string key) => _dbBuilder.ContainsKey(key);

            /// <inheritdoc />
            public string this[string key]
            {
                // Absent keys give an empty string instead of an exception; present values are
                // turned into text with ToString.
                get => _dbBuilder.ContainsKey(key) ? _dbBuilder[key].ToString() : string.Empty;
                set => _dbBuilder[key] = value;
            }

            /// <inheritdoc />
            public void Remove(string key) => _dbBuilder.Remove(key);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _currentCsBuilder = null;
        }

        #endregion
    }
}
