/*
 * Builds the page where the user picks how a JSON connection gets its schema: Auto, External or
 * Embedded, each shown as a radio-button option with its own editor. The chosen option is written
 * to the connection builder's SchemaType. Any change to a builder property moves the selection
 * back to the builder's SchemaType and refreshes the Auto editor. Both handlers are kept in fields
 * so that Dispose can detach them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using DesignResources = GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
    internal partial class JsonSchemaEditorPage : ItemBasePage
    {
        public JsonSchemaEditorPage(IServiceProvider serviceProvider, JsonConnectionBuilder connectionBuilder) : base(serviceProvider, string.Empty)
        {
            // The builder is checked before InitializeComponents, because that method reads the
            // builder and subscribes to its events.
            _connectionBuilder = connectionBuilder ?? throw new ArgumentNullException(nameof(connectionBuilder));

            InitializeComponents();
        }

        private void InitializeComponents()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                AutoScroll = true;
                Controls.Clear();

                // The Auto editor is created once, here, and not inside its option factory,
                // because the ConnectionPropertyChanged handler below needs this same instance to
                // call UpdateState. Its callback switches the pages to Embedded.
                var schemaAutoEditor = new JsonSchemaAutoEditor(ServiceProvider, _connectionBuilder, () =>
                {
                    _pages.ActivePage = JsonConnectionBuilder.SchemaTypes.Embedded;
                });

                // The External and Embedded factories build a new editor each time they are
                // invoked. Property names are passed with nameof, so the editors bind to builder
                // properties by name.
                _pages = new RadioButtonPages<JsonConnectionBuilder.SchemaTypes>(ServiceProvider,
                    new Dictionary<JsonConnectionBuilder.SchemaTypes, RadioButtonPages<JsonConnectionBuilder.SchemaTypes>.Option>
                    {
                        {JsonConnectionBuilder.SchemaTypes.Auto, new RadioButtonPages<JsonConnectionBuilder.SchemaTypes>.Option(DesignResources.DataSourceSmartPanel.ConnectionEditor_AutoType, () => schemaAutoEditor)},
                        {JsonConnectionBuilder.SchemaTypes.External, new RadioButtonPages<JsonConnectionBuilder.SchemaTypes>.Option(DesignResources.DataSourceSmartPanel.ConnectionEditor_ExternalType, () =>
                                new ExternalEditor(ServiceProvider, _connectionBuilder, nameof(JsonConnectionBuilder.SchemaFile)))},
                        {JsonConnectionBuilder.SchemaTypes.Embedded, new RadioButtonPages<JsonConnectionBuilder.SchemaTypes>.Option(DesignResources.DataSourceSmartPanel.ConnectionEditor_EmbeddedType, () =>
                                new JsonSchemaEmbeddedEditor(ServiceProvider, _connectionBuilder, nameof(JsonConnectionBuilder.SchemaData),
                                    nameof(JsonConnectionBuilder.SchemaFile)))},
                    })
                {
                    // ActivePage is set in this initializer, which runs before the
                    // ActivePageChagned handler is attached, so opening on the stored SchemaType
                    // does not write the value back to the builder.
                    Title = DesignResources.DataSourceSmartPanel.JsonSchemaEditor_ChooseType,
                    Dock = DockStyle.Top,
                    ActivePage = _connectionBuilder.SchemaType
                };

                _activePageChagned = schemaType => _connectionBuilder.SchemaType = schemaType;
                _pages.ActivePageChagned += _activePageChagned;

                // This runs for a change to any connection property, not only SchemaType. Each
                // time, it re-selects the page from the builder and refreshes the Auto editor's
                // state.
                _connectionPropertyChanged = (o, args) =>
                {
                    _pages.ActivePage = _connectionBuilder.SchemaType;
                    schemaAutoEditor.UpdateState();
                };
                _connectionBuilder.ConnectionPropertyChanged += _connectionPropertyChanged;

                Controls.Add(_pages);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both handlers must be removed while disposing. Otherwise the builder's event
                // would keep a reference to this page's closures after the page is gone.
                _pages.ActivePageChagned -= _activePageChagned;
                _connectionBuilder.ConnectionPropertyChanged -= _connectionPropertyChanged;
            }
            base.Dispose(disposing);
        }
    }
}
