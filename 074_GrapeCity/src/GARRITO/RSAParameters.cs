namespace GARRITO
{
    /// <exclude/>
    internal struct RSAParameters
    {
        /// <summary>
        /// Big-endian byte arrays in RSAParameters form, holding only the public part of a key.
        /// </summary>
        public byte[] Exponent;
        public byte[] Modulus;
    }

}
