using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Settings
{
	/// <summary>
	/// Attachment information.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class AttachmentInfo
	{
		#region Fields
		private string _name;
		/// <summary>
		/// Both fields stay null until assigned, so a new instance has neither name nor content.
		/// </summary>
		private byte[] _content;
		#endregion

		/// <summary>
		/// File name.
		/// </summary>
		public string Name
		{
			get => _name;
			set
			{
				// Null and empty names are both rejected, since the name also keys the embedded
				// file entry.
				if (string.IsNullOrEmpty(value))
					throw new ArgumentNullException(nameof(value));
				_name = value;
			}
		}

		/// <summary>
		/// Gets or sets the MIME type.
		/// </summary>
		public string MIMEType { get; set; }

		/// <summary>
		/// Creation date.
		/// </summary>
		public DateTime? CreationDate { get; set; }

		/// <summary>
		/// Modification date.
		/// </summary>
		public DateTime? ModificationDate { get; set; }

		/// <summary>
		/// Gets or sets the relationship between the document and the embedded file.
		/// </summary>
		public Relationship Relationship { get; set; }

		/// <summary>
		/// Gets attachment content.
		/// </summary>
		public byte[] Content
		{
			get => _content;
			set
			{
				// Only null is rejected; an empty array is accepted.
				if (value == null)
					throw new ArgumentNullException(nameof(value));
				_content = value;
			}
		}

		/// <summary>
		/// File description.
		/// </summary>
		public string Description { get; set; }
	}
}
