using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for class statuses. Reads come from CClasseStatus, and saves stamp the creator
    /// and modifier from Credentials.
    /// </summary>
    public class ClasseStatus : Base<entities.ClasseStatus>
    {
        public ClasseStatus(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("Status", commandBuilder, syncTaskProvider)
        { }

        public ClasseStatus()
            : base("Status")
        { }

        protected override string GetQuery()
        {
            // The nolock hint lets reads see uncommitted rows instead of waiting on writers.
            return @"
                select * 
                    from [CClasseStatus] a (nolock)
                    ";
        }

        protected override List<entities.ClasseStatus> ConvertData(System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> data)
        {
            var result = data.Select(item => new entities.ClasseStatus
            {
                ID = item.GetValue("ID").ToGuid(),
                Nome = item.GetValue("Nome").ToString(),
                Descricao = item.GetValue("Descricao").ToString(),
                PrevisaoConclusao = item.GetValue("PrevisaoConclusao").ToFloat(),
                StatusMestre = item.GetValue("StatusMestre").ToEnum<ClasseStatusMestre>(),
                CriadoPor = new entities.Usuario { ID = item.GetValue("CriadoPor.ID").ToGuid() },
                CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                ModificadoPor = new entities.Usuario { ID = item.GetValue("ModificadoPor.ID").ToGuid() },
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                Classe = new entities.Classe
                {
                    ID = item.GetValue("Classe.ID").ToGuid(),
                    Nome = item.GetValue("Classe.Nome").ToString(),
                    Titulo = item.GetValue("Classe.Titulo").ToString()
                }
            }).ToList();

            return result;
        }

        public string QueryAll(string chaves, entities.ClasseStatus filtro)
        {
            var result = Query;
            var where = string.Empty;

            // Nome is not wrapped in coalesce, while the other three are, so a null in those
            // columns does not make the concatenated search text null.
            if (chaves.ToHasValue())
            {
                where += " and (Nome + coalesce(Descricao, '') + coalesce([Classe.Nome], '') + coalesce([Classe.Titulo], '')) like '" + chaves.ToSqlSearchKey() + "'";
            }

            if (filtro != null)
            {
                if (filtro.ID.ToHasValue()) { where += string.Format(" and ID = '{0}'", filtro.ID); }
                if (filtro.Nome.ToHasValue()) { where += " and Nome like '" + filtro.Nome.ToSqlWildcard() + "'"; }
                if (filtro.Descricao.ToHasValue()) { where += " and Descricao like '" + filtro.Descricao.ToSqlWildcard() + "'"; }
                // The enum is compared by its numeric value, because the column holds the integer.
                if (filtro.StatusMestre != null) { where += string.Format(" and StatusMestre = '{0}'", (int)filtro.StatusMestre.Value); }

                // Class criteria apply only when a Classe object is given, and each of its fields
                // is checked separately.
                if (filtro.Classe != null)
                {
                    if (filtro.Classe.ID.ToHasValue()) { where += string.Format(" and [Classe.ID] = '{0}'", filtro.Classe.ID); }
                    if (filtro.Classe.Nome.ToHasValue()) { where += " and [Classe.Nome] like '" + filtro.Classe.Nome.ToSqlWildcard() + "'"; }
                    if (filtro.Classe.Titulo.ToHasValue()) { where += " and [Classe.Titulo] like '" + filtro.Classe.Titulo.ToSqlWildcard() + "'"; }
                }
            }

            // Each condition begins with " and " (5 characters), which Substring(5) strips from
            // the first one. For example, " and ID = 'x'" becomes "ID = 'x'".
            if (where.ToHasValue())
            {
                result = "select * from (" + result + ") sw where " + where.Substring(5);
            }

            return result;
        }

        public virtual List<entities.ClasseStatus> GetAll(string chaves, entities.ClasseStatus filtro)
        {
            var query = QueryAll(chaves, filtro);
            var data = Command.ExecuteReader(query);
            var result = ConvertData(data);

            return result;
        }

        public virtual List<entities.ClasseStatus> GetAll(string chaves, entities.ClasseStatus filtro, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, filtro);
            // Unlike the cost centre version, sortExpression is passed through unchanged.
            var data = Command.ExecuteReader(query, sortExpression, skip, take);
            var result = ConvertData(data);

            return result;
        }

        public virtual int Count(string chaves, entities.ClasseStatus filtro)
        {
            // SQL Server requires the derived table to have an alias, here sc.
            var query = "select count(0) from (" + QueryAll(chaves, filtro) + ") sc";
            var result = Command.ExecuteScalar(query).ToInt32();

            return result;
        }

        public override entities.ClasseStatus Save(entities.ClasseStatus item)
        {
            return base.Save(item);
        }

        public override void BuildSaveCommand(entities.ClasseStatus entity)
        {
            base.BuildSaveCommand(entity);

            var tableGenerator = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            tableGenerator.DataQuery.AddColumnItem("ID", entity.ID, true);
            tableGenerator.DataQuery.AddColumnItem("Name", entity.Nome);
            tableGenerator.DataQuery.AddColumnItem("Description", entity.Descricao);
            tableGenerator.DataQuery.AddColumnItem("MasterStatus", entity.StatusMestre);

            // Creator and creation time are written only on Create, so updates keep the original
            // values.
            if (ChangeKind == ralmelio.entities.ChangeKind.Create)
            {
                tableGenerator.DataQuery.AddColumnItem("CreatedByID", Credentials);
                tableGenerator.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
            }
            // The modifier and modification time are written on every save, using the server's
            // local clock.
            tableGenerator.DataQuery.AddColumnItem("ModifiedByID", Credentials);
            tableGenerator.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);

            // ClassTypeID is left out of the command when Classe is null.
            if (entity.Classe != null) tableGenerator.DataQuery.AddColumnItem("ClassTypeID", entity.Classe.ID.ToNullIfEmpty());

            tableGenerator.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }
}
