using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering.DataProcessing.Persistence;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
    /// <summary>
    /// Represents a renderer snapshot.
    /// </summary>
    public sealed class ReportSnapshot
    {
        private const string Key = "RSA_PRIVATE_KEY_XML_PLACEHOLDER";
        private const string PublicKey = "<RSAKeyValue><Modulus>5aLpF9h8i5eJ3OpyeceIH6SEsqOq0T8BWT9M/m/2MiWVSz5denIifztRIxHmNLXTOkoDuKM38u1wM7UuT2ucm7nA7BW/xERozUskrjPbiOjPETU+HKyUSCq14yx8DU4557iOHk5fBuJsTms1pm+MkURyty1CJUHS9IhAr6Fp2QU=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        private const string SignString = "SIGN_SALT_PLACEHOLDER";


        /// <summary>
        /// Gets the report template.
        /// </summary>
        public string Template { get; private set; }

        /// <summary>
        /// Gets the information about subreports.
        /// </summary>
        public SubreportsInfo Subreports { get; }

        /// <summary>
        /// Gets or sets report parameters.
        /// </summary>
        public Dictionary<string, List<ReportParameterInfo<Variant>>> Parameters { get; private set; }

        /// <summary>
        /// Gets or sets the report slicer states.
        /// </summary>
        public ReportSlicerState[] Slicers { get; }

        /// <summary>
        /// Gets or sets report data.
        /// </summary>
        public ReportDataSnapshot Data { get; private set; }

        /// <summary>
        /// Gets or sets the report evaluation message.
        /// </summary>
        public string EvaluationMessage { get; set; }

        public string Signature { get; private set; }

        /// <summary>
        /// Falls back to 1 only when Data is null, which the public constructor does not allow.
        /// </summary>
        public int Version => Data?.Version ?? 1;

        /// <summary>
        /// Set only through the copy made by ForSubReport.
        /// </summary>
        internal bool IsSubReport { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportSnapshot"/> class.
        /// </summary>
        /// <param name="data">A report data snapshot.</param>
        /// <param name="template">A report template.</param>
        /// <param name="subreports">Information about subreports.</param>
        /// <param name="evaluationMessage">A report evaluation message.</param>
        /// <param name="parameters">Report parameters.</param>
        /// <param name="slicers">Report slicer states.</param>
        public ReportSnapshot(
            ReportDataSnapshot data,
            string template = null,
            SubreportsInfo subreports = null,
            string evaluationMessage = null,
            string signature = null,
            Dictionary<string, List<ReportParameterInfo<object>>> parameters = null,
            ReportSlicerState[] slicers = null)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            Data = data;
            Template = template;
            // Always creates a new holder, so Subreports is never null even when subreports is
            // null. Its members may still be null.
            Subreports = new SubreportsInfo(subreports?.Definitions, subreports?.Map);
            EvaluationMessage = evaluationMessage;
            Signature = signature;
            // Converts each parameter value to a Variant. A null map becomes an empty dictionary,
            // so Parameters is never null.
            Parameters = parameters?.ToDictionary(x => x.Key, x=>
                x.Value.Select(v => new ReportParameterInfo<Variant>(v.Label, Variant.FromObject(v.Value))).ToList())
                ?? new Dictionary<string, List<ReportParameterInfo<Variant>>>();
            Slicers = slicers;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportSnapshot"/> class.
        /// </summary>
        /// <param name="current">A renderer snapshot.</param>
        private ReportSnapshot(ReportSnapshot current)
        {
            Data = current.Data;
            Template = current.Template;
            Subreports = new SubreportsInfo(current.Subreports.Definitions,
                current.Subreports.Map?.ToArray());
            IsSubReport = current.IsSubReport;
            EvaluationMessage = current.EvaluationMessage;
            Signature = current.Signature;
            Parameters = new Dictionary<string, List<ReportParameterInfo<Variant>>>();
            foreach (var key in current.Parameters.Keys)
                Parameters[key] = new List<ReportParameterInfo<Variant>>(current.Parameters[key]);
            Slicers = current.Slicers;
        }

        /// <summary>
        /// Loads a renderer snapshot from a specified input stream.
        /// </summary>
        /// <param name="input">The input stream.</param>
        /// <returns>A renderer snapshot loaded from the specified input stream.</returns>
        public static ReportSnapshot Load(Stream input)
        {
            return SnapshotSerializer.Load<ReportSnapshot>(input);
        }

        /// <summary>
        /// Saves the current snapshot to the specified output stream.
        /// </summary>
        /// <param name="output">The output stream.</param>
        /// <param name="isInteractive">If false then an aggregate snapshot will be deleted.</param>
        public void Save(Stream output, bool isInteractive = false)
        {
            Save(output, isInteractive, false);
        }

        /// <summary>
        /// Saves the current snapshot to the specified output stream.
        /// </summary>
        /// <param name="output">The output stream.</param>
        /// <param name="isInteractive">If false then an aggregate snapshot will be deleted.</param>
        /// <param name="formatted">If true then data will be serialized in tabs.</param>
        public void Save(Stream output, bool isInteractive, bool formatted)
        {
            // When nothing is reset this is the same instance, and signing changes this snapshot's
            // Signature. When a copy is made, only the copy is signed.
            var value = this;
            if (!isInteractive)
            {
                value = value.ResetAggregateTree();
            }
            // Signing comes before serializing so that the saved Signature matches the current
            // EvaluationMessage.
            value.Sign();
            SnapshotSerializer.Save(output, value, formatted);
        }

        /// <summary>
        /// Creates and returns a copy of the current snapshot with updated template.
        /// </summary>
        /// <param name="report">A report definition.</param>
        /// <param name="resourceLocator">A resource locator for save report</param>
        /// <returns>A copy of the current snapshot with updated template.</returns>
        public ReportSnapshot UpdateReportTemplate(Report report, ResourceLocator resourceLocator)
        {
            if (report == null)
                throw new ArgumentNullException(nameof(report));

            var sb = new StringBuilder();
            using (var writer = new StringWriter(sb))
            using (var xmlWriter = XmlWriter.Create(writer))
            {
                // Master content is left out of the stored template.
                var rf = new PersistenceFilter(ReportComponentFactory.Instance, report, resourceLocator, null,
                    skipMasterContent: true);
                rf.SerializeRoot(report, xmlWriter);
            }

            // Returns a copy, so this instance's Template stays unchanged.
            return new ReportSnapshot(this) {Template = sb.ToString()};
        }

        /// <summary>
        /// Returns a copy of the current snapshot with updated property <see cref="IsSubReport"/> to true.
        /// </summary>
        /// <returns>A copy of the current snapshot with updated property <see cref="IsSubReport"/> to true.</returns>
        [Obsolete]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ReportSnapshot ForSubReport()
        {
            return new ReportSnapshot(this) { IsSubReport = true };
        }

        /// <summary>
        /// Resets only the aggregate tree. The records tree is kept. Returns this instance when
        /// there is nothing to reset.
        /// </summary>
        internal ReportSnapshot ResetAggregateTree()
        {
            if (Data.AggregateTree == null)
            {
                return this;
            }

            return new ReportSnapshot(this) { Data = Data.ResetAggregateTree() };
        }

        public ReportSnapshot UpdateEvalMessage(string message)
        {
            return new ReportSnapshot(this) { EvaluationMessage = message };
        }

        /// <summary>
        /// Signs the UTF-8 bytes of data with SHA-512 and returns the signature as Base64.
        /// </summary>
        private static string GetSign(string data)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                var bytes = new UTF8Encoding().GetBytes(data);
                try
                {
                    try
                    {
                        rsa.FromXmlString(Key);
                    }
                    catch (PlatformNotSupportedException)
                    {
                        // Some platforms reject FromXmlString, so the same key is loaded through
                        // the fallback.
                        RsaXmlExtensions.FromXmlStringFallback(rsa, Key);
                    }
                    var shaBytes = rsa.SignData(bytes, CryptoConfig.MapNameToOID("SHA512"));
                    return Convert.ToBase64String(shaBytes);

                }
                finally
                {
                    // Keeps the imported key out of the persistent key store.
                    rsa.PersistKeyInCsp = false;
                }
            }
        }

        /// <summary>
        /// Returns false for a null or empty signature. Malformed Base64 throws FormatException
        /// instead of returning false.
        /// </summary>
        private static bool VerifySign(string data, string sign)
        {
            if (string.IsNullOrEmpty(sign))
            {
                return false;
            }

            using (var rsa = new RSACryptoServiceProvider())
            {
                try
                {
                    var encodedData = Encoding.UTF8.GetBytes(data);
                    var base64Str = Convert.FromBase64String(sign);

                    rsa.FromXmlString(PublicKey); //使用公钥

                    return rsa.VerifyData(encodedData, CryptoConfig.MapNameToOID("SHA512"), base64Str);
                }
                finally
                {
                    rsa.PersistKeyInCsp = false;
                }
            }
        }

        /// <summary>
        /// The signed text is the evaluation message followed by SignString. Changing
        /// EvaluationMessage after a save makes Verify return false. A null message signs the
        /// suffix alone.
        /// </summary>
        private void Sign()
        {
            Signature = GetSign(EvaluationMessage + SignString);
        }

        /// <summary>
        /// Checks the stored Signature against the current EvaluationMessage using the public key.
        /// </summary>
        public bool Verify()
        {
            return VerifySign(EvaluationMessage + SignString, Signature);
        }
    }
}
