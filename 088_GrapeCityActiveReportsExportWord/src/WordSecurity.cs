using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Export.Word.Page.AssemblyResources;

namespace GrapeCity.ActiveReports.Export.Word
{
	/// <summary>
	/// Settings for the Document Security (Document Protection) feature.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class WordSecurity
	{
		private const string WritePasswordDefault = "";
		private const string PasswordDefault = "";
		private const bool ReadOnlyRecommendedDefault = false;

		private string _writePassword;

		internal WordSecurity(string writePassword, string password, bool readOnlyRecommended)
		{
			WritePassword = writePassword;
			Password = password;
			ReadOnlyRecommended = readOnlyRecommended;
		}

		internal WordSecurity() : this(WritePasswordDefault, PasswordDefault, ReadOnlyRecommendedDefault) { }

		/// <summary>
		/// A case-sensitive password that restricts changes to the output document.
		/// </summary>
		[PasswordPropertyText(true)]
		[DefaultValue(WritePasswordDefault)]
		[ResourceDescription(ResourceKey.WritePasswordDescription)]
		[Page.ResourceDisplayName(ResourceKey.WritePasswordName)]
		public string WritePassword
		{
			get { return _writePassword; }
			set
			{
				// Write passwords longer than 15 characters are rejected with
				// ArgumentOutOfRangeException; null and empty values are accepted.
				if (value != null && value.Length > 15) throw new ArgumentOutOfRangeException(nameof(WritePassword), string.Format(Page.AssemblyResources.Resources.GetString(ResourceKey.PropertyLessThanOrEqual), nameof(WritePassword), 15));
				_writePassword = value;
			}
		}

		/// <summary>
		/// A case-sensitive password that restricts opening a document.
		/// </summary>
		[PasswordPropertyText(true)]
		[DefaultValue(PasswordDefault)]
		[ResourceDescription(ResourceKey.PasswordDescription)]
		[Page.ResourceDisplayName(ResourceKey.PasswordName)]
		public string Password { get; set; }

		/// <summary>
		/// Indicates whether to open a document as read-only by default.
		/// </summary>
		[DefaultValue(ReadOnlyRecommendedDefault)]
		[ResourceDescription(ResourceKey.ReadOnlyRecommendedDescription)]
		[Page.ResourceDisplayName(ResourceKey.ReadOnlyRecommendedName)]
		public bool ReadOnlyRecommended { get; set; }

		/// <summary>
		/// Returns an empty string so the expandable property row shows no summary text in the
		/// property grid.
		/// </summary>
		public override string ToString()
		{
			return string.Empty;
		}
	}
}
