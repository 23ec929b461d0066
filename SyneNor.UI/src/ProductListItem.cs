#nullable enable

/// <summary>
/// A licence of a product as the list shows it; a licence that did not resolve for this machine
/// has no record and shows as invalid.
/// </summary>
internal abstract class ProductListItem
{
    private readonly ActivationRecord? record;
    private readonly long localExpiration;

    public abstract string DisplayName { get; }

    protected ProductListItem(ActivationRecord? record, string text)
    {
        this.record = record;
        this.Edition = JsonValueReader.ExtractJsonValue<string>(record?.Email, "E") ?? string.Empty;
        this.GraceDays = JsonValueReader.ExtractJsonValue<int>(record?.Email, "GP");
        this.IsTrial = JsonValueReader.ExtractJsonValue<int>(record?.Email, "T") == 1;
        this.localExpiration = JsonValueReader.ExtractJsonValue<long>(record?.ExtraData, "LOCAL_EXPIRATION");
    }

    protected ActivationRecord? Record => record;

    public string LicenseKey => record?.ActivationKey ?? string.Empty;

    public string BlockKey => record != null ? ReadBlockKey(record) : string.Empty;

    public Version Version => record?.ClientVersion ?? new Version();

    public bool IsUnversioned => record != null && CryptoUtil.VersionToUInt64(record.ClientVersion) == 0;

    public string Edition { get; }

    public int GraceDays { get; }

    public bool IsTrial { get; }

    /// <summary>
    /// Only an offline licence can be refreshed or deactivated from here.
    /// </summary>
    public bool CanRefresh => Record?.Flags.IsOffline ?? false;

    public bool CanDeactivate => Record?.Flags.IsOffline ?? false;

    public bool ExpiresWithUpdateCutoff => Record?.Flags.IsPrimary ?? false;

    public int? DaysUntilExpiry
    {
        get
        {
            var expires = this.ExpiresAt;
            if (!expires.HasValue)
                return null;
            return (expires.Value.LocalDateTime.Date - DateTime.Today.Date).Days;
        }
    }

    private int? DaysLeftWithGrace => DaysUntilExpiry + GraceDays;

    /// <summary>
    /// The earlier of the licence's expiry and a local expiry, in local time; none when neither is
    /// set.
    /// </summary>
    public virtual DateTimeOffset? ExpiresAt
    {
        get
        {
            DateTimeOffset? value = Record?.Flags.ExpiresAt;
            if (this.localExpiration != 0)
            {
                var local = DateTimeOffset.FromUnixTimeSeconds(this.localExpiration);
                value = (value.HasValue && value.Value < local) ? value : local;
            }
            return value?.ToLocalTime();
        }
    }

    /// <summary>
    /// Valid up to the expiry day, lapsed within the grace days after it, then expired.
    /// </summary>
    public LicenseState Status
    {
        get
        {
            if (Record == null)
                return LicenseState.Invalid;

            var days = this.DaysUntilExpiry;
            if (!days.HasValue || days >= 0)
                return LicenseState.Valid;
            if (days + this.GraceDays >= 0)
                return LicenseState.Lapsed;
            return LicenseState.Expired;
        }
    }

    /// <summary>
    /// The key of the licence block ("BK") a licence was issued for, normalized; empty without one.
    /// </summary>
    public static string ReadBlockKey(ActivationRecord? record)
    {
        try
        {
            if (record?.ExtraData != null)
            {
                var key = JsonValueReader.ExtractJsonValue<string>(record.ExtraData, "BK");
                if (!string.IsNullOrEmpty(key))
                {
                    KeyFormatter.TryNormalizeKey(ref key, false, true, "");
                }
                return key ?? string.Empty;
            }
        }
        catch { }
        return string.Empty;
    }

    /// <summary>
    /// Better state first, then those that do not follow the update cutoff, then the longer time
    /// left (none is longest), then by name.
    /// </summary>
    public static int CompareByStatus(ProductListItem? left, ProductListItem? right)
    {
        if (object.ReferenceEquals(left, right))
            return 0;
        if (left == null)
            return 1;
        if (right == null)
            return -1;

        if (left.Status != right.Status)
            return (int)right.Status - (int)left.Status;
        if (left.ExpiresWithUpdateCutoff != right.ExpiresWithUpdateCutoff)
            return !left.ExpiresWithUpdateCutoff ? -1 : 1;

        int leftDays = left.DaysLeftWithGrace ?? 3650000;
        int rightDays = right.DaysLeftWithGrace ?? 3650000;
        if (leftDays != rightDays)
            return rightDays - leftDays;

        return string.CompareOrdinal(left.DisplayName, right.DisplayName);
    }
}
