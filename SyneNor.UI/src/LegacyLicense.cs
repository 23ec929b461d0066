/*
 * Keeps license text and an integer counter in secure storage under one folder, for the request
 * pipeline of the RequestHandlerBase base class. LicenseStore names its license file from the key
 * prefix plus LicenseFileSuffix, and uses that name for writing, reading and deleting. When a
 * record's ExtraData carries a "LEGACY" value, saving installs that value through the legacy
 * helper and removing uninstalls it. The counter lives in a TokenFileSuffix file without a prefix.
 * LegacyLicenseStore fixes the folder to "Legacy", but it saves into a per-product folder under
 * ProductsFolderName.
 */
using System.IO;
using System.Threading.Tasks;

internal class LicenseStore : RequestHandlerBase
{
    private string folder;
    private string keyPrefix;

    public LicenseStore(string folder, string keyPrefix)
    {
        this.folder = folder;
        this.keyPrefix = keyPrefix;
    }

    public string KeyPrefix
    {
        get { return this.keyPrefix; }
    }

    public override Task SaveRecordAsync(string licenseText, ActivationRecord record)
    {
        // ReadTextAsync and RemoveRecordAsync build this same file name, so what is saved here is
        // what they read and delete.
        LicenseStorage.WriteSecureText(this.folder, this.keyPrefix + LicenseStorage.LicenseFileSuffix, licenseText);

        // If we have a legacy license ID, also install that.
        string legacyUid = JsonValueReader.ExtractJsonValue<string>(record.ExtraData, "LEGACY");
        if (!string.IsNullOrEmpty(legacyUid))
        {
            SyneNor.LegacyLicenseHelper.InstallLegacyLicense(legacyUid);
        }
        return Task.CompletedTask;
    }

    public override Task RemoveRecordAsync(ActivationRecord record)
    {
        // The null-conditional lets a null record through here, while SaveRecordAsync reads
        // record.ExtraData directly.
        string legacyUid = JsonValueReader.ExtractJsonValue<string>(record?.ExtraData, "LEGACY");
        if (!string.IsNullOrEmpty(legacyUid))
        {
            SyneNor.LegacyLicenseHelper.UninstallLegacyLicense(legacyUid);
        }
        // The legacy license is uninstalled before the license file is deleted.
        LicenseStorage.DeleteFiles(this.folder, this.keyPrefix + LicenseStorage.LicenseFileSuffix);
        return Task.CompletedTask;
    }

    public override Task<string> ReadTextAsync()
    {
        return Task.FromResult<string>(LicenseStorage.ReadSecureText(this.folder, this.keyPrefix + LicenseStorage.LicenseFileSuffix));
    }

    protected override Task<int> FetchCountAsync()
    {
        int value;
        // TryParse leaves value at 0 when the file is absent or not an integer, so a fresh folder
        // reads as 0. The token name carries no key prefix, so every store that shares a folder
        // shares one counter.
        int.TryParse(LicenseStorage.ReadSecureText(this.folder, LicenseStorage.TokenFileSuffix), out value);
        return Task.FromResult<int>(value);
    }

    protected override Task ApplyStepAsync(int value)
    {
        LicenseStorage.WriteSecureText(this.folder, LicenseStorage.TokenFileSuffix, value.ToString());
        return Task.CompletedTask;
    }

    /// <summary>
    /// A public entry point to the protected FetchCountAsync.
    /// </summary>
    public Task<int> ReadVersionAsync()
    {
        return this.FetchCountAsync();
    }
}

internal class LegacyLicenseStore : LicenseStore
{
    public LegacyLicenseStore(string keyPrefix)
        : base("Legacy", keyPrefix)
    {
    }

    public override Task SaveRecordAsync(string licenseText, ActivationRecord record)
    {
        string activationKey = record.ActivationKey;
        string productName;
        // The return value is ignored; TryParseKey sets productName to string.Empty before any
        // check, so a key that fails to parse writes directly into ProductsFolderName.
        LicenseClient.TryParseKey(ref activationKey, out productName);
        LicenseStorage.WriteSecureText(Path.Combine(LicenseStorage.ProductsFolderName, productName), this.KeyPrefix + LicenseStorage.LicenseFileSuffix, licenseText);
        return Task.CompletedTask;
    }
}
