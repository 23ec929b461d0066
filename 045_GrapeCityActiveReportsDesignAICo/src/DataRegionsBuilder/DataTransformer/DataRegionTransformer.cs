/*
 * Turns a JSON result string into a typed descriptor for one of three data-region kinds: table,
 * chart or tablix. Convert deserializes the text into the model matching the requested kind and
 * wraps it only when that model's collection holds at least one entry. Blank input instead goes to
 * CreateEmptyResultDescriptor, which wraps an empty collection of the same kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Core.Helpers;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.DataTransformer
{
	internal sealed class DataRegionTransformer : IDataTransformer
    {
        public BaseResultDescriptor Convert(string result, DataRegionBuilderType dataRegionBuilderType)
		{
			if (!String.IsNullOrWhiteSpace(result))
			{
				if (dataRegionBuilderType == DataRegionBuilderType.Table)
				{
					var d = JsonUtilities.Deserialize<TableOutputModel>(result);
					if (d?.Tables != null && d.Tables.Any())
					{
						return new TableResultDescriptor(d);
					}
				}
				if (dataRegionBuilderType == DataRegionBuilderType.Chart)
				{
					var d = JsonUtilities.Deserialize<ChartOutputModel>(result);
					if (d?.Charts != null && d.Charts.Any())
					{
						return new ChartResultDescriptor(d);
					}
				}
				if (dataRegionBuilderType == DataRegionBuilderType.Tablix)
				{
					var d = JsonUtilities.Deserialize<TablixOutputModel>(result);
					if (d?.Tablixes != null && d.Tablixes.Any())
					{
						return new TablixResultDescriptor(d);
					}
				}
				// Reached when non-blank text yields no usable model: a JSON null, a missing or
				// empty collection (for example an empty Tables list on a Table request), or a
				// kind not handled above.
				throw new ArgumentException(nameof (result));
			}
			// Null, empty or whitespace-only input gives an empty descriptor rather than an error.
			return CreateEmptyResultDescriptor(dataRegionBuilderType);
		}

		public BaseResultDescriptor CreateEmptyResultDescriptor(DataRegionBuilderType dataRegionBuilderType)
		{
			switch (dataRegionBuilderType)
			{
				case DataRegionBuilderType.Table:
					{
						TableOutputModel tableOutputModel = new TableOutputModel
						{
							Tables = new List<TableDefinition>()
						};
						return new TableResultDescriptor(tableOutputModel);
					}
				case DataRegionBuilderType.Chart:
					{
						ChartOutputModel chartOutputModel = new ChartOutputModel
						{
							Charts = new List<ChartDefinition>()
						};
						return new ChartResultDescriptor(chartOutputModel);
					}
				case DataRegionBuilderType.Tablix:
					{
						TablixOutputModel tablixOutputModel = new TablixOutputModel
						{
							Tablixes = new List<TablixDefinition>()
						};
						return new TablixResultDescriptor(tablixOutputModel);
					}
				default:
					// Any kind outside the three handled ones is rejected, including blank input
					// passed through from Convert.
					throw new ArgumentException(nameof(dataRegionBuilderType));
			}
		
		}		
	}
}
