// Stands in for SkiaSharp.Views.Forms (SKCanvasView, SKPaintSurfaceEventArgs, Extensions.ToSKColor).
// Nothing renders on screen: InvalidateSurface paints on an off-screen SkiaSharp surface and
// keeps what was drawn in LastSnapshot.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>Pixel size of the surface: the laid-out size, else the requested size, else 400x300.</summary>
        public SKSize CanvasSize
        {
            get
            {
                if (Width > 0 && Height > 0) return new SKSize((int)Width, (int)Height);
                if (WidthRequest > 0 && HeightRequest > 0) return new SKSize((int)WidthRequest, (int)HeightRequest);
                return new SKSize(400, 300);
            }
        }

        /// <summary>What the last InvalidateSurface drew; null before the first.</summary>
        public SKImage LastSnapshot { get; private set; }

        public void InvalidateSurface()
        {
            SKSize size = CanvasSize;
            var info = new SKImageInfo((int)size.Width, (int)size.Height);
            using (var surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                LastSnapshot?.Dispose();
                LastSnapshot = surface.Snapshot();
            }
        }
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color)
            => new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}
