/*
 * Public contract that a serialization pass uses to link objects with descriptors and names,
 * resolve types and converters, look up event handlers and create named instances from arguments.
 * It also exposes the current serialization state, the language, the inheritance service and a
 * settable flag for whether a designer host is used.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis;
using System.ComponentModel.Design.Serialization;
using System.Collections.Immutable;
using GrapeCity.Common;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	public interface ICodeDomSerializationManager
	{
		ObjectDescriptor GetDescriptor(object obj);
		void AddDescriptor(object obj, ObjectDescriptor descriptor);
		Type GetType(string typeName);
		SerializationState State { get; }
		ICodeDomConverter GetConverter(Type type);
		ICodeDomConverter GetRootConverter();
		string GetName(object owner);
		string GetEventHandler(object obj, EventDescriptor @event);
		object CreateInstance(Type componentType, string name, object[] arguments);
		string Language { get; }
		Type GetRootType(string typeName);
		bool UseDesignerHost { get; set; }
		IInheritanceService InheritanceService { get; }
	}
}
