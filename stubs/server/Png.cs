// Generated PNG images (team logos, flags, ad banners) for the stand-in server. Not the real service.
using System.Buffers.Binary;
using System.IO.Compression;
using System.Text;

namespace BelveDex.Stubs;

static class Png
{
    public static byte[] Logo(string name)
    {
        var c = Color(name, 0); var l = Light(c); const byte bg = 245;
        return Encode(64, 64, (x, y) =>
        {
            double dx = x - 31.5, dy = y - 31.5, d = dx * dx + dy * dy;
            return d > 900 ? (bg, bg, bg) : d > 729 || y < 32 ? c : l;
        });
    }

    public static byte[] Flag(string code)
    {
        code = code.ToUpperInvariant();
        var cols = new[] { Color(code, 1), Color(code, 2), Color(code, 3) };
        var bands = (Hash(code) & 1) == 0 ? 2 : 3;
        var vertical = (Hash(code) & 2) != 0;
        return Encode(40, 28, (x, y) => cols[Math.Min(bands - 1, vertical ? x * bands / 40 : y * bands / 28)]);
    }

    public static byte[] Ad(string hex)
    {
        var c = Parse(hex); var l = Light(c);
        return Encode(600, 120, (x, y) => (x + y * 2) % 200 < 40 ? l : c);
    }

    public static byte[] Encode(int w, int h, Func<int, int, (byte R, byte G, byte B)> px)
    {
        var raw = new byte[h * (w * 3 + 1)];
        var o = 0;
        for (var y = 0; y < h; y++)
        {
            raw[o++] = 0;
            for (var x = 0; x < w; x++) { var (r, g, b) = px(x, y); raw[o++] = r; raw[o++] = g; raw[o++] = b; }
        }
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
        var ihdr = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(ihdr, w);
        BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), h);
        ihdr[8] = 8; ihdr[9] = 2;
        var ms = new MemoryStream();
        ms.Write([137, 80, 78, 71, 13, 10, 26, 10]);
        Chunk(ms, "IHDR", ihdr); Chunk(ms, "IDAT", z.ToArray()); Chunk(ms, "IEND", []);
        return ms.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var buf = new byte[4];
        BinaryPrimitives.WriteInt32BigEndian(buf, data.Length); s.Write(buf);
        var td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        s.Write(td);
        BinaryPrimitives.WriteUInt32BigEndian(buf, Crc(td)); s.Write(buf);
    }

    static uint Crc(byte[] d)
    {
        var c = 0xFFFFFFFFu;
        foreach (var b in d) { c ^= b; for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; }
        return ~c;
    }

    static uint Hash(string s) { var h = 2166136261u; foreach (var ch in s) { h ^= ch; h *= 16777619u; } return h; }

    static (byte, byte, byte) Color(string s, int salt)
    {
        double hue = Hash(s + "#" + salt) % 360, c = 0.6, x = c * (1 - Math.Abs(hue / 60 % 2 - 1)), m = 0.2;
        var (r, g, b) = (int)(hue / 60) switch { 0 => (c, x, 0.0), 1 => (x, c, 0.0), 2 => (0.0, c, x), 3 => (0.0, x, c), 4 => (x, 0.0, c), _ => (c, 0.0, x) };
        return ((byte)((r + m) * 255), (byte)((g + m) * 255), (byte)((b + m) * 255));
    }

    static (byte, byte, byte) Light((byte R, byte G, byte B) c) => ((byte)((c.R + 255) / 2), (byte)((c.G + 255) / 2), (byte)((c.B + 255) / 2));

    static (byte, byte, byte) Parse(string hex)
    {
        hex = hex.TrimStart('#');
        return hex.Length == 6 && uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out var v)
            ? ((byte)(v >> 16), (byte)(v >> 8), (byte)v) : ((byte)100, (byte)116, (byte)139);
    }
}
