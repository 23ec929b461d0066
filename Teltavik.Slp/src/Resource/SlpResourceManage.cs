/*
 * Translates user-interface text through a file-based .NET ResourceManager whose language comes
 * from the first line of the Language.slp file. RefleshResourceManager runs from the constructor
 * and from UpdateResourceObject. It picks the base name slp or mt, lets GetLanguage read the
 * stored culture tag and set both the resource file name and the static selected language, then
 * builds the manager and the CultureInfo that GetString uses. ChangeLanguage writes the new tag
 * into Language.slp and then reloads the same way, so the file decides what gets loaded.
 * ChangeControlText and ChangeMenuText walk control and menu trees and swap each text for its
 * translation.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;

namespace Teltavik.Slp.Resource
{
    #region SlpResourceManage
    [Serializable]
    public class SlpResourceManage
    {
        private ResourceManager     rm;
        /// <summary>
        /// Culture passed to every lookup, built from the stored tag: an empty tag gives the
        /// invariant culture, and an unknown tag makes the CultureInfo constructor throw.
        /// </summary>
        private CultureInfo         ci;
        /// <summary>
        /// Static, so it is shared by every instance; only GetLanguage sets it, and only when the
        /// stored tag matches an enum name, so an unmatched tag keeps the previous value (EN at
        /// start).
        /// </summary>
        static private SlpResourceManageLanguage eSelectedLanguage = SlpResourceManageLanguage.EN;

        /// <summary>
        /// A relative path, resolved against the process's current directory both when it is read
        /// and when ChangeLanguage rewrites it.
        /// </summary>
        private string              sCultureSetFileName = "Language.slp";    //Culture文件的名字

        private string              sResourceFileName = "slp.resources";   //资源文件的名字

        private string              sResourceDirectory = "";

        /// <summary>
        /// Tag read from Language.slp, empty for the default language; RemoveAndItem strips
        /// ampersands only while it is empty.
        /// </summary>
        private string              sCultureName = "";       //保存目前的Culture

        static private SlpResourceManage manager = null;

        public string GetCultureName()
        {
            return sCultureName;
        }

        //该类的构造函数
        public SlpResourceManage()
        {
            //先读取Culture文件，确定culture名
            RefleshResourceManager();

        }

        /// <summary>
        /// Creates the shared instance on first call; later calls return that same object, carrying
        /// whatever language was loaded last.
        /// </summary>
        static public SlpResourceManage GetInstance()
        {
            if (manager == null)
            {
                manager = new SlpResourceManage();
            }
            return manager;
        }

        //刷新资源
        public void RefleshResourceManager()
        {
            //读取资源，确定culture名
            string sSlp = "slp";
            // Silk builds use the mt resource set; LangageFileName and ChangeLanguage repeat this
            // choice and must stay in step with it.
            if (Teltavik.Slp.SlpApp.theApp.IsSilkVersion())
            {
                sSlp = "mt";
            }

            // GetLanguage must run before the manager is built, because it also sets
            // sResourceFileName, which GetResourceFilePath reads.
            sCultureName = GetLanguage(sSlp);

            //读取文件
            rm = ResourceManager.CreateFileBasedResourceManager(sSlp, GetResourceFilePath(), null);
            //load resources    
            ci = new CultureInfo(sCultureName);
        }

        //得到资源文件的目录
        private string GetResourceFilePath()
        {
            // Only the directory part is returned; the manager then looks in that directory for
            // the base name plus culture suffix and .resources.
            return Path.GetDirectoryName(sResourceDirectory + sResourceFileName);
        }

        //Get string resource according to the input string. 
        //If resource not found, return the original string
        public string GetString(String original)
        {
            // Falls back to the input both when the set has no entry (null) and when the lookup
            // throws, so callers can pass display text that has no translation.
            try
            {
                string sResourceString = rm.GetString(original, ci);
                if (sResourceString == null)
                {
                    return original;
                }

                return sResourceString;
            }
            catch
            {
                return original;
            }
        }

        public SlpResourceManageLanguage GetSelectedResourceManageLanguage()
        {
            return eSelectedLanguage;
        }
        /// <summary>
        /// One name per enum value in enum order: EN gives the bare base name, others add the enum
        /// name with underscores turned into hyphens, e.g. a value zh_CN gives slp.zh-CN.resources.
        /// </summary>
        public List<string> LangageFileName()
        {
            List<string> LangageFileNameList = new List<string>();

			string sSlp = "slp";
			if ( Teltavik.Slp.SlpApp.theApp.IsSilkVersion())
			{
				sSlp = "mt";
			}

            foreach (string sType in Enum.GetNames(typeof(SlpResourceManageLanguage)))
            {
                string sFileName = sSlp;

                if (sType != SlpResourceManageLanguage.EN.ToString())
                {
                    sFileName = sFileName + "." + sType.Replace("_", "-");
                }

                sFileName = sFileName + ".resources";

                LangageFileNameList.Add(sFileName);
            }

            return LangageFileNameList;
        }
        //Change language to the language in the inputstring
        public void ChangeLanguage(SlpResourceManageLanguage language)
        {
            //repair the resource file name, and save file name

            //save file name
            string sFile = "";

            string sSlp = "slp";
			if ( Teltavik.Slp.SlpApp.theApp.IsSilkVersion())
			{
				sSlp = "mt";
			}
			sFile = sSlp;

            if (language != SlpResourceManageLanguage.EN)
            {
                sFile = sFile + "." + language.ToString().Replace("_", "-");
            }
            sFile = sFile + ".resources";

            // The file is rewritten before the reload below, because GetLanguage reads the
            // language back from this file, not from the argument.
            File.Delete(sCultureSetFileName);
            //写文件
            using (StreamWriter outfile = new StreamWriter(sCultureSetFileName, false, Encoding.Default))
            {
                if (language == SlpResourceManageLanguage.EN)
                {
                    outfile.Write("");
                }
                else
                {
                    // Stores only the tag: slp.zh-CN.resources loses its base prefix and
                    // extension, leaving zh-CN; it is written with no line break, which ReadLine
                    // still returns whole.
                    outfile.Write(sFile.Replace(sSlp + ".", "").Replace(".resources", ""));
                }
            }

            //repair file name
            if (sFile == sSlp + ".EN.resources")
            {
                sFile = sSlp + ".resources";
            }

            sResourceFileName = sFile;

            //get culture info
            sCultureName = GetLanguage(sSlp);

            //读取文件
            rm = ResourceManager.CreateFileBasedResourceManager(sSlp, GetResourceFilePath(), null);
            ci = new CultureInfo(sCultureName); //load resources    
        }
        //遍历所有的Control ，匹配项全部替换
        public void ChangeControlText(Control.ControlCollection control_collection)
        {
            foreach (Control control in control_collection)
            {
                // The caption of the form directly holding this control is translated once per
                // child, so it goes through GetString as many times as the form has top-level
                // controls; text with no entry comes back unchanged.
                if (control.Parent is Form)
                {
                    control.Parent.Text = GetString(control.Parent.Text);
                }

                control.Text = GetString(control.Text);
                // Recurses depth-first so controls inside containers are translated too.
                if (control.Controls.Count >= 1)
                {
                    ChangeControlText(control.Controls);
                }
            }
        }

        //遍历所有的菜单项，匹配项全部替换
        public void ChangeMenuText(Menu.MenuItemCollection menu)
        {
            foreach (MenuItem menuitem in menu)
            {
                menuitem.Text = GetString(menuitem.Text);
                ChangeMenuText(menuitem.MenuItems);
            }
        }

        //取制定的目录下（如Language.slp）的配置文件，得到制定的语言culture名
        private string GetLanguage(string sBaseName)
        {
            // Only the first line is read; a missing file, an empty file or any read error leaves
            // the tag empty, since the catch swallows the exception.
            FileStream fs = null;
            StreamReader streamReader = null;
            string sLanguage = "";
            try
            {
                //如果Culture文件不存在，则缺省语言为英语
                if (!File.Exists(sCultureSetFileName))
                {
					sLanguage = "";
                }
                else
                {
					fs = new FileStream(sCultureSetFileName, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read);
					streamReader = new StreamReader(fs);
					sLanguage = streamReader.ReadLine();

					if (sLanguage == null)
					{
						sLanguage = "";
					}
                }                
            }
            catch
            {
            }
            finally
            {
                if (streamReader != null)
                {
                    streamReader.Close();
                }

                if (fs != null)
                {
                    fs.Close();
                }
            }

            //Remember the selected language
            foreach (SlpResourceManageLanguage language in Enum.GetValues(typeof(SlpResourceManageLanguage)))
            {
                // Matching is case-insensitive against enum names, with underscores read as
                // hyphens, so a stored "zh-CN" matches a value named zh_CN.
                if (language.ToString().Replace("_", "-").ToUpper() == sLanguage.ToUpper())
                {
                    // A match also sets the file name, e.g. tag zh-CN with base slp gives
                    // slp.zh-CN.resources; a tag matching no value leaves the file name unchanged.
                    eSelectedLanguage = language;

                    if (language == SlpResourceManageLanguage.EN)
                    {
                        sResourceFileName = sBaseName + ".resources";
                        break;
                    }
                    else
                    {
                        sResourceFileName = sBaseName + "." + language.ToString().Replace("_", "-") + ".resources";
                        break;
                    }
                }
            }

            //Can not find language setting file, use English
            if (string.IsNullOrEmpty(sLanguage))
            {
                // An empty tag matches no enum name, so this is the step that resets the file name
                // to the base resources for the default language.
                sResourceFileName = sBaseName + ".resources";
            }

            return sLanguage;
        }
        //取消控件文本中符号'&'
        public string RemoveAndItem(string item)
        {
            //保留显示&符号
            string sName = item;
            // Only for the default culture: && is held as @, single & mnemonic markers are
            // dropped, then @ becomes a literal &, so "Save && E&xit" becomes "Save & Exit".
            if (sCultureName == "")
            {
                sName = sName.Replace("&&", "@");
                sName = sName.Replace("&", "");
                sName = sName.Replace("@", "&");
            }

            return sName;
        }

        //更新资源对象
        public Teltavik.Slp.Setup.SlpErrCode UpdateResourceObject()
        {
            //读取资源，确定culture名
            RefleshResourceManager();

            // OK is returned whenever the reload does not throw; failures surface as exceptions,
            // not as error codes.
            return Teltavik.Slp.Setup.SlpErrCode.OK;
        }
    }
    #endregion
}
