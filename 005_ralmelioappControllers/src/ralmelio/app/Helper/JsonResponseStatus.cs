/*
 * Status values sent to the client: zero is success, negatives are failures, and positive one is a
 * licence warning.
 */
using ralmelio;
using System;
using System.Web;

namespace ralmelio.app.Helper
{
    public enum JsonResponseStatus
    {
        AvisoLicenciamento = 1,
        Êxito = 0,
        Falha = -1,
        LicenciamentoPendente = -2,
        [Obsolete("Desaconselhável usar este valor. Utilize 'Falha' ", false)]
        FalhaNegocio = -3
    }
}
