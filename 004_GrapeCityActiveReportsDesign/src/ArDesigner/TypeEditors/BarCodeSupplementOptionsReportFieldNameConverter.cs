/*
 * Wraps an existing type descriptor context so that it reports a different object as its Instance.
 * Service lookups, the container, the property descriptor and the component change notifications
 * are all passed through to the wrapped context unchanged.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.Views;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	internal sealed partial class BarCodeSupplementOptionsReportFieldNameConverter : TypeConverter
	{
		private sealed partial class TypeDescriptorContext : ITypeDescriptorContext, IServiceProvider
		{
			public TypeDescriptorContext(object instance, ITypeDescriptorContext context)
			{
				_instance = instance;
				_context = context;
			}

			/// <summary>
			/// Only this member answers from the wrapper itself. Every other member reads through
			/// to the wrapped context, so service lookups still reach the original designer.
			/// </summary>
			public object Instance
			{
				get { return _instance; }
			}

			public object GetService(Type serviceType)
			{
				return _context.GetService(serviceType);
			}

			public void OnComponentChanged()
			{
				_context.OnComponentChanged();
			}

			public bool OnComponentChanging()
			{
				return _context.OnComponentChanging();
			}

			public IContainer Container
			{
				get { return _context.Container; }
			}
			public PropertyDescriptor PropertyDescriptor
			{
				get { return _context.PropertyDescriptor; }
			}
		}
	}
}
