/*
 * Describes a captured image: capture times in UTC, the shutter, gain, black levels and sharpening
 * in force, its size and bit depth, and raw bytes in a MemoryStream. It is IDisposable, so its
 * holder disposes it.
 */
using System;
using System.IO;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

public interface IFrame: IDisposable
{
    DateTime ImageCapturingStartTimeUtc { get; }

    DateTime ImageCapturingEndTimeUtc { get; }

    double ShutterInMicroseconds { get; }

    double Gain { get; }

    BlackLevels BlackLevels { get; }

    Sharpening Sharpening { get; }

    int Width { get; }

    int Height { get; }

    int BitPerPixel { get; }

    MemoryStream RawData { get; }

    void Save(string path, bool isLinux);
}
