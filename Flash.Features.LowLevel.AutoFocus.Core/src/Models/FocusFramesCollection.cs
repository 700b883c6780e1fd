/*
 * Holds focus frames in insertion order; disposing disposes each frame in turn and then leaves the
 * list empty.
 */
namespace Flash.Features.LowLevel.AutoFocus.Core.Models;

public class FocusFramesCollection : IDisposable
{
    public List<FocusFrame> Frames { get; } = new();

    public void Add(FocusFrame frame)
    {
        Frames.Add(frame);
    }

    public void Dispose()
    {
        foreach (FocusFrame frame in Frames)
        {
            frame?.Dispose();
        }

        Frames.Clear();
    }
}
