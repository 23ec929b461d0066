/*
 * Exposes one property of a grid row or column that spans all the report items inside it. Reads
 * take each item's style designer value and combine them: equal values are kept, mergeable values
 * are merged, and any other mismatch yields null. Writes run in a designer transaction and set the
 * value on each item's style designer. If the incoming value is a merge wrapper rather than the
 * property type, it is merged with each item's current value first. Reset, can-reset and serialize
 * checks pair each wrapped descriptor with the report item at the same index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class MergedShadowProperty : ShadowProperty
	{
		private readonly PropertyDescriptor[] _descriptors;

		/// <summary>
		/// Remembers the last item that GetStyleDesigner resolved, together with its style
		/// designer, so that asking again for the same item skips the host lookup. It is set only
		/// on a successful lookup.
		/// </summary>
		private object _lastEvaluatedObject;

		private StyleDesigner _styleDesigner;

		public MergedShadowProperty(PropertyDescriptor descriptor, string displayName, PropertyDescriptor[] descriptors)
			: base(descriptor, displayName, useTransaction: false)
		{
			_descriptors = descriptors;
		}

		public override AttributeCollection Attributes => _descriptors[0].Attributes;

		/// <summary>
		/// The property is read-only only when every wrapped descriptor is read-only.
		/// </summary>
		public override bool IsReadOnly => _descriptors.All((PropertyDescriptor descriptor) => descriptor.IsReadOnly);

		public override bool CanResetValue(object component)
		{
			for (int i = 0; i < _descriptors.Length; i++)
			{
				if (!_descriptors[i].CanResetValue(GetPropertyComponent(component, i)))
				{
					return false;
				}
			}
			return true;
		}

		public override bool ShouldSerializeValue(object component)
		{
			for (int i = 0; i < _descriptors.Length; i++)
			{
				if (!_descriptors[i].ShouldSerializeValue(GetPropertyComponent(component, i)))
				{
					return false;
				}
			}
			return true;
		}

		public override void ResetValue(object component)
		{
			for (int i = 0; i < _descriptors.Length; i++)
			{
				_descriptors[i].ResetValue(GetPropertyComponent(component, i));
			}
		}

		public override void SetValue(object component, object value)
		{
			// flag means the value already has the property's type. Otherwise the value must be
			// IMergeable, and any other value, including null, is ignored.
			bool flag = value != null && Descriptor.PropertyType.IsInstanceOfType(value);
			IMergeable mergeable = value as IMergeable;
			if (!flag && mergeable == null)
			{
				return;
			}
			GridRowColumn gridRowColumn = component as GridRowColumn;
			if (gridRowColumn == null)
			{
				return;
			}
			IDesignerHost host = GetHost(component);
			DesignerTransaction designerTransaction = host?.CreateTransaction();
			try
			{
				foreach (object item in gridRowColumn.GetReportItems())
				{
					StyleDesigner styleDesigner = GetStyleDesigner(item);
					if (styleDesigner == null)
					{
						continue;
					}
					PropertyDescriptor propertyDescriptor = StyleDesigner.GetPropertyDescriptor(styleDesigner, Descriptor.Name);
					if (propertyDescriptor != null)
					{
						if (!flag)
						{
							object obj = propertyDescriptor.GetValue(styleDesigner);
							// Each item's own current value is merged with the incoming value, so
							// every item receives its own merged result.
							value = mergeable.Merge(obj);
						}
						propertyDescriptor.SetValue(styleDesigner, value);
					}
				}
			}
			finally
			{
				// Commit runs in finally, so items set before an exception stay committed.
				designerTransaction?.Commit();
			}
		}

		public override object GetValue(object component)
		{
			if (ComponentType != typeof(StyleDesigner))
			{
				return Descriptor.GetValue(component);
			}
			if (!(component is GridRowColumn gridRowColumn))
			{
				return null;
			}
			object result = null;
			IList<StyleDesigner> list = (from designer in gridRowColumn.GetReportItems().Select(GetStyleDesigner)
				where designer != null
				select designer).ToList();
			foreach (StyleDesigner item in list)
			{
				IMergeable mergeable = result as IMergeable;
				// For Font, the value comes from the style designer's ComputedStyle. Other
				// properties read the designer's own property.
				object obj = ((!(Descriptor.Name == "Font")) ? GetReportItemValue(item) : GetComputedValue(item));
				// Example: with values A, A, B where A is not mergeable, result stays A, then
				// becomes null at B and the loop stops. If A were mergeable, B would be merged in
				// instead.
				if ((result == null && obj != null) || (result != null && result.Equals(obj)))
				{
					result = obj;
					continue;
				}
				if (mergeable != null && obj != null)
				{
					result = mergeable.Merge(obj);
					continue;
				}
				result = null;
				break;
			}
			// If the Font did not end as a MergedFont, the result falls back to the first item's
			// own Font property instead of its computed one. This happens when all computed values
			// were equal or the walk gave up.
			if (!(result is MergedFont) && Descriptor.Name == "Font" && list.Count > 0)
			{
				result = GetReportItemValue(list[0]);
			}
			return result;
		}

		private object GetReportItemValue(IComponent component)
		{
			PropertyDescriptor propertyDescriptor = StyleDesigner.GetPropertyDescriptor(component, Descriptor.Name);
			if (propertyDescriptor != null)
			{
				return propertyDescriptor.GetValue(component);
			}
			return null;
		}

		private object GetComputedValue(StyleDesigner styleDesigner)
		{
			PropertyDescriptor propertyDescriptor = ((styleDesigner.ComputedStyle != null) ? TypeDescriptor.GetProperties(typeof(ComputedStyle))[Descriptor.Name] : null);
			if (propertyDescriptor != null)
			{
				return propertyDescriptor.GetValue(styleDesigner.ComputedStyle);
			}
			return null;
		}

		private static object GetPropertyComponent(object component, int index)
		{
			if (component is GridRowColumn)
			{
				ReportItemCollection reportItems = (component as GridRowColumn).GetReportItems();
				if (index < reportItems.Count)
				{
					return reportItems[index];
				}
			}
			return component;
		}

		private static IDesignerHost GetHost(object component)
		{
			if (!(component is IComponent sitedComponent) || sitedComponent.Site == null)
			{
				return null;
			}
			return sitedComponent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
		}

		private StyleDesigner GetStyleDesigner(object item)
		{
			// This is a reference comparison against the cached item.
			if (_lastEvaluatedObject == item)
			{
				return _styleDesigner;
			}
			IComponent component = item as IComponent;
			if (component == null || component.Site == null)
			{
				return null;
			}
			if (GetHost(item)?.GetDesigner(component) is ReportComponentDesigner reportComponentDesigner)
			{
				_lastEvaluatedObject = component;
				_styleDesigner = reportComponentDesigner.StyleDesigner;
				return _styleDesigner;
			}
			return null;
		}
	}
}
