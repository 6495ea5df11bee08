/*
 * Declares an empty business class deriving from Base, with only a parameterless constructor.
 */
using ralmelio.entities;
using ralmelio.data;
using System.Data.Common;


namespace ralmelio.biz
{
    public class Feriado: Base
    {

        public Feriado()
        { }

    }
}
