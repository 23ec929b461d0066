/*
 * Given a data set and a cell Content, builds a function mapping a context node to an array of
 * values.
 */
namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
	using System;
	using GrapeCity.Enterprise.Data.DataEngine.Definitions;

	internal delegate Func<IContextNode, T[]> CellSelectorFactory<T>(DataSet dataSet, Content cell);
}
