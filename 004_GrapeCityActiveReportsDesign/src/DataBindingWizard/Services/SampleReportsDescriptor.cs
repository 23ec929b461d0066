/*
 * Value types that carry what the wizard lists: a category's name, and a sample report's file
 * path, id, display text and thumbnail path. The report's properties are get-only and set once in
 * its constructor, while a category's Name stays settable.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services
{
    public struct CategoryDescriptor
    {
        public const char CategorySeparator = '/';

        public CategoryDescriptor(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>
    /// Описывает отчёт из набора предусмотренных в визарде.
    /// </summary>
    public struct SampleReportDescriptor
    {
        public string Path { get; }
        public string Id { get; }
        public string Name { get; }
        public string Description { get; }

        /// <summary>
        /// Путь к миниатюре файла.
        /// </summary>
        public string ThumbnailPath { get; }

        /// <summary>
        /// The parameter order differs from the property order (name comes before id), so
        /// positional callers must follow this signature.
        /// </summary>
        public SampleReportDescriptor(string path, string name, string description, string id, string thumbnailPath)
        {
            Path = path;
            Name = name;
            Description = description;
            Id = id;
            ThumbnailPath = thumbnailPath;
        }
    }
}
