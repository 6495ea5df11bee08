using System;
using System.Configuration;

namespace ralmelio.bsynccore
{
    /// <summary>
    /// The runner's settings, read from app.config appSettings on every access.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// The batch whose integration services this runner executes.
        /// </summary>
        public static Guid BatchId => Guid.Parse(ConfigurationManager.AppSettings["BatchId"]);

        /// <summary>
        /// The core API address, ending in "/".
        /// </summary>
        public static string UrlCoreBase => ralmelio.services.service.Infra.Settings.UrlBase.UrlCoreBase;

        /// <summary>
        /// The monitoring API SendLog posts critical errors to.
        /// </summary>
        public static string MonitorUrl => ConfigurationManager.AppSettings["Monitor.Url"];

        public static string SmtpHost => ConfigurationManager.AppSettings["SMTP.Host"];
        public static int SmtpPort => Convert.ToInt32(ConfigurationManager.AppSettings["SMTP.Port"]);
        public static string SmtpUser => ConfigurationManager.AppSettings["SMTP.User"];
        public static string SmtpPass => ConfigurationManager.AppSettings["SMTP.Pass"];
        public static bool SmtpEnableSsl => Convert.ToBoolean(ConfigurationManager.AppSettings["SMTP.EnableSsl"]);
        public static string SUPORTEEmail => ConfigurationManager.AppSettings["Support.Email"];
    }
}
