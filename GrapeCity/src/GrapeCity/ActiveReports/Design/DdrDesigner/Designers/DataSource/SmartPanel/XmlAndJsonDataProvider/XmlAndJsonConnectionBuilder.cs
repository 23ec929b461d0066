/*
 * Base for the XML and JSON connection builders: it holds source type, file, embedded data and raw
 * expression, and converts between an ExpressionInfo connection string and these properties. A
 * constant, valid string is evaluated and handed to the subclass's OnParse; anything else is kept
 * verbatim as an Expression source. Property setters go through SetProperty, which, unless
 * _internalChange is set, first lets OnPropertyChanging discard an expression or invalid
 * connection string and afterwards raises PropertyChanged and ConnectionPropertyChanged. Reading
 * ConnectionString rebuilds it from the current properties on each read.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
    internal abstract class XmlAndJsonConnectionBuilder : BaseCustomTypeDescriptor, IConnectionBuilder, IDisposable, INotifyPropertyChanged
    {
        public enum SourceType
        {
            External,
            Embedded,
            Expression
        }

        /// <summary>
        /// Set only for the duration of the Type setter's SetProperty call, so handlers can tell a
        /// type switch from other edits.
        /// </summary>
        protected bool _typeChanging;
        protected bool _internalChange;

        private SourceType _type;

        protected string _file;
        protected string _data;
        private string _expression = string.Empty;

        private SmartPanelProviderType _providerType;
        private IExpressionEvaluatorService _evaluator;
        private ExpressionInfo _connectionString;

        public string Data { get => _data; set => SetProperty(ref _data, value); }

        /// <summary>
        /// OnParse runs from this constructor, before the subclass constructor body, so any
        /// subscriptions made there miss this first parse.
        /// </summary>
        protected XmlAndJsonConnectionBuilder(ExpressionInfo connectionString, IExpressionEvaluatorService evaluator, SmartPanelProviderType providerType)
        {
            _connectionString = connectionString;
            _evaluator = evaluator;
            _providerType = providerType;
            ParseConnectionString(_connectionString);
        }

        /// <summary>
        /// Editing any property while the connection string is an expression or invalid first
        /// resets it to empty and reparses, so the edit starts from blank values.
        /// </summary>
        protected void OnPropertyChanging()
        {
            if (!_connectionString.IsConstant || !_connectionString.IsValid())
            {
                Clear();
            }
        }

        protected void Clear()
        {
            _connectionString = ExpressionInfo.EmptyString;
            _expression = (string)ExpressionInfo.EmptyString;
            OnParse(string.Empty);
        }

        /// <summary>
        /// A changed type clears data, file and expression before the notification; setting the
        /// same type keeps them and raises nothing.
        /// </summary>
        public SourceType Type
        {
            get => _type;
            set
            {
                if (_type != value)
                {
                    _data = null;
                    _file = null;
                    _expression = string.Empty;
                }

                _typeChanging = true;
                SetProperty(ref _type, value);
                _typeChanging = false;
            }
        }

        [Editor(typeof(FileUiTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string File { get => _file; set => SetProperty(ref _file, value); }

        public string Expression
        {
            get => _expression;
            set
            {
                // A non-constant or invalid value sets _type directly, so no Type notification is
                // raised; a constant valid value is parsed by the subclass instead of being stored
                // in _expression.
                if (_expression != value)
                {
                    _connectionString = ExpressionInfo.FromString(value);
                    if (!_connectionString.IsConstant || !_connectionString.IsValid())
                    {
                        _type = SourceType.Expression;
                        _expression = value;
                    }
                    else
                    {
                        OnParse(value);
                    }

                    if (!_internalChange)
                    {
                        OnPropertyChanged();
                    }
                }
            }
        }

        public SmartPanelProviderType ProviderType
        {
            get => _providerType;
            set => _providerType = value;
        }

        /// <summary>
        /// Each read rebuilds the connection string from the current properties.
        /// </summary>
        public ExpressionInfo ConnectionString
        {
            get => BuildConnectionString();
            set => SetConnectionString(value);
        }

        void ParseConnectionString(ExpressionInfo cs)
        {
            if (!cs.IsConstant || !cs.IsValid())
            {
                // The Type setter clears data and file before Expression stores the raw text.
                Type = SourceType.Expression;
                Expression = (string)cs;
            }
            else
            {
                // A constant string is evaluated to its text and then parsed by the subclass.
                var value = _evaluator.Evaluate(cs).ToString();
                OnParse(value);
            }
        }

        /// <summary>
        /// Clears fields only; event subscribers stay attached.
        /// </summary>
        public void Dispose()
        {
            _data = null;
            _file = null;
            _expression = null;
            _connectionString = null;
        }

        protected abstract void OnParse(string value);
        protected abstract string OnBuild();

        ExpressionInfo BuildConnectionString()
        {
            if (Type == SourceType.Expression)
            {
                return ExpressionInfo.FromString(Expression);
            }

            return ExpressionInfo.FromString(OnBuild());
        }

        public override AdvancedPropertyInfo[] GetAdvancedProperties()
        {
            // No advanced properties are exposed for these providers.
            return new AdvancedPropertyInfo[] { };
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ConnectionStringChanged;
        public event EventHandler ConnectionPropertyChanged;

        private void OnConnectionPropertyChanged() => ConnectionPropertyChanged?.Invoke(this, EventArgs.Empty);
        private void OnConnectionStringChanged() => ConnectionStringChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Every property notification also raises ConnectionPropertyChanged, which the editors and
        /// JsonConnectionPropertyChanged rely on.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var changed = PropertyChanged;
            changed?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            OnConnectionPropertyChanged();
        }
        /// <summary>
        /// Parses first, then announces the new connection string.
        /// </summary>
        public void SetConnectionString(ExpressionInfo connectionString)
        {
            ParseConnectionString(connectionString);
            OnConnectionStringChanged();
        }

        protected void SetProperty<T>(ref T prop, T value, [CallerMemberName] string propName = null)
        {
            // Equal values return early with no events; for example assigning the same path to
            // File again raises nothing.
            if (Equals(prop, value))
            {
                return;
            }
            if (!_internalChange)
            {
                OnPropertyChanging();
            }

            prop = value;

            if (!_internalChange)
            {
                OnPropertyChanged(propName);
            }
        }
    }
}
