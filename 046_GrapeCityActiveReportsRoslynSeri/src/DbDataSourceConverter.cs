/*
 * Encodes a database data source as a local variable created through a constructor. Sql, OleDb and
 * Odbc sources pass ConnectionString, SQL and CommandTimeout as constructor arguments, while any
 * other DbDataSource passes only ProviderName. Properties already carried by the constructor are
 * then removed from the descriptor so they are not also assigned.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
  internal class DbDataSourceConverter : CodeDomConverter
  {
    public static readonly DbDataSourceConverter Instance = new DbDataSourceConverter();

    public override BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
    {
      var res = base.Encode(ctx, obj) as ObjectDescriptor;
      if (res == null)
      {
        return base.Encode(ctx, obj);
      }

      res.WritingMode = WritingModes.LocalVar;
      var properties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      // These three types are checked before the general DbDataSource branch, so they take the
      // three-argument form. An object that matches neither branch keeps the base descriptor with
      // no constructor arguments, and nothing is removed.
      if (obj is SqlDBDataSource || obj is OleDBDataSource || obj is OdbcDataSource)
      {
        var ds = (DbDataSource) obj;
        res.ConstructorArguments = new BaseDescriptor[]
        {
          new ConstDescriptor{Value = ds.ConnectionString},
          new ConstDescriptor{Value = ds.SQL},
          new ConstDescriptor{Value = ds.CommandTimeout},
        };
        properties.Add("ConnectionString");
        properties.Add("SQL");
        properties.Add("CommandTimeout");
      }
      else if(obj is DbDataSource dds)
      {
        res.ConstructorArguments = new BaseDescriptor[]
        {
          new ConstDescriptor{Value = dds.ProviderName},
        };
        properties.Add("ProviderName");
      }
      
      foreach (var property in properties)
      {
        if (res.HasProperty(property))
        {
          res.RemoveProperty(property);
        }
      }
      return res;
    }
  }
}
