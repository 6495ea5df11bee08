namespace System
{
    /// <summary>
    /// Declared in the System namespace, so callers need no extra using directive.
    /// </summary>
    public class SynchronizationErrorException : Exception
    {
        public SynchronizationErrorException(string message) : base(message)
        {
        }
    }
}
