/*
 * Wraps one ClientSession in a process-wide singleton that talks to the licensing service. The
 * static constructor loads a persisted machine GUID, or creates and saves a new one, and builds
 * the hardware fingerprint every request carries. Methods that take an InstalledProduct pick a
 * store. A non-null product gives a LicenseStore in its folder with the key as the subject. A null
 * product gives a LegacyLicenseStore with a ClientIdentity("SA2", key). The chosen store is passed
 * to the session with EmptyVersion. Static helpers normalize activation keys and split them into a
 * product name and key body.
 */
using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

internal class LicenseClient
{
    /// <summary>
    /// Passed as the version argument on every session call.
    /// </summary>
    private static readonly Version EmptyVersion;
    private ClientSession session;

    static LicenseClient()
    {
        EmptyVersion = new Version(0, 0, 0, 0);
        // EmptyVersion is assigned first because Initialize and later calls use it. Instance is
        // published only after Initialize completes.
        LicenseClient client = new LicenseClient();
        client.Initialize();
        Instance = client;
    }

    private LicenseClient()
    {
    }

    public static string DataDirectory
    {
        get { return CryptoUtil.KeyVariant; }
        set { CryptoUtil.KeyVariant = value; }
    }

    public static LicenseClient Instance { get; private set; }

    private void Initialize()
    {
        Guid machineGuid;
        // The stored value must be a 32-hex-digit "N" GUID. Anything else is replaced and saved,
        // so later runs reuse the same GUID.
        string stored = LicenseStorage.ReadSecureText(LicenseStorage.ConfigFileSuffix, LicenseStorage.DataFileSuffix);
        if (string.IsNullOrEmpty(stored) || !Guid.TryParseExact(stored, "N", out machineGuid))
        {
            machineGuid = Guid.NewGuid();
            stored = machineGuid.ToString("N");
            LicenseStorage.WriteSecureText(LicenseStorage.ConfigFileSuffix, LicenseStorage.DataFileSuffix, stored);
        }
        // The last fingerprint field is always an empty string.
        this.session = new ClientSession(new HardwareFingerprint(Environment.MachineName, machineGuid, Environment.UserName, Environment.UserDomainName, Environment.OSVersion.ToString(), ""));
        // Backup is on from the start, so every request built by the session carries the "BK"
        // flag.
        this.session.BackupEnabled = true;
    }

    public HardwareFingerprint Machine
    {
        get { return this.session.ProductInfo; }
    }

    public bool LegacyEnabled
    {
        get { return this.session.LegacyFlag; }
        set { this.session.LegacyFlag = value; }
    }

    public string ProductId
    {
        get { return this.session.ServerUrl; }
    }

    public Task<ActivationRecord> FetchAsync(LicenseStore store)
    {
        return this.session.FindLicenseAsync(store);
    }

    /// <summary>
    /// With an account, the key goes to the session as the subject. Without one, the subject is
    /// null and the key travels in the SA2 identity instead.
    /// </summary>
    public async Task<ProductState> AcquireAsync(InstalledProduct account, string key)
    {
        if (account != null)
        {
            LicenseStore store = new LicenseStore(account.FolderPath, NormalizeKey(key));
            return await this.session.ActivateAsync(store, key, EmptyVersion, null);
        }
        LicenseStore legacyStore = new LegacyLicenseStore(NormalizeKey(key));
        return await this.session.ActivateAsync(legacyStore, null, EmptyVersion, new ClientIdentity("SA2", key));
    }

    /// <summary>
    /// Builds the same store and arguments as AcquireAsync but returns the request text from
    /// CreateActivationRequestAsync.
    /// </summary>
    public async Task<string> ResolveAsync(InstalledProduct account, string key)
    {
        if (account != null)
        {
            LicenseStore store = new LicenseStore(account.FolderPath, NormalizeKey(key));
            return await this.session.CreateActivationRequestAsync(store, key, EmptyVersion, null);
        }
        LicenseStore legacyStore = new LegacyLicenseStore(NormalizeKey(key));
        return await this.session.CreateActivationRequestAsync(legacyStore, null, EmptyVersion, new ClientIdentity("SA2", key));
    }

    public static string NormalizeKey(string key)
    {
        KeyFormatter.TryNormalizeKey(ref key, false, true, "");
        // Every '*' left after formatting becomes '0'. The result is the file-name prefix that
        // LicenseStore and Register use.
        return key.Replace('*', '0');
    }

    public async Task<ProductState> ActivateAsync(InstalledProduct account, LicenseStore store)
    {
        // Calls the session's DeactivateAsync with no identity; the account argument is not used.
        return await this.session.DeactivateAsync(store, EmptyVersion, null);
    }

    public async Task<string> LoadAsync(InstalledProduct account, LicenseStore store)
    {
        return await this.session.CreateDeactivationRequestAsync(store, EmptyVersion, null);
    }

    public async Task<ProductState> RefreshAsync(InstalledProduct account, LicenseStore store)
    {
        return await this.session.RefreshAsync(store, EmptyVersion);
    }

    public async Task<(StatusCode, InstalledProduct)> ValidateAsync(InstalledProduct account, string licenseKey)
    {
        // Resolves the license text against this machine's ID and product key. Text that does not
        // resolve returns Code2001.
        ActivationRecord record = LicenseResolver.Resolve(licenseKey, this.session.ProductInfo.MachineId, this.session.ProductInfo.ProductKey, null);
        if (record == null)
        {
            return (StatusCode.Code2001, null);
        }
        // The product code is the activation key cut back to its last letter.
        string code = TrimToLetters(record.ActivationKey);
        // A caller-supplied account must match that code, ignoring case, or the result is
        // Code1004.
        if (account != null && string.Compare(code, account.Code, StringComparison.OrdinalIgnoreCase) != 0)
        {
            return (StatusCode.Code1004, null);
        }
        account = account ?? new InstalledProduct(code);
        StatusCode status;
        string blockKey = ProductListItem.ReadBlockKey(record);
        // Without a block key the license goes into the product's folder under the account code.
        // With one it goes into a LegacyLicenseStore named from the block key, with no code.
        if (string.IsNullOrEmpty(blockKey))
        {
            LicenseStore store = new LicenseStore(account.FolderPath, NormalizeKey(record.ActivationKey));
            status = await this.session.ImportOfflineLicenseAsync(store, account.Code, licenseKey);
        }
        else
        {
            LegacyLicenseStore legacyStore = new LegacyLicenseStore(NormalizeKey(blockKey));
            status = await this.session.ImportOfflineLicenseAsync(legacyStore, null, licenseKey);
        }
        return (status, account);
    }

    public static bool TryParseKey(ref string key, out string productName)
    {
        productName = string.Empty;
        // The key is normalized in place even when parsing fails. The final 19 characters are the
        // key body. For example, a 23-character normalized key yields a 4-character product name,
        // and a 19-character key yields an empty name and true.
        if (!KeyFormatter.TryNormalizeKey(ref key, false, false, "") || key.Length < 19)
        {
            return false;
        }
        productName = key.Substring(0, key.Length - 19).ToUpperInvariant();
        for (int i = 0; i < productName.Length; i++)
        {
            // Only letters and digits may appear in the product name.
            if (!char.IsLetterOrDigit(productName[i]))
            {
                return false;
            }
        }
        return true;
    }

    public static string TrimToLetters(string value)
    {
        // Walks back to the last letter. "AB12CD34" becomes "AB12CD", and a value with no letters
        // leaves index at -1, which gives an empty string.
        int index = value.Length - 1;
        for (; index >= 0; index--)
        {
            if (char.IsLetter(value[index]))
            {
                break;
            }
        }
        return value.Substring(0, index + 1);
    }

    public ActivationRecord Register(InstalledProduct product, string licenseText)
    {
        if (product == null || string.IsNullOrEmpty(licenseText))
        {
            return null;
        }
        // Resolves against the empty profile rather than this machine, restricted to the product's
        // code. The file is then written under the same name LicenseStore reads.
        ActivationRecord record = LicenseResolver.Resolve(licenseText, LicenseResolver.EmptyProfile.MachineId, LicenseResolver.EmptyProfile.ProductKey, product.Code);
        if (record == null)
        {
            return null;
        }
        string keyPrefix = NormalizeKey(record.ActivationKey);
        LicenseStorage.WriteSecureText(product.FolderPath, keyPrefix + LicenseStorage.LicenseFileSuffix, licenseText);
        return record;
    }

    public async Task<StatusCode> ImportAsync(string key, string product, string hint)
    {
        string productName;
        // The parse result is ignored, but the key passed on below is the normalized one.
        TryParseKey(ref key, out productName);
        InstalledProduct installed = new InstalledProduct(productName);
        LicenseStore store = new LicenseStore(installed.FolderPath, NormalizeKey(key));
        return await this.session.ImportLicenseFileAsync(store, key, product, hint);
    }

    private class ClientSession : LicenseClient2
    {
        /// <summary>
        /// Static, so every session shares one HTTP client.
        /// </summary>
        private static readonly UserAgent SharedHttp = new UserAgent();

        private HardwareFingerprint fingerprint;
        private bool backupEnabled;
        private bool legacyFlag;

        public ClientSession(HardwareFingerprint fingerprint)
        {
            this.fingerprint = fingerprint;
        }

        protected override LicenseHttpClient Http
        {
            get { return SharedHttp; }
        }

        public override HardwareFingerprint ProductInfo
        {
            get { return this.fingerprint; }
        }

        public override string ProductCode
        {
            get { return "A2"; }
        }

        public bool BackupEnabled
        {
            get { return this.backupEnabled; }
            set { this.backupEnabled = value; }
        }

        public bool LegacyFlag
        {
            get { return this.legacyFlag; }
            set { this.legacyFlag = value; }
        }

        /// <summary>
        /// A flags array is created only when a flag is needed. A caller's array is appended to in
        /// place. With both flags on, it gains "BK" then "LEGACY".
        /// </summary>
        protected override RequestToken BuildRequest(ProcessStep step, int sequence, string subject, Version version, HardwareFingerprint machine, Guid deviceGuid, ClientIdentity identity, JsonArray flags = null)
        {
            if (this.BackupEnabled || this.LegacyFlag)
            {
                if (flags == null)
                {
                    flags = new JsonArray();
                }
                if (this.BackupEnabled)
                {
                    flags.Add("BK");
                }
                if (this.LegacyFlag)
                {
                    flags.Add("LEGACY");
                }
            }
            return base.BuildRequest(step, sequence, subject, version, machine, deviceGuid, identity, flags);
        }

        private class UserAgent : LicenseHttpClient
        {
            public UserAgent()
                : base("SyneNor.UI/1.4.1")
            {
            }
        }
    }
}
