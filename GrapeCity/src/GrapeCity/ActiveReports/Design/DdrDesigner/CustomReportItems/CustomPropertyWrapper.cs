using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.CustomReportItems
{
	/// <summary>
	/// Provides access to a collection of PageReportModel.CustomPropertyDefinition which allows to view and edit it in PropertyGrid.
	/// Its <see langword="internal" /> analog is <see cref="PageReportModel.CustomPropertyDefinitionCollection" />.
	/// </summary>
	public sealed class CustomPropertyCollectionWrapper : CollectionBase
	{
		private readonly CustomPropertyDefinitionCollection _collection;

		/// <summary>
		/// Initializes an instance of the <see cref="CustomPropertyCollectionWrapper"/> class with a collection of custom report item properties to be wrapped.
		/// </summary>
		public CustomPropertyCollectionWrapper(CustomPropertyDefinitionCollection wrappedCollection)
		{
			if (wrappedCollection == null)
			{
				throw new ArgumentNullException(nameof(wrappedCollection));
			}

			_collection = wrappedCollection;
			Synchronize();
		}

		/// <summary>
		/// Gets custom report item property at the index.
		/// </summary>
		public CustomPropertyWrapper this[int index] => (CustomPropertyWrapper)InnerList[index];

		/// <summary>
		/// Rebuilds the wrapper list from the wrapped collection, skipping null entries; the
		/// wrappers hold copies of Name and Value, so edits to a wrapper are not written back.
		/// </summary>
		internal void Synchronize()
		{
			// Clearing InnerList directly bypasses OnClearComplete, so the wrapped collection is
			// left untouched here.
			InnerList.Clear();

			if (_collection == null)
			{
				return;
			}

			foreach (CustomPropertyDefinition rprop in _collection)
			{
				if (rprop == null)
				{
					continue;
				}

				var prop = new CustomPropertyWrapper
				{
					Name = rprop.Name,
					Value = rprop.Value,
				};
				InnerList.Add(prop);
			}
		}

		/// <summary>
		/// A public Clear empties the wrapped collection too, keeping both sides in step.
		/// </summary>
		protected override void OnClearComplete()
		{
			_collection.Clear();
		}

		/// <summary>
		/// Each inserted wrapper adds a new definition at the end of the wrapped collection,
		/// whatever the index; a value that is not a CustomPropertyWrapper throws an
		/// InvalidCastException here.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			var wrapper = (CustomPropertyWrapper)value;
			var prop = new CustomPropertyDefinition(wrapper.Name, wrapper.Value);
			_collection.Add(prop);
		}
	}

	/// <summary>
	/// Describes a custom report item property which is designer friendly and thus can be bound to a UI. 
	/// Its <see langword="internal" /> analog is <see cref="PageReportModel.CustomPropertyDefinition" />.
	/// </summary>
	[TypeConverter(typeof(CustomPropertyWrapper.Converter))]
	public sealed class CustomPropertyWrapper
	{
		private const string DefaultName = "CustomProperty";

		private string _name;
		private ExpressionInfo _value;

		/// <summary>
		/// Type converter needed for adding CustomProperties to CustomProperties collection
		/// </summary>
		public class Converter : TypeConverter
		{
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
			{
				if (destType == typeof(InstanceDescriptor))
				{
					return true;
				}

				return base.CanConvertTo(context, destType);
			}

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo info, object value, Type destType)
			{
				if (destType == typeof(InstanceDescriptor))
				{
					// Serializes as a call to the public parameterless constructor; Name and Value
					// are left to be set as properties afterwards.
					return new InstanceDescriptor((MemberInfo)typeof(CustomPropertyWrapper).GetConstructor(Type.EmptyTypes), null, false);
				}

				return base.ConvertTo(context, info, value, destType);
			}
		}

		/// <summary>
		/// Gets or sets the property name.
		/// </summary>
		public string Name { get => _name; set => _name = value; }

		/// <summary>
		/// Gets or sets the custom report item property value that is an expression.
		/// </summary>
		[TypeConverter(typeof(StringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Value { get => _value; set => _value = value; }

		/// <summary>
		/// The label falls back from the name to the expression text and then to DefaultName, so an
		/// item with neither still shows a caption.
		/// </summary>
		public override string ToString()
		{
			if (_name != null && _name.Length > 0)
			{
				return _name;
			}

			if (_value != null)
			{
				if (_value.Expression != null && _value.Expression.Length > 0)
				{
					return (string)_value;
				}
			}

			return DefaultName;
		}
	}
}
