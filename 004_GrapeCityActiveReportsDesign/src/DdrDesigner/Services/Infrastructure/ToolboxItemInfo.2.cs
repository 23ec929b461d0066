/*
 * Describes one toolbox entry for the report designer: its item type, display name, icon, type
 * handle and id. Each constructor rejects a null input, takes the display name from
 * DesignerHelper, and resolves the icon and id through the shared static helpers. Icons come from
 * a fixed type-to-bitmap table built once in the static constructor. Any type not in that table
 * falls back to a lazily created generic toolbox image. The id comes from a GuidAttribute on the
 * type when there is one, and is otherwise a fresh random Guid for each instance.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
  using GrapeCity.ActiveReports.Configuration;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField;
  using GrapeCity.ActiveReports.Design.Resources;
  using GrapeCity.ActiveReports.Design.Win.Internal;
  using GrapeCity.ActiveReports.PageReportModel;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.IO;
  using System.Runtime.InteropServices;
  using Dashboard = GrapeCity.ActiveReports.Dashboard.Design;

  /// <summary>
  /// This structure contains information of toolbox items.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public partial struct ToolboxItemInfo
  {
    /// <summary>
    /// Cached generic toolbox image, filled on the first read of StandardToolBoxImage and reused
    /// afterwards.
    /// </summary>
    private static Bitmap _standardToolBoxImage;
    /// <summary>
    /// Maps an exact item or designer type to its toolbox icon. Lookup is by exact Type, so a
    /// subclass of a listed type does not get that type's icon.
    /// </summary>
    private static Dictionary<Type, Bitmap> toolBoxIconsMap;

    static ToolboxItemInfo()
    {
      toolBoxIconsMap = new Dictionary<Type, Bitmap>()
      {
        { typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), CommonResources.DVChartToolboxIcon },

        { typeof(GrapeCity.ActiveReports.PageReportModel.Chart), CommonResources.ChartToolboxIcon },
        { typeof(CheckBox), CommonResources.CheckBoxToolboxIcon},
        { typeof(GrapeCity.ActiveReports.PageReportModel.Image), CommonResources.ImageToolboxIcon },
        { typeof(Line), CommonResources.LineToolboxIcon },
        { typeof(List), CommonResources.ListToolboxIcon },
        { typeof(Map), CommonResources.MapToolboxIcon },
        { typeof(Matrix), CommonResources.MatrixToolboxIcon },
        { typeof(OverflowPlaceHolder), CommonResources.OverflowPlaceHolderToolboxIcon },
        { typeof(GrapeCity.ActiveReports.PageReportModel.Container), CommonResources.ContainerToolboxIcon },
        { typeof(Shape), CommonResources.ShapeToolboxIcon },
        { typeof(Subreport), CommonResources.SubreportToolboxIcon },
        { typeof(Table), CommonResources.TableToolboxIcon },
        { typeof(TableOfContents), CommonResources.TableOfContentsToolboxIcon },
        { typeof(Tablix), CommonResources.TablixToolboxIcon },
        { typeof(TextBox), CommonResources.TextBoxToolboxIcon },
        { typeof(FormattedTextDesigner), CommonResources.FormattedTextDesignerToolboxIcon },
        { typeof(ContentPlaceHolderDesigner), CommonResources.ContentPlaceHolderDesignerToolboxIcon },
        { typeof(BandedListDesigner), CommonResources.BandedListDesignerToolboxIcon },
        { typeof(BarcodeDesigner), CommonResources.BarcodeDesignerToolboxIcon },
        { typeof(TextInputDesigner), CommonResources.TextInputDesignerToolboxIcon },
        { typeof(Dashboard.BulletChartDesigner), CommonResources.BulletChartDesignerToolboxIcon },
        { typeof(Dashboard.SparklineChartDesigner), CommonResources.SparklineChartDesignerToolboxIcon }
      };
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ToolboxItemInfo"/> structure.
    /// </summary>
    /// <param name="itemType">Type of the item.</param>
    public ToolboxItemInfo(Type itemType)
    {
      if (itemType == null)
      {
        throw new ArgumentNullException("type");
      }

      type = itemType;
      // The icon and id first get interim values and are then overwritten by GetBitmapFromType and
      // GetGuidForType. The Guid.NewGuid result is therefore discarded.
      bitmap = null;
      guid = Guid.NewGuid();
      name = DesignerHelper.GetDisplayNameForType(type);
      typeHandle = type.TypeHandle;
      bitmap = GetBitmapFromType(type);
      guid = GetGuidForType(type);
    }

    internal ToolboxItemInfo(Type type, Bitmap bitmap)
    {
      if (type == null)
      {
        throw new ArgumentNullException(nameof(type));
      }

      this.type = type;
      // A caller-supplied bitmap wins; passing null falls back to the table lookup, so for example
      // typeof(Table) yields TableToolboxIcon.
      this.bitmap = bitmap ?? GetBitmapFromType(this.type);
      guid = Guid.NewGuid();
      name = DesignerHelper.GetDisplayNameForType(this.type);
      typeHandle = this.type.TypeHandle;
      guid = GetGuidForType(this.type);
    }

    internal ToolboxItemInfo(ToolboxItemConfig toolboxItemConfig, Bitmap bitmap = null)
    {
      if(toolboxItemConfig == null)
      {
        throw new ArgumentNullException(nameof(toolboxItemConfig));
      }

      // Type.GetType returns null when the designer type name cannot be resolved, so type may be
      // null from here on and typeHandle then stays at its default value.
      type = Type.GetType(toolboxItemConfig.ReportItemDesignerType);
      name = DesignerHelper.GetDisplayNameForType(type);
      guid = Guid.NewGuid();
      typeHandle = type?.TypeHandle ?? default;

      // The icon is resolved in this order: the explicit bitmap, then the embedded resource named
      // by BitmapResource in the type's assembly, then a CommonResources entry keyed by the
      // display name, and finally the type table or the generic image.
      if (bitmap != null)
      {
        this.bitmap = bitmap;
      }
      else
      {
        // Any failure while loading the embedded resource is swallowed and leaves bitmap null, so
        // the later fallbacks still apply. This includes type being null while BitmapResource is
        // set.
        try
        {
          if (!string.IsNullOrEmpty(toolboxItemConfig.BitmapResource))
          {
            using (Stream stream = type.Assembly.GetManifestResourceStream(toolboxItemConfig.BitmapResource))
            {
              if (stream != null)
              {
                this.bitmap = new Bitmap(stream);
              }
              else
              {
                this.bitmap = null;
              }
            }
          }
          else
          {
            this.bitmap = null;
          }
        }
        catch
        {
          this.bitmap = null;
        }
      }

      if (this.bitmap == null)
      {
        try
        {
          // The as cast turns a resource of another kind into null, which also hands over to the
          // next fallback.
          this.bitmap = CommonResources.ResourceManager.GetObject(name) as Bitmap;
        }
        catch (Exception)
        {
          // No name match in resource manager, proceed to full name match
        }
      }

      if (this.bitmap == null)
      {
        // An unresolved type skips the table and goes straight to the generic image.
        this.bitmap = type != null ? GetBitmapFromType(type) : StandardToolBoxImage;
      }

      // With a null type this yields a random Guid.
      guid = GetGuidForType(type);
    }

    /// <summary>
    /// Display name of the item.
    /// </summary>
    public string DisplayName
    {
      get
      {
        return name;
      }
    }

    /// <summary>
    /// Icon associated with the item.
    /// </summary>
    internal Bitmap Bitmap
    {
      get
      {
        return bitmap;
      }
    }

    /// <summary>
    /// Type of the item.
    /// </summary>
    public Type Type
    {
      get
      {
        return type;
      }
    }

    /// <summary>
    /// Unique id of the item.
    /// </summary>
    public Guid Guid
    {
      get
      {
        return guid;
      }
    }

    /// <summary>
    /// Represents the type handle for this item.
    /// </summary>
    public RuntimeTypeHandle TypeHandle
    {
      get
      {
        return typeHandle;
      }
    }

    private static Bitmap StandardToolBoxImage
    {
      get
      {
        // If GetImage does not return a Bitmap, the cache stays null and the image is requested
        // again on the next read.
        if (_standardToolBoxImage == null)
        {
          object tbitem = new ToolboxBitmapAttribute(typeof(object)).GetImage(typeof(object));
          _standardToolBoxImage = tbitem as Bitmap;
        }

        return _standardToolBoxImage;
      }
    }

    private static Bitmap GetBitmapFromType(Type type)
    {
      Bitmap bitmap;
      // Unlisted types, such as a custom designer type, get the generic image instead.
      if (toolBoxIconsMap.TryGetValue(type, out bitmap))
      {
        return bitmap;
      }

      return StandardToolBoxImage;
    }

    private static Guid GetGuidForType(Type type)
    {
      Guid guid = Guid.NewGuid();
      // Null types and types without a GuidAttribute keep the random Guid, so two instances for
      // the same such type get different ids. A GuidAttribute gives the same id every time.
      if (type == null)
      {
        return guid;
      }

      GuidAttribute attributes = TypeDescriptor.GetAttributes(type)[typeof(GuidAttribute)] as GuidAttribute;
      if (attributes != null)
      {
        guid = new Guid(attributes.Value);
      }

      return guid;
    }
  }
}
