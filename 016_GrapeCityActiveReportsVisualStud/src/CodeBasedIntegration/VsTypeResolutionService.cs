/*
 * Implements ITypeResolutionService by forwarding every member unchanged to one
 * ArTypeResolutionService per instance, so the loader can use that resolver.
 */
using Gce = GrapeCity.ActiveReports.VisualStudio.Core.Designer;
using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration
{
  internal sealed class VsTypeResolutionService : ITypeResolutionService
  {
    /// <summary>
    /// Created with this instance and shared by all of its calls.
    /// </summary>
    private readonly Gce.ArTypeResolutionService _inner = new Gce.ArTypeResolutionService();

    public Assembly GetAssembly(AssemblyName name) => _inner.GetAssembly(name);
    public Assembly GetAssembly(AssemblyName name, bool throwOnError) => _inner.GetAssembly(name, throwOnError);
    public Type GetType(string name) => _inner.GetType(name);
    public Type GetType(string name, bool throwOnError) => _inner.GetType(name, throwOnError);
    public Type GetType(string name, bool throwOnError, bool ignoreCase) => _inner.GetType(name, throwOnError, ignoreCase);
    public string GetPathOfAssembly(AssemblyName name) => _inner.GetPathOfAssembly(name);
    public void ReferenceAssembly(AssemblyName name) => _inner.ReferenceAssembly(name);
  }
}
