/*
 * Resolves a file name against a root directory and returns its absolute path only when the result
 * is Ok. Absolute file URIs are first turned into local paths, and any other absolute URI is
 * rejected as Invalid. Relative names that resolve outside the root are refused as Prohibited.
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

		/// <summary>
		/// absolutePath is null for every result except Ok, so callers can keep their original
		/// value whenever the result is not Ok.
		/// </summary>
		public static ValidationResult ValidatePath(string root, string fileName, out string absolutePath)
		{
			if (string.IsNullOrWhiteSpace(fileName))
			{
				absolutePath = null;
				return ValidationResult.Empty;
			}

			Uri uri;
			if (Uri.TryCreate(fileName, UriKind.Absolute, out uri))
			{
				if (uri.IsFile)
					fileName = uri.LocalPath;
				else
				{
					absolutePath = null;
					return ValidationResult.Invalid;
				}
			}

			try
			{
				// throws ArgumentException if something is wrong;
				absolutePath = Path.GetFullPath(Path.Combine(root, fileName));

				// Rooted names skip the containment check, so "C:\data\a.csv" passes even when it
				// lies outside root. Only relative names such as "..\x" are tested against the
				// root.
				if (!Path.IsPathRooted(fileName) && !IsWithinRoot(root, absolutePath))
				{
					absolutePath = null;
					return ValidationResult.Prohibited;
				}
			}
			catch (ArgumentException)
			{
				absolutePath = null;
				return ValidationResult.Invalid;
			}

			return ValidationResult.Ok;
		}

		private static bool IsWithinRoot(string root, string fullPath)
		{
			var basePath = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
			// Adding the trailing separator stops a root of "C:\rep" from matching paths under
			// "C:\reports\".
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
				basePath += Path.DirectorySeparatorChar;

			// The prefix test ignores case. The second test accepts the root itself: fullPath
			// "C:\r" plus a separator equals the base "C:\r\".
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(fullPath + Path.DirectorySeparatorChar, basePath, StringComparison.OrdinalIgnoreCase);
		}
	}
}
