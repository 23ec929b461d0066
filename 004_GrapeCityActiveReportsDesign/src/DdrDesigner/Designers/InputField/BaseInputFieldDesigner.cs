/*
 * Provides the design-time designer for input-field custom report items, storing InputType,
 * TabIndex, Readonly, Required and FieldName as string custom properties on the underlying
 * CustomReportItem. Initialize must run first, because it caches the evaluator service that Style,
 * and through it BackgroundColor and IsTransparent, depend on. Setting InputType does not edit the
 * item in place. It builds a new CustomReportItem from the current property values, style and
 * size, and registers it with the designer host. It then swaps the new item into the parent
 * composite designer and disposes this designer.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	#region InputField
	[ToolboxBitmap(typeof(Resources.Toolbox.ToolboxResources), "input_field.bmp")]
	internal abstract partial class BaseInputFieldDesigner : ReportItemDesigner
	{
		#region Public properties

		/// <summary>
		/// Wraps the item's style with the evaluator service cached in Initialize, building a new
		/// wrapper on every access.
		/// </summary>
		public IStyle Style => new DesignStyle(ReportItem.Style, _evaluatorService);

		#endregion

		#region Private properties

		private IDesignerHost Host
		{
			get
			{
				// The host is looked up once and cached in _host, so later reads reuse it.
				if (_host != null)
				{
					return _host;
				}

				_host = GetDesignerHost();

				return _host;
			}
		}

		public override Glyph ControlGlyph => _controlGlyph;
		/// <summary>
		/// Yields null when the base component is not a CustomReportItem.
		/// </summary>
		private CustomReportItem Component => base.Component as CustomReportItem;
		internal new CustomReportItem ReportItem => base.ReportItem as CustomReportItem;

		#endregion
		#region Methods

		/// <summary>
		/// Initializes the designer.
		/// </summary>
		public override void Initialize(IComponent compon)
		{
			base.Initialize(compon);

			// The "as" cast leaves _evaluatorService null when the site returns no
			// IExpressionEvaluatorService.
			_evaluatorService = ReportItem.Site.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
			AccessibleName = compon.Site.Name;

			// ShadowProperties
			ShadowProperties.Remove("Tooltip");
			// Builds the expression x => x.ToolTip from the ToolTip getter on ReportItem, found by
			// reflection. The removed Tooltip shadow property is re-added with input-field
			// description and display-name attributes.
			var parameter = Expression.Parameter(typeof(CustomReportItem), "x");
			AddProperty(ReportItem, Expression.Lambda<Func<CustomReportItem, ExpressionInfo>>(Expression.Property(parameter, typeof(ReportItem).GetMethod("get_ToolTip", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, new Type[] { }, null)), parameter), new Attribute[]
			{
				new DescriptionAttribute(Resources.CommonResources.PropertyInputFieldToolTipDescription),
				new DisplayNameAttribute(Resources.CommonResources.PropertyToolTip)
			});
		}
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Invalidating the behavior service repaints glyphs and adorners for every component
			// change.
			BehaviorService.Invalidate();
			base.OnComponentChanged(sender, e);

			// Only changes made through the style designer drop the cached rendering objects, so
			// the item is redrawn with the new style.
			if (e.Member is PropertyDescriptor descriptor && descriptor.ComponentType == typeof(StyleDesigner))
			{
				DeleteRenderingObjects();
			}
		}

		private void ChangeDesigner(InputType type)
		{
			if (Parent is IReportItemCompositeDesigner parent)
			{
				// A movable glyph takes the delete-and-re-add path at the saved location.
				// Otherwise the new item replaces the old one in place and becomes the selection.
				if (ControlGlyph != null && ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
				{
					// The location is read before Delete, while the old item is still in the
					// parent.
					var position = ComponentLocation;
					parent.Delete(ReportItem);

					DesignerHelper.DestroyRecursively(Host, ReportItem, DesignerHelper.GetFplDesigner(this), true);

					var newDesigner = CreateNewDesigner(type);

					// The old item still holds its name after being destroyed, so the name and
					// data element name are copied across from it.
					newDesigner.ReportItem.Name = ReportItem.Name;
					newDesigner.ReportItem.Site.Name = ReportItem.Name;
					newDesigner.ReportItem.DataElementName = ReportItem.DataElementName;

					parent.Add(newDesigner.ReportItem, position);
				}
				else
				{
					var newDesigner = CreateNewDesigner(type);

					parent.ReplaceItem(ReportItem, newDesigner.ReportItem);

					newDesigner.ReportItem.Name = ReportItem.Name;
					newDesigner.ReportItem.Site.Name = ReportItem.Name;
					newDesigner.ReportItem.DataElementName = ReportItem.DataElementName;

					SelectionService.SetSelectedComponents(new IComponent[] { newDesigner.Component }, SelectionTypes.Replace);
				}

				// This designer's item has been replaced, so the designer disposes itself.
				Dispose(true);
			}
		}

		private ReportItemDesigner CreateNewDesigner(InputType type)
		{
			var host = Host;
			if (host == null)
			{
				return null;
			}

			// TabIndex is reset to "0" rather than copied. FieldName is added only when non-empty.
			var ci = new CustomReportItem { Type = "InputField" };
			ci.CustomProperties.Add(new CustomPropertyDefinition("InputType", type.ToString()));
			ci.CustomProperties.Add(new CustomPropertyDefinition("TabIndex", "0"));
			ci.CustomProperties.Add(new CustomPropertyDefinition("Readonly", Readonly.ToString()));
			ci.CustomProperties.Add(new CustomPropertyDefinition("Required", Required.ToString()));
			if (!string.IsNullOrEmpty(FieldName))
			{
				ci.CustomProperties.Add(new CustomPropertyDefinition("FieldName", FieldName));
			}

			// The new item takes the current item's style, width and height.
			ci.Style = ReportItem.Style;
			ci.Width = ReportItem.Width;
			ci.Height = ReportItem.Height;

			((DesignServiceProvider)Host).Add(ci);
			var newDesigner = Host.GetDesigner(ci) as ReportItemDesigner;
			newDesigner?.InitializeComponentDefaults();

			// Refreshing the type descriptor makes property grids rebuild their property lists for
			// the new item.
			TypeDescriptor.Refresh(ci);

			return newDesigner;
		}

		protected override void InitializeStyleDesigner()
		{
			// Border styles are limited to the PDF border drawing enum.
			StyleDesigner.SetBorderEnum(typeof(BorderDrawingStylePDF));
			StyleDesigner.SetBordersNotExpandableTypeConverters();
		}
		#endregion

		#region Public properties

		[ShadowProperty("PropertyInputType", "PropertyInputTypeDescription")]
		[DefaultValue(InputType.TextBox)]
		[Category("Design")]
		public InputType InputType
		{
			get
			{
				// Returns TextBox when the custom property is absent.
				return ReportItem.GetCustomPropertyAsEnum("InputType", InputType.TextBox);
			}
			set
			{
				// The custom property is written first, then the designer is swapped. Any
				// exception from either step rolls back the ComponentUpdate transaction.
				using (var tran = new ComponentUpdate(Component))
				{
					try
					{
						ReportItem.SetCustomProperty("InputType", value.ToString());
						ChangeDesigner(value);
					}
					catch (Exception)
					{
						tran.Rollback();
					}
				}
			}
		}

		[ShadowProperty("PropertyTabIndex", "PropertyTabIndexDescription")]
		[DefaultValue(0)]
		[LocalizedCategory("ExportedPdf")]
		public int TabIndex
		{
			get
			{
				return ReportItem.GetCustomPropertyAsInteger("TabIndex", 0);
			}
			set
			{
				ReportItem.SetCustomProperty("TabIndex", value.ToString());
			}
		}

		[ShadowProperty("PropertyInputReadonly", "PropertyInputReadonlyDescription")]
		[DefaultValue(false)]
		[LocalizedCategory("ExportedPdf")]
		public bool Readonly
		{
			get
			{
				return ReportItem.GetCustomPropertyAsBoolean("Readonly", false);
			}
			set
			{
				ReportItem.SetCustomProperty("Readonly", value.ToString());
			}
		}

		[ShadowProperty("PropertyInputRequired", "PropertyInputRequiredDescription")]
		[DefaultValue(false)]
		[LocalizedCategory("ExportedPdf")]
		public bool Required
		{
			get
			{
				return ReportItem.GetCustomPropertyAsBoolean("Required", false);
			}
			set
			{
				ReportItem.SetCustomProperty("Required", value.ToString());
			}
		}

		[ShadowProperty("PropertyInputFieldName", "PropertyInputFieldNameDescription")]
		[DefaultValue(false)]
		[LocalizedCategory("ExportedPdf")]
		public string FieldName
		{
			get
			{
				return ReportItem.GetCustomPropertyAsString("FieldName");
			}
			set
			{
				// The trimmed value is checked against existing names, ignoring case, but the
				// untrimmed value is stored. For example, if "Name" already exists, setting " name
				// " throws.
				if (ExistsFieldName(Host as DesignServiceProvider, value.Trim()))
				{
					throw new ArgumentException(string.Format(Resources.CommonResources.ErrorDuplicateFieldName, value.Trim()));
				}
				ReportItem.SetCustomProperty("FieldName", value);
			}
		}

		private static bool ExistsFieldName(DesignServiceProvider cont, string newFieldName)
		{
			// Scans every component in the host container whose Type is "InputField", skipping
			// those with an empty or missing FieldName.
			return cont.Container.Components.OfType<CustomReportItem>().Where(c => c.Type == "InputField").ToList().Any(d =>
			{
				var curName = d.GetCustomPropertyAsString("FieldName");
				return!string.IsNullOrEmpty(curName) && string.Equals(curName, newFieldName, StringComparison.CurrentCultureIgnoreCase);
			});
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			// The glyph is removed inside try, so base.Dispose runs even if removal throws.
			try
			{
				if (disposing)
				{
					// Removes the glyphs.
					if (_controlGlyph != null)
					{
						BehaviorService.RemoveGlyph(_controlGlyph);
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#region Render

		/// <summary>
		/// The item counts as transparent when its style's background color is transparent.
		/// </summary>
		internal override bool IsTransparent => BackgroundColor.IsTransparent();
		internal override Color BackgroundColor => Style.BackgroundColor.ToColor();
		#endregion
	}
	#endregion
}
