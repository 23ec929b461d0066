/*
 * Base for converting web project files: Global.asax, .ashx, .asmx, .aspx, .ascx and web.config.
 * CreateWebFile chooses the subclass from the file name, and the constructor collects the item's
 * child or related project items. Modify saves any open document, reads the main file, applies a
 * fixed namespace rewrite and then the subclass's ProcessContent, and writes the result back in
 * place with the stored encoding. The project's code processor then modifies each collected child
 * item.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Converter;

internal abstract class WebFile : IConvertableProjectItem, IDisposable
{
    private readonly string _projectItemFileName;
    private readonly ProjectItem _projectItem;
    private readonly IList<string> _childFiles = new List<string>();
    private readonly IList<ProjectItem> _allChildItems = new List<ProjectItem>();
    private readonly ProcessingMode _processingMode;

    protected Encoding Encoding;

    protected abstract string ProcessContent(string content, string assemblyAlias);

    public static WebFile CreateWebFile(
        _DTE dte,
        ProcessingMode processingMode,
        ProjectItem webItem,
        IUIService uiService,
        Encoding encoding)
    {
        // Only the file name of the first path is tested, and all comparisons ignore case; for
        // example, "Default.aspx" yields an AspxFile.
        string FindFile = Path.GetFileName(webItem.FileNames[0]);
        if (FindFile.Equals("GLOBAL.ASAX", StringComparison.InvariantCultureIgnoreCase))
            return new AsaxFile(processingMode, webItem, uiService, encoding);
        if (FindFile.EndsWith(".ASHX", StringComparison.InvariantCultureIgnoreCase))
            return new AshxFile(processingMode, webItem, uiService, encoding);
        if (FindFile.EndsWith(".ASMX", StringComparison.InvariantCultureIgnoreCase))
            return new AsmxFile(processingMode, webItem, uiService, encoding);
        // Pages, controls and web.config always get FullUpdate whatever mode is passed, so
        // CanBeSkipped is false for them.
        if (FindFile.EndsWith(".ASCX", StringComparison.InvariantCultureIgnoreCase) ||
            FindFile.EndsWith(".ASPX", StringComparison.InvariantCultureIgnoreCase))
            return new AspxFile(ProcessingMode.FullUpdate, webItem, uiService, encoding);
        // The match uses EndsWith, so both "Web.config" and "myweb.config" are selected.
        if (FindFile.EndsWith("web.config", StringComparison.InvariantCultureIgnoreCase))
            return new WebConfigFile(dte, ProcessingMode.FullUpdate, webItem, uiService, encoding);
        // Any other file name gives null.
        return null;
    }

    protected WebFile(ProcessingMode processingMode, ProjectItem webItem, IUIService uiService, Encoding encoding)
    {
        _processingMode = processingMode;
        _projectItem = webItem;
        this._projectItemFileName = _projectItem.FileNames[0];
        Encoding = encoding;

        // Children listed by the project system are used directly; only when there are none are
        // the web project's related files tried.
        if (_projectItem.ProjectItems != null && _projectItem.ProjectItems.Count > 0)
        {
            foreach (ProjectItem child in _projectItem.ProjectItems)
            {
                _allChildItems.Add(child);
                _childFiles.Add(child.FileNames[0]);
            }
        }
        else
        {
            // A FileNotFoundException while loading the web item is swallowed, leaving both child
            // lists empty.
            try
            {
                WebProjectInit();
            }
            catch (FileNotFoundException)
            {
            }
        }
    }

    private void WebProjectInit()
    {
        VSWebProjectItem vsWebProjectItem = _projectItem.Object as VSWebProjectItem;

        if (vsWebProjectItem != null)
        {
            // RelatedFiles is read only between Load and Unload, and the finally block unloads
            // even if enumeration throws.
            vsWebProjectItem.Load();

            try
            {
                if (vsWebProjectItem.ProjectItem != null)
                {
                    // RelatedFiles is indexed from 1, matching COM collection conventions.
                    for (int i = 1; i <= vsWebProjectItem.RelatedFiles.Count; i++)
                    {
                        ProjectItem relatedItem = vsWebProjectItem.RelatedFiles.Item(i);

                        if (relatedItem != null)
                        {
                            _allChildItems.Add(relatedItem);
                            _childFiles.Add(relatedItem.FileNames[0]);
                        }
                    }
                }
            }
            finally
            {
                vsWebProjectItem.Unload();
            }
        }
    }

    protected ProcessingMode ProcessingMode => _processingMode;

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

    public virtual bool Modify(IConvertationContext context)
    {
        // Without a code processor for the project the method returns false, and no file is
        // touched.
        CodeProcessor codeProcessor = context.FindCodeProcessor(ContainingProject);

        if (codeProcessor == null)
            return false;

        // Closing with save, or saving, pushes editor changes to disk so the read below sees them.
        if (_projectItem.Document != null)
        {
            _projectItem.Document.Close(vsSaveChanges.vsSaveChangesYes);
        }
        else if (!_projectItem.Saved)
        {
            _projectItem.Save();
        }

        string content = ReadFile(Encoding);

        // A literal rename of the old Samples namespace prefix runs before the subclass
        // processing, so ProcessContent already sees the new prefix.
        content = content.Replace("CalroRenamics.ActiveReports.Samples", "GrapeCity.ActiveReports.Samples");
        content = this.ProcessContent(content, codeProcessor.GetAssemblyAlias(_projectItem));

        // FileMode.Create truncates the file, so the content must be fully read before this point;
        // it is written with the encoding given to the constructor.
        using (FileStream fs = new FileStream(_projectItemFileName, FileMode.Create, FileAccess.Write, FileShare.Read))
        {
            using (StreamWriter sw = new StreamWriter(fs, Encoding))
                sw.Write(content);
        }

        // Each child is saved first so the code processor works on the on-disk contents.
        foreach (ProjectItem childItem in _allChildItems)
        {
            if (childItem.Document != null)
            {
                childItem.Document.Close(vsSaveChanges.vsSaveChangesYes);
            }
            else if (!childItem.Saved)
            {
                childItem.Save();
            }

            string childFilePath = childItem.FileNames[0];

            // Load and Unload of the main item's web object surround each child's ModifyCode call;
            // the finally block unloads even when ModifyCode throws, and missing-file errors are
            // ignored on both sides.
            try
            {
                WebProjectItemLoad();
            }
            catch (FileNotFoundException)
            {
            }

            try
            {
                codeProcessor.ModifyCode(childItem, _processingMode);
            }
            finally
            {
                try
                {
                    WebProjectItemUnload();
                }
                catch (FileNotFoundException)
                {
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Opens the main file read-only with FileShare.Read; Modify passes the constructor's Encoding.
    /// </summary>
    protected virtual string ReadFile(Encoding encodingToRead = null)
    {
        using (FileStream fs = new FileStream(_projectItemFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            using (StreamReader sr = ARReportConverter.CreateStreamReader(fs, encodingToRead))
                return sr.ReadToEnd();
        }
    }

    private void WebProjectItemLoad()
    {
        VSWebProjectItem vsWebProjectItem = _projectItem.Object as VSWebProjectItem;

        if (vsWebProjectItem != null)
            vsWebProjectItem.Load();
    }

    private void WebProjectItemUnload()
    {
        VSWebProjectItem vsWebProjectItem = _projectItem.Object as VSWebProjectItem;

        if (vsWebProjectItem != null)
            vsWebProjectItem.Unload();
    }

    public override String ToString()
    {
        return _projectItem.FileNames[0];
    }

    public string GetDisplayName()
    {
        return _projectItem.FileNames[0];
    }

    /// <summary>
    /// Only items created with FullUpdate are reported as not skippable.
    /// </summary>
    public bool CanBeSkipped => _processingMode != ProcessingMode.FullUpdate;

    public void Delete()
    {
        _projectItem.Delete();
    }
}
