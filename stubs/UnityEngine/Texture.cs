// Stand-in for Unity's Texture and Texture2D (engine not rebuilt; draws nothing): a size and the image bytes it was given.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        // Last bytes given to LoadImage, kept as they were.
        byte[] loaded;
        bool loadedIsPng;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Keeps the bytes; a PNG's size is read from its IHDR header. Other data leaves the size as it was.
        public bool LoadImage(byte[] data)
        {
            loaded = data == null ? null : (byte[])data.Clone();
            loadedIsPng = false;
            if (data == null || data.Length < 24) return false;
            for (int i = 0; i < PngSignature.Length; i++)
                if (data[i] != PngSignature[i]) return false;
            if (Encoding.ASCII.GetString(data, 12, 4) != "IHDR") return false;
            int w = ReadInt(data, 16), h = ReadInt(data, 20);
            if (w <= 0 || h <= 0) return false;
            width = w;
            height = h;
            loadedIsPng = true;
            return true;
        }

        // The loaded PNG as it was, or else a blank (transparent) PNG of width x height.
        public byte[] EncodeToPNG()
        {
            if (loadedIsPng) return (byte[])loaded.Clone();
            int w = Math.Max(1, width), h = Math.Max(1, height);

            var ihdr = new byte[13];
            WriteInt(ihdr, 0, w);
            WriteInt(ihdr, 4, h);
            ihdr[8] = 8;  // bit depth
            ihdr[9] = 6;  // RGBA
            byte[] raw = new byte[h * (1 + w * 4)];  // each row: filter 0, then zero pixels
            byte[] idat;
            using (var packed = new MemoryStream())
            {
                using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
                idat = packed.ToArray();
            }

            using (var png = new MemoryStream())
            {
                png.Write(PngSignature, 0, PngSignature.Length);
                WriteChunk(png, "IHDR", ihdr);
                WriteChunk(png, "IDAT", idat);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static int ReadInt(byte[] b, int at)
        {
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }

        static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            WriteInt(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFFu;
            var tail = new byte[4];
            WriteInt(tail, 0, (int)crc);
            s.Write(tail, 0, 4);
        }

        // CRC-32 as PNG defines it (polynomial 0xEDB88320), over b[start..start+count).
        static uint Crc(uint crc, byte[] b, int start, int count)
        {
            for (int i = start; i < start + count; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }
    }
}
