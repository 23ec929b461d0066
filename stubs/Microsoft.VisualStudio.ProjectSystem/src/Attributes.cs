// Stand-in for Visual Studio's project system API (see the project file): the attributes its parts are exported with.
// Visual Studio's MEF catalog reads them; nothing here does.
using System;
using System.ComponentModel.Composition;

namespace Microsoft.VisualStudio.ProjectSystem
{
    // The project capabilities expression ("CPS", ".NET") a part applies to.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AppliesToAttribute : Attribute
    {
        public AppliesToAttribute(string appliesTo) => AppliesTo = appliesTo;

        public string AppliesTo { get; }
    }

    // The rank of a part among the parts of its kind (a higher order runs later).
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class OrderAttribute : Attribute
    {
        public OrderAttribute(int orderPrecedence) => OrderPrecedence = orderPrecedence;

        public int OrderPrecedence { get; }
    }

    // Exports a command group handler for the command group GUID given.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ExportCommandGroupAttribute : ExportAttribute
    {
        public ExportCommandGroupAttribute(string group) : base(typeof(IAsyncCommandGroupHandler)) => Group = group;

        public string Group { get; }
    }
}
