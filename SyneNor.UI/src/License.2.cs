/*
 * Two product list entries that work out a display name and an expiry date on top of
 * ProductListItem. RenewableLicense belongs to an installed product and can push a trial's expiry
 * to 30 days after that product's update cutoff. DatedLicense carries an issue date and an origin,
 * and its expiry is 30 days after issue.
 */
using System;

internal sealed class RenewableLicense : ProductListItem
{
    private InstalledProduct account;
    private string licenseKey;
    private string displayName;

    public RenewableLicense(InstalledProduct account, string licenseKey, ActivationRecord record, string text)
        : base(record, text)
    {
        this.account = account;
        this.licenseKey = licenseKey;
        // The ref writes back only to the parameter, so the licenseKey field keeps the raw key and
        // only displayName gets the formatted form.
        KeyFormatter.TryNormalizeKey(ref licenseKey, true, true, "");
        this.displayName = licenseKey;
    }

    public InstalledProduct Account
    {
        get { return this.account; }
    }

    public string LicenseKey2
    {
        get { return this.licenseKey; }
    }

    public override string DisplayName
    {
        get { return this.displayName; }
    }

    public override DateTimeOffset? ExpiresAt
    {
        get
        {
            if (this.IsTrial && this.ExpiresWithUpdateCutoff)
            {
                if (this.Record == null)
                {
                    return base.ExpiresAt;
                }
                // Looks up the account's update cutoff for this record's product GUID.
                DateTimeOffset? updateCutoff = this.Account.State.GetUpdateCutoff(this.Record.ProductGuid);
                // The cutoff counts once it is no more than one day ahead of now. For example, a
                // cutoff that passed yesterday gives an expiry 29 days from today, and a cutoff a
                // week ahead falls through to the base expiry.
                if (updateCutoff.HasValue && updateCutoff.Value <= DateTimeOffset.UtcNow.AddDays(1.0))
                {
                    return new DateTimeOffset?(updateCutoff.Value.AddDays(30.0));
                }
            }
            return base.ExpiresAt;
        }
    }
}

internal sealed class DatedLicense : ProductListItem
{
    private DateTimeOffset issuedAt;
    private string origin;
    private string displayName;

    public DatedLicense(ActivationRecord record, string text, DateTimeOffset issuedAt, string origin)
        : base(record, text)
    {
        this.issuedAt = issuedAt;
        this.origin = origin;
        string blockKey = this.BlockKey;
        // Shows the block key when there is one and falls back to the license key otherwise.
        this.displayName = string.IsNullOrEmpty(blockKey) ? this.LicenseKey : blockKey;
    }

    public override string DisplayName
    {
        get { return this.displayName; }
    }

    public DateTimeOffset IssuedAt2
    {
        get { return this.issuedAt; }
    }

    public string Origin
    {
        get { return this.origin; }
    }

    public override DateTimeOffset? ExpiresAt
    {
        get
        {
            if (this.ExpiresWithUpdateCutoff)
            {
                DateTimeOffset issued = this.issuedAt;
                // An issue date in the future falls back to the base expiry and is never given the
                // 30-day window.
                if (issued > DateTimeOffset.UtcNow)
                {
                    return base.ExpiresAt;
                }
                return new DateTimeOffset?(issued.AddDays(30.0));
            }
            // Entries without ExpiresWithUpdateCutoff report no expiry at all here.
            return null;
        }
    }
}
