/*
 * Activates, refreshes, deactivates and imports licenses for one product on one machine, working
 * with a license server and a local store reached through RequestHandlerBase. The online
 * operations ask the handler for a hash or the stored record, build a RequestToken through
 * CreateRequest and BuildRequest, and post its formatted text to a path under ServerUrl with
 * PostAsync. Returned license text is checked by ValidateLicense before the handler saves it and
 * OnLicenseChangedAsync is raised. The token-creating methods build the same requests but return
 * the text instead of posting it. Subclasses supply the HTTP client, the hardware fingerprint and
 * the product code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

abstract class LicenseClient2
{
    /// <summary>
    /// HttpClient preset for the license server: every request carries the client-name header, and
    /// the timeout is raised from HttpClient's 100-second default to five minutes.
    /// </summary>
    protected class LicenseHttpClient : HttpClient
    {
        public LicenseHttpClient(string clientName)
        {
            this.DefaultRequestHeaders.Add("sa-client-name", clientName);
            this.Timeout = TimeSpan.FromMinutes(5);
        }
    }


    /// <summary>
    /// Resolution order: a non-empty appSettings value wins, then a URL chosen by
    /// CryptoUtil.KeyVariant.
    /// </summary>
    public virtual string ServerUrl
    {
        get
        {
            // The address in the program's config (appSettings LicenseServer) comes first.
            string configured = System.Configuration.ConfigurationManager.AppSettings["LicenseServer"];
            if (!string.IsNullOrEmpty(configured))
                return configured;

            switch (CryptoUtil.KeyVariant)
            {
                case "PZ":
                    return "https://license-dev.example";
                case "UU":
                    return "https://license-east.example";
                case "1F":
                    return "https://license.example";
                case "47":
                    return "https://license-enterprise.example";
            }
            // With an unmatched variant, callers post to a bare path such as "/api/activate".
            return string.Empty;
        }
    }

    /// <summary>
    /// Used only by PostAsync for every server call.
    /// </summary>
    protected abstract LicenseHttpClient Http { get; }
    /// <summary>
    /// Read by nearly every method for MachineId, ProductKey and the checksum passed to Checksums.
    /// </summary>
    public abstract HardwareFingerprint ProductInfo { get; }
    public abstract string ProductCode { get; }


    #region " Activate "

    /// <summary>
    /// Gets a license by serial number or buyer identity, and activates locally.
    /// </summary>
    public async Task<ProductState> ActivateAsync(RequestHandlerBase platform, string serialKey, Version version, ClientIdentity buy = null)
    {
        // A null handler raises InvalidOperationException, not ArgumentNullException, here and in
        // every other public method.
        if (platform == null) throw new InvalidOperationException();
        // Activation needs a serial key, a buyer identity, or both.
        if (string.IsNullOrEmpty(serialKey) && buy == null) throw new ArgumentNullException(nameof(serialKey));
        // TryNormalizeKey rewrites serialKey through ref, so the normalized key is the one hashed
        // and sent.
        if (!string.IsNullOrEmpty(serialKey) && !KeyFormatter.TryNormalizeKey(ref serialKey, false, false, "")) throw new ArgumentException("The key is invalid.");

        // The handler's hash is sent as the request number and is later the Status the returned
        // license must match.
        var hash = await platform.ExecuteAsync(ProcessStep.Step1, serialKey, Guid.Empty, buy);
        var license = this.CreateRequest(ProcessStep.Step1, hash, serialKey, version, Guid.Empty, buy);
        var apiUrl = this.ServerUrl + "/api/activate";

        var result = await this.PostAsync(apiUrl, TokenFormatter.Format(license));
        // Validation runs only on a server result of None; error levels from the server are
        // returned unchanged.
        if (result.Level == StatusCode.None)
        {
            // The key suffix is stripped before matching against the license; activation by buyer
            // identity alone matches against an empty serial.
            var sn = string.IsNullOrEmpty(serialKey) ? string.Empty : KeyFormatter.StripKeySuffix(serialKey);
            // Notes holds the license text, and Level is replaced by the local validation outcome.
            result.Level = this.ValidateLicense(sn, result.Notes, hash, out var offlineLicense);
            if (result.Level == StatusCode.None && offlineLicense != null)
            {
                // The license is saved before the handler is started and listeners are told.
                await platform.SaveRecordAsync(result.Notes, offlineLicense);
                await platform.StartAsync();
                await this.OnLicenseChangedAsync(offlineLicense);
            }
        }
        return result;
    }

    /// <summary>
    /// Called when a received license has been validated and stored.
    /// </summary>
    protected virtual Task OnLicenseChangedAsync(ActivationRecord license)
        => Task.CompletedTask;

    #endregion

    #region " Import license file "

    /// <summary>
    /// Activates a license contained in the given file.
    /// </summary>
    public async Task<StatusCode> ImportLicenseFileAsync(RequestHandlerBase platform, string serialKey, string productCode, string offlineLicensePath)
    {
        if (platform == null) throw new InvalidOperationException();
        // File import reports problems as status codes rather than throwing.
        if (!KeyFormatter.TryNormalizeKey(ref serialKey, false, false, "")) return StatusCode.Code1004;
        if (string.IsNullOrEmpty(offlineLicensePath) || !File.Exists(offlineLicensePath)) return StatusCode.Code7001;
        using var source = new StreamReader(offlineLicensePath);

        var status = License.Load(source, serialKey, productCode, -1, this.ProductInfo, out var result);
        if (status != StatusCode.None || result == null) return status;

        // The license's slot index must equal the digit derived from this machine's fingerprint
        // checksum and the license edition; otherwise Code7006.
        if (result.SlotIndex != Checksums.ComputeDigit(Checksums.ComputeChecksum(this.ProductInfo), result.Edition))
            return StatusCode.Code7006;

        var sn = KeyFormatter.StripKeySuffix(serialKey);
        // The stored text is rebuilt by MakeId, not copied from the file.
        var id = this.MakeId(result, sn);
        // Expected status 0: the record passes if its Status is 0, or, for an empty-profile
        // machine, if it is 500 (0 % 499 + 500).
        status = this.ValidateLicense(sn, id, 0, out var license);
        if (status == StatusCode.None && license != null)
        {
            await platform.SaveRecordAsync(id, license);
            await this.OnLicenseChangedAsync(license);
        }

        return status;
    }

    #endregion

    #region " Import offline license "

    /// <summary>
    /// Validates an offline license and stores it locally.
    /// </summary>
    public async Task<StatusCode> ImportOfflineLicenseAsync(RequestHandlerBase platform, string serialKey, string offlineLicense)
    {
        if (platform == null) throw new InvalidOperationException();
        if (string.IsNullOrEmpty(offlineLicense)) throw new ArgumentNullException(nameof(offlineLicense));

        // serialKey is passed to validation as given; the Step6 hash is the expected Status.
        var hash = await platform.ExecuteAsync(ProcessStep.Step6, null, Guid.Empty, null);
        var status = this.ValidateLicense(serialKey, offlineLicense, hash, out var license);
        if (status == StatusCode.None && license != null)
        {
            await platform.SaveRecordAsync(offlineLicense, license);
            await platform.StartAsync();
            await this.OnLicenseChangedAsync(license);
        }
        return status;
    }

    #endregion


    #region " Deactivate "

    /// <summary>
    /// Deactivates a license.
    /// </summary>
    public async Task<ProductState> DeactivateAsync(RequestHandlerBase platform, Version version, ClientIdentity buy = null)
    {
        if (platform == null) throw new InvalidOperationException();

        // A missing local license is allowed only when a buyer identity is given; the request then
        // carries Guid.Empty.
        var license = await this.LoadLicenseAsync(platform);
        if (license == null && buy == null) throw new InvalidOperationException();

        var request = this.CreateRequest(ProcessStep.Step2, 0, string.Empty, version, license?.ProductGuid ?? Guid.Empty, buy);
        var apiUrl = this.ServerUrl + "/api/deactivate";

        var result = await this.PostAsync(apiUrl, TokenFormatter.Format(request));
        // The local record is removed only after the server reports success.
        if (result.Level == StatusCode.None)
            await platform.RemoveRecordAsync(license);
        return result;
    }

    #endregion

    #region " Refresh "

    /// <summary>
    /// Refreshes the stored license.
    /// </summary>
    public async Task<ProductState> RefreshAsync(RequestHandlerBase platform, Version version)
    {
        if (platform == null) throw new InvalidOperationException();

        // Refresh needs a stored license and throws InvalidOperationException without one.
        var license = await this.LoadLicenseAsync(platform) ?? throw new InvalidOperationException();

        // The stored Status is sent and also reused as the expected Status, so the refreshed
        // license must carry the same status or its mapped value.
        var request = this.CreateRequest(ProcessStep.Step3, license.Status, string.Empty, version, license.ProductGuid, null);
        var apiUrl = this.ServerUrl + "/api/refresh";

        var result = await this.PostAsync(apiUrl, TokenFormatter.Format(request));
        if (result.Level == StatusCode.None)
        {
            result.Level = this.ValidateLicense(KeyFormatter.StripKeySuffix(license.ActivationKey), result.Notes, license.Status, out var offlineLicense);
            if (result.Level == StatusCode.None && offlineLicense != null)
            {
                await platform.SaveRecordAsync(result.Notes, offlineLicense);
                await this.OnLicenseChangedAsync(offlineLicense);
            }
        }
        return result;
    }

    #endregion

    #region " GetActivationToken "
    /// <summary>
    /// Offline counterpart of ActivateAsync: same argument checks, but a Step4 hash and the token
    /// text is returned instead of posted.
    /// </summary>
    public async Task<string> CreateActivationRequestAsync(RequestHandlerBase platform, string serialKey, Version version, ClientIdentity buy = null)
    {
        if (platform == null) throw new InvalidOperationException();
        if (string.IsNullOrEmpty(serialKey) && buy == null) throw new ArgumentNullException(nameof(serialKey));
        if (!string.IsNullOrEmpty(serialKey) && !KeyFormatter.TryNormalizeKey(ref serialKey, false, false, "")) throw new ArgumentException("The key is invalid.");

        var hash = await platform.ExecuteAsync(ProcessStep.Step4, serialKey, Guid.Empty, buy);

        return TokenFormatter.Format(this.CreateRequest(ProcessStep.Step4, hash, serialKey, version, Guid.Empty, buy));
    }
    #endregion

    #region " GetDeactivationToken "
    public async Task<string> CreateDeactivationRequestAsync(RequestHandlerBase platform, Version version, ClientIdentity buy = null)
    {
        if (platform == null) throw new InvalidOperationException();

        var license = await this.LoadLicenseAsync(platform);
        if (license == null && buy == null) throw new InvalidOperationException();

        var request = this.CreateRequest(ProcessStep.Step5, 0, string.Empty, version, license?.ProductGuid ?? Guid.Empty, buy);
        // The local record is removed as soon as the token is built, before the token reaches the
        // server.
        await platform.RemoveRecordAsync(license);

        return TokenFormatter.Format(request);
    }
    #endregion


    #region " FindLicenseAsync "

    /// <summary>
    /// Reads the stored license and returns it if it belongs to this product.
    /// </summary>
    public async Task<ActivationRecord> FindLicenseAsync(RequestHandlerBase platform)
    {
        if (platform == null) throw new InvalidOperationException();
        var json = await platform.ReadTextAsync();
        // Resolved without a serial key, then filtered by ValidateSolution.
        var record = LicenseResolver.Resolve(json, this.ProductInfo.MachineId, this.ProductInfo.ProductKey, null);
        return ValidateSolution(record);

        // Accepts a secondary record; a record for this machine and product key, compared
        // case-insensitively; or an empty-profile record whose product key is the empty profile's
        // or "*" plus the fingerprint checksum, e.g. "*42" for checksum 42. Anything else gives
        // null.
        ActivationRecord ValidateSolution(ActivationRecord sln)
        {
            if (sln == null) return null;
            else if (sln.Flags.IsSecondary) return sln;
            else if (sln.ServerId == this.ProductInfo.MachineId && string.Compare(sln.ProductKey, this.ProductInfo.ProductKey, StringComparison.OrdinalIgnoreCase) == 0) return sln;
            else if (sln.ServerId == LicenseResolver.EmptyProfile.MachineId)
            {
                if (string.Compare(sln.ProductKey, LicenseResolver.EmptyProfile.ProductKey, StringComparison.OrdinalIgnoreCase) == 0) return sln;
                else if (string.Compare(sln.ProductKey, $"*{Checksums.ComputeChecksum(this.ProductInfo)}", StringComparison.OrdinalIgnoreCase) == 0) return sln;
            }
            return null;
        }
    }

    #endregion

    /// <summary>
    /// Unlike FindLicenseAsync, this returns null on missing text and applies no ownership filter.
    /// </summary>
    private async Task<ActivationRecord> LoadLicenseAsync(RequestHandlerBase platform)
    {
        var json = await platform.ReadTextAsync();
        if (json == null) return null;
        return LicenseResolver.Resolve(json, this.ProductInfo.MachineId, this.ProductInfo.ProductKey, null);
    }


    #region " Validate(Unlock) "

    /// <summary>
    /// Validates the license and returns the status.
    /// </summary>
    protected virtual StatusCode ValidateLicense(string sn, string license, int num, out ActivationRecord record)
    {
        // A record that fails to resolve gives Code2002.
        record = LicenseResolver.Resolve(license, this.ProductInfo.MachineId, this.ProductInfo.ProductKey, sn);
        if (record == null) return StatusCode.Code2002;
        if (record.Status == num) return StatusCode.None;

        // Empty-profile records may instead match a mapped number: negative values fall in 1..499
        // and the rest in 500..998, e.g. -7 gives 8 and 1000 gives 502. Math.Abs throws
        // OverflowException for int.MinValue.
        if (record.ServerId == LicenseResolver.EmptyProfile.MachineId)
        {
            var negative = num < 0;
            num = Math.Abs(num) % 499 + (negative ? 1 : 500);
            if (record.Status == num) return StatusCode.None;
        }
        return StatusCode.Code2003;
    }

    /// <summary>
    /// Returns whether the license is a wildcard license.
    /// </summary>
    public static bool IsWildcardLicense(ActivationRecord license)
    {
        // Null input throws InvalidOperationException.
        if (license == null) throw new InvalidOperationException();
        // Wildcard means an empty-profile machine id and a product key beginning with "*".
        return license.ServerId == LicenseResolver.EmptyProfile.MachineId && license.ProductKey.StartsWith("*", StringComparison.OrdinalIgnoreCase);
    }

    #endregion

    #region " Verify "

    /// <summary>
    /// Gets the check code.
    /// </summary>
    public async Task<int> GetCheckCodeAsync(RequestHandlerBase platform)
    {
        if (platform == null) throw new InvalidOperationException();
        return await this.ComputeCheckCodeAsync(platform);
    }

    private async Task<int> ComputeCheckCodeAsync(RequestHandlerBase platform)
    {
        // Uses the Step4 hash with an empty key, mapped below to 1..998 the same way as in
        // ValidateLicense.
        var num = await platform.ExecuteAsync(ProcessStep.Step4, string.Empty, Guid.Empty, null);
        var checksum = Checksums.ComputeChecksum(this.ProductInfo);
        var negative = num < 0;
        num = Math.Abs(num) % 499 + (negative ? 1 : 500);
        // Builds a six-digit code: the lakh-place digit from both hundreds digits plus 2, the next
        // from the tens-digit difference, the next from the checksum's units plus twice num's
        // units, then num in the last three digits. Example: checksum 123, num 502 gives 800000 +
        // 20000 + 7000 + 502 = 827502.
        return (checksum / 100 + num / 100 + 2) % 10 * 100000
            + (checksum / 10 % 10 - num / 10 % 10 + 10) % 10 * 10000
            + (checksum % 10 + num % 10 + num % 10) % 10 * 1000
            + num;
    }

    /// <summary>
    /// Gets a numeric identifier of the stored license.
    /// </summary>
    public async Task<long> GetNumericIdAsync(RequestHandlerBase platform)
    {
        if (platform == null) throw new InvalidOperationException();

        var license = await this.LoadLicenseAsync(platform);
        if (license == null) throw new InvalidOperationException();
        // The stored record is removed before the identifier is computed.
        await platform.RemoveRecordAsync(license);

        var checksum = Checksums.ComputeChecksum(this.ProductInfo);
        var bytes = license.ProductGuid.ToByteArray();
        long id = 0;
        // Folds the 16 GUID bytes as eight pair sums (each 0..510) in base 10; the sums can exceed
        // 9, so the digits overlap, e.g. an all-zero GUID gives 0.
        for (int i = 0; i < 16; i += 2)
        {
            id = id * 10 + bytes[i] + bytes[i + 1];
        }
        id += checksum;
        return id;
    }

    #endregion

    private string MakeId(License license, string sn)
    {
        // Five semicolon-joined fields: format, serial, the first 8 hex characters of the machine
        // id, and Base32 forms of the raw record and matched token.
        var parts = new[] { license.Format, sn, this.ProductInfo.MachineId.ToString("N").Substring(0, 8), Base32.EncodeString(license.RawRecord), Base32.EncodeString(license.MatchedToken) };
        return string.Join(";", parts);
    }

    /// <summary>
    /// A null serial becomes empty; the default BuildRequest does not pass category on to the
    /// token, but overrides receive it.
    /// </summary>
    private RequestToken CreateRequest(ProcessStep category, int num, string sn, Version version, Guid uid, ClientIdentity buy)
        => this.BuildRequest(category, num, sn ?? string.Empty, version, this.ProductInfo, uid, buy, null);

    protected virtual RequestToken BuildRequest(ProcessStep category, int num, string sn, Version version, HardwareFingerprint product, Guid uid, ClientIdentity buy, JsonArray sn2ids = null)
        => new(this.ProductCode, num, sn, version, product, uid, buy, sn2ids);

    /// <summary>
    /// Posts the value as form content to the URI and parses the response.
    /// </summary>
    private async Task<ProductState> PostAsync(string requestUri, string value)
    {
        // The token is sent as the single form field "key".
        var response = await this.Http.PostAsync(requestUri, new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("key", value) }));
        // The body is read before the status check so it can be included in the error message.
        var str = await response.Content.ReadAsStringAsync();

        var statusCode = response.StatusCode;
        // Only HTTP 200 is parsed; any other status throws HttpRequestException with the status
        // name, number and body.
        if (statusCode == System.Net.HttpStatusCode.OK)
        {
            return ProductState.Parse(str);
        }
        else
        {
            throw new HttpRequestException($"{statusCode.ToString()}({(int)statusCode}) {str}");
        }
    }
}
