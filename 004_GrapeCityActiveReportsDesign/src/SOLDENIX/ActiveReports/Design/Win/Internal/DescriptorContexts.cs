/*
 * Wraps a private ITypeDescriptorContext that only carries an instance and a property descriptor;
 * it offers no services and reports no container.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class DescriptorContexts
	{
		private class DescriptorContext : ITypeDescriptorContext
		{
			public DescriptorContext(object instance, PropertyDescriptor propertyDescriptor)
			{
				Instance = instance;
				PropertyDescriptor = propertyDescriptor;
			}

			public object GetService(Type serviceType)
			{
				return null;
			}

			public void OnComponentChanged()
			{
			}

			/// <summary>
			/// Returning true lets every requested change proceed.
			/// </summary>
			public bool OnComponentChanging()
			{
				return true;
			}

			public IContainer Container
			{
				get; 
			}

			public object Instance
			{
				get; 
			}

			public PropertyDescriptor PropertyDescriptor
			{
				get; 
			}
		}
	}
}
