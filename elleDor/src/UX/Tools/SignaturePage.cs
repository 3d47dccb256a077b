/*
 * Captures a finger-drawn signature on a Skia canvas and stores it for an entity record. Touch
 * events build one stroke per touch id in _inProgressPolylines and move it into
 * _completedPolylines on release. Each change invalidates the canvas, so the paint handler redraws
 * both lists. Moved points widen a bounding box that sizes the saved bitmap. The constructor loads
 * earlier strokes and their box through SignatureManager; Save writes a bitmap plus SVG path data
 * and pops the page, and GetSignature's task completes with the saved strokes when the page
 * disappears.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using elleDor.Classes.Tools;
using Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.IO;
using System.Text.RegularExpressions;


namespace elleDor.UX.Tools
{
    public class SignaturePage : BaseContentPage
    {
        SKCanvasView canvasView;
        /// <summary>
        /// Keyed by touch id so several fingers can draw separate strokes at the same time.
        /// </summary>
        Dictionary<long, FingerPaintPolyline> _inProgressPolylines = new Dictionary<long, FingerPaintPolyline>();
        private List<FingerPaintPolyline> _completedPolylines = new List<FingerPaintPolyline>();
        private List<string> _completedPathData = new List<string>();
        /// <summary>
        /// The strokes delivered to GetSignature awaiters; replaced only in Save, otherwise holding
        /// what was loaded at construction.
        /// </summary>
        private List<FingerPaintPolyline> _savedCompletedPolylines = new List<FingerPaintPolyline>();
        //for the ResultWaiter:
        private TaskCompletionSource<List<FingerPaintPolyline>> _taskCompletionSource;

        /// <summary>
        /// Current pen settings; they are copied into a stroke only when it starts on Pressed, so
        /// changes never alter existing strokes.
        /// </summary>
        float _strokeWidth = 8;
        Color _strokeColor = ColorConstants.BlackGray;
        /// <summary>
        /// One shared paint; its colour and width are reset from each stroke just before that
        /// stroke is drawn.
        /// </summary>
        SKPaint _paint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            StrokeCap = SKStrokeCap.Round,
            StrokeJoin = SKStrokeJoin.Round
        };

        readonly List<float> StrokeSizes = new List<float>
        {
            1, 2, 4, 8, 16, 32
        };
        /// <summary>
        /// Each entry pairs the label shown in the colour popup with the colour it selects.
        /// </summary>
        readonly List<Tuple<string, Color>> StrokeColors = new List<Tuple<string, Color>>
        {
            new Tuple<string, Color>("Schwarz", ColorConstants.Black),
            new Tuple<string, Color>("Grau", ColorConstants.LightGray),
            new Tuple<string, Color>("Rot", ColorConstants.Red),
            new Tuple<string, Color>("Blau", ColorConstants.Blue),
            new Tuple<string, Color>("Grün", ColorConstants.Green),
            new Tuple<string, Color>("Lila", ColorConstants.Purple)
        };

        private string _entity;
        private int _entityDataID;
        private string _signatureName;
        private string _currentOrientation;
        private string _drawedOrientation;

        private int _drawedCanvasSizeWidth;
        private int _drawedCanvasSizeHeight;
        /// <summary>
        /// Bounding box of drawn points in canvas pixels; a minimum of zero is treated as not yet
        /// set.
        /// </summary>
        private float _minX = 0;
        private float _maxX = 0;
        private float _minY = 0;
        private float _maxY = 0;

        public SignaturePage(string entityName, int entityDataID, string signatureName = "")
        {
            Title = signatureName;
            //for the ResultWaiter:
            _taskCompletionSource = new TaskCompletionSource<List<FingerPaintPolyline>>();

            _entity = entityName;
            _entityDataID = entityDataID;
            _signatureName = signatureName;

            canvasView = new SKCanvasView();
            canvasView.PaintSurface += OnCanvasViewPaintSurface;
            TouchEffect touchEffect = new TouchEffect();
            touchEffect.Capture = true;
            touchEffect.TouchAction += OnTouchEffectAction;

            Grid grid = new Grid();
            grid.BackgroundColor = ColorConstants.Yellow;
            grid.Children.Add(canvasView);
            grid.Effects.Add(touchEffect);
            Content = grid;
            // Labelled as cancel, but it calls Clear, which erases the drawing and keeps the page
            // open.
            ToolbarItems.Add(new ToolbarItem(elleDor.Resources.jalmerexRES.Cancel, "cancel.png", Clear));
            // Blank-text item placed between the two buttons.
            ToolbarItems.Add(new ToolbarItem { Text = "  " });
            ToolbarItems.Add(new ToolbarItem(elleDor.Resources.jalmerexRES.Save, "check.png", Save));

            // The out parameters replace the box, so new strokes extend the stored extent rather
            // than starting from zero.
            _savedCompletedPolylines = Common.SignatureManager.GetSignatureData(entityName, entityDataID, out _minX, out _minY, out _maxX, out _maxY);
            DrawSaved();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Send(this, "allowLandScapePortrait");
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Send(this, "preventLandScape");
            // for the ResultWaiter:
            _taskCompletionSource.TrySetResult(_savedCompletedPolylines);
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            _currentOrientation = "vertical";
            // Orientation becomes horizontal only when the allocated size differs from the
            // requested size and width exceeds height.
            if ((width != WidthRequest || height != HeightRequest))
            {
                if (width > height)
                {
                    _currentOrientation = "horizontal";
                }
            }
        }

        public void DrawSaved()
        {
            if (_savedCompletedPolylines.Any())
            {
                // A copy of the list, so adding or clearing strokes leaves the saved list
                // untouched; the stroke objects themselves are shared.
                _completedPolylines = new List<FingerPaintPolyline>(_savedCompletedPolylines);
                canvasView.InvalidateSurface();
            }

        }
        public void Save()
        {
            _savedCompletedPolylines = new List<FingerPaintPolyline>(_completedPolylines);
            var count = _completedPolylines.Count;

            // Bitmap sized from the box maximum plus a margin: with _maxX 300.4 and _maxY 120.9 it
            // is 310 by 130 pixels.
            using (var bitmap = new SKBitmap((int)_maxX + 10, (int)_maxY + 10))
            {
                using (var canvas = new SKCanvas(bitmap))
                {
                    // Clears the new bitmap to transparent before the strokes are drawn.
                    canvas.Clear();

                    foreach (var polyline in _completedPolylines)
                    {
                        _paint.Color = polyline.StrokeColor.ToSKColor();
                        _paint.StrokeWidth = polyline.StrokeWidth;
                        canvas.DrawPath(polyline.Path, _paint);
                    }

                    if (_drawedOrientation == "horizontal")
                    {
                        canvas.RotateDegrees(90);
                    }

                    Common.SignatureManager.SaveSignature(_entity, _entityDataID, bitmap);

                    // Path data is stored together with the box so the constructor can restore
                    // both.
                    Common.SignatureManager.SaveSignatureData(_entity, _entityDataID, GetSignaturePathData(), _minX, _minY, _maxX, _maxY);
                }
            }
            // Not awaited; leaving the page triggers OnDisappearing, which hands the saved strokes
            // to any awaiter.
            Navigation.PopAsync();
        }


        public void ShowStrokeSizesPopup()
        {
            // Each sheet item gets its own lambda capturing its size, so choosing "16" sets
            // _strokeWidth to 16.
            var actions = StrokeSizes.Select(x => new ActionSheetItem(x.ToString(), () => _strokeWidth = x)).ToArray();
            DisplayActionSheetCommands("Stiftstärke", null, null, actions);
        }

        public void ShowColorsPopup()
        {
            var actions = StrokeColors.Select(x => new ActionSheetItem(x.Item1, () => _strokeColor = x.Item2)).ToArray();
            DisplayActionSheetCommands("Stiftfarbe", null, null, actions);
        }

        public void Clear()
        {
            // Only committed strokes and the box are reset; strokes still in progress and the
            // saved list stay as they are.
            _completedPolylines.Clear();
            _minX = 0;
            _minY = 0;
            _maxX = 0;
            _maxY = 0;
            canvasView.InvalidateSurface();
        }

        void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    // A second Pressed for an id that already has a stroke is ignored.
                    if (!_inProgressPolylines.ContainsKey(args.Id))
                    {
                        FingerPaintPolyline polyline = new FingerPaintPolyline
                        {
                            StrokeColor = _strokeColor,
                            StrokeWidth = _strokeWidth
                        };
                        // The starting point is converted to pixels but not added to the bounding
                        // box; only Moved points widen it.
                        polyline.Path.MoveTo(ConvertToPixel(args.Location));
                        _inProgressPolylines.Add(args.Id, polyline);

                        canvasView.InvalidateSurface();
                    }
                    break;

                case TouchActionType.Moved:
                    if (_inProgressPolylines.ContainsKey(args.Id))
                    {
                        var pixelpoint = ConvertToPixel(args.Location);
                        _inProgressPolylines[args.Id].Path.LineTo(pixelpoint);

                        // Zero counts as unset: a first point (50, 80) sets both minima, and a
                        // later point (30, 90) lowers _minX to 30 and raises _maxY to 90.
                        if (_minX == 0) { _minX = pixelpoint.X; }
                        if (_minY == 0) { _minY = pixelpoint.Y; }
                        if (_minX > pixelpoint.X) { _minX = pixelpoint.X; }
                        if (_maxX < pixelpoint.X) { _maxX = pixelpoint.X; }
                        if (_minY > pixelpoint.Y) { _minY = pixelpoint.Y; }
                        if (_maxY < pixelpoint.Y) { _maxY = pixelpoint.Y; }
                        canvasView.InvalidateSurface();
                    }
                    break;

                case TouchActionType.Released:
                    if (_inProgressPolylines.ContainsKey(args.Id))
                    {
                        // Release commits the stroke; Cancelled below discards it instead.
                        _completedPolylines.Add(_inProgressPolylines[args.Id]);
                        _inProgressPolylines.Remove(args.Id);
                        canvasView.InvalidateSurface();
                    }
                    break;

                case TouchActionType.Cancelled:
                    if (_inProgressPolylines.ContainsKey(args.Id))
                    {
                        _inProgressPolylines.Remove(args.Id);
                        canvasView.InvalidateSurface();
                    }
                    break;
            }
            // Every touch event, whatever its type, records the orientation and canvas pixel size
            // current at that moment.
            _drawedOrientation = _currentOrientation;
            _drawedCanvasSizeWidth = (int)canvasView.CanvasSize.Width;
            _drawedCanvasSizeHeight = (int)canvasView.CanvasSize.Height;
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear();

            foreach (FingerPaintPolyline polyline in _completedPolylines)
            {
                _paint.Color = polyline.StrokeColor.ToSKColor();
                _paint.StrokeWidth = polyline.StrokeWidth;
                canvas.DrawPath(polyline.Path, _paint);
            }

            // In-progress strokes are drawn after the committed ones, so they appear on top.
            foreach (FingerPaintPolyline polyline in _inProgressPolylines.Values)
            {
                _paint.Color = polyline.StrokeColor.ToSKColor();
                _paint.StrokeWidth = polyline.StrokeWidth;
                canvas.DrawPath(polyline.Path, _paint);
            }
        }

        SKPoint ConvertToPixel(Point pt)
        {
            // Scales view units to canvas pixels: with a canvas 1080 pixels wide on a view 360
            // units wide, a touch at x 100 maps to 300.
            return new SKPoint((float)(canvasView.CanvasSize.Width * pt.X / canvasView.Width), (float)(canvasView.CanvasSize.Height * pt.Y / canvasView.Height));
        }

        // for the ResultWaiter:
        public Task<List<FingerPaintPolyline>> GetSignature()
        {
            return _taskCompletionSource.Task;
        }
        public List<string> GetSignaturePathData()
        {
            // Each completed stroke is converted to SVG path text and appended to the list held in
            // _completedPathData, which is then returned.
            foreach (var polyline in _completedPolylines)
            {
                _completedPathData.Add(polyline.Path.ToSvgPathData());
            }
            return _completedPathData;
        }
    }

    /// <summary>
    /// One stroke: its Skia path plus the colour and width taken from the pen settings when it
    /// started.
    /// </summary>
    public class FingerPaintPolyline
    {
        public FingerPaintPolyline()
        {
            Path = new SKPath();
        }

        public SKPath Path { set; get; }
        public Color StrokeColor { set; get; }
        public float StrokeWidth { set; get; }
    }
}
