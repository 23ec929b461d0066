/*
 * Internal contract that lists available methods, checks a handler name and asks for a method to
 * be generated for a component event.
 */
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.Events
{
	internal interface IEventsCodeService
	{
		MethodDeclaration[] GetAvailableMethods();
		bool GenerateMethodFor(string handlerName, EventDescriptor @event);
		bool ValidateMethodName(string handlerName);
	}
}
