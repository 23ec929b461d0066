/*
 * Report contract whose Open methods return printer, section, group level and control wrappers,
 * each of them disposable. Its properties give width, record source, page bands and picture
 * settings.
 */
using System;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface IReport : IPictureProperties, IDisposable
    {
        IPrinterSettings OpenPrinter();

        /// <summary>
        /// Takes a Section3, the same type IControl.Section returns, so the section holding a
        /// control can be opened.
        /// </summary>
        ISection OpenSection(Section3 sectionIndex);

        IGroupLevel OpenGroupLevel(int groupLevel);

        IControlCollection OpenControlCollection();

        bool HasModule();

        object Module();

        int Width { get; }

        string RecordSource { get; }

        bool PictureTiling { get; }

        byte PicturePages { get; }

        byte PageHeader { get; }

        byte PageFooter { get; }
    }
}
