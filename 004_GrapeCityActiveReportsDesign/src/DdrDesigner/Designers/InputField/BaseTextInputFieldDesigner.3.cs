/*
 * Adds the text-specific part of an input-field designer. A static constructor registers a default
 * size for this designer type with the culture service. Initialization attaches a text action list
 * and sets 2pt padding, and every rendering refresh resyncs the inline text editor with the
 * component. The field-selector members decide whether a data field may be dropped onto the item
 * and pass the chosen expression to SetValue. Service references and the text editor controller
 * are created on first access and cached in fields, so later reads reuse them.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	internal abstract partial class BaseTextInputFieldDesigner : BaseInputFieldDesigner, IFieldSelectorDesigner, ITextEditorDesigner, IFontStyleDesigner
	{
		/// <summary>
		/// Runs once, before the type is first used. If the global culture service is not
		/// registered, the method exits and no preferred size is recorded.
		/// </summary>
		static BaseTextInputFieldDesigner()
		{
			var service = GlobalServices.Instance.GetService(typeof (DesignerCultureService)) as DesignerCultureService;
			if (service == null)
				return;
			// The abstract base type is the key, so the size is registered once under it rather
			// than under each derived designer type.
			Type key = typeof (BaseTextInputFieldDesigner);
			var preferableComponentSize = new DesignSize(service.TextboxDefaultWidth, service.TextboxDefaultHeight);
			service.AddPreferableComponentSize(key, preferableComponentSize);
		}

		#region Initialization methods
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// The component's runtime type is passed along so TextActionList can match shadow
			// properties declared for that concrete type.
			this.ActionLists.Add(new TextActionList(this, component.GetType()));
		}

		protected override void InitializeStyleDesigner()
		{
			base.InitializeStyleDesigner();
			this.StyleDesigner.SetTextAlignTypeConverter<TextAlignEnumExpressionInfoConverter>();
		}

		protected override void UpdateRenderingObjects()
		{
			base.UpdateRenderingObjects();
			// The inline editor is resynchronized after the base rebuilds its rendering objects,
			// so its contents follow the component.
			this.TextEditor.Editor.SynchEditorWithComponent();
		}

		public override void InitializeComponentDefaults()
		{
			base.InitializeComponentDefaults();
			// Each side gets the expression "2pt". Because this runs after the base defaults, it
			// replaces any padding the base assigned.
			this.StyleDesigner.Padding = new PaddingDesigner((ExpressionInfo) "2pt", (ExpressionInfo) "2pt", (ExpressionInfo) "2pt", (ExpressionInfo) "2pt");
		}
		#endregion

		#region IFieldSelectorDesigner members
		bool IFieldSelectorDesigner.ShowFieldSelector
		{
			get
			{
				return _showFieldSelector;
			}
			set
			{
				// An unchanged value returns early and avoids a repaint. A change invalidates only
				// this control's rectangle in the adorner window.
				if (_showFieldSelector == value)
					return;
				_showFieldSelector = value;
				BehaviorService.Invalidate(BehaviorService.ControlRectInAdornerWindow(this));
			}
		}

		public bool FieldSelectorEnabled
		{
			get
			{
				// The selector is disabled in two cases: the item sits in the body and the report
				// has no data, or the item is protected. Otherwise the designer utility decides
				// visibility from this glyph and the report definition.
				if ((!HasReportData && ParentSectionIsBody) || DesignerUtilities.IsItemProtected(this))
				{
					return false;
				}
				return DesignerUtilities.GetDesignerDataFieldVisible(this.ControlGlyph, GetReportDefinition());
			}
		}

		public SchemaCacheService DataSourceSchemaCacheService
		{
			get
			{
				// The service is cached after the first successful lookup. If it is not found, the
				// field stays null and the lookup repeats on the next read.
				if (this._dataSourceSchemaCacheService == null)
					this._dataSourceSchemaCacheService = GetService(typeof(SchemaCacheService)) as SchemaCacheService;
				return this._dataSourceSchemaCacheService;
			}
		}

		public DataObjectRegistry DataObjectService
		{
			get
			{
				if (this._dataObjectService == null)
					this._dataObjectService = GetService(typeof(DataObjectRegistry)) as DataObjectRegistry;
				return this._dataObjectService;
			}
		}

		PageReport IFieldSelectorDesigner.GetReportDefinition()
		{
			return GetReportDefinition();
		}

		public bool IsFieldTypeAllowed(DataField field)
		{
			// Numeric and date fields are accepted first. Otherwise only the type codes Object,
			// Boolean and String pass. For example, a Guid field yields TypeCode.Object and is
			// accepted.
			if (DesignerUtilities.IsNumericOrDateField(field))
			{
				return true;
			}
			TypeCode typeCode = Type.GetTypeCode(field.DataType);
			return typeCode == TypeCode.Object || typeCode == TypeCode.Boolean || typeCode == TypeCode.String;
		}

		public void OnFieldSelectorSetValue(DataField field, ExpressionInfo value)
		{
			// The field argument is not used; only the expression is forwarded to SetValue.
			SetValue(value);
		}

		#endregion

		#region ITextEditorDesigner

		public TextEditorController TextEditor
		{
			get
			{
				// The controller is built once with the evaluator service and the same instance is
				// returned afterwards.
				if (_editor != null)
					return _editor;
				_editor = new TextEditorController(this, _evaluatorService);
				return _editor;
			}
		}

		#endregion
	}
}
