namespace System
{
    /// <summary>
    /// Has only a message constructor, with no overload that takes an inner exception.
    /// </summary>
    public class SynchronizationWarningException : Exception
    {
        public SynchronizationWarningException(string message) : base(message)
        {
        }
    }
}
