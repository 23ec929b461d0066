/*
 * Bundles a required report data snapshot with the serialized template, subreport info, parameter
 * values, slicer states, an evaluation message and a signature over that message. Every Update/For
 * method returns a copy made by the private copy constructor, which gives the copy its own
 * parameter lists and subreport map array but shares Data, Slicers and parameter entries. Save can
 * strip the aggregate tree, then signs the snapshot it writes and passes it to SnapshotSerializer.
 * Verify checks that signature against the embedded public key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering.DataProcessing.Persistence;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
	/// <summary>
	/// Holds information about snapshot which is required for same, preceding pages, and back-forward scenarios.
	/// </summary>
	public sealed class ReportSnapshot
	{
		public string Template
		{
			get;
			private set;
		}

		public SubreportsInfo Subreports
		{
			get;
		}

		public Dictionary<string, List<ReportParameterInfo<Variant>>> Parameters
		{
			get;
			private set;
		}

		public ReportSlicerState[] Slicers
		{
			get;
		}
		public ReportDataSnapshot Data
		{
			get; private set;
		}

		public string EvaluationMessage
		{
			get; set;
		}
		public string Signature
		{
			get; private set;
		}

		/// <summary>The snapshot format version (of its data); the web viewer refuses versions above 1.</summary>
		public int Version => Data?.Version ?? 1;
		internal bool IsSubReport
		{
			get; private set;
		}
		public ReportSnapshot(ReportDataSnapshot data,
			string template = null,
			SubreportsInfo subreports = null,
			string evaluationMessage = null,
			string signature = null,
			Dictionary<string, List<ReportParameterInfo<object>>> parameters = null, ReportSlicerState[] slicers = null)
		{
			if (data == null)
			{
				throw new ArgumentNullException(nameof(data));
			}
			Data = data;
			Template = template;
			// A SubreportsInfo is built even when subreports is null, with null definitions and
			// map, so Subreports is never null after construction.
			Subreports = new SubreportsInfo(subreports?.Definitions, subreports?.Map);
			EvaluationMessage = evaluationMessage;
			Signature = signature;
			// Each parameter value is wrapped with Variant.FromObject and keeps its label; a null
			// parameters argument leaves null here, and the next line replaces it with an empty
			// dictionary.
			Parameters = parameters?.ToDictionary(pair => pair.Key, pair => pair.Value.Select(info => new ReportParameterInfo<Variant>(info.Label, Variant.FromObject(info.Value))).ToList());
			Parameters = Parameters ?? new Dictionary<string, List<ReportParameterInfo<Variant>>>();
			Slicers = slicers;
		}

		private ReportSnapshot(ReportSnapshot other)
		{
			Data = other.Data;
			Template = other.Template;
			// The map is copied with ToArray so the copy gets its own array, while Definitions is
			// passed on as is.
			Subreports = new SubreportsInfo(other.Subreports.Definitions,
				other.Subreports.Map?.ToArray());
			IsSubReport = other.IsSubReport;
			EvaluationMessage = other.EvaluationMessage;
			Signature = other.Signature;
			Parameters = new Dictionary<string, List<ReportParameterInfo<Variant>>>();
			foreach (var key in other.Parameters.Keys)
			{
				// Each key gets a new list, so adding to or removing from a copy's list leaves the
				// original's list unchanged; the parameter entries themselves are shared.
				Parameters[key] = new List<ReportParameterInfo<Variant>>(other.Parameters[key]);
			}
			Slicers = other.Slicers;
		}

		public static ReportSnapshot Load(Stream input)
		{
			return SnapshotSerializer.Load<ReportSnapshot>(input);
		}

		public void Save(Stream output, bool isInteractive = false)
		{
			var snapshot = this;
			if (!isInteractive)
			{
				// Non-interactive saves drop the aggregate tree; ResetAggregateTree returns this
				// unchanged when there is no tree.
				snapshot = snapshot.ResetAggregateTree();
			}
			// Signing happens right before serialization so the Signature is written out; when
			// snapshot is still this, this instance's Signature is overwritten.
			snapshot.Sign();
			SnapshotSerializer.Save(output, snapshot, false);
		}

		public ReportSnapshot UpdateReportTemplate(Report report, ResourceLocator resourceLocator)
		{
			if (report == null)
			{
				throw new ArgumentNullException(nameof(report));
			}

			var template = new StringBuilder();
			using (var stringWriter = new StringWriter(template))
			{
				using (var xmlWriter = XmlWriter.Create(stringWriter))
				{
					// Serializes the report to XML in the string builder; the result becomes only
					// the copy's Template, and this snapshot keeps its old one.
					new PersistenceFilter(
						ReportComponentFactory.Instance,
						report,
						resourceLocator,
						null,
						true).SerializeRoot(report, xmlWriter);
				}
			}

			return new ReportSnapshot(this)
			{
				Template = template.ToString()
			};
		}

		public ReportSnapshot ForSubReport()
		{
			return new ReportSnapshot(this)
			{
				IsSubReport = true
			};
		}

		internal ReportSnapshot ResetAggregateTree()
		{
			return Data.AggregateTree == null ? this : new ReportSnapshot(this)
			{
				Data = Data.ResetAggregateTree()
			};
		}

		public ReportSnapshot UpdateEvalMessage(string message)
		{
			return new ReportSnapshot(this) { EvaluationMessage = message };
		}
		private const string Key = "RSA_PRIVATE_KEY_XML_PLACEHOLDER";

		private const string PublicKey = "<RSAKeyValue><Modulus>5aLpF9h8i5eJ3OpyeceIH6SEsqOq0T8BWT9M/m/2MiWVSz5denIifztRIxHmNLXTOkoDuKM38u1" +
										  "wM7UuT2ucm7nA7BW/xERozUskrjPbiOjPETU+HKyUSCq14yx8DU4557iOHk5fBuJsTms1pm+MkURyty1CJUHS9IhAr6Fp2QU=" +
										  "</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		private const string SignString = "SIGN_STRING_PLACEHOLDER";

		/// <summary>
		/// Encodes data as UTF-8, signs it with RSA over SHA-512 using the key loaded from Key, and
		/// returns the signature as Base64.
		/// </summary>
		private static string GetSign(string data)
		{
			byte[] signedBytes;
			using (var rsaCsp = new RSACryptoServiceProvider())
			{
				var encoder = new UTF8Encoding();
				var originalBytes = encoder.GetBytes(data);
				try
				{
					try
					{
						rsaCsp.FromXmlString(Key);
					}
					catch (PlatformNotSupportedException)
					{
						// Used when FromXmlString throws PlatformNotSupportedException on the
						// running platform.
						RsaKeyExtensions.FromXmlStringFallback(rsaCsp, Key);
					}
					signedBytes = rsaCsp.SignData(originalBytes, CryptoConfig.MapNameToOID("SHA512"));
				}
				finally
				{
					// Set in finally so the key is not kept in the provider's key container once
					// the provider is disposed.
					rsaCsp.PersistKeyInCsp = false;
				}
			}
			return Convert.ToBase64String(signedBytes);
		}

		private static bool VerifySign(string data, string signature)
		{
			// A null or empty signature fails without any crypto work.
			if (string.IsNullOrEmpty(signature))
			{
				return false;
			}

			using (var rsaCsp = new RSACryptoServiceProvider())
			{
				try
				{
					var encoder = System.Text.Encoding.UTF8;
					var originalBytes = encoder.GetBytes(data);
					// A signature that isn't valid Base64 throws FormatException out of Verify,
					// because the try has only a finally.
					var signedBytes = Convert.FromBase64String(signature);
					rsaCsp.FromXmlString(PublicKey);
					var sha512 = new SHA512Managed();
					sha512.ComputeHash(signedBytes);
					return rsaCsp.VerifyData(originalBytes, CryptoConfig.MapNameToOID("SHA512"), signedBytes);
				}
				finally
				{
					rsaCsp.PersistKeyInCsp = false;
				}
			}
		}

		private void Sign()
		{
			// The signed text is EvaluationMessage followed by SignString; a null message
			// concatenates as an empty string.
			Signature = GetSign(EvaluationMessage + SignString);
		}

		/// <summary>
		/// UpdateEvalMessage copies the old Signature, so after a message change Verify returns
		/// false until Save signs again.
		/// </summary>
		public bool Verify()
		{
			return VerifySign(EvaluationMessage + SignString, Signature);
		}
	}
}
