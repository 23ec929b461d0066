/*
 * Given a reference line item view and the list of plugin options, injects the label layout into
 * that item view; the injector is found through IQueryInterface.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IReferenceLineLabelLayoutInjector : IQueryInterface
	{
		void inject(IReferenceLineCartesianOverlayItemView owner, List<IConfigPluginOption> pluginOptions);
	}
}
