using System;

namespace ralmelio.data
{
    public class PairColumnValue
    {
        /// <summary>
        /// The two-argument constructor runs first and sets Type from the runtime type. Conversion
        /// happens only when that differs from typeCode, and a null value stays DBNull. Conversion
        /// errors are rethrown as DataAccessLayerException carrying only the message.
        /// </summary>
        public PairColumnValue(string column, object value, TypeCode typeCode, bool primaryKey = false)
            : this(column, value, primaryKey)
        {
            try
            {
                if (value != null && System.Type.GetTypeCode(value.GetType()) != typeCode)
                {
                    this.Value = Convert.ChangeType(value, typeCode);
                    this.Type = typeCode;
                }
            }
            catch (Exception error)
            {
                throw new DataAccessLayerException(error.Message);
            }
        }

        public PairColumnValue(string column, object value, bool primaryKey)
            : this(column, value)
        {
            this.PK = primaryKey;
        }

        /// <summary>
        /// The column name is trimmed, and a null column stays null.
        /// </summary>
        public PairColumnValue(string column, object value)
        {
            try
            {
                this.Literal = false;
                this.Column = column?.Trim();
                this.Value = value;

                if (value == null)
                    this.Type = TypeCode.DBNull;
                else
                    this.Type = System.Type.GetTypeCode(value.GetType());
            }
            catch (Exception error)
            {
                throw new DataAccessLayerException(error.Message);
            }
        }

        public TypeCode Type { get; set; }

        public object Value { get; set; }

        public string Column { get; set; }

        public bool PK { get; set; }

        public bool Literal { get; set; }
    }
}
