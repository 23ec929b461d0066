/*
 * Lets a property grid edit one style property across every report item of a GridRowColumn. Reads
 * fold the items' style designer values into one value, merging IMergeable values and giving null
 * on a mismatch or a missing value. Writes push the value, or a per-item merge of it, into each
 * item's style designer inside one designer transaction. Reset and serialization checks run the
 * i-th descriptor against the i-th report item.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Linq;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using GrapeCity.ActiveReports.PageReportModel;

	internal sealed class MergedShadowProperty : ShadowProperty
	{
		private readonly PropertyDescriptor[] _descriptors;

		/// <summary>
		/// One-entry cache used by GetStyleDesigner: the last component resolved and its style
		/// designer.
		/// </summary>
		private object _lastEvaluatedObject;

		private StyleDesigner _styleDesigner;

		public MergedShadowProperty(PropertyDescriptor descriptor, string displayName, PropertyDescriptor[] descriptors)
			: base(descriptor, displayName)
		{
			_descriptors = descriptors;
		}

		/// <summary>
		/// Attributes are taken from the first per-item descriptor only.
		/// </summary>
		public override AttributeCollection Attributes => _descriptors[0].Attributes;

		public override bool IsReadOnly => _descriptors.All((PropertyDescriptor a) => a.IsReadOnly);

		/// <summary>
		/// Reset is offered only when every descriptor can reset its matching item.
		/// </summary>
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
			// A value of the property's own type is written unchanged; an IMergeable of another
			// type is merged with each item's current value instead; anything else, including
			// null, is ignored.
			bool flag = value != null && Descriptor.PropertyType.IsInstanceOfType(value);
			IMergeable mergeable = value as IMergeable;
			if (!flag && mergeable == null)
			{
				return;
			}
			if (!(component is GridRowColumn gridRowColumn))
			{
				return;
			}
			IDesignerHost host = GetHost(component);
			// Without a host no transaction is created, but the writes still happen; the commit in
			// finally runs even when a write throws.
			DesignerTransaction designerTransaction = host?.CreateTransaction();
			try
			{
				foreach (object reportItem in gridRowColumn.GetReportItems())
				{
					if (GetStyleDesigner(reportItem) is StyleDesigner styleDesigner)
					{
						if (StyleDesigner.GetPropertyDescriptor(styleDesigner, Descriptor.Name) is PropertyDescriptor propertyDescriptor)
						{
							if (!flag)
							{
								object value2 = propertyDescriptor.GetValue(styleDesigner);
								value = mergeable.Merge(value2);
							}
							propertyDescriptor.SetValue(styleDesigner, value);
						}
					}
				}
			}
			finally
			{
				designerTransaction?.Commit();
			}
		}

		public override object GetValue(object component)
		{
			// Only style-designer properties are folded across items; any other property is read
			// straight from the component.
			if (ComponentType != typeof(StyleDesigner))
			{
				return Descriptor.GetValue(component);
			}
			if (!(component is GridRowColumn gridRowColumn))
			{
				return null;
			}
			object result = null;
			List<StyleDesigner> list = (from a in gridRowColumn.GetReportItems().Select(GetStyleDesigner)
				where a != null
				select a).ToList();
			foreach (StyleDesigner item in list)
			{
				IMergeable mergeable = result as IMergeable;
				// Font is read from each item's computed style, and every other property from the
				// item's own style designer.
				object obj = ((Descriptor.Name == "Font") ? GetComputedValue(item) : GetReportItemValue(item));
				// For example, values A, A give A; A then B gives A.Merge(B) when A is IMergeable,
				// otherwise null and the loop stops; a null value from any item also ends the fold
				// with null.
				if ((result == null && obj != null) || (result != null && result.Equals(obj)))
				{
					result = obj;
				}
				else if (mergeable != null && obj != null)
				{
					result = mergeable.Merge(obj);
				}
				else
				{
					result = null;
					break;
				}
			}
			// Unless merging produced a MergedFont, Font is re-read from the first item's own
			// style property instead of the computed value; with no items the result stays null.
			if (!(result is MergedFont) && Descriptor.Name == "Font" && list.Count > 0)
			{
				result = GetReportItemValue(list[0]);
			}
			return result;
		}

		private object GetReportItemValue(IComponent component)
		{
			if (StyleDesigner.GetPropertyDescriptor(component, Descriptor.Name) is PropertyDescriptor propertyDescriptor)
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
			// Maps the i-th descriptor to the i-th report item; past the item count, or for any
			// other component, the component itself is used.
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
			IComponent component2 = component as IComponent;
			if (component2 == null || component2.Site == null)
			{
				return null;
			}
			return component2.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
		}

		private StyleDesigner GetStyleDesigner(object component)
		{
			// The cache check compares references, and the cache changes only after a successful
			// lookup, so failed lookups are retried on every call.
			if (_lastEvaluatedObject == component)
			{
				return _styleDesigner;
			}
			IComponent component2 = component as IComponent;
			if (component2 == null || component2.Site == null)
			{
				return null;
			}
			IDesignerHost host = GetHost(component);
			if (!(((host != null) ? host.GetDesigner(component2) as ReportComponentDesigner : null) is ReportComponentDesigner reportComponentDesigner))
			{
				return null;
			}
			_lastEvaluatedObject = component2;
			_styleDesigner = reportComponentDesigner.StyleDesigner;
			return _styleDesigner;
		}
	}
}
