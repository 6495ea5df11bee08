/*
 * Sends an NFe XML document for a client key through EnvioNota.enviaNota on a worker thread,
 * blocks until that thread finishes, and returns a dictionary summarising the outcome. The thread
 * and the caller share objResultado and the captured locals, and Join makes the method synchronous
 * for its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;
using ralmelio.entities;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services;
using System.Security.Cryptography;
using Amazon.S3;
using Amazon.S3.Model;
using System.Threading;
using NFeWSMigrateII;


namespace ralmelio.biz
{
    public class NFeMigrate
    {
        public static string GeraHashMD5(string texto, string txtChaveComunicacao)
        {
            return string.Empty;
        }

        public static Dictionary<string, object> SendNFe(string xmlEnvio, string chaveCliente, string pdv, int tipoAmbiente)
        {
            // OK stays false unless the send succeeds; DANFE and CUPOM are never set here, so they
            // are returned as null.
            var objResultado = new Dictionary<string, object>() { { "OK", false }, { "METODO", "ENVIO" }, { "ERRO", null }, { "RETORNO", null }, { "DANFE", null }, { "CUPOM", null } };

            var msgRetorno = "";
            var protocoloRetorno = "";
            var resultadoEnvioNfe = "";

            try
            {
                // Exceptions are caught inside the delegate because an unhandled exception on a
                // worker thread would not reach the outer catch.
                var t1 = new Thread(delegate ()
                {
                    try
                    {
                    Dictionary<string, string> resultadoEnvio = EnvioNota.enviaNota(chaveCliente, xmlEnvio, 3);
                    // Success requires the exact text "True"; a missing OK key throws
                    // KeyNotFoundException, which the inner catch handles.
                    if (resultadoEnvio["OK"].ToString() == "True")
                    {
                        msgRetorno = resultadoEnvio["MSG"];
                        protocoloRetorno = resultadoEnvio["PROTOCOLO"];

                        // For example, MSG "Autorizado" with PROTOCOLO "123" gives "Autorizado
                        // PROTOCOLO:123".
                        resultadoEnvioNfe = msgRetorno + " PROTOCOLO:" + protocoloRetorno;
                        objResultado["RETORNO"] = resultadoEnvioNfe;
                        objResultado["OK"] = true;
                    }
                    else
                    {
                        objResultado["ERRO"] = resultadoEnvio["ERRO"];
                        resultadoEnvioNfe = objResultado["ERRO"] as string;
                    }
                    }
                    catch (Exception exEnvio)
                    {
                        objResultado["ERRO"] = exEnvio.Message;
                        resultadoEnvioNfe = objResultado["ERRO"] as string;
                    }
                });
                t1.Start();
                // Join waits for the worker, so objResultado is fully written before it is
                // returned.
                t1.Join();
            }
            catch (Exception ex)
            {
                // This catch only sees failures from creating, starting or joining the thread.
                objResultado["ERRO"] = ex.Message;
                resultadoEnvioNfe = objResultado["ERRO"] as string;
            }
            return objResultado;

        }
    }
}
