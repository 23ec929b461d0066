/*
 * A base designer for section report components adds a smart panel verb and helpers that swap the
 * editor or type converter of a named property. Derived designers pass a property dictionary and a
 * name, and the matching descriptor is replaced by a CustomPropertyDescriptor. That descriptor
 * overrides only the editor and converter, and it forwards reading, writing, resetting and
 * serialization to the original. The verb opens the DesignerActionUIService panel for the
 * component, and the IWizardProvider wizard comes from CreateWizardCore, which returns null unless
 * overridden.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    using DesignerActionUI = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public abstract class SectionReportComponentDesigner : ComponentDesigner, DesignerActionUI.IWizardProvider
	{
		private DesignerVerbCollection _verbs;

		/// <summary>
		/// When the dictionary holds no descriptor under propertyName, nothing is replaced. Passing
		/// null as the converter keeps the property's existing converter.
		/// </summary>
		internal void SetUiEditor(IDictionary properties, string propertyName, UITypeEditor editor)
		{
			var pd = (PropertyDescriptor)properties[propertyName];
			if (pd == null) return;
			properties[propertyName] = new CustomPropertyDescriptor(pd, editor, null);
		}

		/// <summary>
		/// A null editor keeps the original editor, so only the converter changes.
		/// </summary>
		internal void SetTypeConverter(IDictionary properties, string propertyName, TypeConverter converter)
		{
			var pd = (PropertyDescriptor)properties[propertyName];
			if (pd == null) return;
			properties[propertyName] = new CustomPropertyDescriptor(pd, null, converter);
		}

		internal void SetUiEditorAndTypeConverter(IDictionary properties, string propertyName, UITypeEditor editor, TypeConverter converter)
		{
			var pd = (PropertyDescriptor)properties[propertyName];
			if (pd == null) return;
			properties[propertyName] = new CustomPropertyDescriptor(pd, editor, converter);
		}

		internal virtual DesignerActionUI.IWizardNavigator CreateWizardCore() => null;

		/// <summary>
		/// Gets the collection of control designer verbs.
		/// </summary>
		public override DesignerVerbCollection Verbs
		{
			get
			{
				// The collection is built once per designer and cached, so the component type is
				// checked only on first access.
				if (_verbs == null)
				{
					_verbs = new DesignerVerbCollection();
					// OleObject and Parameter components get an empty verb collection and so no
					// smart panel link.
					if(!(Component is OleObject || Component is Parameter))
					{
						var smartPanelVerb = new DesignerVerb(CommonResources.OpenSmartPanelLinkText, (s, e)=>OpenSmartPanel(), ARMenuCommands.SmartDialogProperties);
						_verbs.Add(smartPanelVerb);
					}
				}
				return _verbs;
			}
		}


		/// <summary>
		/// Opens smart panel for current component
		/// <seealso cref="GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService"/>
		/// </summary>

		protected virtual void OpenSmartPanel()
		{
			// When the service is not available, the ?. call skips showing the panel.
			var panelService = GetService(typeof(DdrDesigner.Services.UI.DesignerActionUIService)) as DdrDesigner.Services.UI.DesignerActionUIService;
			panelService?.ShowUI(Component);
		}

		DesignerActionUI.IWizardNavigator DesignerActionUI.IWizardProvider.CreateWizard() => CreateWizardCore();

		#region Constructor

		protected SectionReportComponentDesigner()
		{
		}

		#endregion

		#region CustomPropertyDescriptor

		internal class CustomPropertyDescriptor : PropertyDescriptor
		{
			private readonly PropertyDescriptor _realPD;
			private readonly UITypeEditor _editor;
			private readonly TypeConverter _converter;
			/// <summary>
			/// base(realPD) copies the name and attributes of the wrapped descriptor, so the
			/// property keeps its identity in the property grid.
			/// </summary>
			public CustomPropertyDescriptor(PropertyDescriptor realPD, UITypeEditor editor, TypeConverter converter) : base(realPD)
			{
				_realPD = realPD;
				_editor = editor;
				_converter = converter;
			}

			/// <summary>
			/// A null editor or converter falls back to the base implementation, which resolves it
			/// from the copied attributes and the property type.
			/// </summary>
			public override object GetEditor(Type editorBaseType) => _editor ?? base.GetEditor(editorBaseType);
			public override TypeConverter Converter => _converter ?? base.Converter;
			public override Type ComponentType => _realPD.ComponentType;
			public override bool IsReadOnly => _realPD.IsReadOnly;
			public override Type PropertyType => _realPD.PropertyType;
			public override bool CanResetValue(object component) => _realPD.CanResetValue(component);
			public override object GetValue(object component) => _realPD.GetValue(component);
			public override void ResetValue(object component) => _realPD.ResetValue(component);
			public override void SetValue(object component, object value) => _realPD.SetValue(component, value);
			public override bool ShouldSerializeValue(object component) => _realPD.ShouldSerializeValue(component);
		}

		#endregion
	}
}
