namespace ralmelio.apiposnativo
{
    /// <summary>
    /// The class catalogue the controllers name as Classe (ralmelio.data.Classe): the one name that
    /// ralmelio.biz, ralmelio.data and ralmelio.entities all declare, found here first.
    /// </summary>
    public class Classe : ralmelio.data.Classe
    {
    }
}
