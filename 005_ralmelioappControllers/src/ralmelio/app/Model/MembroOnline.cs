using System;

namespace ralmelio.app.Model
{
    /// <summary>
    /// Membro online do sistema (Application["MembrosOnline"]): a sessão, o nome do usuário e a hora da entrada.
    /// </summary>
    public class MembroOnline
    {
        public string SessionId { get; set; }

        public string Usuario { get; set; }

        public DateTime LogOn { get; set; }
    }
}
