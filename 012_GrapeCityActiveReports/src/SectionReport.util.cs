/*
 * Adds a run-and-save entry point that stores the finished document in a stream, and a field
 * lookup that merges data and calculated fields without asking for credentials.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports
{
	public partial class SectionReport
	{
		#region SectionDocument implementation 

		/// <summary>
		///   Runs the report immediately and saves the resulting document.
		/// </summary>
		/// <param name="stream">
		///   A stream that accepts the report content. 
		/// </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RunAndSaveDocument(Stream stream)
		{
			// A deferred license error is thrown only when the calling assembly's last name part
			// differs from this assembly's.
			if (this._licenseError != null)
				if (GetPublicKeyToken(Assembly.GetCallingAssembly()) !=
					GetPublicKeyToken(Assembly.GetExecutingAssembly()))
					throw this._licenseError;

			// Script debugging is forced on for this run and restored afterwards.
			var enableDebug = EnableScriptDebugging;
			EnableScriptDebugging = true;
			RunImpl(true);
			EnableScriptDebugging = enableDebug;
			this.Document.Save(stream, RdfFormat.BinaryCodeDom, SaveOptions.SaveForPreview);
		}

		private static string GetPublicKeyToken(Assembly assembly)
		{
			// Returns the last comma-separated part of the assembly's full name.
			var parts = assembly.FullName.Split(',');
			if (parts == null || parts.Length == 0)
				return string.Empty;
			return parts[parts.Length - 1];
		}

		internal FieldCollection AllFieldsInternal()
		{
			var count = this.calculatedFields.Count;

			if (count == 0)
			{
				// Like AllFields, but the data layer is queried with null credentials, so no
				// credential events fire.
				return this.m_dataLayer.GetFields(null, null);
			}

			var fields = this.m_dataLayer.GetFields(null, null).Clone();
			for (var i = 0; i < count; i++)
			{
				fields.Add(this.calculatedFields[i]);
			}

			return fields;
		}

		#endregion
	}
}
