/*
 * Lets the user choose how a JSON schema is supplied (Auto, External or Embedded) through
 * radio-button pages whose selection is kept in two-way sync with the builder's SchemaType.
 * Choosing a page writes SchemaType, and a ConnectionPropertyChanged from the builder re-selects
 * the matching page and refreshes the Auto page's button. The Auto page can also switch to
 * Embedded itself once it has generated a schema.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal class JsonSchemaEditorPage : ItemBasePage
	{
		#region Constants& Fields

		private readonly JsonConnectionBuilder _connectionBuilder;
		private RadioButtonPages<JsonConnectionBuilder.SchemaTypes> _pages;
		/// <summary>
		/// Both handlers are kept in fields so that Dispose can detach the exact delegate instances
		/// that were attached.
		/// </summary>
		private Action<JsonConnectionBuilder.SchemaTypes> _activePageChagned;
		private EventHandler _connectionPropertyChanged;

		#endregion

		#region Constructors

		public JsonSchemaEditorPage(IServiceProvider sp, JsonConnectionBuilder connectionBuilder) : base(sp, string.Empty)
		{
			_connectionBuilder = connectionBuilder ?? throw new ArgumentNullException(nameof(connectionBuilder));
			InitializeComponents();
		}
		#endregion

		#region Methods

		private void InitializeComponents()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				AutoScroll = true;
				Controls.Clear();
				// One auto editor is created up front and returned by its page factory, so the
				// connection-change handler below calls UpdateState on the same instance that is
				// shown.
				var autoEditor = new JsonSchemaAutoEditor(ServiceProvider, _connectionBuilder, () =>
				{
					// _pages is read when the callback runs, not when the lambda is created, so it
					// is already assigned by then.
					_pages.ActivePage = JsonConnectionBuilder.SchemaTypes.Embedded;
				});

				_pages = new RadioButtonPages<JsonConnectionBuilder.SchemaTypes>(ServiceProvider, new Dictionary<JsonConnectionBuilder.SchemaTypes, RadioButtonPages<JsonConnectionBuilder.SchemaTypes>.Option>
				{
					{JsonConnectionBuilder.SchemaTypes.Auto, new RadioButtonPages<JsonConnectionBuilder.SchemaTypes>.Option(DataSourceSmartPanel.ConnectionEditor_AutoType, () => autoEditor)},
					{JsonConnectionBuilder.SchemaTypes.External, new RadioButtonPages<JsonConnectionBuilder.SchemaTypes>.Option(DataSourceSmartPanel.ConnectionEditor_ExternalType, () => new ExternalEditor(ServiceProvider, _connectionBuilder, "SchemaFile"))},
					{JsonConnectionBuilder.SchemaTypes.Embedded, new RadioButtonPages<JsonConnectionBuilder.SchemaTypes>.Option(DataSourceSmartPanel.ConnectionEditor_EmbeddedType, () => new JsonSchemaEmbeddedEditor(ServiceProvider, _connectionBuilder, "SchemaData", "SchemaFile"))}
				});

				_pages.Title = DataSourceSmartPanel.JsonSchemaEditor_ChooseType;
				_pages.Dock = DockStyle.Top;
				// The initial page is set before ActivePageChagned is subscribed, so this first
				// selection does not write back to SchemaType.
				_pages.ActivePage = _connectionBuilder.SchemaType;

				_activePageChagned = (schemaType) => _connectionBuilder.SchemaType = schemaType;
				_pages.ActivePageChagned += _activePageChagned;
				_connectionPropertyChanged = (sender, args) =>
				{
					_pages.ActivePage = _connectionBuilder.SchemaType;
					autoEditor.UpdateState();
				};

				_connectionBuilder.ConnectionPropertyChanged += _connectionPropertyChanged;

				Controls.Add(_pages);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_pages.ActivePageChagned -= _activePageChagned;
				_connectionBuilder.ConnectionPropertyChanged -= _connectionPropertyChanged;
			}

			base.Dispose(disposing);
		}
		#endregion

	}
}
