/// <summary>
/// Ids of the currencies the player acquires, as the reference data names them.
/// </summary>
public static class AcquisitionReference
{
    /// <summary>
    /// Currency ids, as passed to the player's currency accounts.
    /// </summary>
    public static class ID
    {
        /// <summary>
        /// Runes, the currency spent on fusing.
        /// </summary>
        public const string RUNE = "currency_rune";
    }
}
