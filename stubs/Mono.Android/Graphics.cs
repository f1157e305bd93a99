// Stand-in for Android.Graphics and Android.Graphics.Drawables (Mono.Android). Colours, paths, shaders, filters
// and drawables keep their values and draw nothing. Bitmap and BitmapFactory do real image work over SkiaSharp:
// DecodeStream decodes JPEG/PNG/WebP/GIF/BMP (null when the data is no image, as on Android) and Compress
// encodes JPEG, PNG or WebP at the quality asked for.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb) => this.argb = argb;

        public Color(byte r, byte g, byte b) : this(r, g, b, (byte)255)
        {
        }

        public Color(byte r, byte g, byte b, byte a) => argb = (a << 24) | (r << 16) | (g << 8) | b;

        public Color(int r, int g, int b, int a) : this((byte)r, (byte)g, (byte)b, (byte)a)
        {
        }

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;

        public int ToArgb() => argb;

        public static implicit operator int(Color color) => color.argb;

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);
        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue, 255);

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));

        public override string ToString() => $"Color [A={A}, R={R}, G={G}, B={B}]";
    }

    public class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom)
        {
        }

        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }

        public float Width() => Right - Left;
        public float Height() => Bottom - Top;
    }

    public class Path : Java.Lang.Object
    {
        public enum Direction
        {
            Cw,
            Ccw
        }

        public int ContourCount { get; private set; }

        public void AddRoundRect(RectF rect, float[] radii, Direction dir)
        {
            // For a short array Android throws ArrayIndexOutOfBoundsException with this message;
            // here it is ArgumentException, and a null array gets it too.
            if (radii == null || radii.Length < 8)
                throw new ArgumentException("radii[] needs 8 values");
            ContourCount++;
        }

        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir) => ContourCount++;

        public void Reset() => ContourCount = 0;
    }

    public class Canvas : Java.Lang.Object
    {
        /// <summary>
        /// Always true and clips nothing; Android returns whether the clip left after intersecting
        /// the path is non-empty.
        /// </summary>
        public bool ClipPath(Path path) => true;
    }

    public class Shader : Java.Lang.Object
    {
        public enum TileMode
        {
            Clamp,
            Repeat,
            Mirror
        }
    }

    public class LinearGradient : Shader
    {
        public LinearGradient(float x0, float y0, float x1, float y1, Color color0, Color color1, TileMode tile)
        {
            Color0 = color0;
            Color1 = color1;
            Tile = tile;
        }

        public LinearGradient(float x0, float y0, float x1, float y1, int color0, int color1, TileMode tile)
            : this(x0, y0, x1, y1, new Color(color0), new Color(color1), tile)
        {
        }

        public Color Color0 { get; }
        public Color Color1 { get; }
        public TileMode Tile { get; }
    }

    public class Paint : Java.Lang.Object
    {
        public Shader Shader { get; private set; }

        public Shader SetShader(Shader shader) => Shader = shader;
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            Clear,
            Src,
            Dst,
            SrcOver,
            DstOver,
            SrcIn,
            DstIn,
            SrcOut,
            DstOut,
            SrcAtop,
            DstAtop,
            Xor,
            Darken,
            Lighten,
            Multiply,
            Screen,
            Add,
            Overlay
        }
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
            Color = color;
            Mode = mode;
        }

        public Color Color { get; }
        public PorterDuff.Mode Mode { get; }
    }

    /// <summary>A decoded image, held as a SkiaSharp bitmap.</summary>
    public sealed class Bitmap : Java.Lang.Object
    {
        SKBitmap bitmap;

        internal Bitmap(SKBitmap bitmap) => this.bitmap = bitmap;

        public enum CompressFormat
        {
            Jpeg,
            Png,
            Webp
        }

        /// <summary>
        /// After Recycle these throw InvalidOperationException, where Android logs a warning and
        /// still returns the size.
        /// </summary>
        public int Width => Image.Width;
        public int Height => Image.Height;
        public bool IsRecycled => bitmap == null;

        SKBitmap Image => bitmap ?? throw new InvalidOperationException("Can't use a recycled bitmap");

        /// <summary>Writes the image to the stream in the format and quality (0-100) asked for; false when encoding fails.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            if (quality < 0 || quality > 100) throw new ArgumentException("quality must be 0..100", nameof(quality));
            var skFormat = format == CompressFormat.Png ? SKEncodedImageFormat.Png
                : format == CompressFormat.Webp ? SKEncodedImageFormat.Webp
                : SKEncodedImageFormat.Jpeg;
            using (var image = SKImage.FromBitmap(Image))
            using (var data = image.Encode(skFormat, quality))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
                return true;
            }
        }

        /// <summary>A new bitmap scaled to the size asked for.</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (dstWidth <= 0 || dstHeight <= 0) throw new ArgumentException("width and height must be > 0");
            var scaled = src.Image.Resize(new SKImageInfo(dstWidth, dstHeight, src.Image.ColorType, src.Image.AlphaType),
                filter ? SKFilterQuality.Medium : SKFilterQuality.None);
            return new Bitmap(scaled);
        }

        public void Recycle()
        {
            bitmap?.Dispose();
            bitmap = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Recycle();
            base.Dispose(disposing);
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Decodes the image in the stream; null when the stream holds no image Skia can read.</summary>
        public static Bitmap DecodeStream(Stream stream)
        {
            if (stream == null)
                return null;
            var decoded = SKBitmap.Decode(stream);
            return decoded == null ? null : new Bitmap(decoded);
        }

        public static Bitmap DecodeFile(string pathName)
        {
            if (!File.Exists(pathName))
                return null;
            using (var stream = File.OpenRead(pathName))
                return DecodeStream(stream);
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            using (var stream = new MemoryStream(data, offset, length, false))
                return DecodeStream(stream);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; set; } = new Rect();
        public ColorFilter ColorFilter { get; private set; }
        public int? Tint { get; private set; }

        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
        public void ClearColorFilter() => ColorFilter = null;
        public virtual void SetTint(int tintColor) => Tint = tintColor;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable()
        {
        }

        public ColorDrawable(Color color) => Color = color;

        public Color Color { get; set; }
    }

    public class GradientDrawable : Drawable
    {
        public float[] CornerRadii { get; private set; }
        public int StrokeWidth { get; private set; }
        public Color StrokeColor { get; private set; }
        public Color Color { get; private set; }

        public void SetCornerRadii(float[] radii) => CornerRadii = radii;
        public void SetCornerRadius(float radius) => CornerRadii = new[] { radius, radius, radius, radius, radius, radius, radius, radius };

        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }

        public void SetColor(int argb) => Color = new Color(argb);
    }
}
