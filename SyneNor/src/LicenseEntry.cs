#nullable enable

internal abstract class LicenseEntry
{
    private ActivationInfo? data;
    private string key;
    private string edition;
    private HashSet<string> att;
    private int programOptions;
    private bool programProcessing;
    private bool programBeta;
    private string localKey;
    long localDueDate;

    public abstract string SortName { get; }

    protected LicenseEntry(ActivationInfo? data, string key)
    {
        this.data = data;
        this.key = key;
        this.Edition = JsonValueReader.ExtractValue<string>(data?.Email, "E") ?? string.Empty;
        var features = JsonValueReader.ExtractValue<string>(data?.Email, "F")?.Split(',', StringSplitOptions.None);
        this.Features = new HashSet<string>(features ?? Array.Empty<string>());
        this.GracePeriod = JsonValueReader.ExtractValue<int>(data?.Email, "GP");
        this.IsPerpetual = JsonValueReader.ExtractValue<int>(data?.Email, "P") == 1;
        this.IsTrial = JsonValueReader.ExtractValue<int>(data?.Email, "T") == 1;
        this.LocalKey = JsonValueReader.ExtractValue<string>(data?.Note, "LOCAL") ?? string.Empty;
        this.LocalExpiration = JsonValueReader.ExtractValue<long>(data?.Note, "LOCAL_EXPIRATION");
    }

    protected ActivationInfo? License
    {
        get { return data; }
    }

    public string Content
    {
        get { return this.key; }
    }

    public Guid ProductId
    {
        get { return data?.MachineId ?? Guid.Empty; }
    }

    public string ProductCode
    {
        get { return data?.Customer ?? string.Empty; }
    }

    public string Key
    {
        get { return data != null ? ExtractBlockKey(data) : string.Empty; }
    }

    public DateTimeOffset IssueDate
    {
        get { return data?.IssuedAt ?? DateTimeOffset.MinValue; }
    }

    public Version Version
    {
        get { return data?.ClientVersion ?? new Version(); }
    }

    public bool HasNoVersion
    {
        get
        {
            return (data != null && LicenseCrypto.PackVersion(data.ClientVersion) == 0);
        }            
    }

    public string Edition
    {
        get { return this.edition; }
        private set { this.edition = value; }
    }

    public HashSet<string> Features
    {
        get { return this.att;}
        private set { this.att = value;}
    }

    public int GracePeriod
    {
        get { return this.programOptions; }
        private set { this.programOptions = value; }
    }

    public bool IsPerpetual
    {
        get { return this.programProcessing; }
        private set { this.programProcessing = value; }
    }

    public bool IsTrial
    {
        get { return this.programBeta; }
        private set { this.programBeta = value; }
    }

    public string LocalKey
    {
        get { return this.localKey; }
        private set { this.localKey = value; }
    }

    public long LocalExpiration
    {
        get { return this.localDueDate; }
        private set { this.localDueDate = value; }
    }

    public bool IsCommercial
    {
        get { return License?.Features.IsOffline ?? false; }
    }

    public bool IsEvaluation
    {
        get { return License?.Features.IsOffline ?? false; }
    }

    public bool HasRenewal
    {
        get { return License?.Features.IsPro ?? false; }
    }

    public int? DaysLeft
    {
        get
        {
            var due = this.ExpiryDate;
            if (!due.HasValue)
                return null;

            else
                return (due.Value.LocalDateTime.Date - DateTime.Today.Date).Days;
        }
    }

    public int? TotalDaysLeft
    {
        get
        {
            var days = this.DaysLeft;
            if (!days.HasValue)
                return null;

            else
                return days + this.GracePeriod;
        }
    }

    public virtual DateTimeOffset? ExpiryDate
    {
        get
        {
            DateTimeOffset? value = License?.Features.Expiry;
            var local = this.localDueDate;
            if (local != 0)
            {
                var tm = DateTimeOffset.FromUnixTimeSeconds(local);
                value = (value.HasValue && value.Value < tm) ? value : tm;
            }

            if (!value.HasValue)
                return null;

            return value.GetValueOrDefault().ToLocalTime();
        }
    }

    public LicenseTier Status
    {
        get
        {
            if (License == null)
                return LicenseTier.Basic;

            var dr = this.DaysLeft;
            if (!dr.HasValue)
                return LicenseTier.Enterprise;
            // valid if is non negative
            if (dr >= 0)
                return LicenseTier.Enterprise;
            // still within the grace period
            if (dr + this.GracePeriod >= 0)
                return LicenseTier.Premium;
            // here is expired (over the grace period)
            return LicenseTier.Standard;
        }
    }

    public static string ExtractBlockKey(ActivationInfo? data)
    {
        try
        {
            if (data?.Note != null)
            {
                var key = "BK";
                var attValue = JsonValueReader.ExtractValue<string>(data.Note, key);
                if (!string.IsNullOrEmpty(attValue))
                {
                    LicenseFormat.Normalize(ref attValue, false, true, "");
                }

                return attValue ?? string.Empty;
            }
        }
        catch { }
        return string.Empty;
    }

    public static int Compare(LicenseEntry? left, LicenseEntry? right)
    {
        if (object.ReferenceEquals(left, right))
            return 0;

        if (left == null || right == null)
        {
            if (left != null)
                return -1;

            else
                return 1;
        }

        // 0# status
        if (left.Status != right.Status)
        {
            return (int)right.Status - (int)left.Status;
        }
        // 1# entries without renewal come first
        if (left.HasRenewal != right.HasRenewal)
        {
            return !left.HasRenewal ? -1 : 1;
        }
        // 2# no expiration counts as far in the future, the greater first
        int expLeft = left.TotalDaysLeft ?? 3650000;
        int expRight = right.TotalDaysLeft ?? 3650000;
        if (expLeft != expRight)
            return expRight - expLeft;

        // 3#
        return string.CompareOrdinal(left.SortName, right.SortName);
    }
}
