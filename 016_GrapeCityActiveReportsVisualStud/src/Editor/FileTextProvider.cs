/*
 * Supplies report text from a file on disk, keeping a cached copy and a dirty flag. The file is
 * read at construction, and GetText re-reads it on each call until SetText records unsaved edits.
 * Save writes only pending edits, and Dispose tries a final save while ignoring any failure. No
 * COM doc data is produced.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Editor
{
    using System;
    using System.ComponentModel.Design;
    using System.IO;
    using System.Threading.Tasks;
    using GrapeCity.ActiveReports.VisualStudio;
    using GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration;
    using GrapeCity.ActiveReports.VisualStudio.Tools;
    using Microsoft.VisualStudio.Shell;

    internal class FileTextProvider : ITextProvider, IDisposable, IFileTextProvider
    {
        private readonly string _filePath;
        private string _cachedContent;
        private bool _isDirty;

        /// <summary>
        /// Must run on the UI thread. Throws ArgumentNullException for a null item, and
        /// InvalidOperationException when the file name cannot be read or is empty.
        /// </summary>
        public static FileTextProvider Create(EnvDTE.ProjectItem projectItem)
        {
            ThreadHelper.ThrowIfNotOnUIThread();

            if (projectItem == null)
                throw new ArgumentNullException(nameof(projectItem));

            string filePath;
            try
            {
                filePath = projectItem.get_FileNames(0);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Unable to get file path from ProjectItem", ex);
            }

            if (string.IsNullOrEmpty(filePath))
            {
                throw new InvalidOperationException("ProjectItem does not have a valid file path");
            }

            var contentType = projectItem.GetContentType();

            return new FileTextProvider(filePath, contentType);
        }

        private FileTextProvider(string filePath, string contentType)
        {
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentOutOfRangeException(nameof(filePath));

            _filePath = filePath;
            ContentType = contentType;
            // Reads the file right away: a missing file starts out empty, while any other read
            // error is thrown from the constructor.
            Refresh();
        }

        public event Action OnTextChanged;

        public string ContentType { get; }

        public IntPtr GetDocData()
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// After SetText("a"), GetText returns "a" without touching the disk; once Save clears the
        /// flag, the next call reads the file again.
        /// </summary>
        public string GetText()
        {
            if (!_isDirty)
            {
                Refresh();
            }

            return _cachedContent ?? string.Empty;
        }

        public void SetText(string content)
        {
            // A null value is stored as empty text, and it still counts as an edit.
            _cachedContent = content ?? string.Empty;
            _isDirty = true;
        }

        public void Save()
        {
            if (!_isDirty)
                return;

            try
            {
                File.WriteAllText(_filePath, _cachedContent ?? string.Empty);
                // The flag is cleared only after a successful write, so a failed write leaves the
                // edits pending.
                _isDirty = false;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to write file: {_filePath}", ex);
            }
        }

        private void Refresh()
        {
            try
            {
                _cachedContent = File.ReadAllText(_filePath);
                _isDirty = false;
            }
            catch (FileNotFoundException)
            {
                _cachedContent = string.Empty;
                _isDirty = false;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to read file: {_filePath}", ex);
            }
        }

        public async Task<bool> WaitDataAsync(IServiceProvider host)
        {
            // Completes synchronously and is true only when the file exists and holds at least one
            // byte.
            return await Task.FromResult(File.Exists(_filePath) && new FileInfo(_filePath).Length > 0);
        }

        public void Dispose()
        {
            // Pending edits are written here; save errors are swallowed so disposal never throws.
            if (_isDirty)
            {
                try
                {
                    Save();
                }
                catch
                {
                    // Ignore save errors during disposal
                }
            }
        }
    }
}
