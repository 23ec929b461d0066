using GrapeCity.ActiveReports.Export.Excel.Page.AssemblyResources;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    /// <summary>
    /// Представляет настройки экспорта в формат Excel 2007+. Этот класс не наследуется.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class XlsxSettings
    {
        /// <summary>
        /// Инициализирует свойства <see cref="XlsxSettings"/> по умолчанию.
        /// </summary>
        public XlsxSettings()
        {
            // Security has a private setter, so it must be created here, before ApplyDefaults
            // runs. This instance is the only one the object ever holds.
            this.Security = new ExcelRenderingExtensionSecurity();
            // ApplyDefaults is not shown here. The UseCompression initializer has already set true
            // before this call runs.
            this.ApplyDefaults();
        }

        /// <summary>
        /// Задаёт или возвращает должен ли файл быть сжат архивацией. Свойство используется при экспорте в формат Excel 2007+.
        /// Значение по умолчанию — true.
        /// </summary>
        [DefaultValue(true)]
        [ResourceDescription("Desc_UseCompression")]
        [ResourceDisplayName("UseCompressionName")]
        public bool UseCompression { get; set; } = true;
        /// <summary>
        /// Возвращает значения, определяющие защиту документа в формате Excel 2007+.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ResourceDescription("Desc_Security")]
        [ResourceDisplayName("SecurityName")]
        public ExcelRenderingExtensionSecurity Security { get; private set; } 

        /// <summary>
        /// Задаёт или возвращает значение, указывающее кто является владельцем документа.
        /// </summary>
        [ResourceDescription("Desc_Author")]
        [ResourceDisplayName("AuthorName")]
        public string Author { get; set; }

        /// <summary>
        /// Задаёт или возвращает значения, определяющие заголовок документа в формате Excel 2007+.
        /// </summary>
        [ResourceDescription("Desc_Title")]
        [ResourceDisplayName("TitleName")]
        public string Title { get; set; }

        /// <summary>
        /// Задаёт или возвращает категорию документа в формате Excel 2007+.
        /// </summary>
        [ResourceDescription("Desc_Categories")]
        [ResourceDisplayName("CategoriesName")]
        public string Categories { get; set; }

        /// <summary>
        /// Задаёт или возвращает направление всех страниц листа экспорта в формат Excel 2007+.
        /// </summary>
        [DefaultValue(false)]
        [ResourceDescription("Desc_RightToLeft")]
        [ResourceDisplayName("RightToLeftName")]
        public bool RightToLeft { get; set; }

        /// <summary>
        /// Задает или возвращает версию формата Excel. 
        /// </summary>
        [DefaultValue(OpenXmlStandard.Transitional)]
        [ResourceDescription("Desc_OpenXmlStandard")]
        [ResourceDisplayName("OpenXmlStandardName")]
        public OpenXmlStandard OpenXmlStandard { get; set; }

        /// <summary>
        /// Задаёт или возвращает должны ли экспортироваться изображения.
        /// </summary>
        [DefaultValue(true)]
        [ExcelTdResourceDescription("Desc_AllowImages")]
        [ExcelTdResourceDisplayName("AllowImagesName")]
        public bool AllowImages { get; set; }

        /// <summary>
        /// Задаёт или возвращает, нужно ли документу автоматически подбирать высоту строк для элементов отчета.
        /// </summary>
        [DefaultValue(false)]
        [ExcelTdResourceDescription("Desc_AutoRowsHeight")]
        [ExcelTdResourceDisplayName("AutoRowsHeightName")]
        public bool AutoRowsHeight { get; set; }

        /// <summary>
        /// Возвращает текстовое представление класса.
        /// </summary>
        /// <returns>Текстовое представление этого экземпляра класса, выраженное строкой.</returns>
        public override string ToString()
        {
            // Returns an empty string so the expanded node in a property grid shows no summary
            // text.
            return string.Empty;
        }
    }
}
