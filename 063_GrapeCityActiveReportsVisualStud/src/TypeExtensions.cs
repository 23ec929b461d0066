/*
 * Reflection shortcuts that look up a member by name on the target's runtime type, public or not,
 * instance or static, and return null when no such member exists; a null target throws on GetType.
 */
using System.Reflection;

namespace GrapeCity.ActiveReports.VisualStudio
{
	public static class TypeExtensions
	{
		public static object GetProperty<T>(this T target, string propertyName) =>
			target.GetType()
				.GetProperty(propertyName,
					BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(target);

		public static object GetField<T>(this T target, string propertyName) =>
			target.GetType()
				.GetField(propertyName,
					BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(target);

		/// <summary>
		/// An overloaded method name makes GetMethod throw AmbiguousMatchException, and exceptions
		/// raised by the invoked method arrive wrapped in TargetInvocationException.
		/// </summary>
		public static object CallMethod<T>(this T target, string methodName, params object[] args) =>
			target.GetType()
				.GetMethod(methodName,
					BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);
	}
}
