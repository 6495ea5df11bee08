using System;
using ralmelio.data;

namespace ralmelio.biz.infra
{
    public static class LogController
    {
        public static void GenerateLogProc()
        {
            // Prints the connection string to the console before running the routine.
            Console.WriteLine(Command.ConnectionString);
            Command.ExecuteNonQuery("GenerateLogs");
        }

    }
}
