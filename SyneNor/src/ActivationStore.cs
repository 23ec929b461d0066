internal class ActivationStore
{
    public string StateText
    {
        get
        {
            return Serialize();
        }
        set
        {
            Deserialize(value);
        }
    }

    public void EnsureDefaultEntry()
    {
        if (this.journal.ContainsKey(Guid.Empty))
            return;

        this.journal[Guid.Empty] = CreateRandomGuid();
    }

    public DateTimeOffset? GetDefaultTime()
    {
        if (this.journal.TryGetValue(Guid.Empty, out var id))
            return Decode(id);

        return null;
    }

    public void EnsureEntry(Guid source)
    {
        if (this.journal.ContainsKey(source))
            return;

        this.journal[source] = CreateRandomGuid();
    }

    public DateTimeOffset? GetEntryTime(Guid source)
    {
        if (this.journal.TryGetValue(source, out var id))
            return Decode(id);

        return null;
    }

    public string Serialize()
    {
        using (var content = new StringWriter())
        {
            foreach (var row in this.journal)
            {
                content.WriteLine($"{row.Key:N}:{row.Value:N}");
            }

            return content.ToString();
        }
    }

    public void Deserialize(string content)
    {
        this.journal.Clear();

        using (var sr = new StringReader(content ?? string.Empty))
        {
            var row = sr.ReadLine();
            while (row != null)
            {
                row = row.Trim();
                var p = row.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length >= 2 && Guid.TryParseExact(p[0], "N", out var key) && Guid.TryParseExact(p[1], "N", out var value))
                {
                    this.journal[key] = value;
                }
                row = sr.ReadLine();
            }
        }
    }

    private static Guid CreateRandomGuid()
    {
        var id = Guid.NewGuid();
        var idb = id.ToByteArray();
        var text = BitConverter.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        for (int i = 0; i < 8; i++)
        {
            var b = idb[i * 2];
            b ^= text[i];
            b = (byte)((b << i) | (b >> (8 - i)));
            idb[i * 2 + 1] = b;
            idb[i * 2 + 1] ^= 255;
        }

        return new Guid(idb);
    }

    private static DateTimeOffset? Decode(Guid id)
    {
        var idb = id.ToByteArray();
        byte[] ticks = new byte[8];
        for (int i = 0; i < 8; i++)
        {
            var b = (byte)(idb[i * 2 + 1] ^ 255);
            b = (byte)((b >> i) | (b << (8 - i)));
            ticks[i] = (byte)(b ^ idb[i * 2]);
        }

        var ticksInt = BitConverter.ToInt64(ticks, 0);
        var t = DateTimeOffset.FromUnixTimeSeconds(ticksInt);
        return t;
    }

    private Dictionary<Guid, Guid> journal = new Dictionary<Guid, Guid>();
}
