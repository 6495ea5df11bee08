/*
 * Two-value status. Verde is declared first, so it is the default value 0.
 */
namespace ralmelio.bsynccore.Infra
{
    public enum ThreadStatus
    {
        Verde,
        Vermelho
    }
}
