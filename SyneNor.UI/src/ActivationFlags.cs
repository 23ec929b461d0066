using System.Globalization;

/// <summary>
/// The terms a licence grants.
/// </summary>
internal class ActivationFlags
{
    public readonly bool IsPrimary;

    public readonly bool IsSecondary;

    public readonly bool IsOffline;

    public readonly bool IsTemporary;

    public readonly DateTimeOffset? ExpiresAt;

    public readonly int? GracePeriod;

    public ActivationFlags(bool isPrimary, bool isSecondary, bool isOffline, bool isTemporary, DateTimeOffset? expiresAt, int? gracePeriod)
    {
        IsPrimary = isPrimary;
        IsSecondary = isSecondary;
        IsOffline = isOffline;
        IsTemporary = isTemporary;
        ExpiresAt = expiresAt;
        GracePeriod = gracePeriod;
    }

    /// <summary>
    /// Reads "bits,expiry,grace" in hex; the expiry is in Unix seconds, and both may be empty.
    /// </summary>
    public static ActivationFlags Parse(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            throw new ArgumentNullException();
        }
        var parts = text.Split(',');
        if (parts.Length != 3)
        {
            throw new ArgumentException();
        }
        try
        {
            var bits = int.Parse(parts[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            var expiry = parts[1].Length == 0 ? (long?)null : long.Parse(parts[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            var grace = parts[2].Length == 0 ? (int?)null : int.Parse(parts[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new ActivationFlags((bits & 1) > 0, (bits & 2) > 0, (bits & 4) > 0, (bits & 8) > 0,
                expiry == null ? (DateTimeOffset?)null : DateTimeOffset.FromUnixTimeSeconds(expiry.Value), grace);
        }
        catch
        {
            throw new ArgumentException();
        }
    }
}
