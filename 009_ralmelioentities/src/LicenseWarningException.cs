namespace System
{
    /// <summary>
    /// A separate type, not derived from LicenseException, so catching one does not catch the
    /// other.
    /// </summary>
    public class LicenseWarningException : Exception
    {
        public LicenseWarningException(string message) : base(message)
        {
        }
    }
}
