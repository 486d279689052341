namespace PDFConverter.Pdf.Net;

/// <summary>
/// An ARGB colour, packed for PDFium as 0xAARRGGBB (FPDF_DWORD).
/// </summary>
public struct FS_COLOR
{
    public int A;
    public int R;
    public int G;
    public int B;

    public FS_COLOR(int r, int g, int b) : this(255, r, g, b)
    {
    }

    public FS_COLOR(int a, int r, int g, int b)
    {
        A = a;
        R = r;
        G = g;
        B = b;
    }

    public uint ToArgb() => (uint)(((A & 0xFF) << 24) | ((R & 0xFF) << 16) | ((G & 0xFF) << 8) | (B & 0xFF));

    public static bool operator ==(FS_COLOR a, FS_COLOR b) => a.A == b.A && a.R == b.R && a.G == b.G && a.B == b.B;

    public static bool operator !=(FS_COLOR a, FS_COLOR b) => !(a == b);

    public override bool Equals(object obj) => obj is FS_COLOR other && this == other;

    public override int GetHashCode() => (int)ToArgb();
}

/// <summary>
/// A rectangle in page points (PDFium's FS_RECTF): origin at the page's bottom left, so top is above bottom.
/// </summary>
public struct FS_RECTF
{
    public float left;
    public float top;
    public float right;
    public float bottom;

    public FS_RECTF(float left, float top, float right, float bottom)
    {
        this.left = left;
        this.top = top;
        this.right = right;
        this.bottom = bottom;
    }
}

/// <summary>
/// A size in page points (PDFium's FS_SIZEF).
/// </summary>
public struct FS_SIZEF
{
    public float width;
    public float height;

    public FS_SIZEF(float width, float height)
    {
        this.width = width;
        this.height = height;
    }
}

/// <summary>
/// A point (PDFium's FS_POINTF).
/// </summary>
public struct FS_POINTF
{
    public float x;
    public float y;

    public FS_POINTF(float x, float y)
    {
        this.x = x;
        this.y = y;
    }
}
