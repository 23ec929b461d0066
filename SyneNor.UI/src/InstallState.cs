using System.IO;

/// <summary>
/// The product's record of when its licences were first installed: one "key:value" line a
/// licence id, the time hidden in the value.
/// </summary>
internal class InstallState
{
    private readonly Dictionary<Guid, Guid> entries = new Dictionary<Guid, Guid>();

    /// <summary>
    /// When the licence was installed, the date after which a trial that follows the update cutoff
    /// ends; none when the product has no entry for it.
    /// </summary>
    public DateTimeOffset? GetUpdateCutoff(Guid licenseId)
    {
        if (this.entries.TryGetValue(licenseId, out var value))
            return Decode(value);
        return null;
    }

    public void Load(string content)
    {
        this.entries.Clear();
        using (var reader = new StringReader(content ?? string.Empty))
        {
            for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                var parts = line.Trim().Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 2 && Guid.TryParseExact(parts[0], "N", out var key) && Guid.TryParseExact(parts[1], "N", out var value))
                {
                    this.entries[key] = value;
                }
            }
        }
    }

    private static DateTimeOffset Decode(Guid value)
    {
        var bytes = value.ToByteArray();
        var seconds = new byte[8];
        for (int i = 0; i < 8; i++)
        {
            var b = (byte)(bytes[i * 2 + 1] ^ 255);
            b = (byte)((b >> i) | (b << (8 - i)));
            seconds[i] = (byte)(b ^ bytes[i * 2]);
        }
        return DateTimeOffset.FromUnixTimeSeconds(BitConverter.ToInt64(seconds, 0));
    }
}
