/*
 * Packs the CSV files found under a set directory into one zip archive and manages the zip files
 * kept in that directory. Callers set FileDirectoryPath, and ZipFileCreateName for ZipFileCreate,
 * on the shared instance first. getAllFies collects every *.csv in the directory and its
 * subdirectories into a table of full path to last-write time, which both ZipFileCreate and
 * GetZipFileName read. GetZipFileName turns dates embedded in CSV names into a min-max label.
 * RemoveZipFile deletes zips whose embedded date plus the configured keep days lies before today,
 * and ConfirmZip reports whether a zip was written since a given weekday.
 */
using System;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Collections;
using Teltavik.Slp.Resource;
using ICSharpCode.SharpZipLib.Checksum;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.ScaleDb
{
    public class FileZipCreate
    {
        private static FileZipCreate filezipcreate;
        private string zipfilecreatename;
        private string filesdirectorypath;
        /// <summary>
        /// Length of the last segment of filesdirectorypath, set by getAllFies; ZipFileCreate uses
        /// it to keep that directory's name at the start of each entry name.
        /// </summary>
        private int dirnamelength;
        /// <summary>
        /// Deflate level passed to SetLevel, from 0 (store only) to 9 (best).
        /// </summary>
        private int ziplevel = 6;

        public FileZipCreate()
        {

        }

        public string ZipFileCreateName
        {
            get { return zipfilecreatename; }
            set { zipfilecreatename = value; }
        }

        public string FileDirectoryPath
        {
            get { return filesdirectorypath; }
            set { filesdirectorypath = value; }
        }

        public int ZipLevel
        {
            get { return ziplevel; }
            set { ziplevel = value; }
        }

        /// <summary>
        /// One shared instance; its path settings persist between callers, so each caller sets them
        /// before use.
        /// </summary>
        public static FileZipCreate ZipFileInstance()
        {
            if (filezipcreate == null)
            {
                filezipcreate = new FileZipCreate();
            }
            return filezipcreate;
        }

        //zip file create
        public void ZipFileCreate()
        {
            // The zip file is created before the file list is checked, so with no CSV files an
            // empty file is briefly created, then closed and removed.
            ZipOutputStream zipStream = new ZipOutputStream(File.Create(zipfilecreatename));

            zipStream.SetLevel(ziplevel);//0-9  

            Crc32 crc32 = new Crc32();

            // Must run before any entry name is built, because getAllFies sets dirnamelength.
            Hashtable fileList = getAllFies();

            if (fileList.Count < 1)
            {
                zipStream.Close();
                File.Delete(zipfilecreatename);
                return;
            }

            // Hashtable order is not defined, so entry order in the archive need not follow
            // directory order.
            foreach (DictionaryEntry de in fileList)
            {
                FileStream fileStream = File.OpenRead(de.Key.ToString());
                long filelength = fileStream.Length;
                // The whole file is read into memory so its size and CRC can be set on the entry
                // before PutNextEntry.
                byte[] buffer = new byte[filelength];
                fileStream.Read(buffer, 0, buffer.Length);

                // Keeps the path from the top directory's name on: for C:\data\Tran\ (13
                // characters) with name Tran, the cut starts at 13 - 4 - 1 = 8, so
                // C:\data\Tran\a.csv becomes Tran\a.csv.
                ZipEntry entry = new ZipEntry(de.Key.ToString().Substring(filesdirectorypath.Length - dirnamelength - 1));

                // Entry time is the file's last-write time from the table, not the time of
                // zipping.
                entry.DateTime = (DateTime)de.Value;

                entry.Size = filelength;
                fileStream.Close();

                crc32.Reset();
                crc32.Update(buffer);

                entry.Crc = crc32.Value;
                zipStream.PutNextEntry(entry);
                zipStream.Write(buffer, 0, buffer.Length);
            }
            zipStream.Finish();
            zipStream.Close();
        }

        public string GetZipFileName()
        {
            // Returns null with no CSV files; otherwise "min-max" of the keys found, or just "-"
            // when no name yields a key, since concatenating null strings adds nothing.
            Hashtable fileslist = getAllFies();

            if (fileslist.Count < 1)
            {
                return null;
            }

            string strMinFileName = null;
            string strMaxFileName = null;
            bool bIsFirst = true;

            string strName = string.Empty;
            string strFileExt = string.Empty;
            int pos = -1;

            foreach (DictionaryEntry de in fileslist)
            {
                try
                {
                    strFileExt = Path.GetFileNameWithoutExtension(de.Key.ToString());
                    // The eight characters after Tran are read as DDMMYYYY; if Tran is absent,
                    // IndexOf gives -1 and pos becomes 3, so digits are taken from the fourth
                    // character.
                    pos = strFileExt.IndexOf("Tran") + 4;
                    if (strFileExt.Length - pos >= 8)
                    {
                        // Reordered to YYYYMMDD so CompareValue can split it; a name whose digits
                        // fail to parse makes CompareValue throw, the catch below swallows that,
                        // and the file is skipped.
                        strName = strFileExt.Substring(pos + 4, 4) + strFileExt.Substring(pos + 2, 2) + strFileExt.Substring(pos, 2);

                        if (bIsFirst)
                        {
                            strMinFileName = strName;
                            strMaxFileName = strName;
                            bIsFirst = false;
                        }
                        else
                        {
                            CompareValue(ref strMinFileName, ref strMaxFileName, strName);
                        }
                    }
                }
                catch(Exception)
                {

                }
            }
            
            return strMinFileName + "-" + strMaxFileName;
        }

        /// <summary>
        /// Compares year, then month, then day as integers; a key with the same year and month as
        /// the minimum but a smaller day replaces only the minimum, and the maximum is checked
        /// separately afterwards.
        /// </summary>
        private void CompareValue(ref string strMinFileName,ref string strMaxFileName,string strName)
        {
            int nMinyear = Convert.ToInt32(strMinFileName.Substring(0, 4));
            int nMinmonth = Convert.ToInt32(strMinFileName.Substring(4, 2));
            int nMinday = Convert.ToInt32(strMinFileName.Substring(6));

            int nyear = Convert.ToInt32(strName.Substring(0, 4));
            int nmonth = Convert.ToInt32(strName.Substring(4, 2));
            int nday = Convert.ToInt32(strName.Substring(6));

            if (nyear == nMinyear)
            {
                if (nmonth == nMinmonth)
                {
                    if (nday < nMinday)
                    {
                        strMinFileName = strName;
                    }
                }
                else
                {
                    if (nmonth < nMinmonth)
                    {
                        strMinFileName = strName;
                    }
                }
            }
            else
            {
                if (nyear < nMinyear)
                {
                    strMinFileName = strName;
                }
            }

            int nMaxyear = Convert.ToInt32(strMaxFileName.Substring(0, 4));
            int nMaxmonth = Convert.ToInt32(strMaxFileName.Substring(4, 2));
            int nMaxday = Convert.ToInt32(strMaxFileName.Substring(6));

            if (nyear == nMaxyear)
            {
                if (nmonth == nMaxmonth)
                {
                    if (nday > nMaxday)
                    {
                        strMaxFileName = strName;
                        return;
                    }
                }
                else
                {
                    if (nmonth > nMaxmonth)
                    {
                        strMaxFileName = strName;
                        return;
                    }
                }
            }
            else
            {
                if (nyear > nMaxyear)
                {
                    strMaxFileName = strName;
                }
            }
        }

        /// <summary>
        /// True only when SelectDate's date is strictly before today's; the same day or later gives
        /// false, and time of day is ignored.
        /// </summary>
        private bool CompareValue(DateTime SelectDate)
        {
            int nyear = SelectDate.Year;
            int nmonth = SelectDate.Month;
            int nday = SelectDate.Day;

            if (DateTime.Now.Year == nyear)
            {
                if (DateTime.Now.Month == nmonth)
                {
                    if (DateTime.Now.Day > nday)
                    {
                        return true;
                    }
                }
                else
                {
                    if (DateTime.Now.Month > nmonth)
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (DateTime.Now.Year > nyear)
                {
                    return true;
                }
            }
            return false;
        }

        private Hashtable getAllFies()
        {
            // A missing directory gives an empty table, so ZipFileCreate removes its empty archive
            // and GetZipFileName returns null; keys are full paths, so each file appears once.
            Hashtable FilesList = new Hashtable();
            DirectoryInfo dir = new DirectoryInfo(filesdirectorypath);
            if (!dir.Exists)
            {
                ResourceManage.GetString("FileNotFound");
                return FilesList;
            }
            dirnamelength = dir.Name.Length;
            getAllDirFiles(dir, FilesList);
            // The top directory is scanned first, then every subdirectory below it recursively.
            getAllDirsFiles(dir.GetDirectories(), FilesList);

            return FilesList;
        }

        private void getAllDirsFiles(DirectoryInfo[] dirs, Hashtable filesList)
        {
            foreach (DirectoryInfo dir in dirs)
            {
                foreach (FileInfo file in dir.GetFiles("*.csv"))
                {
                    filesList.Add(file.FullName, file.LastWriteTime);
                }

                getAllDirsFiles(dir.GetDirectories(), filesList);
            }
        }

        private void getAllDirFiles(DirectoryInfo dir, Hashtable filesList)
        {
            foreach (FileInfo file in dir.GetFiles("*.csv"))
            {
                filesList.Add(file.FullName, file.LastWriteTime);
            }
        }

        /// <summary>
        /// Top level only, unlike the CSV scan; ConfirmZip uses it.
        /// </summary>
        private void getAllZipFiles(DirectoryInfo dir, Hashtable filesList)
        {
            foreach (FileInfo file in dir.GetFiles("*.zip"))
            {
                filesList.Add(file.FullName, file.LastWriteTime);
            }
        }

        /// <summary>
        /// Deletes *.csv only in the top directory, then hands the directory to
        /// SlpUtils.DeleteDirectory when no files of any kind remain there; subdirectories are not
        /// checked.
        /// </summary>
        public void DelAllDirFiles()
        {
            DirectoryInfo dir = new DirectoryInfo(filesdirectorypath);
            if (!dir.Exists)
            {
                ResourceManage.GetString("FileNotFound");
                return;
            }
            dirnamelength = dir.Name.Length;
            foreach (FileInfo file in dir.GetFiles("*.csv"))
            {
                file.Delete();
            }

            if (dir.GetFiles().Length == 0)
            {
                SlpUtils.DeleteDirectory(dir.FullName);
            }
        }

        public void RemoveZipFile()
        {
            DirectoryInfo dir = new DirectoryInfo(filesdirectorypath);
            if (!dir.Exists)
            {
                ResourceManage.GetString("FileNotFound");
                return;
            }
            dirnamelength = dir.Name.Length;
            foreach (FileInfo file in dir.GetFiles("*.zip"))
            {
                // Each zip name must end in YYYYMMDD.zip: the last 12 characters are taken and
                // their first 8 parsed, and a shorter or non-numeric name throws out of the loop,
                // leaving later zips unchecked.
                string fileName = file.Name.Substring(file.Name.Length - 12);
                fileName = fileName.Substring(0, 8);

                DateTime dt = new DateTime(Convert.ToInt32(fileName.Substring(0, 4)), Convert.ToInt32(fileName.Substring(4, 2)), Convert.ToInt32(fileName.Substring(6)));
                // With a keep setting of 7, a zip is deleted once today is later than its embedded
                // date plus 7 days.
                dt = dt.AddDays(SlpApp.theApp.theSetup.m_GeneralSettings.m_nTransactionDataKeepDays);

                if (CompareValue(dt))
                {
                    file.Delete();
                }
            }
        }

        /// <summary>
        /// True if any top-level zip was last written at or after midnight of the most recent
        /// earlier occurrence of dayOfWeek; false when the directory or its zips are absent.
        /// </summary>
        public bool ConfirmZip(DayOfWeek dayOfWeek)
        {
            DirectoryInfo dir = new DirectoryInfo(filesdirectorypath);

            Hashtable FilesList = new Hashtable();

            if (!dir.Exists)
            {
                return false;
            }

            getAllZipFiles(dir, FilesList);

            if (FilesList.Count < 1)
            {
                return false;
            }

            // Today is midnight, so the threshold covers the whole target day.
            DateTime dt = DateTime.Today;

            //The day to press zip confirm
            DateTime dtPressDT = DateTime.Now; ;

            //get system current dayOfWeek
            DayOfWeek today = dt.DayOfWeek;

            int nDifference = 0;

            //The day to press zip confirm is this week
            if (today > dayOfWeek)
            {
                // For example, today Friday (5) and dayOfWeek Monday (1): difference 4, so this
                // Monday at midnight.
                nDifference = today - dayOfWeek;

                //Backtrack to the last day of the week
                dtPressDT = dt.AddDays(-nDifference);

                if (PressFileExist(dtPressDT, FilesList))
                {
                    return true;
                }
            }

            //The day to press zip confirm is last week
            if (today <= dayOfWeek)
            {
                // Zero or negative here, so the offset lands in the previous week: today Monday
                // (1) and dayOfWeek Wednesday (3) give -2, and AddDays(2 - 7) goes back 5 days; on
                // the same weekday it goes back a full 7 days.
                nDifference = today - dayOfWeek;

                //Backtrack to the last day of the week
                dtPressDT = dt.AddDays(-nDifference - 7);

                if (PressFileExist(dtPressDT, FilesList))
                {
                    return true;
                }
            }

            return false;
        }

        private bool PressFileExist(DateTime dtPressDT, Hashtable FilesList)
        {
            foreach (DictionaryEntry item in FilesList)
            {
                // Inclusive: a zip written exactly at the threshold counts.
                if ((DateTime)item.Value >= dtPressDT)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
