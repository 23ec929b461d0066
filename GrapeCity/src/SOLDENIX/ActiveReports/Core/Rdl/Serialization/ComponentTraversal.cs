/*
 * Walks a report component tree depth-first in pre-order, calling the action on each node before
 * its children. For a Tablix, its four fixed parts are used as its children in place of the
 * generic Components list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal static class ComponentTraversal
	{
		public static void Traverse(IReportComponent component, Action<IReportComponent> Action)
		{
			// A null component, including a null Tablix part, quietly ends that branch. A null
			// action still walks the whole tree.
			if (component == null) return;
			if (Action != null) Action(component);

			var container = component as IReportComponentContainer;
			if (container == null)
				return;

			IEnumerable<IReportComponent> components = null;
			if (container is Tablix)
			{
				var tablix = container as Tablix;
				components = new IReportComponent[] { tablix.TablixCorner, tablix.TablixColumnHierarchy, tablix.TablixRowHierarchy, tablix.TablixBody };
			}
			else components = container.Components;

			(components ?? Enumerable.Empty<IReportComponent>()).ForEach(item => Traverse(item, Action));
		}
	}
}
