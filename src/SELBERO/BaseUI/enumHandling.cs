/*
 * Two access modes, read-write and read-only, that code elsewhere can choose between.
 */
namespace SELBERO.BaseUI
{
    public enum enumHandling
    {
        ReadWrite,
        ReadOnly
    }
}
