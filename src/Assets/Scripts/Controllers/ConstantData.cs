public static class ConstantData
{
    public static class LevelData
    {
        /// <summary>Length of the rays cast from the camera into the level.</summary>
        public const float RaycastLength = 5000f;
    }
}
