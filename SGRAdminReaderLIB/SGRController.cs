namespace SGRAdminReaderLIB
{
    public static class SGRController
    {
        /// <summary>  Factory function - to hide implementations in order to help with upgrades</summary>
        /// <returns> A class to list serial ports am manage the creation of an AdminReader</returns>
        public static ISGRAdminReaderLIB CreateController()
        {
            // Each controller loads the formats file again.
            return new SGRControllerObject();
        }
    }
}
