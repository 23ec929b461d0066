/*
 * Translates UI text through a file-based resource set, using the culture named on the first line
 * of a settings file in the working directory. Static initializers run in textual order, so the
 * language is read before the culture is built from it. GetString is the single lookup that the
 * control, menu and toolbar walkers call, and it falls back to the input text. ChangeResource
 * swaps the resource set and culture and rewrites the settings file so the choice persists.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

namespace Teltavik.Slp.Resource
{
	/// <summary>
	/// ScaleLink Pro 多言語処理を管理するクラス
	/// </summary>
	public class ResourceManage
	{
		private static string myLanguage = GetLanguage();
		private static ResourceManager rm = ResourceManager.CreateFileBasedResourceManager(GetBaseResource(), GetPath(), null);
		/// <summary>
		/// Depends on myLanguage already being set by the first initializer.
		/// </summary>
		private static CultureInfo ci = new CultureInfo(myLanguage);

		private const string SETUP_FILE = "Language.slp";
		private const string LANGUAGE = "Language";

		public const string LANG_BASE_SLP = "slp";
		public const string LANG_BASE_SILK = "mt";

		/// <summary>
		/// Prefers the install folder, then the running executable's folder, and falls back to the
		/// working directory when neither holds the resources file.
		/// </summary>
		private static string GetPath()
		{
			string path = GetInstallPath();
			string mypath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
			string resourceName = GetBaseResource();

			if (File.Exists(Path.Combine(path, resourceName + ".resources")))
			{
				return path;
			}
			else if (File.Exists(Path.Combine(mypath, resourceName + ".resources")))
			{
				return mypath;
			}
			else
			{
				return ".";
			}
		}

		/// <summary>
		/// The base name depends only on whether a particular help file exists in the install
		/// folder.
		/// </summary>
		private static string GetBaseResource()
		{
			if (File.Exists(Path.Combine(GetInstallPath(), "800SeriesSoftwareHelp.chm")))
			{
				return LANG_BASE_SILK;
			}
			else
			{
				return LANG_BASE_SLP;
			}
		}

		public static string GetString(string original)
		{
			string ret = original;

			try
			{
				// A missing key gives null, and any exception is caught, so untranslated text is
				// shown unchanged.
				ret = rm.GetString(original, ci);

				if (ret == null)
				{
					return original;
				}
			}
			catch
			{
				return original;
			}

			return ret;
		}

		public static void ChangeControlText(Control.ControlCollection control_collection)
		{
			try
			{
				foreach (Control c in control_collection)
				{
					//コントロールの親がフォームの場合はタイトルも変更する
					if (c.Parent is Form)
					{
						// This runs once for each child of a form, so the form title is looked up
						// again for every sibling.
						c.Parent.Text = GetString(c.Parent.Text);
					}

					c.Text = GetString(c.Text);

					if (c.Controls.Count >= 1)
					{
						// Recursion reaches nested containers at any depth.
						ChangeControlText(c.Controls);
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.StackTrace);
			}
		}
		/// <summary>
		/// メニューの多言語指令
		/// </summary>
		/// <param name="menu"></param>
		public static void ChangeMenuText(Menu.MenuItemCollection menu)
		{
			foreach (MenuItem mi in menu)
			{
				mi.Text = GetString(mi.Text);
				ChangeMenuText(mi.MenuItems);
			}
		}
		/// <summary>
		/// ツールバーの多言語指令
		/// </summary>
		/// <param name="button_collection"></param>
		public static void ChangeToolBarTipText(ToolBar.ToolBarButtonCollection button_collection)
		{
			foreach (ToolBarButton tbb in button_collection)
			{
				tbb.ToolTipText = GetString(tbb.ToolTipText);
			}
		}

		/// <summary>
		/// 選択されている言語を取得します。
		/// </summary>
		/// <returns>選択中の言語</returns>
		public static string GetLanguage()
		{
			FileStream fs = null;
			StreamReader sr = null;
			string line = "";

			try
			{
				string setUpPath = SETUP_FILE;
				if (!File.Exists(setUpPath)) return "";

				// The relative path resolves against the working directory, the same file
				// ChangeResource writes.
				fs = new FileStream(setUpPath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read);
				sr = new StreamReader(fs);
				line = sr.ReadLine();
				if (line == null)
				{
					return "";
				}
				else
				{
					return line;
				}
			}
			catch
			{
				return "";
			}
			finally
			{
				if (sr != null) sr.Close();
				if (fs != null) fs.Close();
			}
		}

		/// <summary>
		/// "&"を除いた文字列を返します。
		/// "&&"の場合は"&"として扱います。
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public static string RemoveAndItem(string item)
		{
			string aftItem = item;

			if (myLanguage == "")
			{
				// Doubled ampersands are parked as "@" so they survive the single-ampersand
				// removal, e.g. "Save && E&xit" becomes "Save @ Exit" and then "Save & Exit".
				aftItem = aftItem.Replace("&&", "@");
				aftItem = aftItem.Replace("&", "");
				aftItem = aftItem.Replace("@", "&");
			}

			return aftItem;
		}

		/// <summary>
		/// "&"を付けた文字列を返します。
		/// "&"が1つだった場合は"&&"として扱います。
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public static string AddAndItem(string item)
		{
			string aftItem = item;

			if (myLanguage == "")
			{
				aftItem = aftItem.Replace("&", "&&");
			}

			return aftItem;
		}

		/// <summary>
		/// リソースファイルを入れ替えます。
		/// </summary>
		/// <param name="resourceFilePath">入れ替えるリソースファイルのパス</param>
		public static void ChangeResource(string resourceFilePath)
		{
			string baseResource = GetBaseResource();
			// The base name is recomputed so it matches the name stripped from the file name
			// below.
			rm = ResourceManager.CreateFileBasedResourceManager(baseResource, Path.GetDirectoryName(resourceFilePath), null);

			// For "slp.ja-JP.resources" with base "slp", removing ".resources", then "slp", then
			// "." leaves "ja-JP".
			myLanguage = Path.GetFileName(resourceFilePath).Replace(".resources", "").Replace(baseResource, "").Replace(".", "");

			ci = new CultureInfo(myLanguage);

			using (StreamWriter sw = new StreamWriter(SETUP_FILE))
			{
				sw.WriteLine(myLanguage);
			}
		}

		public static void ReleaseResource()
		{
			rm.ReleaseAllResources();
		}

		public static string GetInstallPath()
		{
			string path = @"C:\Teltavik\ScaleLink Pro 5\";

			try
			{
				// If the key is absent OpenSubKey returns null, and the null dereference is caught
				// to restore the default folder.
				RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TELTAVIK\ScaleLink Pro 5\");
				path = (string)reg.GetValue("Path");

				reg.Close();
			}
			catch (NullReferenceException)
			{
                path = @"C:\Teltavik\ScaleLink Pro 5\";
			}
            
			return path;
		}
		
	}
}
