namespace System
{
    /// <summary>
    /// Declared in namespace System, so it resolves wherever System is imported.
    /// </summary>
    public class LicenseException : Exception
    {
        public LicenseException(string message) : base(message)
        {
        }
    }
}
