/*
 * Presents a JSON data source's connection settings for editing by wrapping a
 * JsonConnectionBuilder: most properties read and write the builder, and builder change
 * notifications are relayed as this model's own property-changed events. The source kind (external
 * file, embedded data or expression) and the schema kind are inferred from the builder's state by
 * DetectType, at construction and whenever a non-blank connection string arrives. Choosing a
 * different source kind clears every source setting on the builder. GenerateJsonSchema reads the
 * external file through the locate callback, or the embedded text, and stores the inferred schema
 * as embedded schema data.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Text.Json;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.BI.Data.DataProviders.Json.Schema;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
	using JsonConnectionBuilder = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.JsonConnectionBuilder;
	internal class JsonConnectionViewModel : BaseConnectionViewModel, IConnectionWithWizardViewModel
	{
		/// <summary>
		/// Both kinds start at their enums' first members (External and Auto) until DetectType
		/// runs, and they are compared with newly detected values so that change events fire only
		/// on a real change.
		/// </summary>
		private SourceType _type;
		private SchemaTypes _schemaType;
		/// <summary>
		/// Called with the current connection string and resource locator; a cancelled result
		/// leaves the connection string untouched.
		/// </summary>
		private readonly Func<string, ResourceLocator, WizardResult> _runWizard;
		/// <summary>
		/// Resolves the File value to a readable stream for schema generation; a null result is
		/// reported as an invalid data path.
		/// </summary>
		private readonly Func<Rendering.LocateDataSourceArgs, Stream> _locateDataSource;
		private bool _generateSchemaEnabled;

		public JsonConnectionViewModel(JsonConnectionBuilder builder, PageReportModel.DataSource dataSource, Action<Action<PageReportModel.DataSource>> update, Func<string, ResourceLocator, WizardResult> runWizard, Func<Rendering.LocateDataSourceArgs, Stream> locateDataSource)
			: base(builder, dataSource, update)
		{
			_runWizard = runWizard;
			_locateDataSource = locateDataSource;
			// The initial DetectType and flag computation are needed because the listeners fire
			// only on later builder changes.
			SubscribeToChanges(builder);
			DetectType();
			UpdateGenerateSchemaEnabled();
		}

		private void SubscribeToChanges(JsonConnectionBuilder builder)
		{
			builder.Listen(x => x.File, () =>
			{
				RaisePropertyChanged(nameof(File));
			});
			builder.Listen(x => x.Data, () =>
			{
				UpdateGenerateSchemaEnabled();
				RaisePropertyChanged(nameof(Data));
			});
			// A blank string leaves the current type alone, so clearing the string (as the Type
			// setter does) does not re-detect a type from the just-cleared state and override the
			// user's choice.
			builder.Listen(x => x.ConnectionString, () =>
			{
				UpdateGenerateSchemaEnabled();
				RaisePropertyChanged("Expression");
				if (!string.IsNullOrWhiteSpace(ConnectionString))
				{
					DetectType();
				}
			});
			builder.Listen(x => x.SchemaFile, () => RaisePropertyChanged(nameof(SchemaFile)));
			builder.Listen(x => x.SchemaData, () => RaisePropertyChanged(nameof(SchemaData)));
		}

		private void DetectType()
		{
			// An expression that is not an empty string wins; otherwise null Data means External
			// and any Data means Embedded. For the schema, expressions always get Auto, a
			// SchemaFile takes precedence over SchemaData, and neither gives Auto.
			var type = Builder.ConnectionString.IsExpression && !Builder.ConnectionString.IsEmptyString
				? SourceType.Expression
				: Builder.Data == null ? SourceType.External : SourceType.Embedded;
			var schemaType = type == SourceType.Expression
				? SchemaTypes.Auto
				: SchemaFile == null
					? (SchemaData == null ? SchemaTypes.Auto : SchemaTypes.Embedded)
					: SchemaTypes.External;
			// IsSchemaConfigEnabled is derived from Type, so it is raised alongside it.
			if (_type != type)
			{
				_type = type;
				RaisePropertyChanged(nameof(Type));
				RaisePropertyChanged(nameof(IsSchemaConfigEnabled));
			}

			if (_schemaType != schemaType)
			{
				_schemaType = schemaType;
				RaisePropertyChanged(nameof(SchemaType));
			}
		}

		public void RunWizard(ResourceLocator resourceLocator)
		{
			var wizardResult = _runWizard(ConnectionString, resourceLocator);
			if (wizardResult.Cancelled)
			{
				return;
			}

			ConnectionString = wizardResult.ConnectionString;
		}
		public bool EditButtonVisible => true;

		private JsonConnectionBuilder Builder => (JsonConnectionBuilder)ConnectionBuilder;

		/// <summary>
		/// Changing to a different kind wipes Data, File, Body, Method, Headers and the connection
		/// string; setting the same kind clears nothing. prevType is captured first because
		/// SetProperty overwrites _type.
		/// </summary>
		public SourceType Type
		{
			get { return _type; }
			set
			{
				var prevType = _type;
				if (_type != value)
				{
					Data = null;
					File = null;
					Body = null;
					Method = null;
					Headers = null;
					ConnectionString = string.Empty;
				}
				SetProperty(ref _type, value);
				if (prevType != value)
				{
					RaisePropertyChanged((nameof(IsSchemaConfigEnabled)));
				}
			}
		}

		public SchemaTypes SchemaType
		{
			get { return _schemaType; }
			set
			{
				// Schema data and file are cleared only when the kind actually changes and a
				// connection string is present.
				if (_schemaType != value)
				{
					if (!string.IsNullOrEmpty(ConnectionString))
					{
						SchemaData = null;
						SchemaFile = null;
					}
				}
				SetProperty(ref _schemaType, value);
			}
		}

		/// <summary>
		/// Expression sources get no schema settings, matching DetectType forcing the schema kind
		/// to Auto for them.
		/// </summary>
		public bool IsSchemaConfigEnabled => !(Type == SourceType.Expression);

		[System.ComponentModel.Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public string Expression
		{
			// Null unless the source is an expression; the setter saves only a value that differs
			// from the current connection string.
			get => Type == SourceType.Expression ? ConnectionString : null;
			set
			{
				if (ConnectionString != value)
				{
					SaveConnectionString(value);
				}
			}
		}

		[System.ComponentModel.Editor(typeof(FileUiTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[FileUiTypeEditor("JsonFileTypeEditor_OpenFileTitle", "JsonFileTypeEditor_Filter", "json")]
		public string File
		{
			get => Builder.File;
			set => Builder.File = value;
		}

		public string Data
		{
			get => Builder.Data;
			set
			{
				// The Data listener recomputes the flag again once the builder reports the new
				// value.
				UpdateGenerateSchemaEnabled();
				Builder.Data = value;
			}
		}

		[System.ComponentModel.Editor(typeof(FileUiTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[FileUiTypeEditor("JsonFileTypeEditor_OpenFileTitle", "JsonFileTypeEditor_Filter", "json")]
		public string SchemaFile
		{
			get => Builder.SchemaFile;
			set => Builder.SchemaFile = value;
		}

		public string SchemaData
		{
			get => Builder.SchemaData;
			set => Builder.SchemaData = value;
		}

		public string Method
		{
			get => Builder.Method;
			set => Builder.Method = value;
		}
		public string Headers
		{
			get => Builder.Headers;
			set => Builder.Headers = value;
		}
		public string Body
		{
			get => Builder.Body;
			set => Builder.Body = value;
		}

		private void UpdateGenerateSchemaEnabled()
		{
			// Generation is offered when either embedded data or a file path is non-empty; for
			// example, Data empty and File "a.json" gives true.
			GenerateSchemaEnabled = !string.IsNullOrEmpty(this.Data) || !string.IsNullOrEmpty(File);
		}

		public bool GenerateSchemaEnabled
		{
			get => _generateSchemaEnabled;
			set => SetProperty(ref _generateSchemaEnabled, value);
		}
		/// <summary>
		/// Returns an empty string when no branch applies, such as an expression source or a
		/// missing file or data. Only the file argument of the locate arguments is filled; the
		/// reader is disposed when the block ends.
		/// </summary>
		private string GenerateJsonSchemaImpl()
		{
			var schemaData = string.Empty;
			if (Type == SourceType.External && !string.IsNullOrEmpty(File))
			{
				var path = _locateDataSource(new Rendering.LocateDataSourceArgs(null, null, null, File));
				if (path == null)
					throw new JsonException(CommonResources.JsonDataPathInvalid);
				using var reader = new StreamReader(path);
				schemaData = JsonSchemaGenerator.GenerateSchema(reader, Formatting.ObjectProperties);
			}
			else if (Type == SourceType.Embedded && !string.IsNullOrWhiteSpace(Data))
			{
				schemaData = JsonSchemaGenerator.GenerateSchema(Data, Formatting.ObjectProperties);
			}
			return schemaData;
		}

		protected override void OnConnectionStringSet()
		{
			// A blank string skips type detection for the same reason as the ConnectionString
			// listener, but the change event is always raised.
			if (!string.IsNullOrWhiteSpace(ConnectionString))
			{
				DetectType();
			}
			RaisePropertyChanged(nameof(ConnectionString));
		}
		public void GenerateJsonSchema()
		{
			// The schema kind is set before the schema data, so any clearing done by the
			// SchemaType setter happens first and cannot wipe the newly generated schema.
			SchemaType = SchemaTypes.Embedded;
			SchemaData = GenerateJsonSchemaImpl();
			Builder.SchemaHeaders = string.Empty;
		}

		public enum SchemaTypes
		{
			Auto,
			External,
			Embedded
		}

		public enum SourceType
		{
			External,
			Embedded,
			Expression
		}
	}
}
