using System;
using System.Drawing;

namespace FilterBase
{
    /// <summary>
    /// Base of the filter chain. Each filter draws onto the shared frame and then passes it to its
    /// successor. Disposing the first filter disposes every filter after it.
    /// </summary>
    internal abstract class OverlayFilterBase : FrameProcessor.IFrameFilter, IDisposable
    {
        private FrameProcessor.IFrameFilter successor; // successor of this frame filter, working over the current image => "pipes-and-filters architecture"
        private bool disposed = false;

         // Here goes the filter specific code
        protected abstract void DrawOverlay(ref Image image, DateTime time);

        protected abstract void DisposeResources();


        // This class requires dispose - read the entry at MSDN regarding the IDisposable pattern
        public void ProcessFrame(ref Image frame, DateTime frameArrivedTime)
        {
            // A null frame ends the chain here, so no successor is called for it.
            if (frame == null)
                return;
            // This filter draws before it forwards the frame, so later filters draw over its
            // output.
            DrawOverlay(ref frame, frameArrivedTime);

            if (GetSuccessor() != null)
                GetSuccessor().ProcessFrame(ref frame, frameArrivedTime);
        }

        private FrameProcessor.IFrameFilter GetSuccessor()
        {
            return successor;
        }

        public void SetSuccessor(FrameProcessor.IFrameFilter nextFrameFilter)
        {
            StoreSuccessor(nextFrameFilter);
        }

        private void StoreSuccessor(FrameProcessor.IFrameFilter nextFrameFilter)
        {
            successor = nextFrameFilter;
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // free managed resources - disposing this filter also disposes the rest of the chain
                    DisposeResources();
                    if (GetSuccessor() != null)
                    {
                        GetSuccessor().Dispose();
                        // Dropping the link means a later call cannot reach the successor that was
                        // just disposed.
                        StoreSuccessor(null);
                    }
                }
            }

            // This is set outside the check, so a second call from either path does nothing.
            disposed = true;
        }

        // use C# destructor syntax for finalization code.
        // this destructor will run only if the Dispose method does not get called.
        // it gives your base class the opportunity to finalize.
        // do not provide destructors in types derived from this class.
        ~OverlayFilterBase()      
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
