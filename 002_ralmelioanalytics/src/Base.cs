/*
 * Supplies a Guid credential property that subclasses copy into their data-access objects.
 */
namespace ralmelio.analytics
{
    using System;

    public class Base
    {
        #region Properties
        
        public Guid Credentials { get; set; } = new Guid("00000000-0000-0000-0000-000000000000");

        #endregion
    }
}
