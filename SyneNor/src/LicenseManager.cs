/// <summary>
/// LicenseManager is a single shared instance that the static constructor builds together with one
/// ActivationSession for this machine and install. Each public operation wraps a key in a storage
/// object and passes it to that session. With a product, the storage is a LicenseStore in the
/// product's folder, keyed by the normalized key. Without one, it is a LegacyLicenseStore, and the
/// raw key travels as an "SA2" LicenseKey. The static helpers normalize keys, split off their
/// product prefix and strip product codes. The nested session adds "BK" and "LEGACY" flags to each
/// request and shares one HTTP agent.
/// </summary>
internal class LicenseManager {
    /// <summary>
    /// Assigned only by the static constructor, so every caller sees the same manager and session.
    /// </summary>
    private static LicenseManager instance;
    /// <summary>
    /// Passed as the version argument of every session call made here.
    /// </summary>
    private static readonly System.Version zeroVersion;
    private LicenseManager.ActivationSession session;
    /// <summary>
    /// Runs once before first use. InitializeSession does file I/O, so an exception thrown there
    /// leaves the type unusable for the rest of the process.
    /// </summary>
    static LicenseManager() {
        zeroVersion = new System.Version(0, 0, 0, 0);
        LicenseManager manager = new LicenseManager();
        manager.InitializeSession();
        Instance = manager;
    }
    private LicenseManager() {
    }
    /// <summary>
    /// A static pass-through to LicenseCrypto.Variant, so changing it affects every user of
    /// LicenseCrypto, not just this manager.
    /// </summary>
    public static string ConfigValue {
        get { return LicenseCrypto.Variant; }
        set { LicenseCrypto.Variant = value; }
    }
    public static LicenseManager Instance {
        get {
            return instance;
        }
        private set {
            instance = value;
        }
    }
    /// <summary>
    /// The install id persists in a config file so that it stays the same across runs. A missing
    /// value, or one that is not 32 hex digits in "N" form, is replaced by a new GUID written back
    /// in that form.
    /// </summary>
    private void InitializeSession() {
        System.Guid installId;
        string stored = AppPaths.ReadFileLocked(AppPaths.ConfigSuffix, AppPaths.DataSuffix);
        if (string.IsNullOrEmpty(stored) || !System.Guid.TryParseExact(stored, "N", out installId)) {
            installId = System.Guid.NewGuid();
            stored = installId.ToString("N");
            AppPaths.WriteFileLocked(AppPaths.ConfigSuffix, AppPaths.DataSuffix, stored);
        }
        session = new LicenseManager.ActivationSession(new ActivationRecord(System.Environment.MachineName, installId, System.Environment.UserName, System.Environment.UserDomainName, System.Environment.OSVersion.ToString(), ""));
        // Set here, so from the start every request built by the session carries the "BK" flag.
        session.BackupEnabled = true;
    }
    public ActivationRecord Machine {
        get {
            return session.Record;
        }
    }
    public bool LegacyEnabled {
        get {
            return session.LegacyEnabled;
        }
        set {
            session.LegacyEnabled = value;
        }
    }
    public string ActivationKey {
        get {
            return session.BaseUrl;
        }
    }
    public System.Threading.Tasks.Task<ActivationInfo> RequestAsync(LicenseStore store) {
        return session.GetLicenseAsync(store);
    }
    /// <summary>
    /// The two branches swap how the key is sent. With a product, the plain key goes in and the
    /// LicenseKey is null. Without one, the plain key is null and the key is wrapped as
    /// LicenseKey("SA2", key).
    /// </summary>
    public async System.Threading.Tasks.Task<ActivationResponse> FetchRecordAsync(ProductEntry product, string key) {
        if (product != null) {
            LicenseStore store = new LicenseStore(product.FolderPath, NormalizeKey(key));
            return await this.session.ActivateAsync(store, key, LicenseManager.zeroVersion, null);
        }
        LegacyLicenseStore legacyStore = new LegacyLicenseStore(NormalizeKey(key));
        return await this.session.ActivateAsync(legacyStore, null, LicenseManager.zeroVersion, new LicenseKey("SA2", key));
    }
    /// <summary>
    /// Follows the same product-or-legacy branching as FetchRecordAsync, but asks the session to
    /// generate a key string.
    /// </summary>
    public async System.Threading.Tasks.Task<string> FetchValueAsync(ProductEntry product, string key) {
        if (product != null) {
            LicenseStore store = new LicenseStore(product.FolderPath, NormalizeKey(key));
            return await this.session.GenerateKeyAsync(store, key, LicenseManager.zeroVersion, null);
        }
        LegacyLicenseStore legacyStore = new LegacyLicenseStore(NormalizeKey(key));
        return await this.session.GenerateKeyAsync(legacyStore, null, LicenseManager.zeroVersion, new LicenseKey("SA2", key));
    }
    /// <summary>
    /// Unlike SplitKey, this ignores Normalize's success flag. After normalizing, every '*' in the
    /// result becomes '0'.
    /// </summary>
    public static string NormalizeKey(string key) {
        LicenseFormat.Normalize(ref key, false, true, "");
        return key.Replace('*', '0');
    }
    /// <summary>
    /// Deactivates the license held by the given store through the session.
    /// </summary>
    public async System.Threading.Tasks.Task<ActivationResponse> LoadAsync(ProductEntry product, LicenseStore store) {
        return await this.session.DeactivateAsync(store, LicenseManager.zeroVersion, null);
    }
    /// <summary>
    /// Returns the license key text the session obtains for the given store.
    /// </summary>
    public async System.Threading.Tasks.Task<string> ReadAsync(ProductEntry product, LicenseStore store) {
        return await this.session.GetLicenseKeyAsync(store, LicenseManager.zeroVersion, null);
    }
    /// <summary>
    /// Asks the session to refresh the activation held by the given store.
    /// </summary>
    public async System.Threading.Tasks.Task<ActivationResponse> ValidateAsync(ProductEntry product, LicenseStore store) {
        return await this.session.RefreshAsync(store, LicenseManager.zeroVersion);
    }
    /// <summary>
    /// The license is parsed with the default key's install id and label, restricted to the
    /// product's code when a product is given. A parse failure gives ResponseInvalidData. A
    /// supplied product whose code differs from the license's gives RequestInvalidKey, and in both
    /// cases the product returned is null.
    /// </summary>
    public async System.Threading.Tasks.Task<System.ValueTuple<GARRITO.ActivationResult, ProductEntry>> ActivateKeyAsync(ProductEntry product, string key) {
        ActivationInfo info = LicenseParser.ParseLicense(key, LicenseParser.DefaultKey.InstallId, LicenseParser.DefaultKey.Label, product?.UpperCode);
        if (info == null) {
            return new System.ValueTuple<GARRITO.ActivationResult, ProductEntry>(GARRITO.ActivationResult.ResponseInvalidData, null);
        }
        // The product code is the customer value with its trailing non-letters removed, so
        // "ABC123" becomes "ABC"; the comparison ignores case.
        string productCode = LicenseManager.TrimTrailingDigits(info.Customer);
        if (product != null && string.Compare(productCode, product.UpperCode, System.StringComparison.OrdinalIgnoreCase) != 0) {
            return new System.ValueTuple<GARRITO.ActivationResult, ProductEntry>(GARRITO.ActivationResult.RequestInvalidKey, null);
        }
        ProductEntry resolved;
        ProductEntry existing = resolved = product;
        if (existing == null) {
            resolved = new ProductEntry(productCode);
        }
        product = resolved;
        // A block key inside the license selects the legacy store, which activates with a null
        // product code. Without one, the store is keyed by the normalized customer.
        string legacyKey = LicenseEntry.ExtractBlockKey(info);
        GARRITO.ActivationResult result;
        if (string.IsNullOrEmpty(legacyKey)) {
            LicenseStore store = new LicenseStore(product.FolderPath, NormalizeKey(info.Customer));
            result = await this.session.ActivateOfflineAsync(store, product.UpperCode, key);
        } else {
            LegacyLicenseStore legacyStore = new LegacyLicenseStore(NormalizeKey(legacyKey));
            result = await this.session.ActivateOfflineAsync(legacyStore, null, key);
        }
        return new System.ValueTuple<GARRITO.ActivationResult, ProductEntry>(result, product);
    }
    /// <summary>
    /// The last 19 characters of the normalized key form the body; everything before them,
    /// upper-cased, is the prefix. A 22-character key gives a 3-character prefix, and a
    /// 19-character key gives an empty prefix and true. The key is normalized in place even when
    /// false is returned.
    /// </summary>
    public static bool SplitKey(ref string key, out string prefix) {
        prefix = string.Empty;
        if (!LicenseFormat.Normalize(ref key, false, false, "") || key.Length < 19) {
            return false;
        }
        string value = key;
        // After this point, a prefix holding any non-letter or non-digit returns false, but the
        // prefix stays set.
        prefix = value.Substring(0, value.Length - 19).ToUpperInvariant();
        value = prefix;
        for (int index = 0; index < value.Length; index++) {
            if (!char.IsLetterOrDigit(value[index])) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Scans back from the end to the last letter, so any trailing non-letters, not just digits,
    /// are cut: "AB-12" becomes "AB". A value with no letters becomes "".
    /// </summary>
    public static string TrimTrailingDigits(string value) {
        int index = value.Length - 1;
        for (; index >= 0; index--) {
            if (char.IsLetter(value[index])) {
                break;
            }
        }
        return value.Substring(0, index + 1);
    }
    /// <summary>
    /// Returns null, writing nothing, for a missing product, an empty license or a license that
    /// fails to parse. Otherwise the license text is saved in the product folder under the
    /// normalized customer name.
    /// </summary>
    public ActivationInfo ResolveRequest(ProductEntry product, string license) {
        if (product == null || string.IsNullOrEmpty(license)) {
            return null;
        }
        ActivationInfo info = LicenseParser.ParseLicense(license, LicenseParser.DefaultKey.InstallId, LicenseParser.DefaultKey.Label, product.UpperCode);
        if (info == null) {
            return null;
        }
        string keyName = NormalizeKey(info.Customer);
        AppPaths.WriteFileLocked(product.FolderPath, keyName + AppPaths.LicenseSuffix, license);
        return info;
    }
    /// <summary>
    /// The product comes from the key's prefix, and the key itself is normalized in place by
    /// SplitKey before the store is built. If SplitKey stops early, the prefix is empty.
    /// </summary>
    public async System.Threading.Tasks.Task<GARRITO.ActivationResult> ActivateAsync(string key, string deviceId, string secret) {
        string prefix;
        LicenseManager.SplitKey(ref key, out prefix);
        ProductEntry product = new ProductEntry(prefix);
        LicenseStore store = new LicenseStore(product.FolderPath, LicenseManager.NormalizeKey(key));
        return await this.session.ActivateOfflineFileAsync(store, key, deviceId, secret);
    }
    /// <summary>
    /// The LicenseClient used by the manager: it reports the fixed machine record and client name
    /// "A2", and carries the two request flags.
    /// </summary>
    private class ActivationSession : LicenseClient {
        private ActivationRecord machine;
        private bool backupEnabled;
        private bool legacyEnabled;
        public ActivationSession(ActivationRecord machine) {
            this.machine = machine;
        }
        /// <summary>
        /// Every session returns the same static agent.
        /// </summary>
        protected override LicenseClient.NamedHttpClient Http {
            get {
                return agent;
            }
        }
        public override ActivationRecord Record {
            get {
                return this.machine;
            }
        }
        public override string ClientName {
            get {
                return "A2";
            }
        }
        public bool BackupEnabled {
            get {
                return this.backupEnabled;
            }
            set {
                this.backupEnabled = value;
            }
        }
        public bool LegacyEnabled {
            get {
                return this.legacyEnabled;
            }
            set {
                this.legacyEnabled = value;
            }
        }
        /// <summary>
        /// An extras array is created only when a flag is on, and a caller's array is appended to
        /// directly. With both flags off, extras passes through unchanged, possibly null. When both
        /// are on, "BK" precedes "LEGACY".
        /// </summary>
        protected override ActivationPayload CreateRequest(SeverityLevel level, int sequence, string key, System.Version version, ActivationRecord record, System.Guid requestId, LicenseKey licenseKey, System.Text.Json.Nodes.JsonArray extras = null) {
            if (this.BackupEnabled || this.LegacyEnabled) {
                if (extras == null) {
                    extras = new System.Text.Json.Nodes.JsonArray();
                }
                if (this.BackupEnabled) {
                    extras.Add("BK");
                }
                if (this.LegacyEnabled) {
                    extras.Add("LEGACY");
                }
            }
            return base.CreateRequest(level, sequence, key, version, record, requestId, licenseKey, extras);
        }
        /// <summary>
        /// One agent, named with the fixed "SyneNor/1.4.1" string, is shared by all sessions.
        /// </summary>
        private static readonly LicenseManager.ActivationSession.ClientAgent agent = new LicenseManager.ActivationSession.ClientAgent();
        private class ClientAgent : LicenseClient.NamedHttpClient {
            public ClientAgent() : base("SyneNor/1.4.1") {
            }
        }
    }
}
