/*
 * Describes one file to embed in an exported PDF. The Name setter rejects null or empty text and
 * the Content setter rejects null.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Settings
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class AttachmentInfo
	{
		private string _name;
		private byte[] _content;

		public string Name
		{
			get { return _name; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException(nameof(value));
				}

				_name = value;
			}
		}

		public string MIMEType { get; set; }

		public DateTime? CreationDate { get; set; }

		public DateTime? ModificationDate { get; set; }

		/// <summary>
		/// Relationship.None leaves the relationship unset when the file is embedded.
		/// </summary>
		public Relationship Relationship { get; set; }

		public byte[] Content
		{
			get { return _content; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(nameof(value));
				}

				_content = value;
			}
		}

		public string Description { get; set; }
	}
}
