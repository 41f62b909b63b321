// Stand-in for the app's backend: the placeholder files it serves (PNG images, one-page PDFs, HTML pages, the asset zip).
using System.IO.Compression;
using System.Net;
using System.Text;

namespace GarviRo.Server
{
    static class Files
    {
        /// <summary>A 16x16 light grey PNG.</summary>
        public static byte[] Png()
        {
            const int size = 16;
            var raw = new byte[size * (size + 1)];
            for (var i = 0; i < raw.Length; i++)
            {
                raw[i] = i % (size + 1) == 0 ? (byte)0 : (byte)0xDD;
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                z.Write(raw);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            Chunk(png, "IHDR", new byte[] { 0, 0, 0, size, 0, 0, 0, size, 8, 0, 0, 0, 0 });
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(BigEndian((uint)data.Length));
            s.Write(body);
            s.Write(BigEndian(Crc32(body)));
        }

        static byte[] BigEndian(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static uint Crc32(byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            return ~crc;
        }

        /// <summary>A one-page PDF (Helvetica) with a title and lines of text.</summary>
        public static byte[] Pdf(string title, IEnumerable<string> lines)
        {
            static string Esc(string t) => new string((t ?? "").Select(c => c < 32 || c > 126 ? '?' : c).ToArray())
                .Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            var text = new StringBuilder("BT /F1 16 Tf 50 790 Td 20 TL (" + Esc(title) + ") Tj /F1 11 Tf 16 TL T*");
            foreach (var line in lines.Take(45))
            {
                text.Append(" T* (" + Esc(line) + ") Tj");
            }
            text.Append(" ET");
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var o in offsets)
            {
                pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        public static byte[] Html(string title)
        {
            var t = WebUtility.HtmlEncode(title);
            return Encoding.UTF8.GetBytes($"<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>{t}</title></head><body><h1>{t}</h1></body></html>\n");
        }

        /// <summary>A zip with one blank PNG per name, all at the archive root.</summary>
        public static byte[] Zip(IEnumerable<string> names)
        {
            var png = Png();
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                foreach (var name in names)
                {
                    using var s = zip.CreateEntry(name).Open();
                    s.Write(png);
                }
            }
            return ms.ToArray();
        }

        /// <summary>The generated placeholder for a file name not in the store, or null (404).</summary>
        public static Raw Placeholder(string name)
        {
            switch (Path.GetExtension(name).ToLowerInvariant())
            {
                case ".png":
                case ".jpg":
                case ".jpeg":
                case ".gif":
                    return new Raw(Png(), "image/png");
                case ".pdf":
                    return new Raw(Pdf(name, Array.Empty<string>()), "application/pdf");
                case ".html":
                    return new Raw(Html(name), "text/html; charset=utf-8");
                default:
                    return null;
            }
        }

        public static string Type(string name) => Path.GetExtension(name).ToLowerInvariant() switch
        {
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            ".gif" => "image/gif",
            ".pdf" => "application/pdf",
            ".html" => "text/html; charset=utf-8",
            _ => "application/octet-stream",
        };
    }
}
