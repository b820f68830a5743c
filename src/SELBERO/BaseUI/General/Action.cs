/*
 * A void delegate of two arguments, used for UIDataItem update callbacks.
 */
namespace SELBERO.BaseUI.General
{
    public delegate void Action<T1, T2>(T1 arg1, T2 arg2);
}
