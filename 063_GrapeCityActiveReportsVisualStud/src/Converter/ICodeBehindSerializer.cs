/*
 * Contract for generating InitializeComponent text from a report's rpx and code files, also
 * handing back resx bytes and member-variable text as out values.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Converter;

public interface ICodeBehindSerializer
{
    string GetInitializeComponentText(
        System.Text.Encoding encodingToWrite,
        string rpxFileName,
        string codeFileName,
        bool hasDataSource,
        string dsTypeName,
        bool getMemberVariables,
        out byte[] resxData,
        out string memberVariables);
}
