/*
 * Resolves a relative path or file URI against a base folder to a full path. Blank input gives
 * Empty. Non-file URIs, and paths that Path rejects with ArgumentException, give Invalid.
 */
using System;
using System.IO;
namespace GrapeCity.ActiveReports.Internal
{
	internal static class PathValidator
	{
		public enum ValidationResult
		{
			Ok,
			Empty,
			Prohibited,
			Invalid,
		}
		public static ValidationResult ValidatePath(string a, string b, out string c)
		{
			if (string.IsNullOrWhiteSpace(b))
			{
				c = null;
				return ValidationResult.Empty;
			}
			if (Uri.TryCreate(b, UriKind.Absolute, out var d))
			{
				if (d.IsFile)
				{
					b = d.LocalPath;
				}
				else
				{
					c = null;
					return ValidationResult.Invalid;
				}
			}
			string e;
			try
			{
				// Combine keeps a rooted path as is. C:\Reports with data\a.csv gives
				// C:\Reports\data\a.csv.
				e = Path.GetFullPath(Path.Combine(a, b));
			}
			catch (ArgumentException)
			{
				c = null;
				return ValidationResult.Invalid;
			}
			c = e;
			return ValidationResult.Ok;
		}
	}
}
