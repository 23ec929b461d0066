/*
 * Builds the connection page for XML and JSON data sources: a set of radio-button pages for
 * external file, embedded data or expression sources, where the provider type decides which editor
 * each page uses. The active page and the builder's Type stay in step both ways. Switching pages
 * writes Type, and each ConnectionPropertyChanged from the builder reselects the page from Type.
 * An optional extra control is enabled only while the source is not an expression. The two
 * handlers are kept in fields so Dispose can detach them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ControlLayouts;
using GrapeCity.ActiveReports.Design.Resources;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider.XmlAndJsonConnectionBuilder;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal partial class ConnectionEditor : ItemBasePage
	{
		public ConnectionEditor(IServiceProvider serviceProvider, XmlAndJsonConnectionBuilder connectionBuilder, Control nonExpressionControl = null) : base(serviceProvider, "")
		{
			// A null builder is rejected at once because every page factory and handler below
			// dereferences it.
			_connectionBuilder = connectionBuilder ?? throw new ArgumentNullException(nameof(connectionBuilder));
			_nonExpressionControl = nonExpressionControl;
			InitializeComponents();
		}

		public string GetJsonFileFieldValue()
		{
			// Null unless GetExternalEditor has built the plain external editor, which happens
			// only for JSON providers; the XML editor it returns is not stored.
			return _externalEditor?.CurrentValue;
		}

		private void InitializeComponents()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				AutoScroll = true;
				Controls.Clear();
				_pages = new RadioButtonPages<SourceType>(ServiceProvider, new Dictionary<SourceType, RadioButtonPages<SourceType>.Option>
				{
					{ SourceType.External, new RadioButtonPages<SourceType>.Option(DataSourceSmartPanel.ConnectionEditor_ExternalType, GetExternalEditor) },
					{ SourceType.Embedded, new RadioButtonPages<SourceType>.Option(DataSourceSmartPanel.ConnectionEditor_EmbeddedType, GetEmbeddedEditor) },
					{ SourceType.Expression, new RadioButtonPages<SourceType>.Option(DataSourceSmartPanel.ConnectionEditor_ExpressionType, () => new ExpressionEditor(ServiceProvider, _connectionBuilder)) }
				})
				{
					// JSON gets its own prompt text; every other provider type gets the XML
					// prompt.
					Title = _connectionBuilder.ProviderType == SmartPanelProviderType.Json ? DataSourceSmartPanel.ConnectionEditor_ChooseTypeOfDataJson : DataSourceSmartPanel.ConnectionEditor_ChooseTypeOfDataXML,
					Dock = DockStyle.Fill,
					ActivePage = _connectionBuilder.Type
				};
				if (_nonExpressionControl != null)
				{
					// The initial enabled state comes from NonExpression, so the control starts
					// disabled when the builder already holds an expression.
					_nonExpressionControl.DataBindings.Add(new Binding("Enabled", this, nameof(NonExpression)));
				}
				_activePageChagned = new Action<SourceType>(sourceType =>
				{
					_connectionBuilder.Type = sourceType;
					if (_nonExpressionControl != null)
					{
						// Enabled for External and Embedded and disabled for Expression, matching
						// NonExpression for the new Type.
						_nonExpressionControl.Enabled = (sourceType != SourceType.Expression);
					}
				});
				_pages.ActivePageChagned += _activePageChagned;
				_connectionPropertyChanged = new EventHandler((_, args) =>
				{
					// A Type change made elsewhere on the builder moves the selected radio page to
					// match.
					_pages.ActivePage = _connectionBuilder.Type;
				});
				_connectionBuilder.ConnectionPropertyChanged += _connectionPropertyChanged;
				Controls.Add(_pages);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detaching here drops the builder's and the pages' references to this editor's
				// handlers.
				_connectionBuilder.ConnectionPropertyChanged -= _connectionPropertyChanged;
				_pages.ActivePageChagned -= _activePageChagned;
			}
			base.Dispose(disposing);
		}

		private ExternalEditor GetExternalEditor()
		{
			switch (_connectionBuilder.ProviderType)
			{
				case SmartPanelProviderType.Xml:
					return new XmlExternalEditor(ServiceProvider, _connectionBuilder, "File", "TransformationDoc");
				case SmartPanelProviderType.Json:
					{
						_externalEditor = new ExternalEditor(ServiceProvider, _connectionBuilder, "File");
						return _externalEditor;
					}
				default:
					// Provider types other than Xml and Json have no page, so the factory throws
					// instead of returning null.
					throw new Exception($"There is no external editor for {_connectionBuilder.ProviderType} data provider");
			}
		}

		private EmbeddedEditor GetEmbeddedEditor()
		{
			switch (_connectionBuilder.ProviderType)
			{
				case SmartPanelProviderType.Xml:
					return new XmlEmbeddedEditor(ServiceProvider, _connectionBuilder, "Data", "File", "TransformationDoc");
				case SmartPanelProviderType.Json:
					return new EmbeddedEditor(ServiceProvider, _connectionBuilder, "Data", "File");
				default:
					throw new Exception($"There is no embedded editor for {_connectionBuilder.ProviderType} data provider");
			}
		}

		public bool NonExpression => _connectionBuilder.Type != SourceType.Expression;
	}
}
