/*
 * Each ToolboxItemInfo is an immutable description of one designer toolbox entry: a display name,
 * an icon, the item type with its runtime handle, and a GUID. All three constructors resolve the
 * icon in fallback order and end with that icon. The order is an explicitly passed icon or the
 * icon taken from the config's embedded resource first, then CommonResources for the config
 * constructor only, then the fixed type-to-icon map, and finally a shared default image. The GUID
 * comes from a GuidAttribute on the type when one is present; otherwise it is a fresh random
 * value, so two infos for the same unattributed type have different GUIDs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
	/// <summary>
	/// Describes toolbox item.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public struct ToolboxItemInfo
	{
		private readonly string name;

		private readonly Bitmap bitmap;

		private readonly Type type;

		private readonly System.Guid guid;

		private readonly RuntimeTypeHandle typeHandle;

		/// <summary>
		/// Lazily filled cache for the default toolbox image. It stays null if the framework image
		/// is not a Bitmap, and then it is recomputed on every access.
		/// </summary>
		private static Bitmap _standardToolBoxImage;

		/// <summary>
		/// Built-in icons for known report item and designer types. Lookup is by exact Type, so a
		/// derived type does not inherit its base type's icon.
		/// </summary>
		private static readonly Dictionary<Type, Bitmap> toolBoxIconsMap = new Dictionary<Type, Bitmap>
		{
			{
				typeof(Chart),
				CommonResources.DVChartToolboxIcon
			},
			{
				typeof(PageReportModel.Chart),
				CommonResources.ChartToolboxIcon
			},
			{
				typeof(PageReportModel.CheckBox),
				CommonResources.CheckBoxToolboxIcon
			},
			{
				typeof(PageReportModel.Image),
				CommonResources.ImageToolboxIcon
			},
			{
				typeof(PageReportModel.Line),
				CommonResources.LineToolboxIcon
			},
			{
				typeof(PageReportModel.List),
				CommonResources.ListToolboxIcon
			},
			{
				typeof(PageReportModel.Map),
				CommonResources.MapToolboxIcon
			},
			{
				typeof(PageReportModel.Matrix),
				CommonResources.MatrixToolboxIcon
			},
			{
				typeof(PageReportModel.OverflowPlaceHolder),
				CommonResources.OverflowPlaceHolderToolboxIcon
			},
			{
				typeof(PageReportModel.Container),
				CommonResources.ContainerToolboxIcon
			},
			{
				typeof(PageReportModel.Shape),
				CommonResources.ShapeToolboxIcon
			},
			{
				typeof(PageReportModel.Subreport),
				CommonResources.SubreportToolboxIcon
			},
			{
				typeof(PageReportModel.Table),
				CommonResources.TableToolboxIcon
			},
			{
				typeof(PageReportModel.TableOfContents),
				CommonResources.TableOfContentsToolboxIcon
			},
			{
				typeof(PageReportModel.Tablix),
				CommonResources.TablixToolboxIcon
			},
			{
				typeof(PageReportModel.TextBox),
				CommonResources.TextBoxToolboxIcon
			},
			{
				typeof(Designers.FormattedText.FormattedTextDesigner),
				CommonResources.FormattedTextDesignerToolboxIcon
			},
			{
				typeof(Designers.ContentPlaceHolderDesigner),
				CommonResources.ContentPlaceHolderDesignerToolboxIcon
			},
			{
				typeof(Designers.BandedList.BandedListDesigner),
				CommonResources.BandedListDesignerToolboxIcon
			},
			{
				typeof(Designers.Barcode.BarcodeDesigner),
				CommonResources.BarcodeDesignerToolboxIcon
			},
			{
				typeof(Designers.InputField.TextInputDesigner),
				CommonResources.TextInputDesignerToolboxIcon
			},
			{
				typeof(Dashboard.Design.BulletChartDesigner),
				CommonResources.BulletChartDesignerToolboxIcon
			},
			{
				typeof(Dashboard.Design.SparklineChartDesigner),
				CommonResources.SparklineChartDesignerToolboxIcon
			}
		};

		private static Bitmap StandardToolBoxImage
		{
			get
			{
				if (_standardToolBoxImage != null)
				{
					return _standardToolBoxImage;
				}
				// A ToolboxBitmapAttribute built for object yields the framework's generic
				// component image.
				Image image = new ToolboxBitmapAttribute(typeof(object)).GetImage(typeof(object));
				return _standardToolBoxImage = image as Bitmap;
			}
		}

		/// <summary>
		/// Gets a name item display name.
		/// </summary>
		public string DisplayName => name;

		internal Bitmap Bitmap => bitmap;

		/// <summary>
		/// Gets a type of the item.
		/// </summary>
		public Type Type => type;

		/// <summary>
		/// Gets a GUID associated with the type of the item.
		/// </summary>
		public System.Guid Guid => guid;

		/// <summary>
		/// CoreToolboxService compares this handle's full type name to find the info that matches a
		/// ToolboxItem.
		/// </summary>
		public RuntimeTypeHandle TypeHandle => typeHandle;

		/// <summary>
		/// Create ToolboxItemInfo according to itemType.
		/// </summary>
		public ToolboxItemInfo(Type itemType)
		{
			if (itemType == null)
			{
				throw new ArgumentNullException("type");
			}
			type = itemType;
			bitmap = null;
			// The first random GUID is overwritten by GetGuidForType below.
			guid = System.Guid.NewGuid();
			name = DesignerHelpers.GetDisplayNameForType(type);
			typeHandle = type.TypeHandle;
			bitmap = GetBitmapFromType(type);
			guid = GetGuidForType(type);
		}

		internal ToolboxItemInfo(Type innerType, Bitmap icon)
		{
			if (innerType == null)
			{
				throw new ArgumentNullException("type");
			}
			type = innerType;
			// A null icon falls back to the built-in map, then to the standard image.
			bitmap = icon ?? GetBitmapFromType(type);
			guid = System.Guid.NewGuid();
			name = DesignerHelpers.GetDisplayNameForType(type);
			typeHandle = type.TypeHandle;
			guid = GetGuidForType(type);
		}

		internal ToolboxItemInfo(ToolboxItemConfig toolboxItemConfig, Bitmap icon = null)
		{
			if (toolboxItemConfig == null)
			{
				throw new ArgumentNullException("toolboxItemConfig");
			}
			// ReportItemDesignerType is resolved with Type.GetType, so type is null when the name
			// cannot be loaded, and the type handle below then stays default.
			type = System.Type.GetType(toolboxItemConfig.ReportItemDesignerType);
			name = DesignerHelpers.GetDisplayNameForType(type);
			guid = System.Guid.NewGuid();
			typeHandle = ((type == null) ? default(RuntimeTypeHandle) : type.TypeHandle);
			if (icon != null)
			{
				bitmap = icon;
			}
			else
			{
				// Any failure while reading the embedded resource, including a null type, leaves
				// bitmap null so that the later fallbacks still run.
				try
				{
					if (!string.IsNullOrEmpty(toolboxItemConfig.BitmapResource))
					{
						using Stream stream = type.Assembly.GetManifestResourceStream(toolboxItemConfig.BitmapResource);
						if (stream != null)
						{
							bitmap = new Bitmap(stream);
						}
						else
						{
							bitmap = null;
						}
					}
					else
					{
						bitmap = null;
					}
				}
				catch
				{
					bitmap = null;
				}
			}
			if (bitmap == null)
			{
				try
				{
					// The display name is used as a resource key in CommonResources. A lookup
					// failure is swallowed, leaving bitmap null for the final fallback.
					bitmap = CommonResources.ResourceManager.GetObject(name) as Bitmap;
				}
				catch (Exception)
				{
				}
			}
			if (bitmap == null)
			{
				bitmap = GetBitmapFromType(type);
			}
			guid = GetGuidForType(type);
		}

		private static Bitmap GetBitmapFromType(Type type)
		{
			if (toolBoxIconsMap.TryGetValue(type, out var value))
			{
				return value;
			}
			return StandardToolBoxImage;
		}

		/// <summary>
		/// The GUID is random unless TypeDescriptor reports a GuidAttribute on the type, in which
		/// case the attribute's string value is parsed into the GUID.
		/// </summary>
		private static System.Guid GetGuidForType(Type type)
		{
			System.Guid result = System.Guid.NewGuid();
			if (type == null)
			{
				return result;
			}
			GuidAttribute guidAttribute = TypeDescriptor.GetAttributes(type)[typeof(GuidAttribute)] as GuidAttribute;
			if (guidAttribute != null)
			{
				result = new System.Guid(guidAttribute.Value);
			}
			return result;
		}
	}
}
