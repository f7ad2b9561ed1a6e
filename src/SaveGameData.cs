namespace Orbitroid
{
    /// <summary>
    /// What the game saves: the player's name, the top score and the highest level reached.
    /// </summary>
    struct SaveGameData
    {
        /// <summary>
        /// SaveGame writes and reads these fields explicitly, in this order.
        /// </summary>
        public string PlayerName;
        public int TopScore;
        public int TopLevel;
    }
}
