/*
 * Supplies the ordered list of report types the designer offers. The list comes from the design
 * configuration's ReportTypesConfiguration when that lists any types, and from fixed default
 * sequences otherwise. There are two parallel views: designer types built through
 * DesignerReportTypeConverter, and raw ReportTypes values. Each view is computed on first use and
 * cached per instance, and in both of them Rdl is folded into RdlMultiSection. The default
 * designer type comes from a settings key when the configuration exposes one; otherwise it is the
 * first type in the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.Design.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class DesignerReportTypeProvider : ReportTypeProviderBase
    {

      /// <summary>
      /// Fallback order used when the configuration gives no types. Its first entry then becomes
      /// the default designer type.
      /// </summary>
      public static readonly IList<DesignerReportType> DefaultDesignerReportTypesSequence = new DesignerReportType[]
      {
          DesignerReportType.RdlMultiSection,
          DesignerReportType.RdlDashboard,
          DesignerReportType.Page,
          DesignerReportType.Section,
      };

      public static readonly IList<ReportTypes> DefaultReportTypesSequence = new ReportTypes[]
      {
          ReportTypes.RdlMultiSection,
          ReportTypes.RdlDashboard,
          ReportTypes.Page,
          ReportTypes.Section,
      };

      /// <summary>
      /// Filled on the first call that finds configured types, then reused by later calls.
      /// </summary>
      private IList<ReportTypes> _cachedReportTypes;

      private IList<DesignerReportType> _cachedDesignerReportTypes;

      private readonly IDesignConfiguration _designConfiguration;
      private readonly ReportTypesConfiguration _configuration;

      public DesignerReportTypeProvider(IDesignConfiguration designConfiguration = null)
      {
          // With no argument, the global design configuration is used.
          _designConfiguration = designConfiguration ?? GlobalServices.Instance.EnsureDesignConfiguration();
          _configuration = _designConfiguration.ReportTypesConfiguration;
      }
      
      public IEnumerable<DesignerReportType> GetDesignerReportTypes()
      {
          if (_configuration?.ReportTypes  != null
              && _configuration.ReportTypes.Count() > 0)
          {
              if (_cachedDesignerReportTypes == null)
              {
                  _cachedDesignerReportTypes = DesignerReportTypeConverter.Convert(_configuration.ReportTypes);
              }
              return _cachedDesignerReportTypes;
          }

          return DefaultDesignerReportTypesSequence;
      }

      public DesignerReportType GetDefaultDesignerReportType()
      {
          // The setting is read only when the configuration object also implements
          // IConfigurationManager; otherwise this is null and the fallback below applies.
          var designerReportType = (_designConfiguration as GrapeCity.ActiveReports.Configuration.IConfigurationManager)?.Settings["Designer.DefaultReportType"];
          if (!string.IsNullOrEmpty(designerReportType))
          {
              // Parsing ignores case, so "page" matches Page. A value that does not parse falls
              // through to the first listed type.
              if (Enum.TryParse(designerReportType, true, out DesignerReportType type))
              {
                  return type == DesignerReportType.Rdl ? DesignerReportType.RdlMultiSection : type;
              }
          }
          // The list is never empty here: the default sequence has four entries, and the
          // configured path is taken only for a non-empty list.
          return GetDesignerReportTypes().First();
      }

      public IEnumerable<ReportTypes> GetReportTypes()
      {
          if (_configuration?.ReportTypes != null 
              && _configuration.ReportTypes.Count() > 0)
          {
              if (_cachedReportTypes == null)
              {
                  _cachedReportTypes = _configuration.ReportTypes.ToList();
              }

              // Replaces Rdl with RdlMultiSection in place, keeping a single RdlMultiSection at
              // whichever of the two positions came first. For example, [Page, Rdl, Section,
              // RdlMultiSection] loses index 1, then index 3-1=2, and gets RdlMultiSection
              // inserted at 1, giving [Page, RdlMultiSection, Section].
              var rdlReportTypeChangedIndex = _cachedReportTypes.IndexOf(ReportTypes.Rdl);
              var rdlReportTypeNewIndex = _cachedReportTypes.IndexOf(ReportTypes.RdlMultiSection);

              if (rdlReportTypeChangedIndex >= 0)
              {
                  _cachedReportTypes.RemoveAt(rdlReportTypeChangedIndex);
                  if(rdlReportTypeChangedIndex < rdlReportTypeNewIndex)
                  {
                      // The later index has shifted down by one because of the earlier removal.
                      _cachedReportTypes.RemoveAt(rdlReportTypeNewIndex - 1);
                  }
                  // If RdlMultiSection was absent, or came after Rdl, it takes Rdl's old slot; if
                  // it came first, Rdl is simply removed.
                  if(rdlReportTypeNewIndex < 0 || rdlReportTypeChangedIndex < rdlReportTypeNewIndex)
                  {
                      _cachedReportTypes.Insert(rdlReportTypeChangedIndex, ReportTypes.RdlMultiSection);
                  }
              }
              
              return _cachedReportTypes;
          }

          return DefaultReportTypesSequence;
      }
    }
}
