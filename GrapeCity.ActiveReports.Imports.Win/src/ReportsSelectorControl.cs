/*
 * Lets the user pick a report file and tick which of its reports to import. The first list row is
 * a select-all entry kept in step with the report rows, and each report row carries its Report in
 * Tag. Changes to the path and to the ticks are passed on through SelectedFileChanged and
 * CheckedItemsChanged, while CheckedItems caches the ticked names until the next tick change.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Imports.Win
{
	[Obfuscation(Feature = "renaming", Exclude = true)]
	public partial class ReportsSelectorControl : UserControl
	{
		/// <summary>
		/// This is used as the open dialog's Filter, so it must follow that property's
		/// description|pattern format.
		/// </summary>
		[Localizable(true)]
		public string FileExtensionsFilter { get; set; }

		public event EventHandler<EventArgs> SelectedFileChanged;

		public event EventHandler<EventArgs> CheckedItemsChanged;

		public ReportsSelectorControl()
		{
			InitializeComponent();
		}

		private void _btnOpenFile_Click(object sender, EventArgs e)
		{
			var fbDialog = new OpenFileDialog
			{
				Filter = FileExtensionsFilter
			};
			if (fbDialog.ShowDialog() == DialogResult.OK)
			{
				_tbSelectedFile.Text = fbDialog.FileName;		
			}
		}

		[Browsable(false)]
		public string SelectedFile
		{
			get { return _tbSelectedFile.Text; }
		}

		private void OnSelectedFileTextChanged(object sender, EventArgs e)
		{
			if (SelectedFileChanged != null)
			{
				// A non-empty path to a missing file is shown in red, and an empty box keeps the
				// normal color; recoloring and the event happen only while SelectedFileChanged has
				// a subscriber.
				if (_tbSelectedFile.Text != "" && !File.Exists(_tbSelectedFile.Text))
				{
					_tbSelectedFile.ForeColor = System.Drawing.Color.Red;
				}
				else
				{
					_tbSelectedFile.ForeColor = System.Drawing.SystemColors.WindowText;
				}
				SelectedFileChanged(sender, e);
			}
		}

		private void OnCheckedItemsChanged(object sender, EventArgs e)
		{
			if (CheckedItemsChanged != null)
			{
				CheckedItemsChanged(sender, e);
			}
		}

		internal void InitList(System.Collections.Generic.IEnumerable<Report> reports)
		{
			_selectList.Clear();
			// Row 0 is the select-all entry and starts ticked; report rows start ticked according
			// to their Import flag.
			_selectList.Items.Add(Resources.SelectAllItem).Checked = true;
			_selectList.Items.AddRange(reports.Select(report => new ListViewItem(report.Name)
			{
				Tag = report,
				Checked = report.Import
			}).Cast<ListViewItem>().ToArray());
		}

		private string[] _checkedItems;

		public string[] CheckedItems
		{
			get
			{
				// The list is built on first read from the ticked rows after row 0 and reused
				// until a tick change clears it.
				return _checkedItems ?? (_checkedItems =
					_selectList.Items.Cast<ListViewItem>().Skip(1).Where(item => item.Checked).Select(item => item.Text)
						.ToArray());
			}
		}

		private void _selectList_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			// The handler is unhooked while the ticks below change, so those changes don't
			// re-enter it, and it is rehooked afterward.
			_selectList.ItemChecked -= _selectList_ItemChecked;
			if (e.Item == _selectList.Items[0])
			{
				foreach (var item in _selectList.Items.Cast<ListViewItem>().Skip(1))
				{
					item.Checked = e.Item.Checked;
				}
			}
			else
			{
				// Unticking any report clears select-all, and ticking one sets it only if every
				// report row is ticked: with 3 of 3 ticked it is set, with 2 of 3 it stays clear.
				if (!e.Item.Checked)
				{
					_selectList.Items[0].Checked = false;
				}
				else
				{
					_selectList.Items[0].Checked =
						_selectList.Items.Cast<ListViewItem>().Skip(1).All(item => item.Checked);
				}
			}

			_selectList.ItemChecked += _selectList_ItemChecked;
			_checkedItems = null;
			OnCheckedItemsChanged(this, EventArgs.Empty);
		}
	}
}
