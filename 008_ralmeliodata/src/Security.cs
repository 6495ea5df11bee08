using System;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Static helpers for the licence value and for reading permissions from stored procedures.
    /// </summary>
    public static class Security
    {
        public static void SaveLicenca(string licenca)
        {
            Config config = new Config();

            // The licence is kept as the extended property "Core.Licenca" on the Config
            // parameters.
            config.Parametro.SetExtendedProperty("Core.Licenca", licenca);
        }

        /// <summary>
        /// Returns the permissions from the first row only. The result is null when the reader
        /// returns null or no rows.
        /// </summary>
        public static ralmelio.entities.Permite GetPermiteObjeto(Guid usuarioID, Guid id)
        {
            string query = string.Format("execute dbo.GetPermiteObjeto '{0}', '{1}'", usuarioID, id);

            var result = Command.ExecuteReader(query);

            return result?.Select(a => new ralmelio.entities.Permite
            {
                Listar = a.GetValue("Permite.Listar").ToBoolean(),
                Abrir = a.GetValue("Permite.Abrir").ToBoolean(),
                Criar = a.GetValue("Permite.Criar").ToBoolean(),
                Modificar = a.GetValue("Permite.Modificar").ToBoolean(),
                Remover = a.GetValue("Permite.Remover").ToBoolean(),
                AcessoEspecial = a.GetValue("Permite.AcessoEspecial").ToBoolean(),
            }).FirstOrDefault();
        }

        public static ralmelio.entities.Permite GetPermiteClasse(Guid usuarioID, Guid id)
        {
            string query = string.Format("execute dbo.GetPermiteClasse '{0}', '{1}'", usuarioID, id);

            var result = Command.ExecuteReader(query);

            return result?.Select(a => new ralmelio.entities.Permite
            {
                Listar = a.GetValue("Permite.Listar").ToBoolean(),
                Abrir = a.GetValue("Permite.Abrir").ToBoolean(),
                Criar = a.GetValue("Permite.Criar").ToBoolean(),
                Modificar = a.GetValue("Permite.Modificar").ToBoolean(),
                Remover = a.GetValue("Permite.Remover").ToBoolean(),
                AcessoEspecial = a.GetValue("Permite.AcessoEspecial").ToBoolean(),
            }).FirstOrDefault();
        }

        /// <summary>
        /// Single quotes in the route are doubled so the text stays inside its SQL string literal.
        /// A null route gives an empty literal, ''.
        /// </summary>
        public static ralmelio.entities.Permite GetPermiteRota(Guid usuarioID, string rota)
        {
            string query = string.Format("execute dbo.GetPermiteRota '{0}', '{1}'", usuarioID, rota?.Replace("'", "''"));

            var result = Command.ExecuteReader(query);

            return result?.Select(a => new ralmelio.entities.Permite
            {
                Listar = a.GetValue("Permite.Listar").ToBoolean(),
                Abrir = a.GetValue("Permite.Abrir").ToBoolean(),
                Criar = a.GetValue("Permite.Criar").ToBoolean(),
                Modificar = a.GetValue("Permite.Modificar").ToBoolean(),
                Remover = a.GetValue("Permite.Remover").ToBoolean(),
                AcessoEspecial = a.GetValue("Permite.AcessoEspecial").ToBoolean(),
            }).FirstOrDefault();
        }


    }
}
