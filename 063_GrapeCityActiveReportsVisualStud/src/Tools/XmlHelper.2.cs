/*
 * Infers the indentation and line-ending style of an existing XML stream and copies them into
 * XmlWriterSettings, so that rewritten output keeps the input's layout. Both detectors read from
 * the current position and then seek back, so the stream must support seeking.
 */
using System;
using System.IO;
using System.Xml;

namespace GrapeCity.ActiveReports.VisualStudio.Tools;

public class XmlHelper
{
	private const string DefaultIndentationChars = "  ";

	internal static XmlWriterSettings DetectXmlSettings(Stream inputStream)
	{
		var settings = new XmlWriterSettings();

		var indent = DetectIndentation(inputStream);
		var newLineChars = DetectNewLineChars(inputStream);

		settings.Indent = !string.IsNullOrEmpty(indent) && !string.IsNullOrEmpty(newLineChars);
		settings.IndentChars = indent;
		settings.NewLineChars = newLineChars;

		return settings;
	}

	public static XmlWriter CreateXmlWriter(string filePath, XmlWriterSettings settings = null)
	{
		if (settings == null)
		{
			settings = new XmlWriterSettings();
		}

		// The read handle is closed before XmlWriter.Create opens the same path for writing, which
		// truncates the file; the caller's settings object is changed in place.
		using (var stream = File.OpenRead(filePath))
		{
			ApplyDetectedSettings(settings, stream);
		}

		return XmlWriter.Create(filePath, settings);
	}

	public static XmlWriter CreateXmlWriter(Stream inputStream, Stream outputStream, XmlWriterSettings settings = null)
	{
		if (settings == null)
		{
			settings = new XmlWriterSettings();
		}

		ApplyDetectedSettings(settings, inputStream);

		return XmlWriter.Create(outputStream, settings);
	}

	private static void ApplyDetectedSettings(XmlWriterSettings settings, Stream inputStream)
	{
		var indent = DetectIndentation(inputStream);
		var newLineChars = DetectNewLineChars(inputStream);

		settings.Indent = !string.IsNullOrEmpty(indent) && !string.IsNullOrEmpty(newLineChars);
		settings.IndentChars = indent;
		settings.NewLineChars = newLineChars;
	}

	private static string DetectIndentation(Stream stream)
	{
		var position = stream.Position;

		try
		{
			// The reader is not disposed, because disposing a StreamReader closes the caller's
			// stream; the reader also buffers ahead, so the position reset in finally is what
			// rewinds the stream.
			var reader = new StreamReader(stream, detectEncodingFromByteOrderMarks: true);

			string line;
			while ((line = reader.ReadLine()) != null)
			{
				int tagStart = line.IndexOf('<');
				// The first line with text before its first tag supplies the indent, so "  <Item>"
				// gives two spaces; a file with no indented lines yields an empty string, which
				// turns Indent off.
				if (tagStart > 0)
				{
					return line.Substring(0, tagStart);
				}
			}
		}
		finally
		{
			stream.Position = position;
		}

		return string.Empty;
	}

	private static string DetectNewLineChars(Stream stream)
	{
		var position = stream.Position;

		try
		{
			var reader = new StreamReader(stream, detectEncodingFromByteOrderMarks: true);
			
			int charValue;
			while ((charValue = reader.Read()) >= 0)
			{
				char ch = (char)charValue;
				switch (ch)
				{
					case '\n':
						return "\n";
					case '\r':
						// A carriage return is taken to mean CRLF without the next character being
						// checked.
						return "\r\n";
				}
			}
		}
		finally
		{
			stream.Position = position;
		}

		return string.Empty;
	}
}
