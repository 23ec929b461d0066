/*
 * Holds a minimal ITypeDescriptorContext that pairs an instance with a property descriptor. It
 * supplies no services, accepts every change request and ignores change notifications. Container
 * stays null because nothing ever sets it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class TypeDescriptorSupport
	{
		private class DescriptorContext : ITypeDescriptorContext, IServiceProvider
		{
			public DescriptorContext( object instance, PropertyDescriptor descriptor )
			{
				Instance = instance;
				PropertyDescriptor = descriptor;
			}

			public object GetService( Type serviceType )
			{
				return null;
			}
			public void OnComponentChanged()
			{
			}
			public bool OnComponentChanging()
			{
				return true;
			}
			public  IContainer Container
			{
				get;
			}
			public  object Instance
			{
				get;
			}
			public  PropertyDescriptor PropertyDescriptor
			{
				get;
			}
		}
	}
}
