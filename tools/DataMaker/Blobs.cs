// The plain files of StreamingAssets that are not the game's own classes: blank images for the
// modding templates, a short RTF read-me and a one-page PDF standing for the manual. Each is
// written byte by byte here, so the output is the same on every run.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

static class Blobs
{
    // ---------------------------------------------------------------- PNG (RGBA, one colour)

    public static byte[] Png(int width, int height, byte r, byte g, byte b, byte a)
    {
        // Each scanline begins with a filter byte of 0, followed by four bytes per pixel. A 64x64
        // image therefore gives 64 * (1 + 256) = 16448 raw bytes.
        var raw = new MemoryStream();
        for (int y = 0; y < height; y++)
        {
            raw.WriteByte(0); // filter: none
            for (int x = 0; x < width; x++)
            {
                raw.WriteByte(r); raw.WriteByte(g); raw.WriteByte(b); raw.WriteByte(a);
            }
        }

        var packed = new MemoryStream();
        // The stream is left open so that packed can still be read after disposing z. Disposing z
        // flushes the final compressed block.
        using (var z = new ZLibStream(packed, CompressionLevel.SmallestSize, true))
        {
            // Writing left the position at the end, so it must be rewound or CopyTo would copy
            // nothing.
            raw.Position = 0;
            raw.CopyTo(z);
        }

        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
        var header = new MemoryStream();
        WriteBE32(header, (uint)width);
        WriteBE32(header, (uint)height);
        header.WriteByte(8);  // bit depth
        header.WriteByte(6);  // colour type: RGBA
        header.WriteByte(0);  // compression
        header.WriteByte(0);  // filter
        header.WriteByte(0);  // no interlace
        PngChunk(png, "IHDR", header.ToArray());
        // All the pixel data goes into a single IDAT chunk.
        PngChunk(png, "IDAT", packed.ToArray());
        PngChunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static void PngChunk(Stream s, string type, byte[] data)
    {
        // The length counts only the data, not the type or the CRC.
        WriteBE32(s, (uint)data.Length);
        byte[] typeBytes = Encoding.ASCII.GetBytes(type);
        s.Write(typeBytes);
        s.Write(data);
        // The CRC covers the type and then the data. It starts from all ones, is chained through
        // both arrays without joining them, and is inverted at the end.
        uint crc = Crc32(typeBytes, 0xFFFFFFFFu);
        crc = Crc32(data, crc) ^ 0xFFFFFFFFu;
        WriteBE32(s, crc);
    }

    static uint[] _crcTable;
    static uint Crc32(byte[] data, uint crc)
    {
        // The table of the standard reflected CRC-32 is built on the first call and kept for later
        // ones.
        if (_crcTable == null)
        {
            _crcTable = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                _crcTable[n] = c;
            }
        }
        foreach (byte bt in data)
            crc = _crcTable[(crc ^ bt) & 0xFF] ^ (crc >> 8);
        return crc;
    }

    static void WriteBE32(Stream s, uint v)
    {
        // Writes most significant byte first, the order PNG and JPEG use for their lengths and
        // sizes.
        s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
    }

    static void WriteBE16(Stream s, int v)
    {
        s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
    }

    // ------------------------------------------------- JPEG (baseline, greyscale, one colour)

    /// <summary>
    /// A baseline greyscale JPEG of one flat grey level. Every 8x8 block has only its DC
    /// coefficient, (grey - 128) * 8 with a quantisation of 1, so the first block codes that value
    /// and the others a difference of 0, each followed by end-of-block.
    /// </summary>
    public static byte[] Jpeg(int width, int height, byte grey)
    {
        // Partial 8x8 blocks are not supported, so the size must divide evenly.
        if (width % 8 != 0 || height % 8 != 0) throw new ArgumentException("size must be a multiple of 8");
        // With grey 255, dc is 127 * 8 = 1016 and its category is 10. With grey 128, dc is 0 and
        // its category is 0.
        int dc = (grey - 128) * 8;
        int category = Category(dc);
        int blocks = (width / 8) * (height / 8);

        // DC table: the categories used, category 0 first when the picture has more than one
        // block. One symbol gets the 1-bit code "0"; two get "00" and "01".
        var dcSymbols = new List<byte>();
        // Every block after the first codes a difference of 0, so category 0 is needed whenever
        // there are several blocks. A 64x64 picture has 64 blocks, so grey 255 gives the symbols
        // [0, 10].
        if (blocks > 1 || category == 0) dcSymbols.Add(0);
        if (category != 0) dcSymbols.Add((byte)category);
        // The codes are canonical, so a symbol's index in dcSymbols is also its code value. That
        // is why the encoder below can write the index itself.
        int dcLength = dcSymbols.Count == 1 ? 1 : 2;

        var s = new MemoryStream();
        s.Write(new byte[] { 0xFF, 0xD8 }); // SOI
        // APP0 JFIF
        s.Write(new byte[] { 0xFF, 0xE0 });
        WriteBE16(s, 16);
        s.Write(Encoding.ASCII.GetBytes("JFIF\0"));
        s.Write(new byte[] { 1, 1, 0, 0, 1, 0, 1, 0, 0 });
        // DQT: table 0, all ones
        s.Write(new byte[] { 0xFF, 0xDB });
        // The length is 2 + 1 + 64: the length field, the table id, and 64 quantisation values.
        WriteBE16(s, 67);
        s.WriteByte(0);
        for (int i = 0; i < 64; i++) s.WriteByte(1);
        // SOF0
        s.Write(new byte[] { 0xFF, 0xC0 });
        // The length is 2 + 1 + 2 + 2 + 1 + 3: precision, height, width, component count, and one
        // component entry.
        WriteBE16(s, 11);
        s.WriteByte(8);
        WriteBE16(s, height);
        WriteBE16(s, width);
        s.WriteByte(1);          // one component
        s.Write(new byte[] { 1, 0x11, 0 });
        // DHT DC 0
        WriteHuffmanTable(s, 0x00, dcLength, dcSymbols.ToArray());
        // DHT AC 0: end-of-block only
        WriteHuffmanTable(s, 0x10, 1, new byte[] { 0x00 });
        // SOS
        s.Write(new byte[] { 0xFF, 0xDA });
        // The length is 2 + 1 + 2 + 3: one component using tables 0/0, spectral range 0 to 63, and
        // no successive approximation.
        WriteBE16(s, 8);
        s.Write(new byte[] { 1, 1, 0x00, 0, 63, 0 });

        var bits = new BitWriter(s);
        for (int block = 0; block < blocks; block++)
        {
            // DC values are coded as differences from the previous block. A flat picture therefore
            // has dc in the first block and 0 in every later one.
            int diff = block == 0 ? dc : 0;
            int cat = Category(diff);
            int symbolIndex = dcSymbols.IndexOf((byte)cat);
            bits.Write(symbolIndex, dcLength);
            if (cat > 0)
            {
                // Negative values are sent as diff + 2^cat - 1 in cat bits. For grey 0, dc is
                // -1024, cat is 11, and the 11 bits are 1023.
                int magnitude = diff >= 0 ? diff : diff + (1 << cat) - 1;
                bits.Write(magnitude, cat);
            }
            bits.Write(0, 1); // end of block
        }
        // The final partial byte must be padded before the end marker is written.
        bits.Flush();
        s.Write(new byte[] { 0xFF, 0xD9 }); // EOI
        return s.ToArray();
    }

    static void WriteHuffmanTable(Stream s, byte classAndId, int codeLength, byte[] symbols)
    {
        s.Write(new byte[] { 0xFF, 0xC4 });
        // The length is 2 + 1 + 16 + n: the length field, class and id, 16 code-length counts, and
        // the symbols.
        WriteBE16(s, 2 + 1 + 16 + symbols.Length);
        s.WriteByte(classAndId);
        for (int length = 1; length <= 16; length++)
            s.WriteByte((byte)(length == codeLength ? symbols.Length : 0));
        s.Write(symbols);
    }

    static int Category(int v)
    {
        v = Math.Abs(v);
        int c = 0;
        // Returns the number of bits in |v|. For 0 that is 0, for 1016 it is 10, and for 1024 it
        // is 11.
        while (v > 0) { c++; v >>= 1; }
        return c;
    }

    sealed class BitWriter
    {
        readonly Stream _s;
        int _buffer, _count;
        public BitWriter(Stream s) { _s = s; }
        public void Write(int value, int length)
        {
            for (int i = length - 1; i >= 0; i--)
            {
                // Bits go in most significant first. The buffer never holds more than 8 bits,
                // because Emit clears it.
                _buffer = (_buffer << 1) | ((value >> i) & 1);
                if (++_count == 8) Emit();
            }
        }
        public void Flush()
        {
            // Nothing is written when the buffer is already empty.
            while (_count != 0)
            {
                _buffer = (_buffer << 1) | 1; // pad with ones
                if (++_count == 8) Emit();
            }
        }
        void Emit()
        {
            _s.WriteByte((byte)_buffer);
            // A 0xFF byte in the scan data must be followed by a 0 byte so a decoder does not take
            // it for a marker.
            if (_buffer == 0xFF) _s.WriteByte(0); // byte stuffing
            _buffer = 0;
            _count = 0;
        }
    }

    // ------------------------------------------------------------------------------ PDF

    /// <summary>A one-page PDF (A4) with a few lines of Helvetica text.</summary>
    public static byte[] Pdf(string[] lines)
    {
        var content = new StringBuilder();
        // The first line is set at 20 points, starting 72 units from the left and 770 from the
        // bottom.
        content.Append("BT\n/F1 20 Tf\n72 770 Td\n");
        for (int i = 0; i < lines.Length; i++)
        {
            // From the second line on, text is 12 points. The second line drops 14 + 18 units, to
            // 738, and each later line drops 18. If lines is empty, only BT and ET are written.
            if (i == 1) content.Append("/F1 12 Tf\n0 -14 Td\n");
            if (i > 0) content.Append("0 -18 Td\n");
            content.Append('(').Append(PdfEscape(lines[i])).Append(") Tj\n");
        }
        content.Append("ET\n");
        string stream = content.ToString();

        var objects = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            "<< /Length " + Encoding.ASCII.GetByteCount(stream) + " >>\nstream\n" + stream + "endstream",
        };

        var pdf = new StringBuilder();
        pdf.Append("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objects.Length; i++)
        {
            // Each object's offset is the byte count of everything written before it. The xref
            // table needs these offsets.
            offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
            // Objects are numbered i + 1, matching the references 1 0 R to 5 0 R in the
            // dictionaries above.
            pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
        }
        int xref = Encoding.ASCII.GetByteCount(pdf.ToString());
        pdf.Append("xref\n0 ").Append(objects.Length + 1).Append('\n');
        // Entry 0 is the fixed head of the free list. Each xref line, including the 10-digit
        // offsets below, is exactly 20 bytes.
        pdf.Append("0000000000 65535 f \n");
        foreach (int offset in offsets)
            pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
        // Size counts the free entry 0, so it is the number of objects plus one.
        pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\n");
        pdf.Append("startxref\n").Append(xref).Append("\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }

    /// <summary>
    /// Backslashes are escaped first, so the backslashes added for parentheses are not doubled.
    /// </summary>
    static string PdfEscape(string text) => text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");

    // ------------------------------------------------------------------------------ RTF

    public static byte[] Rtf(string title, string[] paragraphs)
    {
        var rtf = new StringBuilder();
        rtf.Append("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fswiss Helvetica;}}\n");
        // RTF font sizes are in half points, so the title is 14-point bold and the paragraphs
        // below are 11-point.
        rtf.Append("\\f0\\fs28\\b ").Append(RtfEscape(title)).Append("\\b0\\par\n\\fs22\n");
        foreach (string p in paragraphs)
            rtf.Append(RtfEscape(p)).Append("\\par\n");
        rtf.Append("}\n");
        return Encoding.ASCII.GetBytes(rtf.ToString());
    }

    /// <summary>
    /// As in PdfEscape, the backslash is replaced first so the escapes added for braces stay
    /// single.
    /// </summary>
    static string RtfEscape(string text) => text.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}");
}
