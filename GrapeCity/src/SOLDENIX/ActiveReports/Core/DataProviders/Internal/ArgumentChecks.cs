using System;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	/// <summary>
	/// メソッドに対して渡された引数に対する検査機能を提供します。
	/// </summary>
	internal static class ArgumentChecks
	{
		#region メソッドの実装

		/// <summary>
		/// 指定されたオブジェクトが<c>null</c>参照<c>(Visual Basic では Nothing)</c>でないことを確認します。
		/// </summary>
		/// <param name="value">ヌル許容検査を受けるオブジェクト</param>
		/// <param name="parameterName">メソッドに引き渡されるパラメータの名前</param>
		/// <exception cref="ArgumentNullException">
		/// <para>対象となるオブジェクトが<c>null</c>参照</para>
		/// </exception>
		/// <example>
		/// <code>
		/// C#
		/// void MyMethod(string l, string m, string n)
		/// {
		///     ArgumentChecks.ThrowIfNull(l, "l");
		/// }
		/// </code>
		/// </example>
		public static void ThrowIfNull(object value, string parameterName)
		{
			// Only null is rejected. Empty strings and default values pass this check.
			if (value == null)
			{
				throw new ArgumentNullException(parameterName);
			}
		}
		#endregion メソッドの実装
	}
}
