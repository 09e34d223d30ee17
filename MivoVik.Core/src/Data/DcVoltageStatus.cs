/*
 * Names the three states a DC voltage reading can be in.
 */
namespace MivoVik.Core.Data
{
    public enum DcVoltageStatus
    {
        Normal,
        Low,
        High
    }
}
