/*
 * Presents a designer's typed component to the property grid, hiding properties that do not apply
 * to the current layout mode. Both GetProperties overloads take the base descriptors and filter
 * them through FilterFplCpl, asking the mode delegate afresh on each call. The protected
 * ComponentProperty helpers register members of Component, picked by lambda expressions, as grid
 * properties. The two-type-parameter overload instead puts the member's value inside a nested
 * designer and exposes that designer as a shadow property named after the member.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.Win.Internal;

	internal abstract partial class ItemDesignerBase<TItem> : ItemDesignerBase, IItemDesigner<TItem>
	{
		private Func<bool> _isFpl;

		protected ItemDesignerBase(TItem component)
		{
			Component = component;
			// The lambda reads Component at call time, so later changes to where the component
			// sits are picked up.
			_isFpl = () => ReportDesignHelpers.IsInFpl(Component as IComponent);
		}

		protected ItemDesignerBase(TItem component, Func<bool> isFpl)
		{
			Component = component;
			_isFpl = isFpl;
		}

		protected bool IsFpl => _isFpl();

		public override PropertyDescriptorCollection GetProperties()
		{
			return FilterFplCpl(base.GetProperties(), IsFpl);
		}

		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			return FilterFplCpl(base.GetProperties(attributes), IsFpl);
		}

		private static PropertyDescriptorCollection FilterFplCpl(PropertyDescriptorCollection pdcsEnumerable, bool isFpl)
		{
			var pdcs = pdcsEnumerable.OfType<PropertyDescriptor>();
			// In FPL mode descriptors marked CplOnlyAttribute are dropped, otherwise those marked
			// FplOnlyAttribute; descriptors with neither attribute are kept in both modes.
			var result = isFpl ?
				pdcs.Where(pd => !pd.Attributes.OfType<CplOnlyAttribute>().Any())
				: pdcs.Where(pd => !pd.Attributes.OfType<FplOnlyAttribute>().Any());
			return new PropertyDescriptorCollection(result.ToArray());
		}
	}

	internal abstract partial class ItemDesignerBase<TItem> : ItemDesignerBase
	{
		[Browsable(false)]
		public TItem Component { get; protected set; }

		protected PropertyDescriptor ComponentProperty(Expression<Func<TItem, object>> valueExpression, string nameID,
			params Attribute[] attributes)
		{
			return AddProperty(Component, valueExpression, nameID, attributes);
		}

		protected PropertyDescriptor ComponentProperty(Expression<Func<TItem, object>> valueExpression,
			params Attribute[] attributes)
		{
			return AddProperty(Component, valueExpression, attributes);
		}

		protected void ComponentProperties(params Expression<Func<TItem, object>>[] valueExpressions)
		{
			AddPropertiesInternal(Component, null, valueExpressions);
		}

		protected void ComponentProperties(CategoryAttribute category, params Expression<Func<TItem, object>>[] valueExpressions)
		{
			AddPropertiesInternal(Component, category, valueExpressions);
		}

		protected PropertyDescriptor ComponentProperty<TDesigner, TProp>(Expression<Func<TItem, object>> valueExpression,
			params Attribute[] attributes)
			where TDesigner : ItemDesignerBase<TProp>
		{
			var memberInfo = GetMemberInfo(valueExpression);
			var name = memberInfo.Member.Name;
			// Runs the expression against the current Component, so the nested designer wraps the
			// member's present value; Activator needs TDesigner to have a constructor taking that
			// value.
			var ownerValue = valueExpression.Compile().Invoke(Component);
			var designer = (TDesigner)Activator.CreateInstance(typeof(TDesigner), ownerValue);
			var ownerObject = new PropertyOwner<TProp>(designer);

			// Without a caller-supplied display name, the member name is put first, so two given
			// attributes become three with DisplayNameAttribute at index 0.
			if (!attributes.OfType<DisplayNameAttribute>().Any())
			{
				var newArr = new Attribute[attributes.Length + 1];
				attributes.CopyTo(newArr, 1);
				attributes = newArr;
				attributes[0] = new DisplayNameAttribute(name);
			}
			// The shadow property reads PropertyOwner.Value, which is the nested designer.
			var property = CreateShadowProperty(ownerObject, null, "Value", attributes);
			_shadowProperties[name] = property;
			_shadowPropertyOwners[property] = ownerObject;
			// The site hands out the designer, and the property is then renamed from "Value" to
			// the member name so the grid shows it under that name.
			SetSite(property, () => designer, null);
			((ObservableShadowProperty)property).OverrideName(name);
			return property;
		}

		private class PropertyOwner<TProperty>
		{
			public PropertyOwner(ItemDesignerBase<TProperty> designer)
			{
				Value = designer;
			}

			public ItemDesignerBase<TProperty> Value { get; }
		}

		internal virtual string GetDisplayName()
		{
			return string.Empty;
		}

	}
}
