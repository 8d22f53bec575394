/*
 * Disposable frame filter that can be given another filter as successor.
 */
using System;

namespace FrameProcessor;

public interface IFrameFilter : IDisposable
{
    /// <summary>
    /// Because frame is passed by ref, a filter can replace the caller's image.
    /// </summary>
    void ProcessFrame(ref System.Drawing.Image frame, DateTime frameArrivedTime);

    void SetSuccessor(IFrameFilter nextFrameFilter);
}
