/*
 * Marker that exposes a public method as a POST route on its object.
 */
using System;
namespace GrapeCity.ActiveReports.QueryDesigner.Joins;

[AttributeUsage(AttributeTargets.Method)]
internal sealed class RestMethodAttribute : Attribute
{
}
