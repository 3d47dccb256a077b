namespace elleDor.Enums
{
    /// <summary>
    /// Numeric entity IDs sent to the server as ReferenceEntityID.
    /// </summary>
    public enum EntityType
    {
        /// <summary>
        /// The server's number for commissioning order positions is not known in the app; 0 sends
        /// no reference, as the callers without a reference do.
        /// </summary>
        CommissioningOrderPos = 0
    }
}
