/*
 * Implements the designer IToolboxService on top of the Visual Studio toolbox (IVsToolbox), which
 * it takes from the service provider at construction. Items travel as OLE data objects carrying a
 * ToolboxItem: AddToolboxItem wraps one with its label and bitmap, while GetToolboxItems and the
 * selection methods unwrap them. Category lookups enumerate the toolbox tabs by name each time,
 * and adding an item first scans its category so a display name appears there only once.
 */
using System.ComponentModel.Design;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using IOleDataObject = Microsoft.VisualStudio.OLE.Interop.IDataObject;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using Microsoft.VisualStudio;

namespace GrapeCity.ActiveReports.VisualStudio.Editor
{
	internal sealed class ToolBoxServiceVS : IToolboxService
	{
		public ToolBoxServiceVS(IServiceProvider serviceProvider, EditorPane editorPane)
		{
			if (serviceProvider == null)
			{
				throw new NullReferenceException("ServiceProvider");
			}
			// The pane is kept for SelectedToolboxItemUsed, which activates it after a toolbox
			// item is consumed.
			_editorPane = editorPane;
			_toolbox = (IVsToolbox)serviceProvider.GetService(typeof(SVsToolbox));

		}

		public void AddToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem, string category)
		{
			if (toolboxItem == null)
			{
				throw new ArgumentNullException("toolboxItem");
			}
			if (category == null)
			{
				throw new ArgumentNullException("category");
			}
			// The duplicate check goes through GetToolboxItems, so an empty category throws
			// ArgumentNullException from ContainsCategory, and a category with no tab yet counts
			// as no match and the item is added.
			if (ContainsItem(category, toolboxItem.DisplayName))
			{
				return;
			}
			OleDataObject oleDataObject = new OleDataObject();
			// The item is stored under the ToolboxItem type format, the same key GetToolboxItems
			// reads back.
			oleDataObject.SetData(typeof(System.Drawing.Design.ToolboxItem), toolboxItem);
			TBXITEMINFO[] pItemInfo = new TBXITEMINFO[1];
			pItemInfo[0].bstrText = toolboxItem.DisplayName;

			// Magenta is both the transparency key and the colour treated as transparent in the
			// 16-bit bitmap conversion.
			pItemInfo[0].clrTransparent = (uint)ColorTranslator.ToWin32(Color.Magenta);
			pItemInfo[0].hBmp = ControlPaint.CreateHBitmap16Bit(toolboxItem.Bitmap, Color.Magenta);
			pItemInfo[0].dwFlags = (uint)__TBXITEMINFOFLAGS.TBXIF_DONTPERSISTBMP;
			// A failing HRESULT from AddItem is thrown as an exception, so DataUsed is skipped.
			ErrorHandler.ThrowOnFailure(_toolbox.AddItem(oleDataObject, pItemInfo, category));
			_toolbox.DataUsed();
		}

		public System.Drawing.Design.ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host)
		{
			// Only WinForms DataObject payloads are understood; anything else yields null and the
			// host is ignored.
			if (serializedObject is System.Windows.Forms.DataObject dataObject)
			{
				return (dataObject).GetData(typeof(System.Drawing.Design.ToolboxItem)) as System.Drawing.Design.ToolboxItem;
			}
			return null;

		}

		public ToolboxItemCollection GetToolboxItems(string category)
		{
			// An unknown category returns null rather than an empty collection, which ContainsItem
			// treats as no match; a null or empty name throws.
			if (!ContainsCategory(category))
			{
				return null;
			}
			ErrorHandler.ThrowOnFailure(_toolbox.EnumItems(category, out var enumToolboxItems));
			var itemsList = new List<System.Drawing.Design.ToolboxItem>();
			uint pceltFetched;
			IOleDataObject[] pptbxitem = new IOleDataObject[1];
			// Items are pulled one at a time; Next returning S_OK (0) means one was delivered, and
			// any other code ends the loop.
			while (enumToolboxItems.Next(1u, pptbxitem, out pceltFetched) == 0)
			{
				// A success code with nothing fetched returns null, dropping the items gathered so
				// far.
				if (pceltFetched == 0)
				{
					return null;
				}
				// Wrapping the raw OLE object lets the WinForms data API look up the ToolboxItem
				// format; entries without it are skipped.
				OleDataObject oleDataObject = new OleDataObject(pptbxitem[0]);
				if ((oleDataObject).GetDataPresent(typeof(System.Drawing.Design.ToolboxItem)))
				{
					if ((oleDataObject).GetData(typeof(System.Drawing.Design.ToolboxItem)) is not System.Drawing.Design.ToolboxItem toolboxItem)
					{
						continue;
					}
					itemsList.Add(toolboxItem);
				}
			}
			return new ToolboxItemCollection(itemsList.ToArray());

		}

		public bool IsToolboxItem(object serializedObject, IDesignerHost host)
		{
			// True only for a WinForms DataObject carrying the ToolboxItem format; the host is
			// ignored.
			return serializedObject is System.Windows.Forms.DataObject dataObject && (dataObject).GetDataPresent(typeof(System.Drawing.Design.ToolboxItem));
		}

		public System.Drawing.Design.ToolboxItem GetSelectedToolboxItem(IDesignerHost host)
		{
			return GetSelectedToolboxItem();
		}

		public System.Drawing.Design.ToolboxItem GetSelectedToolboxItem()
		{
			// When nothing is selected or the data is not a WinForms DataObject, null is returned.
			_toolbox.GetData(out var objectIsSelected);
			if (objectIsSelected is System.Windows.Forms.DataObject dataObject)
			{
				return (dataObject).GetData(typeof(System.Drawing.Design.ToolboxItem)) as System.Drawing.Design.ToolboxItem;
			}
			return null;
		}

		public void Refresh()
		{
			_toolbox.UpdateToolboxUI();
		}

		public bool SetCursor()
		{
			// Only S_OK counts as handled; any other HRESULT, S_FALSE included, gives false.
			return _toolbox.SetCursor() == 0;

		}

		public void SelectedToolboxItemUsed()
		{
			// Marks the selected item as consumed, then returns focus to the editor pane.
			_toolbox.DataUsed();
			_editorPane.Activate();
		}

		public string SelectedCategory
		{
			get
			{
				_toolbox.GetTab(out string result);
				return result;
			}
			set
			{
				// A name with no matching tab throws ArgumentOutOfRangeException; null or empty
				// throws ArgumentNullException from ContainsCategory.
				if (!ContainsCategory(value))
				{
					throw new ArgumentOutOfRangeException("value");
				}
				_toolbox.SelectTab(value);

			}
		}

		public void AddCreator(ToolboxItemCreatorCallback creator, string format)
		{
			throw new NotImplementedException();
		}

		public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host)
		{
			throw new NotImplementedException();
		}

		public void AddLinkedToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem, IDesignerHost host)
		{
			throw new NotImplementedException();
		}

		public void AddLinkedToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem, string category, IDesignerHost host)
		{
			throw new NotImplementedException();
		}

		public void AddToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem)
		{
			throw new NotImplementedException();
		}

		public ToolboxItemCollection GetToolboxItems()
		{
			throw new NotImplementedException();
		}

		public System.Drawing.Design.ToolboxItem DeserializeToolboxItem(object serializedObject)
		{
			throw new NotImplementedException();
		}

		public ToolboxItemCollection GetToolboxItems(IDesignerHost host)
		{
			throw new NotImplementedException();
		}

		public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host)
		{
			throw new NotImplementedException();
		}

		public bool IsSupported(object serializedObject, IDesignerHost host)
		{
			throw new NotImplementedException();
		}

		public bool IsSupported(object serializedObject, ICollection filterAttributes)
		{
			throw new NotImplementedException();
		}

		public void RemoveCreator(string format)
		{
			throw new NotImplementedException();
		}

		public void RemoveCreator(string format, IDesignerHost host)
		{
			throw new NotImplementedException();
		}

		public void RemoveToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem)
		{
			throw new NotImplementedException();
		}

		public void RemoveToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem, string category)
		{

		}

		public object SerializeToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem)
		{
			throw new NotImplementedException();
		}

		public void SetSelectedToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem)
		{
			throw new NotImplementedException();
		}

		public bool IsToolboxItem(object serializedObject)
		{
			throw new NotImplementedException();
		}

		public CategoryNameCollection CategoryNames
		{
			get
			{
				// Every read re-enumerates the toolbox tabs, so each ContainsCategory call is a
				// full pass over them.
				ErrorHandler.ThrowOnFailure(_toolbox.EnumTabs(out var enumToolboxTabs));
				var categoryNamesList = new List<string>();
				uint pceltFetched;
				string[] pptbxitem = new string[1];
				while (enumToolboxTabs.Next(1u, pptbxitem, out pceltFetched) == 0)
				{
					// Unlike GetToolboxItems, an empty fetch ends the loop and keeps the names
					// collected so far.
					if (pceltFetched == 0)
					{
						break;
					}
					categoryNamesList.Add(pptbxitem[0]);
				}
				return new CategoryNameCollection(categoryNamesList.ToArray());

			}
		}

		private bool ContainsItem(string category, string name)
		{
			var toolboxItems = GetToolboxItems(category);
			if (toolboxItems != null)
			{
				// Null entries are skipped, and names compare ordinally and case-sensitively.
				return toolboxItems.Cast<System.Drawing.Design.ToolboxItem>().Where((item) => item != null).Any((item) => item.DisplayName == name);
			}
			return false;
		}

		private bool ContainsCategory(string category)
		{
			if (string.IsNullOrEmpty(category))
			{
				throw new ArgumentNullException("category");
			}
			// Tab names must match exactly, case included.
			return CategoryNames.Cast<string>().Any((s) => s == (category));
		}

		internal void RemoveCategory(string category)
		{
			_toolbox.RemoveTab(category);
		}

		private readonly EditorPane _editorPane;
		private readonly IVsToolbox _toolbox;
	}
}
