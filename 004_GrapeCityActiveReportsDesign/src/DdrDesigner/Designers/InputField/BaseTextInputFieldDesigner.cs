/*
 * Provides the shared design-time behavior of text-like input fields. On initialization it adds a
 * text action list. It also sets default padding and a text-align converter, and it resyncs an
 * inline text editor whenever the rendering objects are refreshed. It implements the field
 * selector contract: it decides when the selector is enabled and which schema field types it
 * accepts, and it routes a picked field's expression to the abstract SetValue that subclasses
 * implement. Services and the editor controller are created on first access and then cached in
 * fields.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Extensibility;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	internal abstract class BaseTextInputFieldDesigner : BaseInputFieldDesigner, IFieldSelectorDesigner, ITextEditorDesigner, IFontStyleDesigner
	{
		private ClipboardDataService _dataObjectService;
		private DataSourceSchemaCache _dataSourceSchemaCacheService;
		private bool _showFieldSelector;
		private TextEditorController _editor;

		public abstract string GetValue();
		public abstract void SetValue(ExpressionInfo value);

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			ActionLists.Add(new TextActionList(this, component.GetType()));
		}

		/// <summary>
		/// Runs once per type before first use and registers the culture's default textbox size as
		/// this designer type's preferred size; when no culture service is registered, nothing is
		/// registered.
		/// </summary>
		static BaseTextInputFieldDesigner()
		{
			DesignerCultureService cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;

			cultureService?.AddPreferableComponentSize(typeof(BaseTextInputFieldDesigner), new DesignSize(cultureService.TextboxDefaultWidth, cultureService.TextboxDefaultHeight));
		}


		protected override void InitializeStyleDesigner()
		{
			base.InitializeStyleDesigner();

			StyleDesigner.SetTextAlignTypeConverter<TextAlignEnumExpressionInfoConverter>();
		}

		protected override void UpdateRenderingObjects()
		{
			base.UpdateRenderingObjects();

            // Keeps the inline editor's content matching the component after each refresh; reading
            // TextEditor here creates the controller if it does not exist yet.
            TextEditor.Editor.SynchEditorWithComponent();
		}

		public override void InitializeComponentDefaults()
		{
			base.InitializeComponentDefaults();

			// Runs after the base defaults, so all four sides get 2pt regardless of what the base
			// set.
			StyleDesigner.Padding = new PaddingDesigner("2pt", "2pt", "2pt", "2pt");
		}

		///////////// Field Selector

		#region IFieldSelectorDesigner Members

		bool IFieldSelectorDesigner.ShowFieldSelector
		{
			get
			{
				return _showFieldSelector;
			}
			set
			{
				// Returning early on an unchanged value skips a needless repaint of the control's
				// adorner area.
				if (_showFieldSelector == value)
				{
					return;
				}

				_showFieldSelector = value;
				BehaviorService.Invalidate(BehaviorService.ControlRectInAdornerWindow(this));
			}
		}

		public bool FieldSelectorEnabled
		{
			get
			{
				// The selector is enabled only for an unprotected item that has report data or
				// sits outside the body section; the designer's data field visibility setting then
				// decides.
				if ((HasReportData || !ParentSectionIsBody) && !DesignerUtilities.IsItemProtected(this))
				{
					return DesignerUtilities.GetDesignerDataFieldVisible(ControlGlyph, GetReportDefinition());
				}

				return false;
			}
		}

		public DataSourceSchemaCache DataSourceSchemaCacheService
		{
			get
			{
				// Looked up once and then cached; while the service is unavailable, each call
				// retries and returns null.
				if (_dataSourceSchemaCacheService == null && GetService(typeof(DataSourceSchemaCache)) is DataSourceSchemaCache serv)
				{
					_dataSourceSchemaCacheService = serv;
				}

				return _dataSourceSchemaCacheService;
			}
		}

		public ClipboardDataService DataObjectService
		{
			get
			{
				if (_dataObjectService == null && GetService(typeof(ClipboardDataService)) is ClipboardDataService serv)
				{
					_dataObjectService = serv;
				}

				return _dataObjectService;
			}
		}

		PageReport IFieldSelectorDesigner.GetReportDefinition()
		{
			return GetReportDefinition();
		}

		/// <summary>
		/// Numeric and date fields pass first; otherwise only the Object, Boolean and String type
		/// codes are accepted.
		/// </summary>
		public bool IsFieldTypeAllowed(ISchemaField field)
		{
			if (DesignerUtilities.IsNumericOrDateField(field))
			{
				return true;
			}

			TypeCode typeCode = Type.GetTypeCode(field.DataType);

			if (typeCode == TypeCode.Object || typeCode == TypeCode.Boolean || typeCode == TypeCode.String)
			{
				return true;
			}

			return false;
		}

		public void OnFieldSelectorSetValue(ISchemaField field, ExpressionInfo value)
		{
			// The field itself is ignored; only its expression reaches the subclass.
			SetValue(value);
		}

		#endregion

		///////////// Text Editor

		public TextEditorController TextEditor
		{
			get
			{
				if (_editor != null)
				{
					return _editor;
				}

				// Created with the base designer's evaluator service and reused for the designer's
				// lifetime.
				_editor = new TextEditorController(this, _evaluatorService);
				return _editor;
			}
		}

		#region IFontStyleDesigner Members

		public bool? FontStyleChanged { get; set; }

		public bool FontStyleResult { get; set; }

		#endregion
	}

}
