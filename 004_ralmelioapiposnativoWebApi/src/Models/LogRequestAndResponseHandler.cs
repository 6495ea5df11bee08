namespace ralmelio.apiposnativo.Models
{
    /// <summary>The core API's sync log filter, under the name the POS controllers use.</summary>
    public class LogRequestAndResponseHandler : ralmelio.api.Models.Security.LogRequestAndResponseHandler
    {
    }
}
