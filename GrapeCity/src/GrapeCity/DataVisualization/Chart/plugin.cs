/*
 * Provides lazily created, process-wide default collections of built-in plugins for category,
 * field and value filters and for string formatting, each seeded with one built-in object. Each
 * collection narrows a generic plugin to its builder interface through _convert. Its resolving
 * method walks the entries the base class yields for the given options and plugin collection and
 * returns the first non-null result of build(), throwing RuntimeError with ErrorCode.Unknown when
 * none is produced. _ExcludeNullsFilter is both builder and filter, so building it returns itself.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BuildInCategoryFilterBuilderCollection : _BuildInObjectCollection<IFilterBuilder>
	{
		public const string _pluginType = "CategoryFilter";
		/// <summary>
		/// Shared by all callers and assigned only inside the locked check below.
		/// </summary>
		private static _BuildInCategoryFilterBuilderCollection s_instance;
		public static _BuildInCategoryFilterBuilderCollection _defaultBuildInFilterBuilders()
		{
			// Locking on the type object serialises the first call, so two threads cannot each
			// create and return a separate default instance.
			lock (typeof(_BuildInCategoryFilterBuilderCollection))
			{
				if (s_instance == null)
				{
					// The defaults hold a single _ExcludeNullsFilter tagged with the
					// CategoryFilter plugin type.
					s_instance = new _BuildInCategoryFilterBuilderCollection(new List<IFilterBuilder>()
					{
					new _ExcludeNullsFilter()
					}, _pluginType);
				}
			}
			return s_instance;
		}

		public _BuildInCategoryFilterBuilderCollection(List<IFilterBuilder> objects, string type)
			: base(objects, type)
		{
		}

		/// <summary>
		/// Plugins that do not implement IFilterBuilder map to null instead of throwing.
		/// </summary>
		protected override IFilterBuilder _convert(IPlugin plugin)
		{
			if (plugin is IFilterBuilder)
			{
				return plugin as IFilterBuilder;
			}
			return null;
		}

		public IFilter _filter(List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
		{
			IFilter filter = null;
			// The loop stops at the first builder whose build() returns non-null, so later
			// builders are never asked to build.
			foreach (var info in _objects(options, pluginCollection))
			{
				filter = info.item.build();
				if (filter != null)
				{
					break;
				}
			}
			// Reached both when the sequence is empty and when every builder returned null.
			if (filter == null)
				throw new RuntimeError(ErrorCode.Unknown);
			return filter;
		}
	}

	public class _BuildInFieldFilterBuilderCollection : _BuildInObjectCollection<IFilterBuilder>
	{
		public const string _pluginType = "FieldFilter";
		private static _BuildInFieldFilterBuilderCollection s_instance;
		public static _BuildInFieldFilterBuilderCollection _defaultBuildInFilterBuilders()
		{
			lock (typeof(_BuildInFieldFilterBuilderCollection))
			{
				if (s_instance == null)
				{
					// Same single-filter default as the category collection, tagged FieldFilter.
					s_instance = new _BuildInFieldFilterBuilderCollection(new List<IFilterBuilder>()
					{
					new _ExcludeNullsFilter()
					}, _pluginType);
				}
			}
			return s_instance;
		}

		public _BuildInFieldFilterBuilderCollection(List<IFilterBuilder> objects, string type)
			: base(objects, type)
		{
		}

		protected override IFilterBuilder _convert(IPlugin plugin)
		{
			if (plugin is IFilterBuilder)
			{
				return plugin as IFilterBuilder;
			}
			return null;
		}

		public IFilter _filter(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
		{
			IFilter filter = null;
			// Resolves exactly like the category collection: first non-null build wins, otherwise
			// RuntimeError.
			foreach (var info in _objects(pluginOptions, pluginCollection))
			{
				filter = info.item.build();
				if (filter != null)
				{
					break;
				}
			}
			if (filter == null)
				throw new RuntimeError(ErrorCode.Unknown);
			return filter;
		}
	}

	public class _BuildInValueFilterBuilderCollection : _BuildInObjectCollection<IFilterBuilder>
	{
		public const string _pluginType = "ValueFilter";
		private static _BuildInValueFilterBuilderCollection s_instance;
		public static _BuildInValueFilterBuilderCollection _defaultBuildInFilterBuilders()
		{
			lock (typeof(_BuildInValueFilterBuilderCollection))
			{
				if (s_instance == null)
				{
					// Same single-filter default, tagged ValueFilter.
					s_instance = new _BuildInValueFilterBuilderCollection(new List<IFilterBuilder>()
					{
					new _ExcludeNullsFilter()
					}, _pluginType);
				}
			}
			return s_instance;
		}

		public _BuildInValueFilterBuilderCollection(List<IFilterBuilder> objects, string type)
			: base(objects, type)
		{
		}

		protected override IFilterBuilder _convert(IPlugin plugin)
		{
			if (plugin is IFilterBuilder)
			{
				return plugin as IFilterBuilder;
			}
			return null;
		}

		public IFilter _filter(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
		{
			IFilter filter = null;
			// First non-null build wins; an empty or all-null sequence throws.
			foreach (var info in _objects(pluginOptions, pluginCollection))
			{
				filter = info.item.build();
				if (filter != null)
				{
					break;
				}
			}
			if (filter == null)
				throw new RuntimeError(ErrorCode.Unknown);
			return filter;
		}
	}

	public class _ExcludeNullsFilter : IFilterBuilder, IFilter, IQueryInterface
	{
		/// <summary>
		/// Builder and filter are the same object, so every build returns this one instance.
		/// </summary>
		public IFilter build()
		{
			return this;
		}


		/// <summary>
		/// Reads the property named by key from value; a row whose key property is null yields
		/// false and is dropped, any other value passes.
		/// </summary>
		public bool filter(object value, string key)
		{
			return _NativeExtension.getPropertyValue(value, key) != null;
		}

		public IQueryInterface queryInterface(string name)
		{
			// Only these two exact names return this; any other name, including IQueryInterface,
			// gets null.
			if (name == "IFilterBuilder" || name == "IFilter")
			{
				return this;
			}
			return null;
		}
	}

	public class _BuildInStringFormatBuilderCollection : _BuildInObjectCollection<IStringFormatBuilder>
	{
		public const string _pluginType = "StringFormat";
		private static _BuildInStringFormatBuilderCollection s_instance;
		public static _BuildInStringFormatBuilderCollection _defaultBuildInstringFormatBuilders()
		{
			lock (typeof(_BuildInStringFormatBuilderCollection))
			{
				if (s_instance == null)
				{
					// The default string-format collection holds one _StringFormatting tagged
					// StringFormat.
					s_instance = new _BuildInStringFormatBuilderCollection(new List<IStringFormatBuilder>()
				{
				new _StringFormatting()
				}, _pluginType);
				}
			}
			return s_instance;
		}

		public _BuildInStringFormatBuilderCollection(List<IStringFormatBuilder> objects, string type)
			: base(objects, type)
		{
		}

		protected override IStringFormatBuilder _convert(IPlugin plugin)
		{
			if (plugin is IStringFormatBuilder)
			{
				return plugin as IStringFormatBuilder;
			}
			return null;
		}

		public IStringFormatting _stringFormating(List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
		{
			IStringFormatting formatting = null;
			// The first non-null formatting wins; if the sequence is empty or every build returns
			// null, RuntimeError is thrown.
			foreach (var info in _objects(options, pluginCollection))
			{
				formatting = info.item.build();
				if (formatting != null)
				{
					break;
				}
			}
			if (formatting == null)
				throw new RuntimeError(ErrorCode.Unknown);
			return formatting;
		}
	}
}
