/*
 * Serves designer resources from a single .resx file. The reader and the writer are each created
 * on first request and cached, so later calls get the same instance whatever culture is passed. A
 * failure while creating either one is caught and returns null. The writer first tries a
 * ResXResourceWriter that converts type names through IMultitargetHelperService, found by
 * reflection via the service provider. If any piece of that is missing, it falls back to a plain
 * writer. Both writers overwrite the file as UTF-8 with a byte-order mark. Dispose releases the
 * writer and the provider reference.
 */
using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;

namespace GrapeCity.ActiveReports.Serializer
{
	/// <summary>
	/// ResourceServiceの実装
	/// </summary>
	internal class ReportResourceService : IResourceService, IDisposable
	{
		/// <summary>
		/// The same path is read by the reader and overwritten by the writer.
		/// </summary>
		private string fileName;
		private ResXResourceReader resourceReader;
		private ResXResourceWriter resourceWriter = null;
        private IServiceProvider _serviceProvider;

		/// <summary>
		/// ファイル名を指定してReportResourceServiceを構成します。
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		public ReportResourceService(string fileName, IServiceProvider serviceProvider)
		{
			this.fileName = fileName;
		    _serviceProvider = serviceProvider;
		}
		#region IDisposable メンバ

		/// <summary>
		/// リソースを解放します
		/// </summary>
		public void Dispose()
		{
			// Make sure the writer gets cleared out and saved
			if (resourceWriter != null)
			{
				// Disposing a ResXResourceWriter writes out any resources not yet generated and
				// closes the underlying stream. The file content is therefore only complete after
				// this call.
				resourceWriter.Dispose();
				resourceWriter = null;
			}
		    _serviceProvider = null;
		}

		#endregion
		#region IResourceService メンバ

		/// <summary>
		/// reader resources
		/// </summary>
		/// <param name="info">culture info</param>
		/// <returns>resource reader</returns>
		public IResourceReader GetResourceReader(CultureInfo info)
		{
			try
			{
				if (resourceReader == null)
				{
					resourceReader = new ResXResourceReader(fileName);
				}
				return resourceReader;
			}
#pragma warning disable //モジュール全体でPragmaを使用しています。
			catch (Exception)
			{
				return null;
			}
#pragma warning restore
		}

		/// <summary>
		/// writer resources
		/// </summary>
		/// <param name="info">culture info</param>
		/// <returns>resource writer</returns>
		public IResourceWriter GetResourceWriter(CultureInfo info)
		{
			try
			{
				// The ?? assignment caches the first writer built. A failed creation leaves the
				// field null, so the next call tries again.
				return (resourceWriter ?? (resourceWriter = CreateResXResourceWriter(fileName, _serviceProvider)));
			}
#pragma warning disable //モジュール全体でPragmaを使用しています。
			catch (Exception)
			{
				return null;
			}
#pragma warning restore
		}

		private static ResXResourceWriter CreateResXResourceWriter(string fileName, IServiceProvider serviceProvider)
		{
			var writer = CreateResXResourceWriterWithTypeNameConverter(fileName, serviceProvider);
			if (writer != null)
				return writer;

			var utf8EncodingWithBOM = new UTF8Encoding(encoderShouldEmitUTF8Identifier: true);
			// false means overwrite: any existing content of the file is replaced, not appended
			// to.
			var textWriter = new StreamWriter(fileName, false, utf8EncodingWithBOM);
			return new ResXResourceWriter(textWriter);
		}

		private static ResXResourceWriter CreateResXResourceWriterWithTypeNameConverter(string fileName, IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				return null;

			// The interface is resolved by name. A missing type, service or TypeNameConverter
			// method each return null, which sends the caller to the plain writer.
			var multitargetHelperType = Type.GetType("System.ComponentModel.Design.IMultitargetHelperService, System.Design");
			if (multitargetHelperType == null)
				return null;
			var multitargetHelper = serviceProvider.GetService(multitargetHelperType);
			if (multitargetHelper == null)
				return null;
			var typeNameConvertMethod = multitargetHelper.GetType().GetMethod("TypeNameConverter");
			if (typeNameConvertMethod == null)
				return null;
			var funcType = typeof(Func<,>).MakeGenericType(typeof(Type), typeof(string));
			// CreateDelegate throws if TypeNameConverter does not match Func<Type, string>. That
			// exception is not caught here and ends in GetResourceWriter's catch, which returns
			// null instead of falling back.
			var converter = Delegate.CreateDelegate(funcType, multitargetHelper, typeNameConvertMethod);

			// A null result means ResXResourceWriter has no (TextWriter, Func<Type, string>)
			// constructor. The file is only opened after this check, so the fallback does not open
			// it twice.
			var writerConstructor = typeof(ResXResourceWriter).GetConstructor(new Type[]{ typeof(TextWriter), funcType });
			if (writerConstructor == null)
				return null;

			var utf8EncodingWithBOM = new UTF8Encoding(encoderShouldEmitUTF8Identifier: true);
			var textWriter = new StreamWriter(fileName, false, utf8EncodingWithBOM);
			var result = (ResXResourceWriter)writerConstructor.Invoke(new object[]{ textWriter, converter });
			return result;
		}

		#endregion
	}
}
