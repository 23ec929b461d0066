/*
 * Describes the licensed product to the licensing base classes: a fixed identifier, plus a version
 * and display name derived from the containing assembly's own version, each computed once when the
 * type is first used.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.Licenses;
namespace GrapeCity.ActiveReports.Win.Internal;

internal class ActiveReportsProduct : ProductInfoBase
{
    /// <summary>
    /// Only the major and minor parts of the assembly version are kept, so builds that differ only
    /// in build or revision report the same product version.
    /// </summary>
    private static readonly Version ProductVersion = new Version(typeof(ActiveReportsProduct).Assembly.GetName().Version.Major, typeof(ActiveReportsProduct).Assembly.GetName().Version.Minor);

    private static readonly Guid ProductId = new Guid("437d0240-ba2c-4f9e-9a92-c2816f83d391");

    /// <summary>
    /// The name includes only the major number, so every minor release within one major version
    /// shares a display name.
    /// </summary>
    private static readonly string ProductName = $"ActiveReports {ProductVersion.Major}";

    public override Guid Guid => ProductId;

    public override string Name => ProductName;

    public override Version Version => ProductVersion;
}
