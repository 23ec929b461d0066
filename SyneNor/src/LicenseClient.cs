using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using GARRITO;


/// <summary>
/// Base class of server-side licensing functions.
/// </summary>
internal abstract partial class LicenseClient
{
	/// <summary>
	/// Base URL of the GARRITO licensing server.
	/// </summary>
	public virtual string BaseUrl
	{
		get
		{
			// The address in the program's config (appSettings LicenseServer) comes first.
			string configured = System.Configuration.ConfigurationManager.AppSettings["LicenseServer"];
			if (!string.IsNullOrEmpty(configured))
				return configured;

			// An unknown variant gives an empty base, which turns every request URL into a bare
			// relative path.
			switch (LicenseCrypto.Variant)
			{
				case "PZ":
					return "https://licensing-dev.example";
				case "UU":
					return "https://licensing-cn.example";
				case "1F":
					return "https://licensing.example";
				case "47":
					return "https://licensing-alt.example";
				default:
					return string.Empty;
			}
		}
	}

	/// <summary>
	/// Activate a license client.
	/// </summary>
	/// <returns>The activation response.</returns>
	/// <param name="job">Job which provides the activation token and stores the license.</param>
	/// <param name="serialKey">Serial number of the client.</param>
	/// <param name="version">Product version.</param>
	/// <param name="authenticator">Authenticator which will be added
	/// to the activation payload.</param>
	public async Task<ActivationResponse> ActivateAsync(AsyncJobBase job,
		string serialKey, Version version,
		LicenseKey authenticator = null)
	{
		if (job == null)
			throw new InvalidOperationException();

		if (string.IsNullOrEmpty(serialKey) && authenticator == null)
			throw new ArgumentNullException(nameof(serialKey));

		// Normalize may rewrite the key in place, and later steps use the normalized form.
		if (!string.IsNullOrEmpty(serialKey) && !LicenseFormat.Normalize(ref serialKey, false, false, ""))
			throw new ArgumentException("The key is invalid.");

		// The job produces the token that the returned package must carry as its revision; see
		// ValidateLicense.
		int token = await job.RunAsync(SeverityLevel.Lowest, serialKey,
			Guid.Empty, authenticator);

		ActivationPayload request = ConstructActivationRequest(
			SeverityLevel.Lowest, token,
			serialKey, version, Guid.Empty, authenticator);

		string requestUrl = BaseUrl + "/api/activate";
		ActivationResponse response = await PostKeyAsync(requestUrl,
			ActivationSigner.Sign(request));

		if (response.Result == ActivationResult.OK)
		{
			// The checksum is stripped because the license package is matched against the bare
			// key. An authenticator-only activation passes an empty key.
			string cryptoKey = string.IsNullOrEmpty(serialKey)
				? string.Empty : LicenseFormat.RemoveChecksum(serialKey);
			// An OK status from the server is replaced by the local verdict, so a package that
			// fails parsing or the token check is never saved.
			response.Result = ValidateLicense(cryptoKey,
				response.Message, token, out ActivationInfo license);

			if (response.Result == ActivationResult.OK && license != null)
			{
				// The order is save, start, then notify, so listeners only see a license that is
				// already stored.
				await job.SaveAsync(response.Message, license);
				await job.StartAsync();
				await NotifyLicenseAsync(license);
			}
		}

		return response;
	}

	/// <summary>
	/// Called after a license has been stored.
	/// </summary>
	/// <param name="license">The stored license.</param>
	protected virtual Task NotifyLicenseAsync(ActivationInfo license)
		=> Task.CompletedTask;

	private async Task<ActivationInfo> LoadLicenseAsync(AsyncJobBase job)
	{
		string text = await job.ReadAsync();

		if (text == null)
			return null;

		return LicenseParser.ParseLicense(text, Record.InstallId, Record.Label, null);
	}

	/// <summary>
	/// Construct activation request.
	/// </summary>
	/// <param name="type">Type of request.</param>
	/// <param name="token">Activation token.</param>
	/// <param name="serialKey">Serial number (key) of the client.</param>
	/// <param name="version">SA version.</param>
	/// <param name="packageId">Package identifier of the stored license.</param>
	/// <param name="authenticator">Authenticator of the client.</param>
	/// <returns>The request object.</returns>
	private ActivationPayload ConstructActivationRequest(
		SeverityLevel type, int token, string serialKey, Version version,
		Guid packageId, LicenseKey authenticator)
#pragma warning disable RCS1046
		=> CreateRequest(type, token, serialKey ?? string.Empty,
			version, Record, packageId, authenticator, null);
#pragma warning restore RCS1046

	/// <summary>
	/// Construct activation request.
	/// </summary>
	/// <param name="type">Type of request.</param>
	/// <param name="token">Activation token.</param>
	/// <param name="serialKey">Serial number (key) of the client.</param>
	/// <param name="version">SA version.</param>
	/// <param name="record">Activation record of this machine.</param>
	/// <param name="packageId">Package identifier of the stored license.</param>
	/// <param name="authenticator">Authenticator of the client.</param>
	/// <param name="extras">Additional data.</param>
	/// <returns>The request object.</returns>
	protected virtual ActivationPayload CreateRequest(
		SeverityLevel type, int token, string serialKey,
		Version version, ActivationRecord record, Guid packageId,
		LicenseKey authenticator, JsonArray extras = null)
			=> new ActivationPayload(ClientName, token,
				serialKey, version, record, packageId, authenticator, extras);

	/// <summary>
	/// De-activate a client.
	/// </summary>
	/// <param name="job">Job which holds the stored license.</param>
	/// <param name="version">Version of the product.</param>
	/// <param name="authenticator">Authenticator used for auto-activation.</param>
	/// <returns>The de-activation response.</returns>
	public async Task<ActivationResponse> DeactivateAsync(
		AsyncJobBase job, Version version,
		LicenseKey authenticator = null)
	{
		if (job == null)
			throw new InvalidOperationException();

		ActivationInfo license = await LoadLicenseAsync(job);

		if (license == null && authenticator == null)
			throw new InvalidOperationException();

		ActivationPayload request = ConstructActivationRequest(
			SeverityLevel.VeryLow, 0, string.Empty, version,
			license?.LicenseId ?? Guid.Empty, authenticator);

		string requestUrl = BaseUrl + "/api/deactivate";

		ActivationResponse response = await PostKeyAsync(requestUrl,
			ActivationSigner.Sign(request));

		// The stored license is released only after the server confirms. It can be null when only
		// an authenticator was supplied.
		if (response.Result == ActivationResult.OK)
			await job.ValidateAsync(license);

		return response;
	}

	/// <summary>
	/// Refresh the stored license.
	/// </summary>
	/// <param name="job">Job which holds the stored license.</param>
	/// <param name="version">Version of the product.</param>
	/// <returns>The refresh response.</returns>
	public async Task<ActivationResponse> RefreshAsync(AsyncJobBase job, Version version)
	{
		if (job == null)
			throw new InvalidOperationException();

		// Refresh needs a stored license that parses for this machine; otherwise it throws before
		// any request is sent.
		ActivationInfo current = await LoadLicenseAsync(job)
			?? throw new InvalidOperationException();

		ActivationPayload request = ConstructActivationRequest(
			SeverityLevel.Low, current.Revision, string.Empty, version,
			current.LicenseId, null);

		string requestUrl = BaseUrl + "/api/refresh";

		ActivationResponse response = await PostKeyAsync(requestUrl,
			ActivationSigner.Sign(request));

		if (response.Result == ActivationResult.OK)
		{
			// The refresh response must echo the current revision as its token, and it is checked
			// against the customer key of the current license.
			response.Result = ValidateLicense(LicenseFormat.RemoveChecksum(current.Customer),
				response.Message, current.Revision, out ActivationInfo license);

			if (response.Result == ActivationResult.OK && license != null)
			{
				await job.SaveAsync(response.Message, license);
				await NotifyLicenseAsync(license);
			}
		}

		return response;
	}

	private async Task<ActivationResponse> PostKeyAsync(string url, string key)
	{
		var content = new FormUrlEncodedContent(
			new[] { new KeyValuePair<string, string>("key", key) });

		var response = await Http.PostAsync(url, content);
		var result = await response.Content.ReadAsStringAsync();

		// Only 200 counts as success. Any other status throws with the status name, its code and
		// the response body.
		if (response.StatusCode == System.Net.HttpStatusCode.OK)
			return ActivationResponse.Parse(result);

		throw new HttpRequestException($"{response.StatusCode}" +
			$"({(int)response.StatusCode}) {result}");
	}

	/// <summary>
	/// Generate key for an offline activation request.
	/// </summary>
	/// <param name="job">Job which provides the activation token.</param>
	/// <param name="serialKey">Serial key of the client.</param>
	/// <param name="version">Version of the product.</param>
	/// <param name="authenticator">Authenticator of the client.</param>
	/// <returns>A string of the signed request object.</returns>
	public async Task<string> GenerateKeyAsync(AsyncJobBase job,
		string serialKey, Version version,
		LicenseKey authenticator = null)
	{
		if (job == null)
			throw new InvalidOperationException();

		if (string.IsNullOrEmpty(serialKey) && authenticator == null)
			throw new ArgumentNullException(nameof(serialKey));

		if (!string.IsNullOrEmpty(serialKey) && !LicenseFormat.Normalize(ref serialKey, false, false, ""))
			throw new ArgumentException("The key is invalid.");

		// A Medium token is used here, while online activation uses Lowest; the offline package
		// must later match the token produced for that level.
		int token = await job.RunAsync(SeverityLevel.Medium, serialKey,
			Guid.Empty, authenticator);

		return ActivationSigner.Sign(ConstructActivationRequest(
			SeverityLevel.Medium, token, serialKey, version, Guid.Empty, authenticator));
	}

	/// <summary>
	/// Activate an offline license package.
	/// </summary>
	/// <param name="job">Job which provides the activation token and stores the license.</param>
	/// <param name="serialKey">Serial key of the client.</param>
	/// <param name="offlineLicense">License package text.</param>
	/// <returns>Activation result.</returns>
	public async Task<ActivationResult> ActivateOfflineAsync(AsyncJobBase job,
		string serialKey, string offlineLicense)
	{
		if (job == null)
			throw new InvalidOperationException();

		if (string.IsNullOrEmpty(offlineLicense))
			throw new ArgumentNullException(nameof(offlineLicense));

		// The token is computed without key or authenticator, and the serial key given here is
		// passed to ValidateLicense without normalization.
		int token = await job.RunAsync(SeverityLevel.Critical, null, Guid.Empty, null);

		ActivationResult result = ValidateLicense(serialKey,
			offlineLicense, token, out ActivationInfo license);

		if (result != ActivationResult.OK || license == null)
			return result;

		// The raw package text is stored as it was given, so it can be parsed again on a later
		// read.
		await job.SaveAsync(offlineLicense, license);
		await job.StartAsync();

		await NotifyLicenseAsync(license);

		return result;
	}

	/// <summary>
	/// Generate key for de-activation request and release the stored license.
	/// </summary>
	/// <param name="job">Job which holds the stored license.</param>
	/// <param name="version">Version of the product.</param>
	/// <param name="authenticator">Authenticator of the client.</param>
	/// <returns>A string of the signed request object.</returns>
	public async Task<string> GetLicenseKeyAsync(AsyncJobBase job, Version version,
		LicenseKey authenticator = null)
	{
		if (job == null)
			throw new InvalidOperationException();

		ActivationInfo license = await LoadLicenseAsync(job);

		if (license == null && authenticator == null)
			throw new InvalidOperationException();

		ActivationPayload request = ConstructActivationRequest(
			SeverityLevel.Critical, 0, string.Empty, version,
			license?.LicenseId ?? Guid.Empty, authenticator);

		// The license is released locally before the signed request is returned, since the offline
		// deactivation key is delivered by other means.
		await job.ValidateAsync(license);

		return ActivationSigner.Sign(request);
	}

	/// <summary>
	/// Get the stored license if it is valid for this machine.
	/// </summary>
	/// <param name="job">Job which holds the stored license.</param>
	/// <returns>The license, or null.</returns>
	public async Task<ActivationInfo> GetLicenseAsync(AsyncJobBase job)
	{
		if (job == null)
			throw new InvalidOperationException();

		ActivationInfo license = LicenseParser.ParseLicense(
			await job.ReadAsync(), Record.InstallId, Record.Label, null);

		if (license == null)
			return null;

		// Enterprise licenses are returned without any machine binding check.
		if (license.Features.IsEnterprise)
			return license;

		// Otherwise the license must name this install id together with its label, compared
		// case-insensitively.
		if (license.ProductId == Record.InstallId
			&& string.Compare(license.Product, Record.Label, StringComparison.OrdinalIgnoreCase) == 0)
			return license;

		// A wildcard license is accepted if its product is the generic wildcard pattern or '*'
		// followed by this machine's key hash.
		if (license.ProductId == LicenseParser.DefaultKey.InstallId)
		{
			if (string.Compare(license.Product, LicenseParser.DefaultKey.Label,
				StringComparison.OrdinalIgnoreCase) == 0)
				return license;

			if (string.Compare(license.Product, $"*{KeyHashing.ComputeKeyHash(Record)}",
				StringComparison.OrdinalIgnoreCase) == 0)
				return license;
		}

		return null;
	}

	/// <summary>
	/// Verify activation response.
	/// </summary>
	/// <param name="serialKey">The serial key of the client.</param>
	/// <param name="packageKey">License package key to verify.</param>
	/// <param name="token">Activation token.</param>
	/// <param name="license">[Output] License package, if specified key and
	/// activation were valid.</param>
	/// <returns>The result of the verification.</returns>
	protected virtual ActivationResult ValidateLicense(string serialKey,
		string packageKey, int token, out ActivationInfo license)
	{
		license = LicenseParser.ParseLicense(packageKey,
			Record.InstallId, Record.Label, serialKey);

		if (license == null)
			return ActivationResult.ResponseInvalidSchema;

		// An exact match of the revision against the token is accepted for every license; the
		// folded form below is tried only for wildcard licenses.
		if (license.Revision == token)
			return ActivationResult.OK;

		if (license.ProductId == LicenseParser.DefaultKey.InstallId)
		{
			bool negative = token < 0;
			// Folds any token into a revision in 1..999: negatives map to 1..499 and others to
			// 500..998. Example: -7 gives 7 % 499 + 1 = 8, and 1000 gives 1000 % 499 + 500 = 502.
			// Math.Abs throws OverflowException for int.MinValue.
			token = Math.Abs(token) % 499 + (negative ? 1 : 500);

			if (license.Revision == token)
				return ActivationResult.OK;
		}

		return ActivationResult.ResponseInvalidToken;
	}

	/// <summary>
	/// Get the check code of this client.
	/// </summary>
	/// <param name="job">Job which provides the activation token.</param>
	/// <returns>The check code.</returns>
	public async Task<int> GetCheckCodeAsync(AsyncJobBase job)
	{
		if (job == null)
			throw new InvalidOperationException();

		return await ComputeCheckCodeAsync(job);
	}

	private async Task<int> ComputeCheckCodeAsync(AsyncJobBase job)
	{
		int token = await job.RunAsync(SeverityLevel.Medium, string.Empty,
			Guid.Empty, null);

		int keyHash = KeyHashing.ComputeKeyHash(Record);
		bool negative = token < 0;
		// Uses the same folding as ValidateLicense, so the token ends up in 1..998 and fits the
		// last three decimal digits of the check code.
		token = Math.Abs(token) % 499 + (negative ? 1 : 500);

		// Builds a six-digit code in which the top three digits mix the key hash with the token
		// and the low three digits hold the token itself. Example: keyHash 1234 and token 502 give
		// (12 + 5 + 2) % 10 = 9, (3 - 0 + 10) % 10 = 3 and (4 + 2 + 2) % 10 = 8, so the code is
		// 938502. The +10 keeps the middle digit non-negative when the subtraction drops below
		// zero.
		int checkCode
			= (keyHash / 100 + token / 100 + 2) % 10 * 100000
			+ (keyHash / 10 % 10 - token / 10 % 10 + 10) % 10 * 10000
			+ (keyHash % 10 + token % 10 + token % 10) % 10 * 1000
			+ token;

		return checkCode;
	}

	/// <summary>
	/// Get a numeric identifier of the stored license.
	/// </summary>
	/// <param name="job">Job which holds the stored license.</param>
	/// <returns>The numeric identifier.</returns>
	public async Task<long> GetNumericIdAsync(AsyncJobBase job)
	{
		if (job == null)
			throw new InvalidOperationException();

		ActivationInfo license = await LoadLicenseAsync(job);

		if (license == null)
			throw new InvalidOperationException();

		// The job checks the loaded license before its id is derived from it.
		await job.ValidateAsync(license);

		int keyHash = KeyHashing.ComputeKeyHash(Record);
		byte[] bytes = license.LicenseId.ToByteArray();
		long id = 0L;

		// Folds the 16 GUID bytes pairwise into eight decimal steps, where each pair sum (0..510)
		// is added to ten times the running value. Different GUIDs can therefore yield the same
		// id.
		for (int i = 0; i < 16; i += 2)
			id = id * 10L + bytes[i] + bytes[i + 1];

		// Offsets the id by this machine's key hash, so the same license gives different ids on
		// machines whose hashes differ.
		id += keyHash;

		return id;
	}

	/// <summary>
	/// Determine if the specified license is trial license with wildcard client ID.
	/// </summary>
	/// <param name="license">License to test.</param>
	/// <returns>true if the license is wildcard; otherwise, false.</returns>
	public static bool IsWildcardLicense(ActivationInfo license)
	{
		if (license == null)
			throw new InvalidOperationException();

		return license.ProductId == LicenseParser.DefaultKey.InstallId
			&& license.Product.StartsWith(
				"*", StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Activate locally generated license package file.
	/// </summary>
	/// <param name="job">Job which stores the license.</param>
	/// <param name="serialKey">Serial key used to generate the license package.</param>
	/// <param name="info">Additional information used to read the package.</param>
	/// <param name="offlineLicense">Locally generated license package file.</param>
	/// <returns>Activation result.</returns>
	public async Task<ActivationResult> ActivateOfflineFileAsync(AsyncJobBase job,
		string serialKey, string info, string offlineLicense)
	{
		if (job == null)
			throw new InvalidOperationException();

		// Unlike the online paths, a serial key is required here and a malformed key is reported
		// as a result instead of an exception.
		if (!LicenseFormat.Normalize(ref serialKey, false, false, ""))
			return ActivationResult.RequestInvalidKey;

		if (string.IsNullOrEmpty(offlineLicense)
			|| !System.IO.File.Exists(offlineLicense))
		{
			return ActivationResult.LocalPackageInvalidFile;
		}

		using System.IO.StreamReader reader =
			new System.IO.StreamReader(offlineLicense);

		var result = LicenseReader.ReadLicense(reader, serialKey,
			info, -1, Record, out LicenseReader package);

		if (result != ActivationResult.OK || package == null)
			return result;

		// The package period must equal a check digit derived from this machine's key hash and the
		// license type. A package built for another machine fails here before any parsing of its
		// key.
		if (package.Period != KeyHashing.ComputeCheckDigit(
			KeyHashing.ComputeKeyHash(Record), package.LicenseType))
			return ActivationResult.LocalPackageInvalidLicense;

		var cryptoKey = LicenseFormat.RemoveChecksum(serialKey);
		// The key is rebuilt in the ';'-separated form that ValidateLicense parses and that is
		// stored, so a file activation is later read back like an online one.
		var packageKey = BuildPackageKey(package, cryptoKey);

		ActivationInfo license;

		// A token of 0 is passed because there is no server round trip here; the check therefore
		// relies on the package revision matching 0 or on the wildcard folding of 0, which is 500.
		result = ValidateLicense(
			cryptoKey, packageKey, 0, out license);

		if (result != ActivationResult.OK || license == null)
			return result;

		await job.SaveAsync(packageKey, license);

		await NotifyLicenseAsync(license);

		return result;
	}

	/// <summary>
	/// Builds the package key from the given <see cref="LicenseReader"/>.
	/// </summary>
	/// <param name="package">License package read from file.</param>
	/// <param name="cryptoKey">Serial key without checksum.</param>
	/// <returns>The package key.</returns>
	private string BuildPackageKey(LicenseReader package, string cryptoKey)
		=> string.Join(";", new[]{ package.Schema, cryptoKey,
			Record.InstallId.ToString("N").Substring(0, 8),
			Base32Codec.EncodeText(package.Source),
			Base32Codec.EncodeText(package.Checksum) }
		);

	protected LicenseClient()
	{
	}

	/// <summary>
	/// HTTP client that sends the requests.
	/// </summary>
	protected abstract NamedHttpClient Http { get; }

	/// <summary>
	/// Activation record of this machine.
	/// </summary>
	public abstract ActivationRecord Record { get; }

	/// <summary>
	/// Client name sent in every request payload.
	/// </summary>
	public abstract string ClientName { get; }

	/// <summary>
	/// HTTP client which sends the client name with every request.
	/// </summary>
	protected class NamedHttpClient : HttpClient
	{
		public NamedHttpClient(string clientName)
		{
			DefaultRequestHeaders.Add("sa-client-name", clientName);
			// The timeout is raised from the HttpClient default of 100 seconds to five minutes.
			Timeout = TimeSpan.FromMinutes(5d);
		}
	}
}
