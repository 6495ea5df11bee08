using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class CategoriaTarefa : Base
    {
    }
}
