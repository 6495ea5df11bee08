/*
 * Exposes the support address and SMTP settings as static properties. Each property reads and
 * writes one appSettings key named after its class and property, such as SMTP.Host. String values
 * pass through unchanged, while Port and EnableSsl convert to and from strings on every access, so
 * no value is cached here.
 */
using System.Configuration;

namespace ralmelio.winservice {
    public static class Configuration {
        public static class Support {
            public static string Email {
                get {
                    return ConfigurationManager.AppSettings["Support.Email"];
                }
                set {
                    ConfigurationManager.AppSettings["Support.Email"] = value;
                }
            }
        }

        public static class SMTP {
            public static string Host {
                get {
                    return ConfigurationManager.AppSettings["SMTP.Host"];
                }
                set {
                    ConfigurationManager.AppSettings["SMTP.Host"] = value;
                }
            }

            public static int Port {
                get {
                    // A missing key yields null, which Convert.ToInt32 turns into 0; text such as
                    // "25a" throws FormatException to the caller.
                    return System.Convert.ToInt32(ConfigurationManager.AppSettings["SMTP.Port"]);
                }
                set {
                    ConfigurationManager.AppSettings["SMTP.Port"] = System.Convert.ToString(value);
                }
            }

            public static string User {
                get {
                    return ConfigurationManager.AppSettings["SMTP.User"];
                }
                set {
                    ConfigurationManager.AppSettings["SMTP.User"] = value;
                }
            }

            public static string Pass {
                get {
                    return ConfigurationManager.AppSettings["SMTP.Pass"];
                }
                set {
                    ConfigurationManager.AppSettings["SMTP.Pass"] = value;
                }
            }

            public static bool EnableSsl {
                get {
                    // A missing key reads as false; Convert.ToBoolean accepts only "true" or
                    // "false" in any case, and any other text throws FormatException.
                    return System.Convert.ToBoolean(ConfigurationManager.AppSettings["SMTP.EnableSsl"]);
                }
                set {
                    ConfigurationManager.AppSettings["SMTP.EnableSsl"] = System.Convert.ToString(value);
                }
            }
        }
    }
}
