namespace GrapeCity.ActiveReports.Extensibility.Layout
{
    /// <summary>
    /// Provides information about device capabilities.
    /// </summary>
    public struct DeviceCapabilities
    {
        private readonly bool supported;
        private readonly object supportedFeatureMap;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceCapabilities"/> structure.
        /// </summary>
        /// <param name="supported">if set to <c>true</c> device supports specified feature name.</param>
        /// <param name="supportedFeatureMap">The supported ccapabilities object.</param>
        public DeviceCapabilities(bool supported, object supportedFeatureMap)
        {
            // Supported and Descriptor are independent, so a descriptor may be present even when
            // Supported is false. A default instance reports false with a null descriptor.
            this.supported = supported;
            this.supportedFeatureMap = supportedFeatureMap;
        }

        /// <summary>
        /// Gets a boolean value indicating whether device supports specified feature name.
        /// </summary>
        public bool Supported
        {
            get
            {
                return this.supported;
            }
        }

        /// <summary>
        /// Gets an object that has detailed information for requested feature.
        /// </summary>
        public object Descriptor
        {
            get
            {
                return this.supportedFeatureMap;
            }
        }
    }
}
