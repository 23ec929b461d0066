/*
 * Writes a filled workbook from a template file to an output compound file. Process opens a
 * "Workbook" stream in the output storage, creating it or falling back to opening an existing one,
 * and opens the template's "Workbook" stream. It passes both streams and DataSources to
 * WorkbookWriter, then passes itself to the writer's Process and closes the output.
 * TemplateFilename and OutputFilename must be set before Process, and their setters call the
 * virtual hooks only when the value actually changes.
 */
using System;
using System.Globalization;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class ExcelTemplateProcessor
	{
		/// <summary>
		/// Backing delegate for the TagNotFound event, whose explicit accessors combine and remove
		/// handlers on this field.
		/// </summary>
		private ExportEventHandler tagNotFound;
        private DataSourceCollection dataSources;

		#region Private fields
		private string templateFilename;
		private string outputFilename;
		#endregion
	
		#region Event handling

		public event ExportEventHandler TagNotFound
		{
			add { tagNotFound = (ExportEventHandler)(Delegate.Combine(tagNotFound, value)); }
			remove { tagNotFound = (ExportEventHandler)(Delegate.Remove(tagNotFound, value)); }
		}

		/// <summary>
		/// Does nothing when no handler is attached, so raising without subscribers is harmless.
		/// </summary>
		internal void RaiseTagNotFound(TagEventArgs args)
		{
			if (tagNotFound != null)
			{
				tagNotFound(this, args);
			}
		}
		#endregion
	
		#region Public Properties
		public string TemplateFilename
		{
			get { return templateFilename;}
			set
			{
				// Returns before the hooks when the value is equal (ordinal string comparison), so
				// Changing and Changed fire only on a real change.
				if (templateFilename == value)
				{
					return;
				}
                OnTemplateFilenameChanging(System.EventArgs.Empty);
				templateFilename = value;
                OnTemplateFilenameChanged(System.EventArgs.Empty);
			}
		}

		public string OutputFilename
		{
			get { return outputFilename;}
			set
			{
				if (outputFilename == value)
				{
					return;
				}
                OnOutputFilenameChanging(System.EventArgs.Empty);
				outputFilename = value;
                OnOutputFilenameChanged(System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Created on first read, so the getter never returns null and callers can add sources
		/// without constructing the collection.
		/// </summary>
		public DataSourceCollection DataSources
		{
			get
			{
				if (dataSources == null)
				{
					dataSources = new DataSourceCollection();
				}
				return dataSources;
			}
		}
		#endregion
	
		#region Event Methods

		protected virtual void OnTemplateFilenameChanging(System.EventArgs args)
		{ }

		protected virtual void OnTemplateFilenameChanged(System.EventArgs args)
		{ }

		protected virtual void OnOutputFilenameChanging(System.EventArgs args)
		{ }

		protected virtual void OnOutputFilenameChanged(System.EventArgs args)
		{ }
		#endregion

		/// <summary> 
		/// Runs the report processor
		/// </summary>
		public void Process()
		{
            GrapeCity.CompoundDocument.IStorage output = GrapeCity.CompoundDocument.Storage.CreateStorage(OutputFilename);
			Stream contentStream = null;
			// If creating the stream raises ArgumentOutOfRangeException, an existing "Workbook"
			// stream is opened instead.
			try
			{
				contentStream = output.CreateStream("Workbook");
			}
            catch (ArgumentOutOfRangeException)
			{
                try
                {
                    contentStream = output.OpenStream("Workbook");
                }
                catch (ArgumentOutOfRangeException)
                {
                }
                // Both attempts failed, so no stream is available and processing stops with a new
                // ArgumentOutOfRangeException.
                if (contentStream == null)
                {
                    throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("NotSpecifyed"), " valid output stream"));
                }
			}

            Stream templateStream = GrapeCity.CompoundDocument.Storage.OpenStorage(TemplateFilename, true).OpenStream("Workbook");
			WorkbookWriter xlsHandler = new WorkbookWriter(templateStream, contentStream, DataSources);
			xlsHandler.Process(this);
			// Closed only after the writer has finished with contentStream.
			output.Close();
		}
	}
}
