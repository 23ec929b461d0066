using System.Text;

internal static class Checksums
{
    /// <summary>
    /// The machine's checksum, from its id and name.
    /// </summary>
    public static int ComputeChecksum(HardwareFingerprint machine)
    {
        return ComputeChecksum(machine.MachineId, machine.ProductKey);
    }

    public static int ComputeChecksum(Guid id, string name)
    {
        int checksum = 0;
        foreach (var b in id.ToByteArray().Concat(Encoding.UTF8.GetBytes(name)))
        {
            checksum <<= 1;
            checksum ^= b;
            if (checksum >= 997)
            {
                checksum %= 997;
            }
        }
        return checksum + 2;
    }

    /// <summary>
    /// The slot digit of a checksum for an edition; 0 outside 1..999.
    /// </summary>
    public static int ComputeDigit(int checksum, SizeLimit edition)
    {
        if (checksum <= 0 || checksum >= 1000)
        {
            return 0;
        }

        int m = (int)edition;
        return (checksum / m + checksum % m) % m;
    }
}
