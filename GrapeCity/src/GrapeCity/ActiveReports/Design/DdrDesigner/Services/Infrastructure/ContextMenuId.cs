/*
 * Holds an immutable key for a context menu made of a component type, a context guid and an
 * integer id, and tests whether that menu applies to a given component in a given context.
 */
#region Using directives

using System;
using System.ComponentModel;

#endregion

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
	/// <summary>
	/// Identifies a context menu by the component type and the context it applies to.
	/// </summary>
	public struct ContextMenuId
	{
		#region Private fields
		private readonly Guid context;
		private readonly Type componentType;
		private readonly int id;
		#endregion

		#region Constructors

		public ContextMenuId(Type componentType, Guid context, int id)
		{
			this.componentType = componentType;
			this.context = context;
			this.id = id;
		}

		#endregion

		#region Properties

		public Guid Context
		{
			get { return this.context; }
		}

		public Type ComponentType
		{
			get { return this.componentType; }
		}

		public int Id
		{
			get { return this.id; }
		}

		#endregion

		#region Public methods

		public bool IsApplicable(IComponent component, Guid otherContext)
		{
			// A null ComponentType or a null component skips the type test. Otherwise the runtime
			// type must equal ComponentType exactly, so a subclass of ComponentType is rejected.
			// The context must always match.
			if (this.ComponentType != null && component != null && component.GetType() != this.ComponentType)
				return false;
			return otherContext == this.Context;
		}

		#endregion
	}
}
