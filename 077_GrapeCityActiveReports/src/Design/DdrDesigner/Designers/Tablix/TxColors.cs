using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    /// <summary>
    /// Класс содержащий константные значения использумых цветов.
    /// </summary>
    internal static class TxColors
    {
        /// <summary>
        /// Задает цвет вторичного активного состояния.
        /// </summary>
        public static Color SubAccentColor = Color.FromArgb(unchecked((int)0xFF7690B9));

        /// <summary>
        /// Задает цвет основного активного состояния.
        /// </summary>
        public static Color AccentColor = Color.FromArgb(unchecked((int)0xFF3574D8));

        /// <summary>
        /// Задает цвет резервного активного состояния.
        /// </summary>
        public static Color SupAccentColor = Color.FromArgb(unchecked((int)0xFF28559E));

        /// <summary>
        /// Задает цвет фона неактивных заголовков.
        /// </summary>
        public static Color HeaderBackgroundColor = Color.FromArgb(unchecked((int)0xFFDEDEDE));

        /// <summary>
        /// Задает цвет фона активных заголовков.
        /// </summary>
        public static Color HeaderActiveBackgroundColor = Color.FromArgb(unchecked((int)0xFFBDBDBD));

        /// <summary>
        /// Задает цвет фона выделенных заголовков.
        /// </summary>
        public static Color HeaderSelectedBackgroundColor = Color.FromArgb(unchecked((int)0xFF9DB4D8));

        /// <summary>
        /// Задает цвет границ заголовков.
        /// </summary>
        public static Color HeaderBordersColor = Color.FromArgb(unchecked((int)0xFFADADAD));

        /// <summary>
        /// Задает цвет текста заголовков.
        /// </summary>
        public static Color HeaderGroupColor = Color.FromArgb(unchecked((int)0xFF585858));

        /// <summary>
        /// Задает цвет разделителя областей.
        /// </summary>
        public static Color AreaSeparatorsColor = Color.FromArgb(unchecked((int)0xFFB7B7B7));

        /// <summary>
        /// Задает цвет выделения.
        /// </summary>
        public static Color SelectionHighlightColor = Color.FromArgb(unchecked((int)0x20000000));

        /// <summary>
        /// Задает цвет текста.
        /// </summary>
        public static Color TextColor = Color.FromArgb(unchecked((int)0xFF3C3C3C));
    }
}
