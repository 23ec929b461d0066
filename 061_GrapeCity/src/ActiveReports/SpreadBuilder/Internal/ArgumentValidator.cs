/*
 * Guard helpers that reject negative short, int and long arguments by throwing
 * ArgumentOutOfRangeException with the argument name and value. Zero passes every overload.
 */
using GrapeCity.SpreadBuilder;
using System;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	using Resources = GrapeCity.SpreadBuilder.Resources;
	/// <summary>
	/// Helper methods for ensuring criteria are met.
	/// </summary>
	internal class ArgumentValidator
	{
		/// <summary>
		/// Only values below zero are rejected, so 0 is accepted. This overload takes its message
		/// text from the caller instead of the shared cannot-be-negative resource.
		/// </summary>
		public static void EnsurePostive(short argumentValue, string argumentName, string extendedMessage)
		{
			if (argumentValue < 0)
			{
				throw new ArgumentOutOfRangeException(argumentName, argumentValue, extendedMessage);
			}
		}
		public static void EnsurePostive(short argumentValue, string argumentName)
		{
			if (argumentValue < 0)
			{
				throw new ArgumentOutOfRangeException(argumentName, argumentValue, Resources.ArgumentOutOfRangeCannotBeNegative);
			}
		}

		public static void EnsurePostive(int argumentValue, string argumentName)
		{
			if (argumentValue < 0)
			{
				throw new ArgumentOutOfRangeException(argumentName, argumentValue, Resources.ArgumentOutOfRangeCannotBeNegative);
			}
		}

		public static void EnsurePostive(long argumentValue, string argumentName)
		{
			if (argumentValue < 0)
			{
				throw new ArgumentOutOfRangeException(argumentName, argumentValue, Resources.ArgumentOutOfRangeCannotBeNegative);
			}
		}
	}
}
