using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.Design;
using GrapeCity.ActiveReports.Export.Html.Section;
using GrapeCity.ActiveReports.Web.Internal;

namespace GrapeCity.ActiveReports.Web
{
	/// <summary>
	/// Provides settings for exporting a <see cref="Export.Html.Page.HtmlDocument" /> to a MHTML format file.
	/// </summary>
	public class MhtExportSettings : BaseExportSettings
	{
		/// <summary>
		/// Gets or sets whether to export the document to fragment HTML page.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_MhtExportSettings_Fragment")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public BoolDefaultExportSetting Fragment { set; get; } = new BoolDefaultExportSetting();
		/// <summary>
		/// Gets or sets whether to output all the pages into single HTML page.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_MhtExportSettings_OutputTOC")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public BoolDefaultExportSetting OutputTOC { set; get; } = new BoolDefaultExportSetting();
		/// <summary>
		/// Gets or sets the target window for the links.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_MhtExportSettings_LinkTarget")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting LinkTarget { set; get; } = new StringDefaultExportSetting();
		/// <summary>
		/// Gets or sets the mode for rendering the exported HTML file to be displayed.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_MhtExportSettings_Mode")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public EnumDefaultExportSetting<Core.Export.Html.Page.RenderMode> Mode { set; get; } = new EnumDefaultExportSetting<Core.Export.Html.Page.RenderMode>();
		/// <summary>
		/// Gets or sets the style for bookmarks.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_MhtExportSettings_BookmarkStyle")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public EnumDefaultExportSetting<BookmarkStyle> BookmarkStyle { set; get; } = new EnumDefaultExportSetting<BookmarkStyle>();
#pragma warning disable CS1591
		/// <summary>
		/// Values are listed without explicit numbers, so each one takes its position from zero:
		/// Big5 is 0 and UnicodeUtf8 is 13. Adding a member anywhere but the end, or reordering
		/// these members, shifts the number of every member after it, so add new character sets at
		/// the end to keep existing numbers stable. The type is nested in MhtExportSettings, so
		/// code outside this class names it as MhtExportSettings.CharacterSets. The CharacterSet
		/// setting below wraps this enum in an EnumDefaultExportSetting.
		/// </summary>
		public enum CharacterSets
		{
			/// <summary>
			/// As the first member, Big5 is what default(CharacterSets) yields and what an unset
			/// enum field of this type holds. The UTF-8 default described on CharacterSet therefore
			/// has to come from somewhere other than this enum's zero value.
			/// </summary>
			Big5,
			EucJp,
			HzGb2312,
			Ibm850,
			Iso2022Jp,
			Iso8859_1,
			Iso8859_2,
			Iso8859_5,
			Iso8859_6,
			Koi8r,
			Ksc5601,
			ShiftJis,
			/// <summary>
			/// UnicodeUtf16 and UnicodeUtf8 are separate members, so picking one never implies the
			/// other. Keep both names exactly as they are if page markup or saved settings already
			/// use them.
			/// </summary>
			UnicodeUtf16,
			UnicodeUtf8,
		}
#pragma warning restore CS1591
		/// <summary>
		/// Gets or sets the character set used to encode the exported file. The default value is UTF-8.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_MhtExportSettings_CharacterSet")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public EnumDefaultExportSetting<CharacterSets> CharacterSet { set; get; } = new EnumDefaultExportSetting<CharacterSets>();
		/// <summary>
		/// Gets or sets whether to create a frames on the output page.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_MhtExportSettings_CreateFramesetPage")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public BoolDefaultExportSetting CreateFramesetPage { set; get; } = new BoolDefaultExportSetting();
		/// <summary>
		/// Gets or sets whether to include the &lt;HTML&gt; &lt;HEAD&gt; &lt;/HEAD&gt; and related tags first in the exported file.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_MhtExportSettings_IncludeHtmlHeader")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public BoolDefaultExportSetting IncludeHtmlHeader { set; get; } = new BoolDefaultExportSetting();
		/// <summary>
		/// Gets or sets whether to include page margins information in the exported file.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_MhtExportSettings_IncludePageMargins")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public BoolDefaultExportSetting IncludePageMargins { set; get; } = new BoolDefaultExportSetting();
		/// <summary>
		/// Gets or sets whether each page is separated into a distinct file.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_MhtExportSettings_MultiPage")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public BoolDefaultExportSetting MultiPage { set; get; } = new BoolDefaultExportSetting();
		/// <summary>
		/// Gets or sets the type of the exported file
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_MhtExportSettings_OutputType")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public EnumDefaultExportSetting<HtmlOutputType> OutputType { set; get; } = new EnumDefaultExportSetting<HtmlOutputType>();
		/// <summary>
		/// Gets or sets whether to include the page number in the exported file.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_MhtExportSettings_Pagination")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public BoolDefaultExportSetting Pagination { set; get; } = new BoolDefaultExportSetting();
		/// <summary>
		/// Gets or sets whether to remove vertical space that holds paginated pages together.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_MhtExportSettings_RemoveVerticalSpace")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public BoolDefaultExportSetting RemoveVerticalSpace { set; get; } = new BoolDefaultExportSetting();
		/// <summary>
		/// Gets or sets the title for the exported HTML file.
		/// </summary>
		[LocalizedDescription("Properties_DefaultExportSettings_MhtExportSettings_Title")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentProperty(true)]
		public StringDefaultExportSetting Title { set; get; } = new StringDefaultExportSetting();
	}
}
