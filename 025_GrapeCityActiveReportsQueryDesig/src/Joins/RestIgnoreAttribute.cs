/*
 * Marker that keeps a property out of the generated REST routes.
 */
using System;
namespace GrapeCity.ActiveReports.QueryDesigner.Joins;

[AttributeUsage(AttributeTargets.Property)]
internal sealed class RestIgnoreAttribute : Attribute
{
}
