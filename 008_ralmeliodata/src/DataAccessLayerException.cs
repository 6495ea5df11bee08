using System;

namespace ralmelio
{
    /// <summary>
    /// DataQuery throws this when an UPDATE or DELETE would have no WHERE condition.
    /// </summary>
    public class DataAccessLayerException : Exception
    {
        public DataAccessLayerException(string message)
            : base(message)
        {
        }

        public DataAccessLayerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
