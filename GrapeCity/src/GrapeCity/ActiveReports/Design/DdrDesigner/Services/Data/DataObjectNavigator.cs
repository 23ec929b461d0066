using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data
{
	/// <summary>
	/// Can be used to get data from an object stored in the XML file.
	/// </summary>
	[Serializable]
	internal sealed class DataObjectNavigator : IDataFieldValueResolver, IDataSetResolver
    {
		/// <summary>
		/// Holds either the object passed in directly or the result of deserializing
		/// SerializedData; once set, GetObject returns it without deserializing again.
		/// </summary>
		private object _rawObject;

		/// <summary>
		/// Initializes a new instance of the <see cref="DataObjectNavigator"/> class.
		/// </summary>
		private DataObjectNavigator()
        {
            // Every constructor chains here, so Nodes is never null, even when the instance is
            // created by deserialization.
            this.Nodes = new DataObjectNavigatorCollection();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataObjectNavigator"/> class.
		/// </summary>
		/// <param name="objectCategory"></param>
		/// <param name="objectType"></param>
		/// <param name="serializedData"></param>
		internal DataObjectNavigator(Category objectCategory, Type objectType, object serializedData) : this()
        {
            // Only the type is required; serializedData may be null, in which case CanDeserialize
            // depends on a raw object, which this constructor never sets.
            if (objectType == null)
			{
                throw new ArgumentNullException(nameof(objectType));
			}

            this.ObjectCategory = objectCategory;
            this.ObjectType = objectType;
            this.SerializedData = serializedData;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataObjectNavigator"/> class.
		/// </summary>
		/// <param name="forObject"></param>
		internal DataObjectNavigator(object forObject) : this()
        {
            if (forObject == null)
			{
                throw new ArgumentNullException(nameof(forObject));
			}

            this._rawObject = forObject;
            this.ObjectType = forObject.GetType();
            // The order of checks decides the category: data sets and fields are report data,
            // report items and serialized item collections are report items, and anything else is
            // treated as binary data.
            if (forObject is IDataSet || forObject is Field)
			{
                this.ObjectCategory = Category.ReportData;
                return;
			}

            if (forObject is ReportItem || forObject is SerializedReportItemCollection)
			{
                this.ObjectCategory = Category.ReportItem;
                return;
			}

            this.ObjectCategory = Category.BLOB;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataObjectNavigator"/> class.
		/// </summary>
		/// <param name="objectCategory"></param>
		/// <param name="value"></param>
		internal DataObjectNavigator(Category objectCategory, object value) : this()
        {
			this.ObjectCategory = objectCategory;
            this._rawObject = value;
            // A null value is allowed here and gives ObjectType as object, so ObjectType is never
            // null whichever constructor was used.
            this.ObjectType = value?.GetType() ?? typeof(object);
		}

		internal DataObjectNavigatorCollection Nodes { get; private set; }

		public Category ObjectCategory { get; private set; }

        public Type ObjectType { get; private set; }

        /// <summary>
        /// True when GetObject has something to work from; it can still return null if
        /// SerializedData is not a Stream.
        /// </summary>
        public bool CanDeserialize => this._rawObject != null || this.SerializedData != null;

        public object GetObject()
        {
            if (this._rawObject != null)
            {
                return this._rawObject;
            }

            // With no raw object and no serialized data there is nothing to return, so the result
            // is null rather than an exception.
            if (this.SerializedData == null)
            {
                return null;
            }

            // Only Stream data is deserialized. Any other SerializedData value leaves _rawObject
            // unset, and the method returns null each time it is called.
            if (this.SerializedData is Stream stream)
            {
                // The result is cached, so the stream is read only once; a later call does not
                // rewind or read it again.
                this._rawObject = this.DeserializeFromStream(stream);
            }

            return this._rawObject;
        }

        private object DeserializeFromStream(Stream stream)
        {
            var serializer = new XmlSerializer(this.ObjectType);
            // DTD processing is prohibited and no resolver is set, so the XML cannot pull in
            // external entities or documents while it is read.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var reader = XmlReader.Create(stream, settings))
            {
                return serializer.Deserialize(reader);
            }
        }

        public object SerializedData { get; private set; }

		/// <summary>
		/// Whether the dragged report data is a data set (rather than a field).
		/// </summary>
		public bool IsDataSet()
		{
			return ObjectCategory == Category.ReportData && typeof(IDataSet).IsAssignableFrom(ObjectType);
		}

		/// <summary>
		/// The dragged data set, or null when the data is not one.
		/// </summary>
		public IDataSet GetDataSet()
		{
			return IsDataSet() ? GetObject() as IDataSet : null;
		}

		/// <summary>
		/// Indicates whether object is of data field type.
		/// </summary>
		/// <returns></returns>
		bool IDataFieldValueResolver.IsDataField()
        {
			return this.ObjectCategory == Category.ReportData;
		}

		/// <summary>
		/// Resolves data field value.
		/// </summary>
		/// <param name="targetItem"></param>
		/// <param name="resolveAggregates"></param>
		/// <param name="resolveScopeAggregates"></param>
		/// <param name="errorStatus"></param>
		/// <returns></returns>
		ExpressionInfo IDataFieldValueResolver.ResolveDataFieldValue(ReportItem targetItem, bool resolveAggregates,
            bool resolveScopeAggregates, out string errorStatus)
        {

            // Only ReportData navigators can be resolved to a field expression; callers should
            // check IsDataField first or they will get an exception.
            if (this.ObjectCategory != Category.ReportData)
                throw new InvalidOperationException();

            ExpressionInfo expInfo = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetFieldValueForCustomReportItem(targetItem,
                this, resolveAggregates, resolveScopeAggregates, out errorStatus, out var scope);
            return expInfo;
        }

        /// <summary>
        /// Specifies the types of objects can have serialized data.
		/// </summary>
        public enum Category : int
        {
            /// <summary>
            /// Binary data object.
            /// </summary>
            BLOB = 0,
            /// <summary>
            /// Report data object (<see cref="Field"/> or <see cref="IDataSet"/>).
            /// </summary>
            ReportData = 1,
            /// <summary>
            /// <see cref="ReportItem"/> object.
            /// </summary>
            ReportItem = 2,

            /// <summary>
            /// <see cref="GrapeCity.ActiveReports.Design.Win.Internal.ReportItemEntry"/> object.
            /// </summary>
            ReportsLibraryReportItem = 3,

            /// <summary>
            /// No object.
            /// </summary>
            Empty = byte.MaxValue
        }
    }
}
