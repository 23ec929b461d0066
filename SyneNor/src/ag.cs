/// <summary>
/// LicenseStore keeps one key's license as a file named keyName plus LicenseSuffix in one folder,
/// and an integer counter in that folder's token file. Saving writes the license file, then
/// installs any legacy license carried under "LEGACY" in the activation note. Removal runs in
/// reverse order: it uninstalls that legacy license, then deletes the license file.
/// LegacyLicenseStore uses the fixed "Legacy" folder but saves under the product folder named by
/// the customer's prefix.
/// </summary>
internal class LicenseStore : AsyncJobBase {
    private string folder;
    private string keyName;
    public LicenseStore(string folder, string keyName) {
        this.folder = folder;
        this.keyName = keyName;
    }
    public string KeyName {
        get {
            return this.keyName;
        }
    }
    public override System.Threading.Tasks.Task SaveAsync(string content, ActivationInfo info) {
        AppPaths.WriteFileLocked(folder, this.keyName + AppPaths.LicenseSuffix, content);
        string legacyLicense = JsonValueReader.ExtractValue<string>(info.Note, "LEGACY");
        if (!string.IsNullOrEmpty(legacyLicense)) {
            SyneNor.LegacyLicenseHelper.InstallLegacyLicense(legacyLicense);
        }
        return System.Threading.Tasks.Task.CompletedTask;
    }
    public override System.Threading.Tasks.Task ValidateAsync(ActivationInfo info) {
        // The null-conditional lets this run with no activation info.
        string legacyLicense = JsonValueReader.ExtractValue<string>(info?.Note, "LEGACY");
        if (!string.IsNullOrEmpty(legacyLicense)) {
            SyneNor.LegacyLicenseHelper.UninstallLegacyLicense(legacyLicense);
        }
        // The license file goes last, after any legacy uninstall.
        AppPaths.DeleteFileEverywhere(folder, this.keyName + AppPaths.LicenseSuffix);
        return System.Threading.Tasks.Task.CompletedTask;
    }
    public override System.Threading.Tasks.Task<string> ReadAsync() {
        return System.Threading.Tasks.Task.FromResult<string>(AppPaths.ReadFileLocked(folder, this.keyName + AppPaths.LicenseSuffix));
    }
    /// <summary>
    /// A missing or non-numeric token file reads as 0, because TryParse leaves count at 0 on
    /// failure.
    /// </summary>
    protected override System.Threading.Tasks.Task<int> GetStatusAsync() {
        int count;
        int.TryParse(AppPaths.ReadFileLocked(folder, AppPaths.TokenSuffix), out count);
        return System.Threading.Tasks.Task.FromResult<int>(count);
    }
    /// <summary>
    /// Stores the counter as decimal text, which GetStatusAsync parses back.
    /// </summary>
    protected override System.Threading.Tasks.Task ProcessAsync(int value) {
        AppPaths.WriteFileLocked(folder, AppPaths.TokenSuffix, value.ToString());
        return System.Threading.Tasks.Task.CompletedTask;
    }
    /// <summary>
    /// Gives public access to the protected counter read.
    /// </summary>
    public System.Threading.Tasks.Task<int> GetCount() {
        return this.GetStatusAsync();
    }
}
/// <summary>
/// Reads, deletes and the token file all use the "Legacy" folder; only SaveAsync writes elsewhere.
/// </summary>
internal class LegacyLicenseStore : LicenseStore {
    public LegacyLicenseStore(string keyName) : base("Legacy", keyName) {
    }
    public override System.Threading.Tasks.Task SaveAsync(string content, ActivationInfo info) {
        string customer = info.Customer;
        string prefix;
        // SplitKey runs on a local copy, so info.Customer stays unchanged. The file goes under the
        // products folder in a subfolder named by the upper-cased prefix.
        LicenseManager.SplitKey(ref customer, out prefix);
        AppPaths.WriteFileLocked(System.IO.Path.Combine(AppPaths.ProductsFolderName, prefix), this.KeyName + AppPaths.LicenseSuffix, content);
        return System.Threading.Tasks.Task.CompletedTask;
    }
}
