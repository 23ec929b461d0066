/*
 * Public enums that name the kinds of members, property roles, resource manager types and writing
 * modes that other code chooses between.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	public enum MemberTypes
	{
		Property,
		Method,
	}
	public enum PropertyType
	{
		Property,
		Event,
		Resource,
		Metadata,
	}
	public enum ResourceManagerType
	{
		ResourceManager,
		ComponentResourceManager,
	}
	public enum WritingModes
	{
		Field,
		Inline,
		LocalVar,
		Content,
		None
	}
}
