using System;

namespace SELBERO.DDExplorer
{
    /// <summary>Dispose pattern whose Dispose(bool) tells whether the object was released.</summary>
    public abstract class DisposableBaseClass : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual bool Dispose(bool disposing)
        {
            return true;
        }
    }
}
