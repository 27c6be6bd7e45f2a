/*
 * Reads a stream into a new byte array, with a blocking and an async variant that share the same
 * checks. Each one rejects null, rejects a seekable stream whose Length exceeds int.MaxValue, and
 * then copies the stream into a MemoryStream whose contents are returned.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace ZENSANIA.BasicHelpers.Extensions;

/// <summary>
/// Stream extension methods
/// </summary>
public static class StreamExtensions
{
    /// <summary>
    /// Converts stream to byte array.
    /// </summary>
    /// <param name="stream"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public static byte[] ToByteArray(this Stream stream)
    {
        if (stream is null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        // Length is read only when CanSeek is true, so a non-seekable stream is copied without any
        // size check.
        if (stream.CanSeek && stream.Length > int.MaxValue)
        {
            throw new ArgumentOutOfRangeException(nameof(stream), "Stream is too large to be converted to a byte array.");
        }

        var ms = new MemoryStream();
        // Copying starts at the stream's current position, so bytes already read are left out;
        // rewind the stream first to get its whole content.
        stream.CopyTo(ms);

        var bytes = ms.ToArray();

        ms.Close();
        ms.Dispose();

        return bytes;
    }

    /// <summary>
    /// To byte array async
    /// </summary>
    /// <param name="stream"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public static async Task<byte[]> ToByteArrayAsync(this Stream stream)
    {
        if (stream is null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        if (stream.CanSeek && stream.Length > int.MaxValue)
        {
            throw new ArgumentOutOfRangeException(nameof(stream), "Stream is too large to be converted to a byte array.");
        }

        var ms = new MemoryStream();
        // Same flow as ToByteArray, but the copy is awaited and does not block the calling thread.
        await stream.CopyToAsync(ms);

        var bytes = ms.ToArray();

        ms.Close();
        ms.Dispose();

        return bytes;
    }
}
