using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Torlara.Tests
{
	/// <summary>
	/// The program started as its Program.Main starts it, on a thread of its own, in a fresh working
	/// folder holding what the program reads there (properties, template, the medical information
	/// file). A timer of that thread records each message box's text and answers it with OK; the
	/// tests reach the forms through Call and Post, which run on that thread.
	/// </summary>
	public sealed class Program85 : IDisposable
	{
		public static readonly Encoding SJIS = Encoding.GetEncoding("Shift-Jis");
		public readonly string Folder;
		public List<string> Shown = new List<string>();
		private ConcurrentQueue<Action> m_actions = new ConcurrentQueue<Action>();
		private Thread m_thread;
		private Exception m_error;
		private Control m_invoker;
		private bool m_second;
		private List<TORLARA.frmMenu> m_menus = new List<TORLARA.frmMenu>();
		/// <summary>The message boxes answered whose ShowDialog has not returned yet.</summary>
		private List<Form> m_boxes = new List<Form>();

		public Program85(bool medicalInfo = true)
		{
			Folder = Path.Combine(Path.GetTempPath(), "torlara-" + Guid.NewGuid().ToString("N"));
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			foreach (string dir in new[] { "properties", "template" })
			{
				Directory.CreateDirectory(Path.Combine(Folder, dir));
				foreach (string f in Directory.GetFiles(Path.Combine(bin, dir)))
					File.Copy(f, Path.Combine(Folder, dir, Path.GetFileName(f)));
			}
			if (medicalInfo)
				Write("MedicalInfo/MedicalInfo.csv", "'header", "13,1234567,1,0021300001,テスト産院");
			Environment.CurrentDirectory = Folder;
		}

		public void Write(string path, params string[] lines)
		{
			string full = Path.Combine(Folder, path);
			Directory.CreateDirectory(Path.GetDirectoryName(full));
			File.WriteAllText(full, string.Join("\r\n", lines) + "\r\n", SJIS);
		}

		public string[] Read(string path) => File.ReadAllLines(Path.Combine(Folder, path), SJIS);

		/// <summary>Program.Main, as the start runs it.</summary>
		public void Start() => StartThread(() => typeof(TORLARA.frmMenu).Assembly.EntryPoint.Invoke(null, null));

		/// <summary>Another start of the menu while this one runs (a second Program.Main's form).</summary>
		public static Program85 StartAgain(Program85 first)
		{
			Program85 second = (Program85)first.MemberwiseClone();
			second.m_second = true;
			second.Shown = new List<string>();
			second.m_actions = new ConcurrentQueue<Action>();
			second.m_menus = new List<TORLARA.frmMenu>();
			second.m_boxes = new List<Form>();
			second.StartThread(() => Application.Run(new TORLARA.frmMenu()));
			return second;
		}

		private void StartThread(Action run)
		{
			m_thread = new Thread(() =>
			{
				try
				{
					m_invoker = new Control();
					m_invoker.CreateControl();
					using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
					{
						// Tick runs from the message loop, not inside the timer's tick: Mono fires no tick of a
						// timer while its last one runs, so a call whose step shows a message box (a grid's data
						// error, an error box of the program) would wait for ever for the answer of a next tick
						timer.Tick += (s, e) => m_invoker.BeginInvoke((Action)Tick);
						timer.Start();
						run();
					}
				}
				catch (Exception e)
				{
					m_error = e;
				}
			});
			m_thread.SetApartmentState(ApartmentState.STA);
			m_thread.IsBackground = true;
			m_thread.Start();
		}

		public bool Ended(int seconds = 30) => m_thread.Join(TimeSpan.FromSeconds(seconds)) && m_error == null;

		/// <summary>
		/// The open forms of every thread (Mono keeps one list for all): taken again when another
		/// thread opened or closed a form meanwhile.
		/// </summary>
		private static List<Form> OpenForms()
		{
			while (true)
				try { return Application.OpenForms.OfType<Form>().ToList(); }
				catch (InvalidOperationException) { }
		}

		private void Tick()
		{
			List<Form> forms = OpenForms();
			foreach (TORLARA.frmMenu menu in forms.OfType<TORLARA.frmMenu>())
				if (!menu.InvokeRequired && !m_menus.Contains(menu))
					m_menus.Add(menu);
			foreach (Form f in forms)
			{
				FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				if (text != null && f.Visible && !f.InvokeRequired && !m_boxes.Contains(f))
				{
					lock (Shown)
						Shown.Add((string)text.GetValue(f));
					f.DialogResult = DialogResult.OK;
					m_boxes.Add(f);
				}
			}
			// The calls wait until the step that showed a box has gone on: the answer takes the box off
			// Application.OpenForms at once, but its modal loop returns a message or more later, and
			// ShowDialog destroys its handle last.
			m_boxes.RemoveAll(b => !b.IsHandleCreated);
			if (m_boxes.Count > 0)
				return;
			while (m_actions.TryDequeue(out Action a))
				a();
		}

		/// <summary>Runs f on the program's thread once it is idle and returns its result.</summary>
		public T Call<T>(Func<T> f)
		{
			T result = default;
			Exception error = null;
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				m_actions.Enqueue(() =>
				{
					try { result = f(); }
					catch (Exception e) { error = e; }
					done.Set();
				});
				// a thread that has ended (its start failed, say) answers no more: its error is told at once
				for (int i = 0; !done.WaitOne(100); i++)
					if (i == 900 || !m_thread.IsAlive)
						throw new TimeoutException("the program's thread did not answer", m_error);
			}
			if (error != null)
				throw new Exception("on the program's thread", error);
			return result;
		}

		/// <summary>Starts a (often modal) step on the program's thread without waiting for it.</summary>
		public void Post(Action a) => m_actions.Enqueue(() => m_invoker.BeginInvoke(a));

		/// <summary>Waits until a form of type T is shown and returns it.</summary>
		public T Form<T>() where T : Form
		{
			for (int i = 0; i < 300; i++)
			{
				T form = Call(() => OpenForms().OfType<T>().FirstOrDefault(f => f.Visible && !f.InvokeRequired));
				if (form != null)
					return form;
				Thread.Sleep(100);
			}
			throw new TimeoutException(typeof(T).Name + " was not shown");
		}

		/// <summary>Waits until a message box with this text has been shown.</summary>
		public string Message(string start)
		{
			for (int i = 0; i < 300; i++)
			{
				lock (Shown)
				{
					string m = Shown.FirstOrDefault(s => s.StartsWith(start));
					if (m != null)
						return m;
				}
				Thread.Sleep(100);
			}
			throw new TimeoutException("no message " + start + "; shown: " + string.Join(" | ", Shown));
		}

		/// <summary>A control of a form by its field name (the designer's name).</summary>
		public static T Get<T>(Form form, string name)
		{
			for (Type t = form.GetType(); t != null; t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (p != null)
					return (T)p.GetValue(form);
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null)
					return (T)f.GetValue(form);
			}
			throw new MissingMemberException(form.GetType().Name, name);
		}

		public void Dispose()
		{
			try
			{
				// the forms of this thread are closed from the top one down, each after the one above
				// has ended its modal loop
				for (int i = 0; i < 20 && m_thread != null && m_thread.IsAlive; i++)
				{
					Call(() =>
					{
						Form top = OpenForms().LastOrDefault(f => f.Visible && !f.InvokeRequired);
						top?.Close();
						return 0;
					});
					Thread.Sleep(200);
				}
			}
			catch (Exception)
			{
			}
			m_thread?.Join(TimeSpan.FromSeconds(10));
			// The menu holds its single-instance mutex for its life; a process's end frees it. Here the
			// next test's start runs in this same process, so the ended menu's handle is closed.
			foreach (TORLARA.frmMenu menu in m_menus)
				((Mutex)typeof(TORLARA.frmMenu).GetField("objmutex", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu))?.Dispose();
			if (m_second)
				return;
			Environment.CurrentDirectory = Path.GetTempPath();
			try { Directory.Delete(Folder, true); } catch (IOException) { }
		}
	}
}
