using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Usuario : Base
    {
        public GrupoUsuario Departamento { get; set; }
        public string Email { get; set; }
        public List<Membro> Membros { get; set; }
        public UsuarioMudancaSenha MudancaSenha { get; set; }
        /// <summary>
        /// Perfil is nullable. Membros is null until assigned, so check it before iterating.
        /// </summary>
        public UsuarioPerfil? Perfil { get; set; }
        public string Senha { get; set; }
    }
}
