/*
 * Defines the XML provider's data exception. It records an ErrorCodes value as a string in the
 * exception's Data dictionary, and ErrorCode parses it back. The internal factory members build a
 * new exception on every access and add the offending key or URI to Data. Two of them return
 * InvalidOperationException instead.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;
using GrapeCity.BI.Data.DataProviders.DataProviders;
using GrapeCity.ActiveReports.Core.DataProviders;

namespace GrapeCity.BI.Data.DataProviders.Xml
{
    [Serializable]
    public sealed class XmlDataProviderException : DataException
    {
        public enum ErrorCodes
        {
            InvalidKeyInConnectionString = 0,
            ResourceNotFound = 1,
            CommandTextIsEmpty = 2
        }

        /// <summary>
        /// Reads the name stored by the private constructor, and Enum.Parse turns it back into the
        /// enum value.
        /// </summary>
        public XmlDataProviderException.ErrorCodes ErrorCode => (XmlDataProviderException.ErrorCodes)Enum.Parse( typeof(ErrorCodes), Data[SharedStrings.ErrorCode].ToString() );

		[EditorBrowsable( EditorBrowsableState.Never )]
		public XmlDataProviderException()
		{
		}

        private XmlDataProviderException(XmlDataProviderException.ErrorCodes errorCode, string message) : base(message)
        {
			Data[SharedStrings.ErrorCode] = errorCode.ToString();
		}

		/// <summary>
		/// Serialization constructor that lets the [Serializable] exception be deserialized.
		/// </summary>
		private XmlDataProviderException( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
		}

		internal static Exception CommandTextIsEmptyException => new XmlDataProviderException(XmlDataProviderException.ErrorCodes.CommandTextIsEmpty, SharedStrings.CommandTextIsEmpty);
		

        internal static Exception InvalidStateException => new InvalidOperationException(SharedStrings.CommandNotSupported);


        internal static Exception InvalidCommandStateException => new InvalidOperationException(SharedStrings.BaseDataNotInitialized);
        internal static Exception CreateResourceNotFound(Uri fileUri)
        {
            // The message is the shared text followed by the URI, and the URI object itself is
            // also kept in Data under UriKey.
            return new XmlDataProviderException(XmlDataProviderException.ErrorCodes.ResourceNotFound, SharedStrings.ResourceNotFound + fileUri) {Data = {[SharedStrings.UriKey] = fileUri}};
        }
        internal static Exception CreateInvalidKey(string invalidKey)
        {
            return new XmlDataProviderException(XmlDataProviderException.ErrorCodes.InvalidKeyInConnectionString, SharedStrings.InvalidKeyInConnectionString + invalidKey) {Data = {[SharedStrings.Key] = invalidKey}};
        }
    }
}
