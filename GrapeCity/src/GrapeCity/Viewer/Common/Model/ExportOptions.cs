/*
 * Pairs an export type with optional string settings; the one-argument constructor leaves Settings
 * null.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Viewer.Common.Model
{
	public class ExportOptions
	{
		public readonly ExportType Type;

		public readonly IDictionary<string, string> Settings;

		public ExportOptions(ExportType type)
			: this(type, null)
		{
		}

		public ExportOptions(ExportType type, IDictionary<string, string> settings)
		{
			Type = type;
			Settings = settings;
		}
	}
}
