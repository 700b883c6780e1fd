using System;
using System.IO;
using System.Text;

namespace Flash.Module.Imager.Streamer;

/// <summary>
/// Writes JPEG images to a stream as an HTTP MJPEG (multipart/x-mixed-replace) response; the writer owns the stream.
/// </summary>
public class MjpegWriter : IDisposable
{
    private const string BOUNDARY = "--boundary";

    public MjpegWriter(Stream stream)
    {
        Stream = stream;
    }

    public Stream Stream { get; private set; }

    public void WriteHeader()
    {
        Write("HTTP/1.1 200 OK\r\n" +
              "Content-Type: multipart/x-mixed-replace; boundary=" + BOUNDARY + "\r\n" +
              "Cache-Control: no-cache\r\n" +
              "Connection: close\r\n\r\n");
        Stream.Flush();
    }

    public void Write(Stream jpeg)
    {
        Write(BOUNDARY + "\r\n" +
              "Content-Type: image/jpeg\r\n" +
              "Content-Length: " + jpeg.Length + "\r\n\r\n");
        jpeg.CopyTo(Stream);
        Write("\r\n");
        Stream.Flush();
    }

    private void Write(string text)
    {
        var data = Encoding.ASCII.GetBytes(text);
        Stream.Write(data, 0, data.Length);
    }

    public void Dispose()
    {
        Stream?.Dispose();
        Stream = null;
    }
}
