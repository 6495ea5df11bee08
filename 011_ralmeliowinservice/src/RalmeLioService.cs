/*
 * Windows service that launches ralmelio.bsynccore.exe from its own folder and watches it. OnStart
 * waits until the machine has been up a minute, kills any running ralmelio.bsynccore processes,
 * starts a fresh one into Processes and enables a 5-second timer. Each tick checks the tracked
 * processes, and if one has exited it disables the timer, logs, mails support and stops the
 * service; OnStop then kills the tracked processes. Events go to the Application event log, and
 * start, stop and failure notices are mailed by NotifyAdministrators using the settings in
 * Configuration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Timers;

using _ = ralmelio.winservice.Configuration;

namespace ralmelio.winservice {
    public partial class RalmeLioService : ServiceBase {
        /// <summary>
        /// Filled by OnStart, polled by the timer and killed by OnStop; OnStop skips null entries,
        /// which Process.Start can return.
        /// </summary>
        private List<Process> process = new List<Process>();
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not on the service's control
        /// thread.
        /// </summary>
        public Timer TimerControl = new Timer();

        public RalmeLioService() {
            InitializeComponent();
        }

        public List<Process> Processes {
            get { return process; }
            set { process = value; }
        }

        /// <summary>
        /// Notifica Administradores
        /// </summary>
        /// <param name="subject">Assunto</param>
        /// <param name="body">Corpo</param>
        private static void NotifyAdministrators(string subject, string body) {
            // A new client is built for each message from the SMTP settings as read at that
            // moment.
            System.Net.Mail.SmtpClient smtpClient = new System.Net.Mail.SmtpClient(_.SMTP.Host, _.SMTP.Port);

            // The SMTP.User and SMTP.Pass credentials are used instead of the service account's
            // Windows credentials.
            smtpClient.UseDefaultCredentials = false;
            smtpClient.Credentials = new System.Net.NetworkCredential(_.SMTP.User, _.SMTP.Pass);
            smtpClient.EnableSsl = _.SMTP.EnableSsl;

            // Template with {{name}} placeholders; Replace below substitutes every occurrence, so
            // {{service}} fills both of its places.
            string html = @" <style>@import url(http://fonts.googleapis.com/css?family=Roboto:400,400italic,700,700italic,300,300italic);</style> <div style=""margin:0;padding:0;background:#f0f0f0;font-family:'Roboto', sans-serif;box-shadow:0 3px 3px rgba(0,0,0,.3);rr""> " +
             @" <div style='background:#333;color:#fff;width:100%;margin:0;padding:3px;text-align:center;'> " +
             @"  <img style='min-height:40px;max-height:40px;' src='http://resources.selrozo.example/logos/codex-white.png' alt='...' /> " +
             @" </div> " +
             @" <div style='background:#ccc url(http://resources.selrozo.example/codex/capa.png) center center no-repeat;min-height:200px;max-height:200px;'></div> " +
             @" <div style='margin:0;padding:20px;'> " +
             @"  <h2 style=''>{{service}}</h2> " +
                 @"  {{body}} " +
             @" </div> " +
             @" <div style='margin:0;padding:20px;'> " +
             @"  <ol> " +
             @"   <li>{{service}}</li> " +
             @"   <li>{{currentdirectory}}</li> " +
             @"   <li>{{machinename}}</li> " +
             @"   <li>{{domain}}</li> " +
             @"  </ol> " +
             @" </div> " +
             @" <div style='background:#333;color:#eee;margin:0;padding:10px;text-align:center;font-size:90%;'>SELROZO Sistemas &copy; {{year}}.</div> " +
             @"</div>";

            // The body is inserted as raw HTML, which is why callers pass markup such as <p>
            // paragraphs. {{service}} is the running file's name without extension; for example, a
            // CodeBase ending in /app.exe gives app. The sender is SMTP.User.
            System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage {
                Subject = subject,
                IsBodyHtml = true,
                Body = html
                    .Replace("{{body}}", body)
                    .Replace("{{service}}", Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase))
                    .Replace("{{currentdirectory}}", Environment.CurrentDirectory)
                    .Replace("{{machinename}}", Environment.MachineName)
                    .Replace("{{domain}}", Environment.UserDomainName)
                    .Replace("{{year}}", DateTime.Today.Year.ToString()),
                From = new System.Net.Mail.MailAddress(_.SMTP.User)
            };
            // The message goes to the one support address, and an unset Support.Email makes Add
            // throw.
            message.To.Add(_.Support.Email);

            // Send is synchronous, so the calling thread waits on the mail server and any
            // exception reaches the caller's catch.
            smtpClient.Send(message);
            smtpClient.Dispose();
        }
        /// <summary>
        /// Runs inside the Service Control Manager's start request, so the uptime wait below counts
        /// against the start timeout.
        /// </summary>
        protected override void OnStart(string[] args) {
            // AutoLog is off, so these WriteEntry calls are the only event log records the service
            // writes.
            eventLogControl.WriteEntry("Serviço de Background do RalmeLio.");

            // Sem isso quando o PC liga o sistema dava erro ao iniciar o sistema
            // Pois ao ser iniciado, o Windows esperava mais tempo para o inicio do servico
            // por isso dava erro não apontando nenhuma causa clara.

            // Detalhes no WindowsEvents log

            // Aguarda tempo suficiente de tempo por segurança, antes de iniciar o processo
            double sec = 60 - (DateTime.Now - DateTime.Now.AddMilliseconds(-(Environment.TickCount & int.MaxValue))).TotalSeconds;

            // The service waits until the machine has been up at least 60 seconds. Example: at 25
            // s of uptime it sleeps 35 s, and past 60 s it does not sleep. Environment.TickCount
            // wraps after about 24.9 days; masked, it then restarts from 0, so sec never exceeds 60.
            if (sec > 0) {
                // Mono's ServiceBase has no start timeout to extend, and throws here.
                try { this.RequestAdditionalTime((int)(sec * 1000) + 30000); } catch (NotImplementedException) { }
                // The extra time requested above is the sleep plus 30 s for the launch that
                // follows. Casting truncates, so 34.7 s becomes 34700 ms.
                System.Threading.Thread.Sleep((int)(sec * 1000));
            }

            // A failure after this point is only logged and OnStart still returns. Depending on
            // where it fails, the service runs without a child process or without a timer.
            try {
                // The executable is looked up next to this assembly and not in
                // Environment.CurrentDirectory.
                string path = Assembly.GetExecutingAssembly().Location;
                path = Path.GetDirectoryName(path);

                //Encerra processos anteriores
                Process[] procs = Process.GetProcessesByName("ralmelio.bsynccore");
                // Ends leftovers of earlier runs so that only the process started next is tracked.
                // GetProcessesByName matches the name without .exe.
                procs.ToList().ForEach(obj => obj.Kill());

                eventLogControl.WriteEntry(path + " ralmelio.bsynccore.exe");
                this.Processes.Add(Process.Start(Path.Combine(path, "ralmelio.bsynccore.exe")));

                // Interval is in milliseconds, so the child is checked every 5 s, and setting
                // Enabled starts the timer.
                this.TimerControl.Elapsed += new ElapsedEventHandler(this.TimerControl_Elapsed);
                this.TimerControl.Interval = 5000;
                this.TimerControl.Enabled = true;

                // Mailed only once the child and timer are running; if the mail fails, it is
                // logged and both keep running.
                NotifyAdministrators("[RalmeLio.WinService] Serviço Iniciado", "Serviço de background do Core iniciado.");
            } catch (Exception ex) {
                eventLogControl.WriteEntry(ex.ToString());
            }
        }

        /// <summary>
        /// Also reached through Stop() when the timer finds that the child has exited.
        /// </summary>
        protected override void OnStop() {
            eventLogControl.WriteEntry("Serviço de RalmeLio.WinService parado.");

            try {
                // Disabled first so that no tick polls processes while they are being killed.
                this.TimerControl.Enabled = false;

                // An exception from any Kill jumps to the catch, skipping the later entries and
                // the stop notice.
                foreach (Process process in Processes) {
                    if (process != null)
                        process.Kill();
                }

                NotifyAdministrators("[Ralmelio.Winservice] Serviço Parado", "Serviço de background do bsynccore encerrado.");
            } catch (Exception ex) {
                eventLogControl.WriteEntry(ex.ToString());
            }
        }

        /// <summary>
        /// Any exception is logged and mailed instead of escaping the timer callback.
        /// </summary>
        private void TimerControl_Elapsed(object sender, EventArgs e) {
            try {     

                foreach (Process process in Processes) {
                    if (process.HasExited) {
                        // Disabling first keeps later ticks from repeating the notice while the
                        // service stops.
                        TimerControl.Enabled = false;

                        if (process.HasExited) {
                            eventLogControl.WriteEntry(string.Format("Algo fechou o executável ralmelio.bsynccore.exe . Serviço será parado."));
                            NotifyAdministrators(
                                "[RalmeLio.Services] Executável Interrompido",
                                string.Format(
                                    "<p>Ops! Algo interrompeu a execução do ralmelio.bsynccore.exe .</p>" +
                                    "<p>Verifique no <em>event viewer</em> a possível causa.</p>" +
                                    "<p>Reinicie o serviço.</p></fieldset></div>"
                                )
                            );
                        }
                        
                        // Stop() makes ServiceBase run OnStop, which kills the tracked processes.
                        Stop();
                    }
                }
            } catch (Exception ex) {
                eventLogControl.WriteEntry(ex.ToString());
                // The mail carries only the stack trace; the event log entry above holds the full
                // ex.ToString().
                NotifyAdministrators("[Ralmelio.Winservice] Erro", string.Format("<p>Erro no timer.</p><p>{0}</p>", ex.StackTrace));
            }
        }
    }
}
