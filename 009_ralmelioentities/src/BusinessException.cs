namespace System
{
    /// <summary>
    /// It is declared in namespace System, so it is visible in any file that imports System.
    /// </summary>
    public class BusinessException : Exception
    {
        public BusinessException(string message) : base(message)
        {
        }
    }
}
