using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for printers stored in the Impressoras table.
    /// </summary>
    public class Impressora : Base<entities.Impressora>
    {
        public Impressora(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("Impressoras", commandBuilder, syncTaskProvider) { }
        public Impressora() : base("Impressoras") { }

        protected override string GetQuery()
        {
            // The format call has no placeholder, so Credentials is unused in the text.
            return string.Format(@"
                select a.*
                    from [Impressoras] a  
                ", Credentials);
        }

        protected override List<entities.Impressora> ConvertData(List<Dictionary<string, object>> data)
        {
            var res = (from item in data
                       select new entities.Impressora
                       {
                           ID = item["ID"].ToGuid(),
                           Nome = item["Nome"].ToString(),
                           Data = item["Data"] as DateTime?,
                       }).ToList();

            return res;
        }

        public List<entities.Impressora> GetAll()
        {
            var sql = GetQuery();

            var reader = Command.ExecuteReader(sql);
            var res = ConvertData(reader);
            return res;
        }

        public entities.Impressora Get(Guid id)
        {
            var sql = GetQuery();
            // The where is appended straight after the base select with alias a; a Guid literal is
            // well formed, and no match gives null.
            sql += $" where ID = '{id}' ";
            var reader = Command.ExecuteReader(sql);
            var res = ConvertData(reader);
            return res.FirstOrDefault();
        }

        public override void BuildSaveCommand(entities.Impressora entity)
        {
            base.BuildSaveCommand(entity);

            var master = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            master.DataQuery.AddColumnItem("ID", entity.ID, true);
            master.DataQuery.AddColumnItem("Nome", entity.Nome);
            // A missing Data gets the local current time at save.
            master.DataQuery.AddColumnItem("Data", entity.Data ?? DateTime.Now);
            master.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID));
        }
    }
}
