/// <summary>
/// ExpiringEntry is a license entry that also records an issue time and a label. Its sort name is
/// the base Key, or the base ProductCode when Key is null or empty. Without a renewal it reports no
/// expiry. With a renewal, an issue time still in the future defers to the base expiry; any other
/// issue time expires 30 days after issue, so an entry issued ten days ago has twenty days left.
/// </summary>
internal sealed class ExpiringEntry : LicenseEntry {
    private System.DateTimeOffset issuedAt;
    private string label;
    private string sortName;
    public ExpiringEntry(ActivationInfo info, string content, System.DateTimeOffset issuedAt, string label) : base(info, content) {
        this.issuedAt = issuedAt;
        this.label = label;
        string key = base.Key;
        this.sortName = string.IsNullOrEmpty(key) ? base.ProductCode : key;
    }
    public override string SortName {
        get {
            return this.sortName;
        }
    }
    public System.DateTimeOffset IssuedAt {
        get {
            return this.issuedAt;
        }
    }
    public string Label {
        get {
            return this.label;
        }
    }
    public override System.Nullable<System.DateTimeOffset> ExpiryDate {
        get {
            if (this.HasRenewal) {
                System.DateTimeOffset issued = this.issuedAt;
                if (issued > System.DateTimeOffset.UtcNow) {
                    return base.ExpiryDate;
                }
                return new System.Nullable<System.DateTimeOffset>(issued.AddDays(30d));
            }
            return default(System.Nullable<System.DateTimeOffset>);
        }
    }
}
