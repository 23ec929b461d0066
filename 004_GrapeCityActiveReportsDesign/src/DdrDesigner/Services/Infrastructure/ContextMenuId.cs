/*
 * Identifies a context menu by an optional component type, a context GUID and a numeric id, and
 * decides whether the menu applies to a given component in a given context.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    public struct ContextMenuId
    {
        private readonly Guid context;
        private readonly Type componentType;
        private readonly int id;

        public ContextMenuId(Type componentType, Guid context, int id)
        {
            this.componentType = componentType;
            this.context = context;
            this.id = id;
        }

        public Guid Context => context;

        public Type ComponentType => componentType;

        public int Id => id;

        public bool IsApplicable(IComponent component, Guid otherContext)
        {
            // A null ComponentType or null component skips the type test, leaving only the context
            // to match; the test is exact, so a subclass of ComponentType does not match.
            if (this.ComponentType != null && component != null && component.GetType() != this.ComponentType)
            {
                return false;
            }

            return otherContext == this.Context;
        }
    }
}
