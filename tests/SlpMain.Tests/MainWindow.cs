using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Tests;
using Xunit;

// theApp is one server per process: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SlpMain.Tests
{
	/// <summary>
	/// SlpMain's main window from behind the licence check: the window runs on a thread of its own
	/// without its Load (whose licence check refuses); the test does what Load does once the check
	/// passed (client setup, standalone server on the shipped setup with its database on the SQL
	/// Server stand-in, the login dialog, the menu tree), then opens screens as a click on the
	/// menu does, through the tree's selection.
	/// </summary>
	public sealed class MainWindow : IDisposable
	{
		public readonly SqlServerStandIn m_server = new SqlServerStandIn();
		public MainForm m_form;
		public SlpClient Client { get { return m_form.m_SlpClient; } }
		/// <summary>The texts of the message boxes shown, in order; each is closed with its default button.</summary>
		public readonly List<string> m_aShown = new List<string>();
		/// <summary>Message boxes are answered with OK (or Yes) when set, else closed.</summary>
		public bool m_bConfirm;
		/// <summary>Answers another modal dialog; returns false when it leaves the dialog to be cancelled.</summary>
		public Func<Form, bool> m_dialog;
		private Thread m_thread;

		public MainWindow()
		{
			try
			{
				Start();
			}
			catch
			{
				// the window and the server go, so that the next test does not find them
				try { Dispose(); } catch (Exception) { }
				throw;
			}
		}

		private void Start()
		{
			string sBase = AppDomain.CurrentDomain.BaseDirectory;
			// what the program reads beside itself: in a test that is the test host's folder
			foreach (string sFile in new[] { "SlpMain.cfg", "Menu.xml", "ReportFormat.xml" })
				File.Copy(Path.Combine(sBase, sFile), Path.Combine(Application.StartupPath, sFile), true);
			// the server setup in the working folder, its database on the stand-in
			theApp.m_sWorkDirectory = m_server.m_sWorkDirectory;
			theApp.m_EventLog = new SlpEventLog("SlpMain.log", 1);
			SlpSetup setup = new SlpSetup();
			Assert.True(setup.Load(Path.Combine(sBase, "Setup.ser")), "load");
			setup.m_dbSettings.GetSingleFileDbDef().m_sDataSource = m_server.m_sDataSource;
			string sSetup = Path.Combine(m_server.m_sWorkDirectory, "Setup.ser");
			Assert.True(setup.Save(sSetup + ".new"), "save");
			File.Move(sSetup + ".new", sSetup);

			ManualResetEvent shown = new ManualResetEvent(false);
			Exception error = null;
			m_thread = new Thread(() =>
			{
				try
				{
					Show(shown);
				}
				catch (Exception e)
				{
					error = e;
					shown.Set();
				}
			});
			m_thread.SetApartmentState(ApartmentState.STA);
			m_thread.IsBackground = true;
			m_thread.Start();
			Assert.True(shown.WaitOne(TimeSpan.FromSeconds(60)), "shown");
			Assert.Null(error);
			Run(StartBehindTheCheck);
		}

		private void Show(ManualResetEvent shown)
		{
			m_form = new MainForm();
			MethodInfo load = typeof(MainForm).GetMethod("MainForm_Load", BindingFlags.NonPublic | BindingFlags.Instance);
			m_form.Load -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), m_form, load);
			m_form.Shown += (s, e) => shown.Set();
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
			{
				timer.Tick += (s, e) => AnswerDialogs();
				timer.Start();
				Application.Run(m_form);
				}
		}

		/// <summary>MainForm_Load's steps after the licence check, in its order.</summary>
		private void StartBehindTheCheck()
		{
			SlpClient client = new SlpClient();
			client.EnableDbSupport = true;
			m_form.m_SlpClient = client;
			string sSetupPath = Application.StartupPath + "\\" + "SlpMain.cfg";
			Assert.Equal(SlpErrCode.OK, Teltavik.Slp.SlpClientTools.ClientUtils.CheckClientSetup(client, sSetupPath));
			Assert.Equal(SlpErrCode.OK, client.LoadSetup(sSetupPath));
			Assert.True(theApp.m_bStandAlone);
			// a new database on the stand-in, as the setup utility makes it
			Assert.Equal(SlpErrCode.OK, theApp.theSetup.m_dbSettings.CreateDatabases());
			// the data a setup offers follows its scales: one scale, added as the setup server does
			theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Add(new SlpScaleDef { m_nId = 1, m_sName = "Scale1", m_nModel = SlpScaleModel.UNI7, m_bIsEnabled = false });
			theApp.theSetup.UpdateSupportedFunctions();
			m_dialog = dlg =>
			{
				dlg.Controls.OfType<TextBox>().First().Text = "Manager";
				dlg.DialogResult = DialogResult.OK;
				return true;
			};
			SlpErrCode nLogin = Teltavik.Slp.SlpClientTools.ClientUtils.WinFormLogin(client, Teltavik.Slp.SlpClientTools.SlpLoginType.LOGIN_SLP, 1);
			Assert.True(nLogin == SlpErrCode.OK, nLogin + " " + client.m_sLastError);
			m_dialog = null;
			Call("RefreshMessageEnabledCount");
			Call("ImportXml");
			m_form.ResetSelectedNode(true);
		}

		public object Call(string sMethod, params object[] args)
		{
			return typeof(MainForm).GetMethod(sMethod, BindingFlags.NonPublic | BindingFlags.Instance, null,
				args.Select(a => a.GetType()).ToArray(), null).Invoke(m_form, args);
		}

		public T Field<T>(string sName)
		{
			return (T)typeof(MainForm).GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_form);
		}

		public void Run(Action action)
		{
			Exception error = null;
			m_form.Invoke((Action)(() =>
			{
				try { action(); }
				catch (Exception e) { error = e; }
			}));
			if (error != null)
				throw new TargetInvocationException(error);
		}

		public T Run<T>(Func<T> func)
		{
			T result = default(T);
			Run(() => { result = func(); });
			return result;
		}

		/// <summary>The menu's functions in the tree, as ImportXml built it from Menu.xml and the setup.</summary>
		public List<string> Functions()
		{
			return Run(() => AllNodes(Field<TreeView>("treeViewMenu").Nodes).Select(n => Function(n)).ToList());
		}

		/// <summary>Selects the menu item as a click does and returns the screen it opened.</summary>
		public Form Open(string sFunction)
		{
			return Run(() =>
			{
				TreeView tree = Field<TreeView>("treeViewMenu");
				TreeNode node = AllNodes(tree.Nodes).FirstOrDefault(n => Function(n) == sFunction);
				Assert.True(node != null, sFunction + " is not in the menu");
				tree.SelectedNode = node;
				return Field<Form>("m_ActiveForm");
			});
		}

		private static string Function(TreeNode node)
		{
			return (string)typeof(NodeInfo).GetProperty("Function", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(node.Tag);
		}

		private static IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				yield return node;
				foreach (TreeNode child in AllNodes(node.Nodes))
					yield return child;
			}
		}

		/// <summary>The screen open now (a sub-screen while one is open).</summary>
		public Form Active()
		{
			return Run(() => Field<Form>("m_ActiveForm"));
		}

		/// <summary>The value cell of a field in a record sub-screen.</summary>
		private static DataGridViewCell Cell(Form form, string sField)
		{
			DataGridView grid = Controls(form).OfType<DataGridView>().FirstOrDefault();
			Assert.True(grid != null, "no grid in " + form.GetType().Name + " " + form.IsDisposed + " " + string.Join(",", Controls(form).Select(c => c.GetType().Name)));
			DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => (string)r.Cells[0].Value == sField);
			Assert.True(row != null, sField + " not in " + form.GetType().Name + " rows " + grid.Rows.Count + " " + string.Join(",", grid.Rows.Cast<DataGridViewRow>().Take(5).Select(r => r.Cells[0].Value)));
			return row.Cells[1];
		}

		public string Value(Form form, string sField)
		{
			return Run(() => (string)Cell(form, sField).Value);
		}

		/// <summary>Types a value into a field of a record sub-screen.</summary>
		public void Edit(Form form, string sField, string sValue)
		{
			Run(() => { Cell(form, sField).Value = sValue; });
		}

		/// <summary>Clicks the button of a screen that shows the given text.</summary>
		public void Click(Control form, string sText)
		{
			Run(() =>
			{
				Button button = Controls(form).OfType<Button>().FirstOrDefault(b => b.Text == sText);
				Assert.True(button != null, sText + " not on " + form.GetType().Name + ": " + string.Join(",", Controls(form).OfType<Button>().Select(b => b.Text)));
				button.PerformClick();
			});
		}

		public static IEnumerable<Control> Controls(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				yield return c;
				foreach (Control child in Controls(c))
					yield return child;
			}
		}

		/// <summary>The rows of a table as the database holds them now.</summary>
		public DataTable Read(SlpDataTableId nTableId)
		{
			return Run(() =>
			{
				DataTable dataTable;
				Assert.Equal(SlpErrCode.OK, Client.GetTable(nTableId).Get(out dataTable));
				return dataTable;
			});
		}

		// Mono's message box keeps its text in the field msgbox_text.
		private void AnswerDialogs()
		{
			foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
			{
				if (f == m_form || !f.Visible || f.IsMdiChild)
					continue;
				FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				if (text != null)
				{
					m_aShown.Add((string)text.GetValue(f));
					Button ok = Controls(f).OfType<Button>().FirstOrDefault(b => b.Text == "OK" || b.Text == "Yes");
					if (m_bConfirm && ok != null)
						ok.PerformClick();
					else
						f.Close();
				}
				else if (m_dialog == null || !m_dialog(f))
				{
					m_aShown.Add("dialog " + f.Text);
					f.DialogResult = DialogResult.Cancel;
				}
			}
		}

		public void Dispose()
		{
			try
			{
				// the process's server as the other tests find it: stopped, no setup
				Run(() => { m_form.Close(); theApp.Stop(); theApp.theSetup = null; });
			}
			finally
			{
				m_server.Dispose();
			}
		}
	}
}
