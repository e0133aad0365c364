namespace Dalvinia.Droid
{
    public static class Consts
    {
        /// <summary>
        /// Request code for the location settings screen; after MainActivity's REQ_ codes.
        /// </summary>
        public const int LOCATION_SETTINGS = 7;
    }
}
