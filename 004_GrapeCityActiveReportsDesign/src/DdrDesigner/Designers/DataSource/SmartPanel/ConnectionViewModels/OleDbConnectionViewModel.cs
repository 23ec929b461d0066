/*
 * Supplies the OLE DB connection view model for the data-source panel, together with the two type
 * converters that the advanced-properties grid uses for bool? and int? values. The view model
 * wraps an OleDbConnectionBuilder that it shares with its database and advanced-property child
 * view models. Provider, Server and Location write into the builder, and callbacks registered with
 * the builder's Listen raise the matching notifications. A Jet provider forces SQL authentication
 * and disables Windows authentication, and the file-picker flag is true for Jet or ACE providers.
 * OnConnectionStringSet refreshes the base, then this model, then both children.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
    internal class NullableBoolTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            => sourceType == typeof(string);

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            => destinationType == typeof(bool?) || destinationType == typeof(bool);

        /// <summary>
        /// Only the exact strings "True" and "False" convert; any other string, or a value that is
        /// not a string, becomes null.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            return value is string strVal ? strVal switch
            {
                "True" => true,
                "False" => false,
                _ => null
            } : null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, global::System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Returns "True", "False" or, for null or any value that is not a bool, an empty
            // string, whatever destinationType is requested.
            return value is bool bVal ? bVal ? "True" : "False" : string.Empty;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

        /// <summary>
        /// Offers three choices in the grid drop-down: true, false and null. Choosing null clears
        /// the key.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) => new StandardValuesCollection(new object[]{true,false, null});
    }

    internal class NullableIntTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            => sourceType == typeof(string);

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            => destinationType == typeof(int?) || destinationType == typeof(int);

        /// <summary>
        /// An empty or null string converts to null. Any other text goes through int.Parse, which
        /// throws for text such as "12a" or for out-of-range numbers.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string str)
                return string.IsNullOrEmpty(str) ? null : (object)int.Parse(str);
            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, global::System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Null becomes "", and any other value uses its ToString; for example, 250 becomes
            // "250".
            return value?.ToString() ?? string.Empty;
        }
    }

    internal class OleDbConnectionViewModel : ConnectionWithCredentialsViewModel, IConnectionWithAdvancedPropertiesViewModel
    {
        private readonly OleDbConnectionBuilder _builder;
        private bool _selectFileButtonVisible;

        public OleDbConnectionViewModel(OleDbConnectionBuilder builder, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IOleDbBrowser oleDbBrowser, Action<Action<GrapeCity.ActiveReports.PageReportModel.DataSource>> update)
            : base(builder, dataSource, update)
        {
            _builder = builder;

            // Windows authentication is available only for non-Jet providers, and this sets that
            // from the provider present at construction time.
            LoginPassword.UseWindowsAuthenticationEnabled = !builder.IsJetProvider; //if provider is Jet, Windows authentication must always be disabled

            // Both child view models receive the same builder, so their edits and this model's
            // edits change one connection string.
            DataBase = new OleDbConnectionDataBaseViewModel(builder, this, oleDbBrowser);
            AdvancedProperties = new OleDbAdvancedPropertiesViewModel(builder);

            // The builder's DataSource is shown as Server, so its change is relayed under that
            // name.
            _builder.Listen(x => x.DataSource, () =>
            {
                RaisePropertyChanged(nameof(Server));
            });

            _builder.Listen(x => x.Location, () =>
            {
                RaisePropertyChanged(nameof(Location));
            });

            _builder.Listen(x => x.Provider, () =>
            {
                // Windows authentication is enabled again when the provider is not Jet.
                LoginPassword.UseWindowsAuthenticationEnabled = !IsJetProvider;
                // Under Jet, SQL authentication is switched on right after Windows authentication
                // is disabled, so the login panel is never left with both options off.
                if (IsJetProvider) //If use Jet provider, then always must be checked SqlAutentification in on and disbaled Windows Autentification
                {
                    LoginPassword.UseWindowsAuthenticationEnabled = false;
                    LoginPassword.UseSqlAuthentication = true;
                }
                SelectFileButtonVisible = _builder.IsJetProvider || _builder.IsAceProvider;
                RaisePropertyChanged(nameof(Provider));
            });

            // Sets the initial file-button state; after this it is kept current by the Provider
            // callback and by OnConnectionStringSet.
            SelectFileButtonVisible = _builder.IsJetProvider || _builder.IsAceProvider;
        }

        
        public OleDbConnectionDataBaseViewModel DataBase { get; }

        public OleDbAdvancedPropertiesViewModel AdvancedProperties { get; }

        object IConnectionWithAdvancedPropertiesViewModel.AdvancedProperties => AdvancedProperties;

        /// <summary>
        /// The order matters: the base refreshes its own properties first, then this model's
        /// properties and file-button flag, then the advanced-properties and database children
        /// re-read the newly loaded string.
        /// </summary>
        protected override void OnConnectionStringSet()
        {
            base.OnConnectionStringSet(); 
            RaisePropertyChanged(nameof(Server));
            RaisePropertyChanged(nameof(Provider));
            RaisePropertyChanged(nameof(Location));
            SelectFileButtonVisible = _builder.IsJetProvider || _builder.IsAceProvider;
            AdvancedProperties.OnConnectionStringSet();
            DataBase.OnConnectionStringSet();
        }

        public bool SelectFileButtonVisible
        {
            get => _selectFileButtonVisible;
            set
            {
                // Returning early on an unchanged value prevents repeated PropertyChanged events
                // when the flag is recomputed to the same result.
                if (value == _selectFileButtonVisible)
                    return;
                _selectFileButtonVisible = value;
                RaisePropertyChanged(nameof(SelectFileButtonVisible));
            }
        }

        /// <summary>
        /// The setter only writes to the builder; the notification for Provider, together with the
        /// authentication and file-button updates, comes from the Listen callback registered in the
        /// constructor.
        /// </summary>
        public string Provider
        {
            get => _builder.Provider;
            set
            {
                _builder.Provider = value;
            }
        }

        public string Server
        {
            get => _builder.DataSource;
            set
            {
                _builder.DataSource = value;
            }
        }

        public string Location
        {
            get => _builder.Location;
            set
            {
                _builder.Location = value;
            }
        }

        public bool IsJetProvider => _builder.IsJetProvider;

        public bool IsAceProvider => _builder.IsAceProvider;
    }
}
