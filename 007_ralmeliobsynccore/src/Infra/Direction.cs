/*
 * Numbered values naming flows between Erp, Core and Pos, plus Only variants naming a single
 * origin or destination.
 */
namespace ralmelio.bsynccore.Infra
{
    public enum Direction
    {
        ErpToCore = 0,
        CoreToErp = 1,
        PosToCore = 2,
        OnlyErpOrigem = 3,
        OnlyErpDestino = 4,
        OnlyPosOrigem = 5,
        OnlyPosDestino = 6,
        OnlyCoreOrigem = 7,
        OnlyCoreDestino = 8,
    }
}
