using System;
using System.IO;
using System.Text;
using System.Xml;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// Roslyn-based Serializer for Code-Behind.
	/// </summary>
	public sealed class RoslynCodeBehindSerializer : ICodeBehindSerializer
	{
		/// <summary>
		/// Singleton instance.
		/// </summary>
		public static readonly RoslynCodeBehindSerializer Instance = new RoslynCodeBehindSerializer();

		/// <summary>
		/// Private so that Instance is the only object; the class holds no state, so one shared
		/// instance serves every call.
		/// </summary>
		private RoslynCodeBehindSerializer()
		{
		}

		/// <summary>
		/// Get the body of the InitializeComponent method with Roslyn.
		/// </summary>
		/// <param name="encodingToWrite">The encoding to write the file in.</param>
		/// <param name="rpxFileName">Name of the rpx file.</param>
		/// <param name="codeFileName">Name of the code file.</param>
		/// <param name="hasDataSource">Whether Data Source controls exist or not for Web Report.</param>
		/// <param name="dsTypeName">TypeName of DataSourceControl for Web Report.</param>
		/// <param name="designerCode">Store: code of Designer class has been serialized.</param>
		/// <param name="resxData">Store: resx file data doesn't contain image data</param>
		/// <returns>Return code of the InitializeComponent method</returns>
		public string GetInitializeComponentText(Encoding encodingToWrite, string rpxFileName, string codeFileName, bool hasDataSource, string dsTypeName, out string designerCode, out byte[] resxData)
		{
			// These checks run outside the try, so blank paths throw to the caller instead of
			// returning null.
			if (string.IsNullOrWhiteSpace(rpxFileName))
			throw new ArgumentException("RPX file path cannot be null or empty.", nameof(rpxFileName));
			if (string.IsNullOrWhiteSpace(codeFileName))
			throw new ArgumentException("Code file path cannot be null or empty.", nameof(codeFileName));

			// Set before any work so both out values are defined even when the method returns null
			// after a failure.
			resxData = null;
			designerCode = string.Empty;
			try
			{
				var section = new SectionReport();
				using (var fileStream = new FileStream(rpxFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				using (var reader = XmlReader.Create(fileStream))
				section.LoadLayout(reader);

				// The class name comes from the code file; for example, "Reports\MyReport.cs"
				// gives "MyReport".
				var reportName = Path.GetFileNameWithoutExtension(codeFileName);
				// Only a .vb extension, in any case, selects Visual Basic; every other extension
				// produces C#.
				var isVB = Path.GetExtension(codeFileName).Equals(".vb", StringComparison.OrdinalIgnoreCase);
				var resxCode = string.Empty;
				var codeBehindText = isVB
				? GrapeCity.ActiveReports.RoslynSerializer.RoslynRpxConverter.SerializeToVB(section, reportName, out designerCode, out resxCode)
				: GrapeCity.ActiveReports.RoslynSerializer.RoslynRpxConverter.SerializeToCSharp(section, reportName, out designerCode, out resxCode);
				// resxData stays null when the serializer produced no resource text.
				if (!string.IsNullOrEmpty(resxCode))
				resxData = encodingToWrite.GetBytes(resxCode);
				return codeBehindText;
			}
			catch (Exception )
			{
				// Any failure while loading the layout or serializing yields null, so a null
				// return is the only failure signal.
				return null;
			}
		}

		/// <summary>
		/// Takes main code from old code and resx data, produce new code and designer code, resx data
		/// </summary>
		/// <param name="encodingToWrite">Encoding of writing</param>
		/// <param name="codeFileName">code file name, like MyReport.cs or MyReport.vb</param>
		/// <param name="resxFileName">resx file name, like MyReport.resx or MyReport.vb.resx</param>
		/// <param name="designerCode">new designer code</param>
		/// <param name="resxData">new resx file data, unpacked from old resx</param>
		/// <returns>new main code</returns>
		public string MigrateMainToDesigner(Encoding encodingToWrite, string codeFileName, string resxFileName, out string designerCode, out byte[] resxData)
		{
			if (string.IsNullOrWhiteSpace(codeFileName))
			throw new ArgumentException("Code file path cannot be null or empty.", nameof(codeFileName));
			resxData = null;
			designerCode = string.Empty;
			try
			{
				var reportName = Path.GetFileNameWithoutExtension(codeFileName);
				var isVB = Path.GetExtension(codeFileName).Equals(".vb", StringComparison.OrdinalIgnoreCase);

				var codeText = string.Empty;
				using (Stream file = new FileStream(codeFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					using (System.IO.StreamReader reader = CreateStreamReader(file))
					codeText = reader.ReadToEnd();
				}

				var resxText = string.Empty;
				// A blank resx path is allowed; the serializer then receives empty resource text.
				if (!string.IsNullOrWhiteSpace(resxFileName))
				{
					using (Stream file = new FileStream(resxFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						using (System.IO.StreamReader reader = CreateStreamReader(file))
						resxText = reader.ReadToEnd();
					}
				}

				var unpackedResxText = string.Empty;
				var handler = isVB
				? GrapeCity.ActiveReports.RoslynSerializer.RoslynRpxConverter.SerializeToVBFromMainCode(codeText, resxText, reportName, out designerCode, out unpackedResxText)
				: GrapeCity.ActiveReports.RoslynSerializer.RoslynRpxConverter.SerializeToCSharpFromMainCode(codeText, resxText, reportName, out designerCode, out unpackedResxText);
				if (!string.IsNullOrEmpty(unpackedResxText))
				resxData = encodingToWrite.GetBytes(unpackedResxText);
				return handler;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static StreamReader CreateStreamReader(Stream file)
		{
			var detectedEncoding = GrapeCity.ActiveReports.VisualStudio.Tools.EncodingHelper.DetectEncoding(file);
			// Byte-order-mark detection is turned on only when the detected encoding has a
			// preamble. When it is on, a mark found in the file takes precedence over the given
			// encoding.
			return new StreamReader(file, detectedEncoding, detectEncodingFromByteOrderMarks: detectedEncoding.GetPreamble().Length > 0);
		}
	}
}
