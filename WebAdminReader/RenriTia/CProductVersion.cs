namespace RenriTia
{
    public static class CProductVersion
    {
        // Edit the version number every time you create a test
        // or release build.
        public static string ProductVersion
        {
            // Keep this in step with the STR_ABOUT_VERSION resource text, which carries the same
            // number separately.
            get { return "5.4.36"; }
        }
    }
}
