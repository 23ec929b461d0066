/*
 * Converts XAML files whose clr-namespace mappings point at assemblies listed in the assembly map.
 * CreateXamlFile returns an instance only for .xaml files that ProcessContent would change, so
 * every created file needs work. Modify saves any open editor, rewrites the file through
 * ProcessContent, and then saves the child items without editing them.
 */
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.VisualStudio.Converter;
public class XamlFile : IConvertableProjectItem, IDisposable
{
    /// <summary>
    /// Replaced only inside matched clr-namespace mappings whose assembly is mapped, never
    /// elsewhere in the file.
    /// </summary>
    public const string OldNamespace = @"CalroRenamics.ActiveReports";
    public const string NewNamespace = @"GrapeCity.ActiveReports";

    private readonly string _projectItemFileName;
    private readonly ProjectItem _projectItem;
    private readonly IList<string> _childFiles = new List<string>();
    private readonly IList<ProjectItem> _childItems = new List<ProjectItem>();
    private readonly Encoding _encodingToWrite;

    public static XamlFile CreateXamlFile(ProcessingMode processingMode, ProjectItem codeItem, IUIService uiService, Encoding encodingToWrite)
    {
        string projectItemFileName = codeItem.FileNames[0];
        // The extension check ignores case; any other file gives null.
        if (!Path.GetFileName(projectItemFileName).EndsWith(".XAML", StringComparison.InvariantCultureIgnoreCase))
            return null;
        // NeedUpdate reads the whole file and runs ProcessContent, and Modify later reads and
        // processes the file again.
        if (NeedUpdate(projectItemFileName))
            return new XamlFile(processingMode, codeItem, uiService, encodingToWrite);
        return null;
    }

    public XamlFile(ProcessingMode processingMode, ProjectItem codeItem, IUIService uiService, Encoding encodingToWrite)
    {
        _projectItem = codeItem;
        this._projectItemFileName = _projectItem.FileNames[0];
        _encodingToWrite = encodingToWrite;

        // Only direct children are collected; a null collection leaves both lists empty.
        if (_projectItem.ProjectItems != null)
        {
            foreach (ProjectItem child in _projectItem.ProjectItems)
            {
                _childItems.Add(child);
                _childFiles.Add(child.FileNames[0]);
            }
        }
    }
    public void Dispose()
    {
    }

    public Project ContainingProject
    {
        get { return _projectItem.ContainingProject; }
    }

    public string MainFile
    {
        get { return _projectItemFileName; }
    }

    public IList<string> ChildFiles
    {
        get { return _childFiles; }
    }

    public bool Modify(IConvertationContext context)
    {
        if (_projectItem.Document != null)
        {
            _projectItem.Document.Close(vsSaveChanges.vsSaveChangesYes);
        }
        else if (!_projectItem.Saved)
        {
            _projectItem.Save();
        }

        string content;

        using (FileStream fs = new FileStream(_projectItemFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            // The file is read without specifying an encoding but written with _encodingToWrite,
            // so its encoding on disk can change.
            using (StreamReader sr = ARReportConverter.CreateStreamReader(fs))
                content = sr.ReadToEnd();
        }

        content = ProcessContent(content);

        using (FileStream fs = new FileStream(_projectItemFileName, FileMode.Create, FileAccess.Write, FileShare.Read))
        {
            using (StreamWriter sw = new StreamWriter(fs, _encodingToWrite))
                sw.Write(content);
        }

        // Children are only flushed to disk here; their content is not edited.
        foreach (ProjectItem childItem in _childItems)
        {
            if (childItem.Document != null)
            {
                childItem.Document.Close(vsSaveChanges.vsSaveChangesYes);
            }
            else if (!childItem.Saved)
            {
                childItem.Save();
            }
        }

        return true;
    }

    public override String ToString()
    {
        return _projectItemFileName;
    }

    public string GetDisplayName()
    {
        return _projectItemFileName;
    }

    public bool CanBeSkipped => false;

    public static string ProcessContent(string content)
    {
        // Namespace and assembly may contain only letters, digits, underscores and dots, and the
        // match must end at a double quote; for example, clr-namespace:A.B;assembly=C.D" captures
        // A.B and C.D, while anything after the assembly name, such as another semicolon, prevents
        // a match.
        Regex r = new Regex("clr-namespace:(?<namespace>[A-Za-z0-9_\\x2E]*?);assembly=(?<assembly>[A-Za-z0-9_\\x2E]*?)(?:\")");
        foreach (Match mt in r.Matches(content))
        {
            // Mappings with an empty namespace are skipped.
            if (mt.Success && !String.IsNullOrEmpty(mt.Result("${namespace}")))
            {
                string assemName = mt.Result("${assembly}");
                if (!String.IsNullOrEmpty(assemName))
                {
                    // Assemblies that the map does not know, giving null or empty, are left
                    // unchanged.
                    string mapAssemName = ConvertProjectTask.MapAssembly(assemName);
                    if (!string.IsNullOrEmpty(mapAssemName))
                    {
                        string oldClearNamespace = mt.ToString();
                        // "ssembly=" avoids depending on the case of the leading letter. Example:
                        // clr-namespace:CalroRenamics.ActiveReports.Viewer;assembly=X becomes
                        // clr-namespace:GrapeCity.ActiveReports.Viewer;assembly= the mapped name.
                        string newClearNamespace = oldClearNamespace.Replace(OldNamespace, NewNamespace).Replace("ssembly=" + assemName, "ssembly=" + mapAssemName);
                        // Every identical mapping in the file is replaced in this one call, so a
                        // later duplicate match finds nothing left to change.
                        content = content.Replace(oldClearNamespace, newClearNamespace);
                    }
                }
            }
        }
        return content;
    }

    private static bool NeedUpdate(String filePath)
    {
        string content;

        using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            using (StreamReader sr = ARReportConverter.CreateStreamReader(fs))
                content = sr.ReadToEnd();
        }
        // True exactly when ProcessContent would change at least one mapping.
        return content != ProcessContent(content);
    }
}
