/*
 * Inserts synthetic change rows into the CoreSync table to simulate activity, building each SQL
 * batch by string formatting and running it through Command.ExecuteNonQuery. Each row gets a new
 * GUID, the integer value of MockLog.Action, status 0, the current time, origin type 0 and origin
 * code '55555', and MockLog.Qt sets the TOP count. Two methods take object IDs from Object rows of
 * the given ClassID, with and without a NOLOCK hint. The table-name overload takes IDs from a
 * caller-named table, stamps a fixed ClassID and runs generatelogs in the same batch.
 */
using System;
using System.Text.RegularExpressions;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz.infra
{
    public class MockCoreSync
    {
        public static void GenerateLogProc(string tablename, int take)
        {

            Command.ExecuteNonQuery("exec GenerateLogs");

        }

        public static void GenerateLogMockCoreSync(MockLog mock)
        {
            try
            {
                // The trailing "--" line is an SQL comment, so this variant only inserts; Qt 10
                // gives TOP 10, and with no ORDER BY which rows are picked is up to the server.
                string sql = string.Format(
                    " insert into CoreSync(ID, ClassID, ObjectID, ActionCode, StatusCode, LoggedOn, OriginTypeCode, OriginCode)\r\n\t\t\t\t\tselect top {0} NEWID(), ClassID, ID,'{1}',0,GETDATE(),0,'55555' \r\n                        from Object (NOLOCK)\r\n\t\t\t\t\twhere ClassID = '{2}'\r\n                     --   exec generatelogs\r\n                         ",
                    mock.Qt, (int)mock.Action, mock.ClassID);

                Command.ExecuteNonQuery(sql);
            }
            catch
            {
                throw;
            }


        }

        public static void GenerateLogMockCoreSyncNative(MockLog mock )
        {
            try
            {
                // Same insert without NOLOCK, so the read of Object takes normal shared locks.
                string sql = string.Format(
                    " insert into CoreSync(ID, ClassID, ObjectID, ActionCode, StatusCode, LoggedOn, OriginTypeCode, OriginCode)\r\n\t\t\t\t\tselect top {0} NEWID(), ClassID, ID,'{1}',0,GETDATE(),0,'55555' \r\n                        from Object\r\n\t\t\t\t\twhere ClassID = '{2}' \r\n                         ",
                    mock.Qt, (int)mock.Action, mock.ClassID); 

                Command.ExecuteNonQuery(sql);
            }
            catch
            {
                throw;
            }


        }

        public static void GenerateLogMockCoreSync(MockLog mock, string tablename)
        {
            try
            {
               
                // Overwrites the caller's ClassID, so the passed MockLog keeps this value after
                // the call.
                mock.ClassID = Guid.Parse("3f2e5c72-b065-42df-b6ad-c92e8332ad1a"); //USUARIO CALVOZA-CORE

                // Allows only word characters, dots and square brackets, e.g. "dbo.[Users]"; a
                // null name skips the check.
                if (tablename != null && !Regex.IsMatch(tablename, @"^[\w\.\[\]]*$"))
                    throw new ArgumentException("Invalid table name.", "tablename");

                // Every row gets the fixed ClassID, and generatelogs runs right after the insert
                // in the same batch.
                string sql = string.Format(
                    " insert into CoreSync(ID, ClassID, ObjectID, ActionCode, StatusCode, LoggedOn, OriginTypeCode, OriginCode)\r\n\t\t\t\t\tselect top {0} NEWID(), '{1}', ID,'{2}',0,GETDATE(),0,'55555' \r\n                        from {3}\r\n\t\t\t\t\t\r\n                        exec generatelogs\r\n                         ",
                    mock.Qt, mock.ClassID, (int)mock.Action, tablename);

                Command.ExecuteNonQuery(sql);
            }
            catch (Exception)
            {
                
                throw;
            }
            

        }


    }


    /// <summary>
    /// Parameters for one mock batch: ClassID filters or stamps rows, Qt is the row count, and
    /// Action is stored as its integer value.
    /// </summary>
    public class MockLog
    {
        public Guid ClassID { get; set; }
        public int Qt { get; set; }
        public ChangeKind Action { get; set; }
    }
}
