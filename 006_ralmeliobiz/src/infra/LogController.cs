using System;
using ralmelio.data;

namespace ralmelio.biz.infra
{
    public static class LogController
    {
        public static void GenerateLogProc()
        {
            // Prints a notice to the console before running the routine.
            Console.WriteLine("Running GenerateLogs.");
            Command.ExecuteNonQuery("GenerateLogs");
        }

    }
}
