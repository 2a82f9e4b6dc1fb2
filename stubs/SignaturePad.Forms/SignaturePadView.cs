// Stands in for SignaturePad.Forms.SignaturePadView of the SignaturePad.Forms package: the pad
// the user signs on. The user's finger is AddStroke and the pad's clear label is Clear, called
// by the console launcher and by tests; the image is drawn with SkiaSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public class SignaturePadView : View
    {
        // Blank space around the strokes in the image, in points before scaling.
        const float ImagePadding = 10f;
        const float LineWidth = 2f;

        readonly List<Point[]> strokes = new List<Point[]>();

        /// <summary>Raised when the user lifts the finger after a stroke.</summary>
        public event EventHandler StrokeCompleted;

        /// <summary>Raised when the pad is cleared.</summary>
        public event EventHandler Cleared;

        public bool IsBlank
        {
            get { return strokes.Count == 0; }
        }

        /// <summary>
        /// All strokes' points in order, strokes separated by a point whose coordinates are NaN.
        /// Setting it replaces the drawing (null clears it) and raises no event.
        /// </summary>
        public IEnumerable<Point> Points
        {
            get
            {
                var points = new List<Point>();
                foreach (Point[] stroke in strokes)
                {
                    if (points.Count > 0)
                    {
                        points.Add(new Point(double.NaN, double.NaN));
                    }
                    points.AddRange(stroke);
                }
                return points;
            }
            set
            {
                strokes.Clear();
                var stroke = new List<Point>();
                foreach (Point point in value ?? Enumerable.Empty<Point>())
                {
                    if (double.IsNaN(point.X) || double.IsNaN(point.Y))
                    {
                        AddIfDrawn(stroke);
                        stroke = new List<Point>();
                    }
                    else
                    {
                        stroke.Add(point);
                    }
                }
                AddIfDrawn(stroke);
            }
        }

        /// <summary>The user draws one stroke through these points (pad coordinates).</summary>
        public void AddStroke(IEnumerable<Point> points)
        {
            Point[] stroke = points.ToArray();
            if (stroke.Length == 0)
            {
                return;
            }
            strokes.Add(stroke);
            StrokeCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The user taps the pad's clear label.</summary>
        public void Clear()
        {
            strokes.Clear();
            Cleared?.Invoke(this, EventArgs.Empty);
        }

        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format)
        {
            return GetImageStreamAsync(format, Color.Black, Color.White, 1f);
        }

        /// <summary>
        /// The strokes as a PNG in a MemoryStream at position 0, cropped to the strokes plus a
        /// margin, every length multiplied by scale. A blank pad gives null.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, Color strokeColor, Color fillColor, float scale)
        {
            if (IsBlank)
            {
                return Task.FromResult<Stream>(null);
            }
            IEnumerable<Point> all = strokes.SelectMany(s => s);
            float left = (float)all.Min(p => p.X);
            float top = (float)all.Min(p => p.Y);
            float right = (float)all.Max(p => p.X);
            float bottom = (float)all.Max(p => p.Y);
            int width = (int)Math.Ceiling((right - left + 2 * ImagePadding) * scale);
            int height = (int)Math.Ceiling((bottom - top + 2 * ImagePadding) * scale);

            using (var bitmap = new SKBitmap(width, height))
            using (var canvas = new SKCanvas(bitmap))
            using (var paint = new SKPaint())
            {
                canvas.Clear(ToSkia(fillColor));
                canvas.Scale(scale);
                canvas.Translate(ImagePadding - left, ImagePadding - top);
                paint.Color = ToSkia(strokeColor);
                paint.IsAntialias = true;
                paint.StrokeWidth = LineWidth;
                paint.StrokeCap = SKStrokeCap.Round;
                paint.StrokeJoin = SKStrokeJoin.Round;
                foreach (Point[] stroke in strokes)
                {
                    if (stroke.Length == 1)
                    {
                        paint.Style = SKPaintStyle.Fill;
                        canvas.DrawCircle((float)stroke[0].X, (float)stroke[0].Y, LineWidth / 2, paint);
                        continue;
                    }
                    paint.Style = SKPaintStyle.Stroke;
                    using (var path = new SKPath())
                    {
                        path.MoveTo((float)stroke[0].X, (float)stroke[0].Y);
                        for (int i = 1; i < stroke.Length; i++)
                        {
                            path.LineTo((float)stroke[i].X, (float)stroke[i].Y);
                        }
                        canvas.DrawPath(path, paint);
                    }
                }
                canvas.Flush();

                var stream = new MemoryStream();
                using (SKData data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                {
                    data.SaveTo(stream);
                }
                stream.Position = 0;
                return Task.FromResult<Stream>(stream);
            }
        }

        void AddIfDrawn(List<Point> stroke)
        {
            if (stroke.Count > 0)
            {
                strokes.Add(stroke.ToArray());
            }
        }

        static SKColor ToSkia(Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }
}
