using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using GrapeCity.ActiveReports.Rendering.DataProcessing.Persistence;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
	public class ReportSlicerState
	{
		public string Name { get; }

		public object Value { get; }

		public ReportSlicerState(string name, object value)
		{
			Name = name;
			Value = value;
		}
	}
	public class ReportParameterInfo<T>
	{
		public string Label { get; }

		public T Value { get; }

		public ReportParameterInfo(string label, T value)
		{
			Label = label;
			Value = value;
		}
	}
	public class SubreportsInfo
	{
		public string[] Definitions { get; }

		public Dictionary<string, int>[] Map { get; }

		public SubreportsInfo(string[] definitions, Dictionary<string, int>[] map)
		{
			Definitions = definitions;
			Map = map;
		}
	}
}
