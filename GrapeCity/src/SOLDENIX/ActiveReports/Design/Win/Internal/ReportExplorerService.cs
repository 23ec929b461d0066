/*
 * Three comparers give data sources, data sets and embedded images value equality over a few
 * identifying properties instead of object identity. In each, GetHashCode XORs the hashes of the
 * same fields that Equals compares, so objects that compare equal also hash equal. Each exposes a
 * static Instance so one shared comparer can be passed wherever an IEqualityComparer is accepted.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Drawing;
	using System.Globalization;
	using System.Linq;
	using System.Threading;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rdl.Model;

    internal class DataSourceComparer : IEqualityComparer<DataSource>
    {
        public static readonly IEqualityComparer<DataSource> Instance = new DataSourceComparer();
        public bool Equals(DataSource x, DataSource y)
        {
            // The reference check returns true when both arguments are null, so the null test
            // below only sees mixed cases.
            if (x == y)
            {
                return true;
            }
            else if (x == null || y == null)
            {
                return false;
            }

            // String == compares ordinally and case-sensitively, so names differing only in case
            // count as different sources.
            return x.DataSourceReference == y.DataSourceReference
                   && x.Name == y.Name
                   && x.ConnectionProperties.ConnectString == y.ConnectionProperties.ConnectString;
        }

        public int GetHashCode(DataSource obj)
        {
            if (obj == null)
            {
                return 0;
            }

            // A null name or reference hashes to 0. Because XOR cancels equal values, a source
            // whose Name and DataSourceReference are the same string hashes to its connect string
            // hash alone.
            var hnm = obj.Name == null ? 0 : obj.Name.GetHashCode();
            var hnr = obj.DataSourceReference == null ? 0 : obj.DataSourceReference.GetHashCode();
            var hnc = obj.ConnectionProperties.ConnectString.GetHashCode();

            return hnm ^ hnr ^ hnc;
        }
    }

    internal class DataSetComparer : IEqualityComparer<IDataSet>
    {
        public static readonly IEqualityComparer<IDataSet> Instance = new DataSetComparer();

        public bool Equals(IDataSet x, IDataSet y)
        {
            if (x == y)
            {
                return true;
            }
            else if (x == null || y == null)
            {
                return false;
            }

            // Only the name, command text and the query's data source name are compared; other
            // query settings are ignored.
            return x.Name == y.Name
                   && x.Query.CommandText == y.Query.CommandText
                   && x.Query.DataSourceName == y.Query.DataSourceName;
        }

        public int GetHashCode(IDataSet obj)
        {
            if (obj == null)
            {
                return 0;
            }

            var hnm = obj.Name == null ? 0 : obj.Name.GetHashCode();
            var hnr = obj.Query.CommandText.GetHashCode();
            var hnc = obj.Query.DataSourceName.GetHashCode();

            return hnm ^ hnr ^ hnc;
        }
    }

    internal class EmbeddedImageComparer : IEqualityComparer<EmbeddedImage>
    {
        public static readonly IEqualityComparer<EmbeddedImage> Instance = new EmbeddedImageComparer();

        public bool Equals(EmbeddedImage x, EmbeddedImage y)
        {
            if (x == y)
            {
                return true;
            }
            else if (x == null || y == null)
            {
                return false;
            }

            // Image data is not compared, so two images with the same name and MIME type but
            // different content count as equal.
            return x.Name == y.Name && x.MIMEType == y.MIMEType;
        }

        public int GetHashCode(EmbeddedImage obj)
        {
            if (obj == null)
            {
                return 0;
            }

            // The two hashes are combined with XOR, mirroring the two fields compared in Equals.
            var hnn = obj.Name == null ? 0 : obj.Name.GetHashCode();
            var hnt = obj.MIMEType.GetHashCode();

            return hnn ^ hnt;
        }
    }
}
