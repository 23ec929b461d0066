using System;
using System.Security.Cryptography;
using Version = System.Version;

/// <summary>
///     Represents the identity data embedded in a request token.
/// </summary>
internal class ClientIdentity
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="ClientIdentity"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="owner">The owner.</param>
    public ClientIdentity(string name, string owner)
        : this(Guid.Empty, Guid.Empty, string.Empty, name, owner)
    {
    }

    /// <summary>
    ///     Initializes a new instance of the <see cref="ClientIdentity"/> class.
    /// </summary>
    /// <param name="productId">The product identifier.</param>
    /// <param name="machineId">The machine identifier.</param>
    /// <param name="tag">The tag.</param>
    /// <param name="name">The name.</param>
    /// <param name="owner">The owner.</param>
    public ClientIdentity(Guid productId, Guid machineId, string tag, string name, string owner)
    {
        ProductId = productId;
        MachineId = machineId;
        Tag = tag;
        Name = name;
        Owner = owner;
    }

    /// <summary>
    ///     Gets the product identifier.
    /// </summary>
    public Guid ProductId { get; private set; }

    /// <summary>
    ///     Gets the machine identifier.
    /// </summary>
    public Guid MachineId { get; private set; }

    /// <summary>
    ///     Gets the tag.
    /// </summary>
    public string Tag { get; private set; }

    /// <summary>
    ///     Gets the name.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    ///     Gets the owner.
    /// </summary>
    public string Owner { get; private set; }

    /// <summary>
    ///     Builds the plain record string.
    /// </summary>
    /// <returns>A comma separated record.</returns>
    public string ToRecordString()
    {
        // ProductId, MachineId and Tag are Base64 without padding, so a 16-byte Guid always takes
        // 22 characters. Name and Owner go in as they are, and fields are split on commas.
        return FormattableString.Invariant($"{CryptoUtil.Base64Encode(ProductId.ToByteArray())},{CryptoUtil.Base64Encode(MachineId.ToByteArray())},{CryptoUtil.Base64Encode(Tag)},{Name},{Owner}");
    }
}

/// <summary>
///     Represents a request token.
/// </summary>
internal class RequestToken
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="RequestToken"/> class.
    /// </summary>
    /// <param name="algorithm">The algorithm identifier.</param>
    /// <param name="sequence">The sequence number.</param>
    /// <param name="subject">The subject.</param>
    /// <param name="version">The version.</param>
    /// <param name="profile">The hardware profile.</param>
    /// <param name="deviceGuid">The device identifier.</param>
    /// <param name="identity">The identity data.</param>
    /// <param name="extensions">The extension data.</param>
    public RequestToken(string algorithm, int sequence, string subject, Version version, HardwareFingerprint profile, Guid deviceGuid, ClientIdentity identity, System.Text.Json.Nodes.JsonArray extensions)
    {
        Algorithm = algorithm;
        Sequence = sequence;
        IssuedAt = DateTimeOffset.UtcNow;
        Subject = subject;
        Version = version;
        Profile = profile;
        DeviceGuid = deviceGuid;
        Identity = identity;
        Extensions = extensions;
    }

    /// <summary>
    ///     Gets the algorithm identifier.
    /// </summary>
    public string Algorithm { get; private set; }

    /// <summary>
    ///     Gets the issue time.
    /// </summary>
    public DateTimeOffset IssuedAt { get; private set; }

    /// <summary>
    ///     Gets the sequence number.
    /// </summary>
    public int Sequence { get; private set; }

    /// <summary>
    ///     Gets the subject.
    /// </summary>
    public string Subject { get; private set; }

    /// <summary>
    ///     Gets the version.
    /// </summary>
    public Version Version { get; private set; }

    /// <summary>
    ///     Gets the hardware profile.
    /// </summary>
    public HardwareFingerprint Profile { get; private set; }

    /// <summary>
    ///     Gets the device identifier.
    /// </summary>
    public Guid DeviceGuid { get; private set; }

    /// <summary>
    ///     Gets the identity data.
    /// </summary>
    public ClientIdentity Identity { get; private set; }

    /// <summary>
    ///     Gets the extension data.
    /// </summary>
    public System.Text.Json.Nodes.JsonArray Extensions { get; private set; }

    /// <summary>
    ///     Builds the string that is encrypted into the token.
    /// </summary>
    /// <returns>The formatted token content.</returns>
    public string ToSignableString()
    {
        // Every field is joined with ';' in a fixed order that the reader of the token must match.
        // Sequence and IssuedAt are written as uppercase hex, and IssuedAt is in Unix seconds.
        var encoded_name = Subject;
        // The subject goes through KeyFormatter before it is written, so the token carries the
        // normalized form rather than the raw input.
        KeyFormatter.TryNormalizeKey(ref encoded_name, false, false, "");
        var data_id = "";
        // An empty DeviceGuid leaves its field empty instead of Base64 of sixteen zero bytes.
        if (DeviceGuid != Guid.Empty)
        {
            data_id = CryptoUtil.Base64Encode(DeviceGuid.ToByteArray());
        }
        var log_string = "";
        // A null Extensions array leaves log_string empty, and Base64Encode of an empty string
        // gives an empty field.
        if (Extensions != null)
        {
            log_string = Extensions.ToJsonString();
        }
        // IssuedAt was fixed in the constructor, so calling this again gives the same text. A null
        // Profile or Identity leaves an empty field between its separators.
        return $"{Sequence:X};{IssuedAt.ToUnixTimeSeconds():X};{encoded_name};{CryptoUtil.VersionToUInt64(Version):X};{data_id};{Profile?.Serialize()};{Identity?.ToRecordString()};{CryptoUtil.Base64Encode(log_string)}";
    }
}

/// <summary>
///     Represents a stored product state.
/// </summary>
internal class ProductState
{
    /// <summary>
    /// With no argument the level is StatusCode.None.
    /// </summary>
    public ProductState(StatusCode level = StatusCode.None)
    {
        Level = level;
    }

    public FeatureFlags Channel { get; set; }

    public StatusCode Level { get; set; }

    public string Notes { get; set; }

    /// <summary>
    /// The stored text holds three lines: the status level as hex, the channel flags as hex, then
    /// free-text notes. A missing notes line gives an empty string.
    /// </summary>
    public static ProductState Parse(string str)
    {
        // Any parse failure, including a null input or a non-hex line, gives a state with level
        // Code2001 instead of an exception.
        try
        {
            using (var r = new System.IO.StringReader(str))
            {
                return new ProductState(StatusCode.None)
                {
                    Level = (StatusCode)int.Parse(r.ReadLine() ?? string.Empty, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture),
                    Channel = (FeatureFlags)int.Parse(r.ReadLine() ?? string.Empty, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture),
                    Notes = r.ReadLine() ?? string.Empty
                };
            }
        }
        catch
        {
            return new ProductState(StatusCode.Code2001);
        }
    }
}
