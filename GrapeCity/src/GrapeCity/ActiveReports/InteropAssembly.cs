/*
 * Finds an interop assembly through a lazily created singleton and creates an OLE handler object
 * from one of its types by reflection. Load failures are swallowed, leaving the assembly null. In
 * that state Initialized is false and GreateOleHandler returns null.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;

#nullable enable

namespace GrapeCity.ActiveReports
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class InteropAssembly
	{
		private static InteropAssembly? _instance;
		private Assembly? _assembly;

		public static InteropAssembly Instance 
			=> _instance ??= new InteropAssembly();

		private InteropAssembly()
		{
			try
			{
				_assembly = LoadAssembly();
			}
			catch (Exception)
			{
			}
		}

		public object? GreateOleHandler()
		{
			if (_assembly is null)
				return null;
			
			try
			{
				var type = _assembly.GetType("GrapeCity.ActiveReports.Interop.UOleObject");
				if (type is null)
					return null;
				return Activator.CreateInstance(type);
			}
			catch (TargetInvocationException ex) when (ex.InnerException is System.TypeInitializationException)
			{
				// A failed type initializer fails the same way on every later attempt, so the
				// assembly is dropped and later calls return null at once.
				_assembly = null;
			}
			catch (Exception)
			{
			}
			
			return null;
		}

		public bool Initialized => _assembly != null;

		/// <summary>
		/// Reuses an assembly with that simple name already loaded in the domain before trying to
		/// load one.
		/// </summary>
		private static Assembly LoadAssembly()
		{
			// check if already loaded
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				if (string.Compare(assembly.GetName().Name, "SOLDENIX.ActiveReports.Interop", StringComparison.InvariantCultureIgnoreCase) == 0)
					return assembly;

			try
			{
				return Assembly.Load("SOLDENIX.ActiveReports.Interop, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff");
			}
			catch (Exception)
			{
				// The fallback loads the DLL from the directory of the executing assembly. Any
				// exception here reaches the constructor, which swallows it.
				return Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().EscapedCodeBase).LocalPath)!, "SOLDENIX.ActiveReports.Interop.dll"));
			}
		}
	}
}
