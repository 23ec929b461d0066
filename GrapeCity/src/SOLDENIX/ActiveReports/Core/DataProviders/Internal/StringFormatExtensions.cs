using System;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	/// <summary>
	/// 文字列に対する書式設定の拡張メソッド用のクラスです。
	/// </summary>
	internal static class StringFormatExtensions
	{
		#region Format拡張メソッドの実装

		/// <summary>
		/// 指定した書式仕様に従って、現在の文字列内における 1 つ以上の書式項目の文字列表現を、該当する引数
		/// の関連値に置き換えます。
		/// </summary>
		/// <param name="text">引数をフォーマットする対象の文字列</param>
		/// <param name="provider">書式設定に使用するカルチャ固有の書式情報</param>
		/// <param name="arg0">書式設定の対象となるオブジェクト</param>
		/// <returns>Format メソッドにより返される文字列のコピー。書式仕様で指定した書式項目は、該当する引数
		/// の文字列値に置き換えられます
		/// </returns>
		public static string Format(this string text, IFormatProvider provider, object arg0)
		{
			// Every overload packs its arguments into an array and goes through one path, so the
			// null check on the format string happens in one place.
			return DoConcrateExtensionFormat(text, provider, new[] { arg0 });
		}

		/// <summary>
		/// 指定した書式仕様に従って、現在の文字列内における 1 つ以上の書式項目の文字列表現を、該当する引数
		/// の関連値に置き換えます。
		/// </summary>
		/// <param name="text">引数をフォーマットする対象の文字列</param>
		/// <param name="provider">書式設定に使用するカルチャ固有の書式情報</param>
		/// <param name="arg0">書式設定の対象となる最初のオブジェクト</param>
		/// <param name="arg1">書式設定の対象となる 2 番目のオブジェクト</param>
		/// <returns>Format メソッドにより返される文字列のコピー。書式仕様で指定した書式項目は、該当する引数
		/// の文字列値に置き換えられます
		/// </returns>
		public static string Format(this string text, IFormatProvider provider, object arg0, object arg1)
		{
			return DoConcrateExtensionFormat(text, provider, new[] { arg0, arg1 });
		}

		/// <summary>
		/// 指定した書式仕様に従って、現在の文字列内における 1 つ以上の書式項目の文字列表現を、該当する引数
		/// の関連値に置き換えます。
		/// </summary>
		/// <param name="text">引数をフォーマットする対象の文字列</param>
		/// <param name="provider">書式設定に使用するカルチャ固有の書式情報</param>
		/// <param name="arg0">書式設定の対象となる最初のオブジェクト</param>
		/// <param name="arg1">書式設定の対象となる 2 番目のオブジェクト</param>
		/// <param name="arg2">書式設定の対象となる 3 番目のオブジェクト</param>
		/// <returns>Format メソッドにより返される文字列のコピー。書式仕様で指定した書式項目は、該当する引数
		/// の文字列値に置き換えられます
		/// </returns>
		public static string Format(this string text, IFormatProvider provider, object arg0, object arg1, object arg2)
		{
			return DoConcrateExtensionFormat(text, provider, new[] { arg0, arg1, arg2 });
		}

		/// <summary>
		/// 指定した書式仕様に従って、現在の文字列内における 1 つ以上の書式項目の文字列表現を、該当する引数
		/// の関連値に置き換えます。
		/// </summary>
		/// <param name="text">引数をフォーマットする対象の文字列</param>
		/// <param name="provider">書式設定に使用するカルチャ固有の書式情報</param>
		/// <param name="arg0">書式設定の対象となる最初のオブジェクト</param>
		/// <param name="arg1">書式設定の対象となる 2 番目のオブジェクト</param>
		/// <param name="arg2">書式設定の対象となる 3 番目のオブジェクト</param>
		/// <param name="arg3">書式設定の対象となる 4 番目のオブジェクト</param>
		/// <returns>Format メソッドにより返される文字列のコピー。書式仕様で指定した書式項目は、該当する引数
		/// の文字列値に置き換えられます
		/// </returns>
		public static string Format(this string text, IFormatProvider provider, object arg0, object arg1, object arg2, object arg3)
		{
			return DoConcrateExtensionFormat(text, provider, new[] { arg0, arg1, arg2, arg3 });
		}

		/// <summary>
		/// 指定した書式仕様に従って、現在の文字列内における 1 つ以上の書式項目の文字列表現を、該当する引数
		/// の関連値に置き換えます。
		/// </summary>
		/// <param name="text">引数をフォーマットする対象の文字列</param>
		/// <param name="provider">書式設定に使用するカルチャ固有の書式情報</param>
		/// <param name="args">書式設定の対象となるオブジェクトの配列</param>
		/// <returns>Format メソッドにより返される文字列のコピー。書式仕様で指定した書式項目は、該当する引数
		/// の文字列値に置き換えられます
		/// </returns>
		private static string DoConcrateExtensionFormat(this string text, IFormatProvider provider, params object[] args)
		{
			// The reported parameter name is "format", matching string.Format, even though the
			// extension's own parameter is called text.
			ArgumentChecks.ThrowIfNull(text, "format");
			// A format item whose index is at or beyond the number of arguments makes
			// string.Format throw FormatException. For example, "{2}" with two arguments throws.
			return string.Format(provider, text, args);
		}
		#endregion Format拡張メソッドの実装
	}
}
