/*
 * Runs the round trip between code, resources and objects. Deserialize parses main and designer
 * code into a root descriptor, then loads resx data into it. Serialize encodes an object through
 * the manager's root converter, writes resources, and then produces updated main code and new
 * designer code. Decode rebuilds the object from a root descriptor and afterwards registers
 * inherited components with the inheritance service.
 */
using GrapeCity.ActiveReports.RoslynSerializer.Common.Resx;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	internal static class ComponentSerializer
	{
		public static RootObjectDescriptor Deserialize(
			ICodeSerializer codeSerializer,
			ICodeDomSerializationManager serializationManager,
			string mainCode,
			string designerCode,
			string resxData,
			string resxDataLocal
		)
		{
			// A null result means no root descriptor was found, and resources are then not read at
			// all.
			var sourceItem = codeSerializer.Deserialize(serializationManager, mainCode, designerCode);
			if (sourceItem == null)
				return null;

			ResxSerializer.Deserialize(sourceItem, serializationManager, resxData, resxDataLocal);
			return sourceItem;
		}

		public static void Serialize(
			ICodeSerializer codeSerializer,
			ICodeDomSerializationManager mgr,
			object obj,
			string main,
			string defaultResx,
			out string mainResult,
			out string designerResult,
			out string resxResult)
		{
			// With the default manager this call also clears its descriptor map, so encoding
			// starts without earlier state.
			var converter = mgr.GetRootConverter();

			if (converter == null)
				throw new InvalidOperationException(string.Format("Converter for {0} not found", obj.GetType()));

			var context = new CodeDomEncodingContext(mgr, DesignerSerializationVisibility.Visible);

			// The "as" cast turns any non-root result into null, which the next check reports.
			var result = converter.Encode(context, obj) as RootObjectDescriptor;

			if (result == null)
				throw new InvalidOperationException(string.Format("Converter for {0} should be {1}", obj.GetType(), nameof(RootObjectDescriptor)));

			//save the resources
			ResxSerializer.Serialize(mgr, result, defaultResx, out resxResult);
			//save the code
			mainResult = codeSerializer.UpdateMainCode(mgr, main, result);
			designerResult = codeSerializer.Serialize(mgr, result);
		}

		public static object Decode(ICodeDomSerializationManager serializationManager, RootObjectDescriptor rootDescriptor)
		{
			// Example: if Base is a plain descriptor of "A.Report", that type is instantiated. If
			// Base is itself a root descriptor of "A.MyBase", State.BaseType becomes "A.MyBase"
			// and the type instantiated is that descriptor's own base.
			string baseType = rootDescriptor.Base.TypeName;
			serializationManager.State.BaseType = rootDescriptor.Base.TypeName;
			var baseDesc = rootDescriptor.Base as RootObjectDescriptor;
			if (baseDesc != null)
			{
				serializationManager.State.BaseType = baseDesc.TypeName;
				baseType = baseDesc.Base.TypeName;
			}

			var instanceType = serializationManager.GetRootType(baseType) ?? throw new InvalidOperationException("Unknown root type: " + baseType);
			// The map is shared with every forked decoding context and is read afterwards to find
			// the object built from each descriptor.
			var map = new Dictionary<BaseDescriptor, object>();
			var ctx = new CodeDomDecodingContext(serializationManager, instanceType, map);
			var converter = serializationManager.GetRootConverter() ??
							throw new InvalidOperationException("Converter for " + rootDescriptor.Base.TypeName + " not found");
			var result = converter.Decode(ctx, rootDescriptor);

			// Runs after decoding, because it needs the descriptor-to-object map filled.
			PopulateInheritanceService(rootDescriptor, ctx);
			

			return result;
		}

		/// <summary>
		/// Registers a component only when the service accepts descriptors, the property is marked
		/// as its own, and its value decoded to an IComponent.
		/// </summary>
		private static void PopulateInheritanceService(RootObjectDescriptor rootDescriptor, CodeDomDecodingContext ctx)
		{
			if (ctx.Manager.InheritanceService is IDescriptorsInheritanceService serv)
			{
				foreach (var desc in rootDescriptor.Base.Properties.Where(x => x.IsOwnProperty))
				{
					if (desc.Value != null && ctx.Map.TryGetValue(desc.Value, out var component))
					{
						if(component is IComponent comp)
							serv.AddComponent(desc, comp);
					}
				}
			}
		}
	}
}
