using System;

namespace ralmelio.data
{
    public class Base
    {
        public Guid Credentials { get; set; } = new Guid("00000000-0000-0000-0000-000000000000");

        /// <summary>
        /// Each instance has its own Command, but the extension calls reach Command's static
        /// methods.
        /// </summary>
        protected Command Command { get; } = new Command();

        public Base()
        {
        }
    }
}
