/*
 * Base designer for text input fields, giving them a preferred default size, a text action list, a
 * text-align converter, 2pt default padding, an in-place text editor and field-selector support.
 * The static constructor registers the size once for the type, while Initialize and
 * InitializeStyleDesigner extend the base setup after it has run. The field-selector members
 * decide when a data field may be picked and which field types are accepted, then store the picked
 * field's expression through SetValue. The text editor controller and two services are looked up
 * or created on first use and cached in fields.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	/// <summary>
	/// Base for designers of text input fields.
	/// </summary>
	internal abstract partial class BaseTextInputFieldDesigner : BaseInputFieldDesigner, IFieldSelectorDesigner, ITextEditorDesigner, IFontStyleDesigner
	{
		#region Initialization

		static BaseTextInputFieldDesigner()
		{
			// When no DesignerCultureService is registered, the null-conditional call below skips
			// registration and the base preferred size stays in effect.
			var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			cultureService?.AddPreferableComponentSize(
				typeof(BaseTextInputFieldDesigner),
				new DesignSize((float)cultureService.TextboxDefaultWidth, (float)cultureService.TextboxDefaultHeight));
		}

		/// <summary>
		/// <see cref="U:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Initialize(System.ComponentModel.IComponent)" />
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// The concrete component type is passed so the action list can match properties
			// declared on it, in addition to CustomReportItem properties.
			ActionLists.Add(new TextActionList(this, component.GetType()));
		}

		/// <summary>
		/// <see cref="M:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.InitializeStyleDesigner" />
		/// </summary>
		protected override void InitializeStyleDesigner()
		{
			base.InitializeStyleDesigner();
			// Runs after the base setup so this converter replaces whichever text-align converter
			// the base installed.
			StyleDesigner.SetTextAlignTypeConverter<TextAlignEnumExpressionInfoConverter>();
		}
		#endregion

		/// <summary>
		/// <see cref="M:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.UpdateRenderingObjects" />
		/// </summary>
		protected override void UpdateRenderingObjects()
		{
			base.UpdateRenderingObjects();
			// After the base refreshes the rendering objects, the in-place editor is
			// resynchronized so it shows the component's current values.
			TextEditor.Editor.SynchEditorWithComponent();
		}

		/// <summary>
		/// See <see cref="M:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.InitializeComponentDefaults" />
		/// </summary>
		public override void InitializeComponentDefaults()
		{
			base.InitializeComponentDefaults();
			// Applied after the base defaults, so new text fields start with 2pt padding on every
			// side regardless of what the base set.
			StyleDesigner.Padding = new PaddingDesigner("2pt", "2pt", "2pt", "2pt");
		}

		#region IFieldSelectorDesigner
		/// <summary>
		/// See <see cref="P:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IFieldSelectorDesigner.ShowFieldSelector" />
		/// </summary>
		bool IFieldSelectorDesigner.ShowFieldSelector
		{
			get
			{
				return _showFieldSelector;
			}
			set
			{
				// An unchanged value returns early and so avoids a needless repaint.
				if (_showFieldSelector == value)
				{
					return;
				}
				_showFieldSelector = value;
				// Only the control's rectangle in the adorner window is invalidated, which is
				// enough to show or hide the selector on this item.
				BehaviorService.Invalidate(BehaviorService.ControlRectInAdornerWindow(this));
			}
		}

		/// <summary>
		/// See <see cref="P:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IFieldSelectorDesigner.FieldSelectorEnabled" />
		/// </summary>
		public bool FieldSelectorEnabled
		{
			get
			{
				// The selector is disabled for a body-section item when the report has no data,
				// and for protected items; otherwise the helper decides from the glyph and the
				// report definition.
				if ((!HasReportData && ParentSectionIsBody)
					|| DesignerHelper.IsItemProtected(this))
				{
					return false;
				}
				return DesignerHelper.GetDesignerDataFieldVisible(ControlGlyph, GetReportDefinition());
			}
		}

		/// <summary>
		/// See <see cref="P:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IFieldSelectorDesigner.DataSourceSchemaCacheService" />
		/// </summary>
		public SchemaCacheService DataSourceSchemaCacheService
		{
			get
			{
				// If the service is not available the field stays null, and GetService is tried
				// again on the next access.
				if (_dataSourceSchemaCacheService == null)
				{
					_dataSourceSchemaCacheService = GetService(typeof(SchemaCacheService)) as SchemaCacheService;
				}
				return _dataSourceSchemaCacheService;
			}
		}

		/// <summary>
		/// See <see cref="P:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IFieldSelectorDesigner.DataObjectService" />
		/// </summary>
		public DataObjectHost DataObjectService
		{
			get
			{
				if (_dataObjectService == null)
				{
					_dataObjectService = GetService(typeof(DataObjectHost)) as DataObjectHost;
				}
				return _dataObjectService;
			}
		}

		/// <summary>
		/// Explicit interface member that forwards to the inherited GetReportDefinition.
		/// </summary>
		PageReport IFieldSelectorDesigner.GetReportDefinition()
		{
			return GetReportDefinition();
		}

		/// <summary>
		/// See <see cref="M:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField.BaseTextInputFieldDesigner.IsFieldTypeAllowed(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField)" />
		/// </summary>
		public bool IsFieldTypeAllowed(ISchemaField schemaField)
		{
			// Numeric and date fields are accepted first; otherwise only Object, Boolean and
			// String type codes pass, so a Guid field (TypeCode.Object) is allowed, while a type
			// code outside these three is rejected.
			if (DesignerHelper.IsNumericOrDateField(schemaField))
			{
				return true;
			}

			var typeCode = Type.GetTypeCode(schemaField.DataType);
			if (typeCode == TypeCode.Object
				|| typeCode == TypeCode.Boolean
				|| typeCode == TypeCode.String)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// See <see cref="M:GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField.BaseTextInputFieldDesigner.OnFieldSelectorSetValue(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField,GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)" />
		/// </summary>
		public void OnFieldSelectorSetValue(ISchemaField schemaField, ExpressionInfo fieldExpression)
		{
			// Only the expression is stored; the schema field argument is not used.
			SetValue(fieldExpression);
		}
		#endregion
		#region ITextEditorDesigner

		/// <summary>
		/// <see cref="M:GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ITextEditorDesigner.TextEditor" />
		/// </summary>
		public TextEditorController TextEditor
		{
			get
			{
				// The controller is created once and reused, so the text behavior and the action
				// list, which reach it through ITextEditorDesigner, share one editor.
				if (_editor != null)
				{
					return _editor;
				}
				_editor = new TextEditorController(this, _evaluatorService);
				return _editor;
			}
		}
		#endregion

		/// <summary>
		/// Protected, so instances come only from derived designers.
		/// </summary>
		protected BaseTextInputFieldDesigner()
		{
		}
	}
}
