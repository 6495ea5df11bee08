/*
 * Entry point that hands one RalmeLioService to ServiceBase.Run, which blocks until the service
 * ends.
 */
using System.ServiceProcess;

namespace ralmelio.winservice {
    static class Program {
        static void Main() {
            ServiceBase[] ServicesToRun;

            ServicesToRun = new ServiceBase[] {
                new ralmelio.winservice.RalmeLioService()
            };

            ServiceBase.Run(ServicesToRun);
        }
    }
}
