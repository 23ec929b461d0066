using System;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	/// <summary>
	/// The section designer's IDesignerSerializationService (copy and paste of components): it
	/// stores and restores components through the host's ComponentSerializationService.
	/// </summary>
	internal sealed class DesignerSerializationService : IDesignerSerializationService
	{
		private readonly IDesignerHost _host;

		public DesignerSerializationService(IDesignerHost host)
		{
			_host = host ?? throw new ArgumentNullException(nameof(host));
		}

		private ComponentSerializationService SerializationService =>
			(ComponentSerializationService)_host.GetService(typeof(ComponentSerializationService));

		public object Serialize(ICollection objects)
		{
			var service = SerializationService;
			var store = service.CreateStore();
			using (store)
			{
				foreach (var component in objects)
				{
					service.Serialize(store, component);
				}
			}
			return store;
		}

		public ICollection Deserialize(object serializationData)
		{
			if (!(serializationData is SerializationStore store))
			{
				throw new ArgumentException(nameof(serializationData));
			}
			return SerializationService.Deserialize(store, _host.Container);
		}
	}
}
