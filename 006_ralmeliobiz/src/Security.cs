using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace ralmelio.biz
{
    /// <summary>
    /// Autenticação, licenciamento e permissões de acesso.
    /// </summary>
    public class Security : ralmelio.biz.Base
    {
        /// <summary>
        /// Credenciais conhecidas do sistema: o usuário Sistema e os grupos de usuários fixos.
        /// </summary>
        public static class DefaultCredentials
        {
            /// <summary>
            /// Usuário do próprio sistema; enxerga todos os registros.
            /// </summary>
            public static readonly Guid Sistema = new Guid("F5D6E208-A046-4186-8C24-2F481ECBEEEF");

            /// <summary>
            /// Grupo de usuários do qual todo usuário é membro.
            /// </summary>
            public static readonly Guid Todos = new Guid("95BA5947-FE6E-42EC-A897-30DCDCF10401");

            /// <summary>
            /// Grupo de usuários administradores.
            /// </summary>
            public static readonly Guid Administradores = new Guid("2C5C3B5E-5A7A-4C61-9C39-6E1D5F0A0001");

            public static bool IsSistema(Guid credentials)
            {
                return credentials == Sistema;
            }

            /// <summary>
            /// O usuário Sistema e os membros do grupo Administradores.
            /// </summary>
            public static bool IsAdministrador(Guid credentials)
            {
                if (IsSistema(credentials))
                    return true;

                var usuario = new ralmelio.biz.Usuario() { Credentials = Sistema }.Get(credentials);

                return usuario?.Membros?.Any(a => a.GrupoUsuario?.ID == Administradores && !a.Deleted) == true;
            }
        }

        /// <summary>
        /// Retorna o usuário ativo cujo nome ou e-mail é o login informado e cuja senha confere; nulo caso contrário.
        /// </summary>
        public ralmelio.entities.Usuario Authenticate(string login, string senha)
        {
            if (!login.ToHasValue())
                return null;

            var data = new ralmelio.data.Usuario() { Credentials = DefaultCredentials.Sistema };
            var usuario = data.GetLogin(login);

            if (usuario == null || usuario.Ativo != true)
                return null;

            if ((senha ?? String.Empty).ToSHA1().ToLower() != data.GetHash(usuario.ID).ToLower())
                return null;

            return usuario;
        }

        /// <summary>
        /// Confere a licença registrada (parâmetro Core.Licenca). A licença é emitida pelo fornecedor sobre a
        /// solicitação (RequestLicenca) e só pode ser conferida com a chave dele, que não acompanha esta instalação:
        /// sem ela nenhuma licença é aceita e o acesso fica pendente de licenciamento.
        /// </summary>
        public void CheckLicenca()
        {
            var licenca = new ralmelio.biz.Parametro().GetExtendedProperty("Core.Licenca");

            if (!licenca.ToHasValue())
                throw new LicenseException("Nenhuma licença está registrada para esta instalação. Solicite uma licença e registre-a.");

            throw new LicenseException("A licença registrada não pôde ser validada para esta instalação.");
        }

        public void SaveLicenca(string licenca)
        {
            ralmelio.data.Security.SaveLicenca(licenca);
        }

        /// <summary>
        /// Solicitação de licença que o usuário envia ao fornecedor: identifica a base de dados e as filiais ativas.
        /// </summary>
        public string RequestLicenca()
        {
            var conn = ConfigurationManager.ConnectionStrings["DefaultConnection"].ConnectionString;
            var builder = new SqlConnectionStringBuilder(conn);
            var filiais = new ralmelio.biz.Empresa() { Credentials = DefaultCredentials.Sistema }.GetAllFilial();

            var solicitacao = new
            {
                Base = builder.InitialCatalog,
                Filiais = filiais.Select(a => new { a.Codigo, a.RazaoSocial }).ToList(),
                SolicitadoEm = DateTime.Now
            };

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(solicitacao.JsonSerialize()));
        }

        public ralmelio.entities.Permite GetPermiteObjeto(Guid usuarioID, Guid id)
        {
            return ralmelio.data.Security.GetPermiteObjeto(usuarioID, id);
        }

        public ralmelio.entities.Permite GetPermiteClasse(Guid usuarioID, Guid id)
        {
            return ralmelio.data.Security.GetPermiteClasse(usuarioID, id);
        }

        public ralmelio.entities.Permite GetPermiteRota(Guid usuarioID, string rota)
        {
            return ralmelio.data.Security.GetPermiteRota(usuarioID, rota);
        }
    }
}
