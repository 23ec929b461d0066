/*
 * Base for rendering extensions whose options live in a settings class. Every public Render
 * overload ends in the abstract Render that derived exporters implement, and that method receives
 * a typed TSettings object. Name/value settings become that object through ApplySettings, which
 * walks the properties of TSettings and falls back to the shared static defaults for any name the
 * collection lacks.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using System.Threading;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
	/// <summary>
	/// Represents the base class for a rendering extension.
	/// </summary>
	/// <typeparam name="TSettings">The class with rendering settings.</typeparam>
	public abstract class RenderingExtensionBase<TSettings> : Extensibility.Rendering.IRenderingExtension where TSettings : new()
	{
		/// <summary>
		/// Rendering implementation for descendants.
		/// </summary>
		/// <param name="settings">Settings.</param>
		/// <param name="streams">Target streams.</param>
		/// <param name="report">Report to render.</param>
		/// <param name="cancel">Means to stop the rendering.</param>
		protected abstract void Render(TSettings settings, StreamProvider streams, IReport report, CancellationToken cancel);

		/// <summary>
		/// Passes a freshly created defaults instance, so the renderer may change it without
		/// touching _defaults.
		/// </summary>
		public void Render(IReport report, StreamProvider streams) => Render(Defaults, streams, report, CancellationToken.None);

		public void Render(IReport report, StreamProvider streams, NameValueCollection settings) =>
			Render(report, streams, settings, CancellationToken.None);

		public void Render(IReport report, StreamProvider streams, NameValueCollection settings, CancellationToken cancel)
		{
			var tSettings = new TSettings();
			// Every property is assigned here, from the collection or from _defaults, so values
			// set by the TSettings constructor are overwritten. settings must not be null, because
			// its indexer is read.
			ApplySettings(tSettings, settings);
			Render(tSettings, streams, report, cancel);
		}

		protected static void ApplySettings(object result, NameValueCollection settings)
		{
			foreach (var itemx in TypeDescriptor.GetProperties(typeof(TSettings)).OfType<PropertyDescriptor>())
			{
				var name = itemx.Name;
				if (settings[name] != null)
				{
					result.SetValue(itemx, settings[name]);
				}
				else
				{
					itemx.SetValue(result, itemx.GetValue(_defaults));
				}
			}
		}

		protected static TSettings _defaults = CreateDefaultSettings();

		public static TSettings Defaults => CreateDefaultSettings();

		private static TSettings CreateDefaultSettings()
		{
			var defaults = new TSettings();
			defaults.ApplyDefaults();
			return defaults;
		}
	}
}
