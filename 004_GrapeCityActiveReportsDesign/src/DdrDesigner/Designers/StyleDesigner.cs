/*
 * Builds a type-descriptor context for editing a property through a report item's designer, so
 * type converters and editors get that designer as the instance and query its site for services.
 * The constructor resolves the designer once and then reads the designer host's container; the
 * context raises no component-change notifications.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Extensibility;
using GrapeCity.ActiveReports.Design.DdrDesigner.Extensibility.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Properties;
using GrapeCity.ActiveReports.Extensibility.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal class StyleDesigner : ItemDesignerBase
	{
		internal sealed class StyleTypeDescriptorContext : ITypeDescriptorContext, IServiceProvider
		{
			private readonly IContainer _container;

			private readonly ItemDesignerBase _itemDesigner;

			private readonly PropertyDescriptor _propertyDescriptor;

			public IContainer Container => _container;

			public object Instance => _itemDesigner;

			public PropertyDescriptor PropertyDescriptor => _propertyDescriptor;

			public StyleTypeDescriptorContext(IComponent designer, PropertyDescriptor propertyDescriptor)
			{
				if (designer == null)
				{
					throw new ArgumentNullException("designer");
				}

				_propertyDescriptor = propertyDescriptor;
				// An item designer is used as given; otherwise a report component designer
				// supplies its style designer, and any other component leaves the designer null,
				// so Instance, Container and every service lookup yield null.
				_itemDesigner = (designer as ItemDesignerBase) ?? GetStyleDesigner(designer);
				_ = _itemDesigner?.Site;
				IDesignerHost designerHost = _itemDesigner?.Site.GetService<IDesignerHost>();
				if (designerHost != null)
				{
					// Without a designer host, Container stays null.
					_container = designerHost.Container;
				}
			}

			public object GetService(Type serviceType)
			{
				// Services come from the resolved designer's site, and the result is null when
				// either the designer or its site is absent.
				return _itemDesigner?.Site?.GetService(serviceType);
			}

			public bool OnComponentChanging()
			{
				// Returning false tells callers the component cannot be changed through this
				// context, which matches the empty OnComponentChanged.
				return false;
			}

			public void OnComponentChanged()
			{
			}

			private static StyleDesigner GetStyleDesigner(IComponent designer)
			{
				ReportComponentDesigner reportComponentDesigner = designer as ReportComponentDesigner;
				if (reportComponentDesigner == null)
				{
					return null;
				}

				return reportComponentDesigner.StyleDesigner;
			}
		}
	}
}
