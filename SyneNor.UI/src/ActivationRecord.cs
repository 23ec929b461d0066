using System.Globalization;

/// <summary>
/// A licence as the server issued it for this machine.
/// </summary>
internal class ActivationRecord
{
    /// <summary>
    /// The request count the licence answers.
    /// </summary>
    public int Status { get; set; }

    public DateTimeOffset IssuedAt { get; set; }

    public Guid MachineId { get; set; }

    public Version ClientVersion { get; set; }

    public string ActivationKey { get; set; }

    public Guid ServerId { get; set; }

    public string ProductKey { get; set; }

    public Guid ProductGuid { get; set; }

    public DateTimeOffset ExpiresAt { get; set; }

    public ActivationFlags Flags { get; set; }

    public string Email { get; set; }

    public string ExtraData { get; set; }

    /// <summary>
    /// Reads the decrypted licence: twelve Base64 fields, comma-separated; null when it does not
    /// parse.
    /// </summary>
    public static ActivationRecord Parse(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        var parts = text.Split(',');
        if (parts.Length < 11)
        {
            return null;
        }
        try
        {
            return new ActivationRecord()
            {
                Status = int.Parse(GetText(parts[0]), NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                IssuedAt = DateTimeOffset.FromUnixTimeSeconds(long.Parse(GetText(parts[1]), NumberStyles.HexNumber, CultureInfo.InvariantCulture)),
                MachineId = GetGuid(parts[2]),
                ClientVersion = CryptoUtil.UInt64ToVersion(ulong.Parse(GetText(parts[3]), NumberStyles.HexNumber, CultureInfo.InvariantCulture)),
                ActivationKey = GetText(parts[4]),
                ServerId = GetGuid(parts[5]),
                ProductKey = GetText(parts[6]),
                ProductGuid = GetGuid(parts[7]),
                ExpiresAt = DateTimeOffset.FromUnixTimeSeconds(long.Parse(GetText(parts[8]), NumberStyles.HexNumber, CultureInfo.InvariantCulture)),
                Flags = ActivationFlags.Parse(GetText(parts[9])),
                Email = GetText(parts[10]),
                ExtraData = GetText(parts[11])
            };
        }
        catch
        {
        }
        return null;
    }

    static string GetText(string text) => CryptoUtil.Base64Decode(text);

    static Guid GetGuid(string text) => new Guid(CryptoUtil.Base64DecodeBytes(text));
}
