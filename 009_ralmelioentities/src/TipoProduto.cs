using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class TipoProduto : Base
    {
    }
}
