using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    // Этот дескриптор идентифицирует источник списка стандартных размеров страниц.
    internal sealed class SizeSourceDescriptor : IEquatable<SizeSourceDescriptor>
    {
        // Псевдо-принтер «Принтер по умолчанию»
        public static SizeSourceDescriptor DefaultPrinter
        {
            get { return new SizeSourceDescriptor(PaperSizeSource.DefaultPrinter, null, DataBindingWizardResources.DefaultPrinterSource); }
        }

        // Псевдо-принтер "Список по умолчанию"
        public static SizeSourceDescriptor StandardList
        {
            get { return new SizeSourceDescriptor(PaperSizeSource.StandardList, null, DataBindingWizardResources.StandardListSource); }
        }

        // Под-метод для создания дескриптора заданного принтера.
        public static SizeSourceDescriptor ForPrinter(string printerName)
        {
            // An empty name is also rejected, even though the exception type says null.
            if (string.IsNullOrEmpty(printerName)) throw new ArgumentNullException("printerName");

            return new SizeSourceDescriptor(PaperSizeSource.SpecificPrinter, printerName, printerName);
        }

        // Обратное преобразование дескриптора из строки.
        public static SizeSourceDescriptor Parse(string displayName)
        {
            // Null or empty text maps to the default printer. Any text other than the two
            // pseudo-printer names is taken as a printer name.
            if (string.IsNullOrEmpty(displayName))
            {
                return DefaultPrinter;
            }

            if (displayName == DataBindingWizardResources.DefaultPrinterSource)
            {
                return DefaultPrinter;
            }
            else if (displayName == DataBindingWizardResources.StandardListSource)
            {
                return StandardList;
            }
            else
            {
                return ForPrinter(displayName);
            }
        }

        // Позволяет скрыть прямое создание экземпляров.
        // PrinterName равен null для псевдо-принтеров.
        // DisplayName будет выводиться в качестве отображаемого имени.
        private SizeSourceDescriptor(PaperSizeSource sourceType, string printerName, string displayName)
        {
            this.SourceType = sourceType;
            this.PrinterName = printerName;
            this.DisplayName = displayName ?? throw new ArgumentNullException("displayName");
        }

        // Источник списка размеров. Может быть псевдо-принтером или конкретным принтером
        // с внутренним списком размеров.
        public PaperSizeSource SourceType { get; }

        // Имя конкретного принтера. null для псевдо-принтеров
        public string PrinterName { get; }

        // Представляет источник списка в интерфейсе.
        public string DisplayName { get; }

        /// <summary>
        /// Предоставляет имя принтера или null если дескриптор не относится к конкретному принтеру.
        /// </summary>
        public string GetPrinterNameForQuery()
        {
            if (SourceType == PaperSizeSource.SpecificPrinter)
            {
                return PrinterName;
            }

            return null;
        }

        public override string ToString()
        {
            return DisplayName;
        }

        #region Equality

        public bool Equals(SizeSourceDescriptor other)
        {
            if (other == null)
            {
                return false;
            }

            // Equality ignores DisplayName and compares printer names without regard to case, so
            // "HP" and "hp" are the same source.
            return this.SourceType == other.SourceType &&
                String.Equals(this.PrinterName, other.PrinterName, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as SizeSourceDescriptor);
        }

        public override int GetHashCode()
        {
            // Matches Equals: the hash uses the same case-insensitive comparer, and a null
            // PrinterName leaves only the source type.
            int code = (int)this.SourceType;
            if (this.PrinterName != null)
            {
                code = (code * 397) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.PrinterName);
            }

            return code;
        }

        #endregion
    }
}
