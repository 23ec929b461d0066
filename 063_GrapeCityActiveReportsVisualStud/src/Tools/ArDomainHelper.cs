/*
 * Hooks AppDomain assembly resolution for the length of a delegate call, so that failed loads of
 * the listed assemblies are answered with the copies already loaded here, matched on simple name
 * and token but not on version.
 */
using System;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Win;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.VisualStudio;

namespace GrapeCity.ActiveReports.VisualStudio.Tools;

public static class ArDomainHelper
{
	private class AssemblyDesc
	{
		public AssemblyDesc(Assembly assembly)
		{
			var nameArray = assembly.FullName.Split(',');
			Name = nameArray[0];
			Token = nameArray[3];
			Assembly = assembly;
		}

		public string Name { get; }

		public Assembly Assembly { get; }

		public string Token { get; }
	}

	private static AssemblyDesc[] ArAssemblies = new AssemblyDesc[]
	{
		new AssemblyDesc(typeof(Designer).Assembly),
		new AssemblyDesc(typeof(GrapeCity.ActiveReports.Viewer.Win.Viewer).Assembly),
		new AssemblyDesc(typeof(SectionReport).Assembly),
		new AssemblyDesc(typeof(Page).Assembly),
		new AssemblyDesc(typeof(SharpGraphCore).Assembly),
		new AssemblyDesc(typeof(GrapeCity.ActiveReports.Chart.Win.HitTest).Assembly) // the chart control SharpGraph is out with the older chart designer
	};


	public static void SafeInvoke(Action action)
	{
		var currentDomain = AppDomain.CurrentDomain;
		// While it is attached, the handler serves the whole AppDomain, including loads on other
		// threads; the finally block detaches it even when action throws.
		currentDomain.AssemblyResolve += OnAssemblyResolve;
		try
		{
			action();
		}
		finally
		{
			currentDomain.AssemblyResolve -= OnAssemblyResolve;
		}
	}

	public static T SafeInvoke<T>(Func<T> action)
	{
		var currentDomain = AppDomain.CurrentDomain;
		currentDomain.AssemblyResolve += OnAssemblyResolve;
		try
		{
			return action();
		}
		finally
		{
			currentDomain.AssemblyResolve -= OnAssemblyResolve;
		}
	}

	private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
	{
		var arr = args.Name.Split(',');
		// Requests with fewer than four comma parts, such as a bare simple name, are not matched;
		// returning null lets the load fail or lets another handler answer.
		if (arr.Length < 4)
		{
			return null;
		}

		var assmName = arr[0];
		var assmToken = arr[3];

		var assm = ArAssemblies.FirstOrDefault(desc => assmName == desc.Name && assmToken == desc.Token);
		return assm?.Assembly;
	}
}
