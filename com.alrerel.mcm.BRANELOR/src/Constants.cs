namespace com.alrerel.mcm.BRANELOR
{
    /// <summary>
    /// Commmon Constants for BRANELOR
    /// </summary>
    public class Constants
    {

        /// <summary>
        /// Keep equal to ImpersonationUtility.BRANELOR_VERSION, which selects the registry key.
        /// </summary>
        public string BRANELOR_VERSION = "30";
    }
}
