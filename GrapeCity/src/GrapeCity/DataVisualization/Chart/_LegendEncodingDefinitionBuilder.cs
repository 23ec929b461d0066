/*
 * Abstract base for builders that turn an encoding option into a legend definition. Subclasses
 * implement _buildLegendDefinition and can call _legendType to learn which kind of legend the
 * option calls for.
 */
using System.Drawing;
using System;
using System.Collections.Generic;
using System.Resources;
using System.Dynamic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;


namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _LegendEncodingDefinitionBuilder : ILegendDefinitionBuilder, IQueryInterface
	{
		public abstract ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, GrapeCity.DataVisualization.Options.IConfigPluginOption pluginOption);
		/// <summary>
		/// The cases are tested from top to bottom, so an option implementing several encoding
		/// interfaces gets the first match; one implementing both the color and shape interfaces
		/// maps to Color. A null option or an unlisted type matches no case and gives null.
		/// </summary>
		protected GrapeCity.DataVisualization.Options.LegendType? _legendType(GrapeCity.DataVisualization.Options.IEncodingOption option)
		{
			switch(option)
			{
				case GrapeCity.DataVisualization.Options.IColorEncodingOption s:
				return GrapeCity.DataVisualization.Options.LegendType.Color;
				case GrapeCity.DataVisualization.Options.IShapeEncodingOption s:
				return GrapeCity.DataVisualization.Options.LegendType.Shape;
				case GrapeCity.DataVisualization.Options.ISizeEncodingOption s:
				return GrapeCity.DataVisualization.Options.LegendType.Size;
				case GrapeCity.DataVisualization.Options.IBackgroundColorEncodingOption s:
				return GrapeCity.DataVisualization.Options.LegendType.BackgroundColor;
				case GrapeCity.DataVisualization.Options.ILightnessEncodingOption s:
				return GrapeCity.DataVisualization.Options.LegendType.Lightness;
			}
			return null;
		}
		/// <summary>
		/// Answers only "ILegendEncodingDefinitionBuilder"; subclasses override this to add more
		/// names.
		/// </summary>
		public virtual IQueryInterface queryInterface(string name)
		{
			if(name == "ILegendEncodingDefinitionBuilder")
				return this;
			return null;
		}
	}
}
