/*
 * Puts line and text file writes, line reads, and file and directory existence checks behind one
 * interface.
 */
namespace GrapeCity.ActiveReports.Web.Design 
{
    public interface IFileSystem
    {
        void WriteAllLines(string fileName, System.Collections.Generic.IEnumerable<string> data);
        void WriteAllText(string fileName, string data);
        bool DirectoryExists(string projectDir);
        bool FileExists(string fileName);
        string[] ReadAllLines(string fullName);        
    }
}
