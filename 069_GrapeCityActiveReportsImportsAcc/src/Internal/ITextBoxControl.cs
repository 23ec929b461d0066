/*
 * Text box contract adding the bound ControlSource, running-sum mode, grow and shrink flags,
 * format string and decimal places.
 */
namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface ITextBoxControl : ITextControl
    {
        string ControlSource { get; }

        byte RunningSum { get; }

        bool CanGrow { get; }

        bool CanShrink { get; }

        string Format { get; }

        byte DecimalPlaces { get; }
    }
}
