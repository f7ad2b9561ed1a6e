namespace Orbitroid
{
    /// <summary>
    /// Linear fires an aimed stream of shots; Radial fires a ring volley.
    /// </summary>
    public enum eFireEnemyType
    {
        /// <summary>
        /// Linear is first, so it has the value zero and is what a default eFireEnemyType holds.
        /// </summary>
        Linear,
        Radial
    }

    /// <summary>
    /// How a radial volley is shaped.
    /// </summary>
    public struct FireRadial
    {
        // shots in a volley
        public int numPoints;
        // weight of the ring against the aim direction
        public float velocityRadialFactor;
        // each shot scaled at random, up to scatteredModeFactor
        public bool scatteredMode;
        public int scatteredModeFactor;
        // the ring is added to the aim direction
        public bool targetOriented;
    }
}
