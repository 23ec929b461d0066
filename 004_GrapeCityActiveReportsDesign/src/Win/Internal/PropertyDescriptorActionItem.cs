using System;
using System.ComponentModel;
using System.Reflection;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Provides a designer action based on a property.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class PropertyDescriptorActionItem : DesignerActionItem 
	{
		private readonly string memberName;
		private IComponent relatedComponent;
		/// <summary>
		/// Set directly by the descriptor constructor; otherwise filled in lazily from the
		/// component and member name.
		/// </summary>
		private PropertyDescriptor propertyDescriptor;


		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyDescriptorActionItem" /> class using the specified member name and display name.
		/// </summary>
		/// <param name="memberName">The string from which to extract property information.</param>
		/// <param name="displayName">The name to display in the user interface.</param>
		public PropertyDescriptorActionItem(string memberName, string displayName) : this(memberName, displayName, null, null) 
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyDescriptorActionItem" /> class using the specified member name, display name, and category.
		/// </summary>
		/// <param name="memberName">The string from which to extract property information.</param>
		/// <param name="displayName">The name to display in the user interface.</param>
		/// <param name="category">The category that the <see cref="DesignerActionItem" /> belongs to.</param>
		public PropertyDescriptorActionItem(string memberName, string displayName, string category) : this(memberName, displayName, category, null) 
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyDescriptorActionItem" /> class using the specified member name, display name, category, and description.
		/// </summary>
		/// <param name="memberName">The string from which to extract property information.</param>
		/// <param name="displayName">The name to display in the user interface.</param>
		/// <param name="category">The category that the <see cref="DesignerActionItem" /> belongs to.</param>
		/// <param name="description">The description of the <see cref="DesignerActionItem" />.</param>
		public PropertyDescriptorActionItem(string memberName, string displayName, string category, string description) : base(displayName, category, description) 
		{
			if (memberName == null) 
			{
				throw new ArgumentNullException("memberName");
			}
			// Built this way, the item has no component until RelatedComponent is assigned, and
			// until then GetValue returns null and SetValue does nothing.
			this.memberName = memberName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyDescriptorActionItem" /> class by using a <see cref="PropertyDescriptor" /> and a <see cref="IComponent" />.
		/// </summary>
		/// <param name="propertyDescriptor">The property from which to extract information about the member.</param>
		/// <param name="relatedComponent">The component with which the <see cref="PropertyDescriptor" /> is associated.</param>
		public PropertyDescriptorActionItem(PropertyDescriptor propertyDescriptor, IComponent relatedComponent) : base(propertyDescriptor.DisplayName, propertyDescriptor.Category, propertyDescriptor.Description) 
		{
			memberName = propertyDescriptor.Name;
			// The component may be null here; the descriptor is kept, but GetValue and SetValue do
			// nothing until a component is assigned.
			this.relatedComponent = relatedComponent;
			this.propertyDescriptor = propertyDescriptor;
		}

		/// <summary>
		/// Gets the name of the property.
		/// </summary>
		/// <value>The name of the property.</value>
		public string MemberName 
		{
			get 
			{
				return memberName;
			}
		}

		/// <summary>
		/// Gets or sets the component associated with this item.
		/// </summary>
		/// <value>The component that created this instance.</value>
		public IComponent RelatedComponent 
		{
			get 
			{
				return relatedComponent;
			}
			set 
			{
				relatedComponent = value;
			}
		}


		internal PropertyDescriptor PropertyDescriptor 
		{
			get 
			{
				// The lookup is cached once it succeeds; while it finds nothing the field stays
				// null and the lookup runs again on the next read.
				if (this.propertyDescriptor == null) 
				{
					if (RelatedComponent != null) 
					{
						// The indexer returns null when the component has no property of that
						// name, and GetValue and SetValue then do nothing.
						propertyDescriptor = TypeDescriptor.GetProperties(RelatedComponent)[MemberName];
					}
				}
				return propertyDescriptor;
			}
		}
		
		/// <summary>
		/// Returns the value of the property that is represented by this instance of <see cref="PropertyDescriptorActionItem" />.
		/// </summary>
		/// <returns>The value of the property, or <b>null</b> if the component or the property is not available.</returns>
		public object GetValue() 
		{
			// Both the component and the descriptor are checked, so a missing component or an
			// unknown property yields null instead of an exception.
			return (RelatedComponent == null || PropertyDescriptor == null) ? null : PropertyDescriptor.GetValue(RelatedComponent);
		}

		/// <summary>
		/// Sets the value of the property.
		/// </summary>
		/// <param name="value">The new value of this property.</param>
		public void SetValue(object value) 
		{
			// Assignment is silently dropped when either the component or the property cannot be
			// resolved.
			if (RelatedComponent == null || PropertyDescriptor == null) return;
			PropertyDescriptor.SetValue(RelatedComponent, value);
		}
	}
}
