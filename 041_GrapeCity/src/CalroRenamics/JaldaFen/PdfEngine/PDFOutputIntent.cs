/*
 * Describes a PDF output intent and writes it in two steps. WriteStream emits the optional
 * destination profile as its own compressed stream object and records that object's ID. Write then
 * emits the intent's dictionary entries, and it refers to that stream by ID. Whenever a profile is
 * present, WriteStream must run before Write.
 */
using System;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;
using CalroRenamics.ZLib;

namespace CalroRenamics.JaldaFen.PdfEngine
{
	class PDFOutputIntent
	{
		readonly string _intentSubtype;
		readonly string _outputConditionIdentifier;
		readonly string _outputCondition;
		readonly string _registryName;
		readonly string _info;
		readonly byte[] _destOutputProfile;
		/// <summary>
		/// Object ID of the profile stream. It stays -1 until WriteStream has written the stream,
		/// and Write checks it to enforce the call order.
		/// </summary>
		int _streamId = -1;

		public PDFOutputIntent(
			string intentSubtype,
			string outputConditionIdentifier,
			string outputCondition,
			string registryName,
			string info,
			byte[] destOutputProfile)
		{
			_intentSubtype = intentSubtype;
			_outputConditionIdentifier = outputConditionIdentifier;
			_outputCondition = outputCondition;
			_registryName = registryName;
			_info = info;
			_destOutputProfile = destOutputProfile;
		}

		public void Write(PdfStreamWriter writer)
		{
			//  << 
			//    /Type/OutputIntent
			//    /S/<Subtype><GTS_PDFA1>
			//    /OutputCondition (...)
			//    /OutputConditon (...)
			//    /RegistryName (<http://www.color.org/>)
			//    /Info (…)
			//    /DestOutputProfile 2 0 R
			//  >>
			if (_destOutputProfile != null && _streamId < 0)
			{
				// Without a stream ID, the /DestOutputProfile reference would point at object -1,
				// so Write refuses to go on.
				throw new InvalidOperationException("Write stream first");
			}
			// Each optional string entry is written only when it is non-null, so a null argument
			// leaves that key out of the dictionary.
			if (_outputCondition != null)
			{
				writer.Write("/OutputCondition({0})", _outputCondition);
			}
			if (_outputConditionIdentifier != null)
			{
				writer.Write("/OutputConditionIdentifier({0})", _outputConditionIdentifier);
			}
			if (_registryName != null)
			{
				writer.Write("/RegistryName({0})", _registryName);
			}
			if (_info != null)
			{
				writer.Write("/Info({0})", _info);
			}
			if (_destOutputProfile != null)
			{
				writer.Write("/DestOutputProfile {0} 0 R", _streamId);
			}
			// When no subtype was given, the /S key falls back to GTS_PDFX.
			writer.Write("/Type/OutputIntent/S/{0}", _intentSubtype ?? "GTS_PDFX");
		}

		public void WriteStream(PdfStreamWriter writer)
		{
			// With no profile there is nothing to write, and _streamId stays -1.
			if (_destOutputProfile == null)
			{
				return;
			}
			writer.StartObj();
			// The ID must be read right after StartObj, because that ID is what Write later emits
			// as "id 0 R".
			_streamId = writer.GetCurrentObjectID();

			// The profile is compressed with the ZLib Compress extension, matching the
			// /FlateDecode filter below; /Length is the compressed size.
			var data = _destOutputProfile.Compress();

			writer.WriteLine("<<", data.Length);
			writer.WriteLine("/Filter /FlateDecode");
			writer.WriteLine("/Length {0}", data.Length);
			// In an ICC-based stream, /N gives the number of colour components, and this writes a
			// fixed 3.
			writer.WriteLine("/N 3", data.Length);
			writer.WriteLine(">>");
			writer.WriteLine("stream");
			writer.Write(data);
			writer.WriteEndStreamLine();
			writer.EndObj();
		}
	}
}
