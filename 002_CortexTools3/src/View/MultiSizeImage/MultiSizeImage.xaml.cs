/*
 * An Image subclass that chooses, at render time, which of several bitmap resolutions to draw. One
 * set of candidates is the frames of a multi-frame decoder, grouped by pixel count with the
 * deepest pixel format kept per size. The other is a set of alternative bitmaps that callers
 * register, keyed by width times height. It also keeps a zoom scale (ContentScale, clamped between
 * MinContentScale and MaxContentScale) that drives a scale and a translate transform in its
 * RenderTransform, and it centers content smaller than the viewport. The constructor runs
 * Initialize, which builds the transforms and a blank 640x480 starting frame; each Source change
 * rebuilds the frame list, and OnRender picks a frame and stretches it over the element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CortexTools3.View.MultiSizeImage
{
    public class MultiSizeImage : Image
    {
        /// <summary>
        /// Holds the scale and translate transforms built by Initialize; it becomes this element's
        /// RenderTransform.
        /// </summary>
        TransformGroup group;
        /// <summary>
        /// Default 640x480 size used whenever Width or Height is 0 or NaN. It is also the reference
        /// content size used for centering.
        /// </summary>
        readonly int StartingHeight = 480;
        readonly int StartingWidth = 640;
        /// <summary>
        /// OnRender treats sources below 424 wide and 320 high as small, and looks up the integer
        /// key 320*424 = 135680 in _alternativeSources.
        /// </summary>
        readonly int SmallerResolutionHeight = 320;
        readonly int SmallerResolutionWidth = 424;
        private bool disableContentFocusSync = true;
        private bool enableContentOffsetUpdateFromScale = true;
        /// <summary>
        /// Used by OnRender as a replacement for small sources when no 424x320 alternative exists;
        /// OnRender sets it to null after every draw.
        /// </summary>
        private FormatConvertedBitmap cachedImage;
        private ScrollViewer scrollOwner;
        /// <summary>
        /// Both are null until Initialize runs; the scale callback and the translation updates skip
        /// them while null.
        /// </summary>
        private ScaleTransform st;
        private TranslateTransform tt;
        /// <summary>
        /// Raised after each ContentScale change, once the scale transform, viewport size and
        /// translations are updated, so handlers see the new layout.
        /// </summary>
        public event EventHandler ContentScaleChanged;
        #region ContentScale
        /// <summary>
        /// Default 1.0. Every assignment is clamped by ContentScale_Coerce before
        /// ContentScale_PropertyChanged sees it.
        /// </summary>
        public static readonly DependencyProperty ContentScaleProperty =
            DependencyProperty.Register("ContentScale",
                                         typeof(double),
                                         typeof(MultiSizeImage),
                                         new FrameworkPropertyMetadata(1.0,
                                             new PropertyChangedCallback(
                                                 ContentScale_PropertyChanged),
                                             new CoerceValueCallback(
                                                 ContentScale_Coerce)));

        /// <summary>
        /// Clamps into [MinContentScale, MaxContentScale]; with the defaults 0.01 and 10, a request
        /// of 25 becomes 10 and 0.001 becomes 0.01.
        /// </summary>
        private static object ContentScale_Coerce(DependencyObject d,
                                                   object baseValue)
        {
            double newContentScale = (double)baseValue;
            MultiSizeImage owner = (MultiSizeImage)d;

            return Math.Min(Math.Max(newContentScale, owner.MinContentScale),
                owner.MaxContentScale);
        }

        /// <summary>
        /// Order matters: the scale transform is updated first, then the viewport size and
        /// centering, then listeners and the scroll owner are notified.
        /// </summary>
        private static void ContentScale_PropertyChanged(DependencyObject o,
                                                          DependencyPropertyChangedEventArgs e)
        {
            MultiSizeImage c = (MultiSizeImage)o;
            if (c.st != null)
            {
                c.st.ScaleX = c.ContentScale;
                c.st.ScaleY = c.ContentScale;
            }

            c.UpdateContentViewportSize();
            if (c.enableContentOffsetUpdateFromScale)
            {
                try
                {
                    c.disableContentFocusSync = true;
                    // Maps the zoom focus, measured from the viewport center, into content units;
                    // focus 480, width 640, scale 2 gives (480 - 320) / 2 = 80.
                    double contentOffsetX = (c.ViewportZoomFocusX - c.ViewportWidth / 2.0) / c.ContentScale;
                    double contentOffsetY = (c.ViewportZoomFocusY - c.ViewportHeight / 2.0) / c.ContentScale;
                }
                finally
                {
                    c.disableContentFocusSync = false;
                }
            }



            if (c.ContentScaleChanged != null)
                c.ContentScaleChanged(c, EventArgs.Empty);

            if (c.scrollOwner != null)
                c.scrollOwner.InvalidateScrollInfo();
        }

        public double ViewportZoomFocusX { get; set; }

        public double ViewportZoomFocusY { get; set; }


        #endregion

        #region ViewportWidth

        /// <summary>
        /// Reading this writes Width = 640 when Width is 0 or NaN, so a getter call can change
        /// layout. The setter assigns Width only when the value is at least MaxWidth.
        /// </summary>
        public double ViewportWidth
        {
            get
            {
                if (Width == 0 || double.IsNaN(Width))
                {
                    Width = StartingWidth;
                }

                return Width;
            }
            set
            {
                if (value >= MaxWidth)
                {
                    Width = value;
                }
            }
        }

        /// <summary>
        /// Same rules as ViewportWidth, using Height, 480 and MaxHeight.
        /// </summary>
        public double ViewportHeight
        {
            get
            {
                if (Height == 0 || double.IsNaN(Height))
                {
                    Height = StartingHeight;
                }
                return Height;
            }
            set
            {
                if (value >= MaxHeight)
                {
                    Height = value;
                }
            }
        }

        /// <summary>
        /// Lower clamp bound, default 0.01. Changing it re-clamps the current ContentScale.
        /// </summary>
        public double MinContentScale
        {
            get { return (double)GetValue(MinContentScaleProperty); }
            set { SetValue(MinContentScaleProperty, value); }
        }
        public static readonly DependencyProperty MinContentScaleProperty =
            DependencyProperty.Register("MinContentScale",
                                         typeof(double),
                                         typeof(MultiSizeImage),
                                         new FrameworkPropertyMetadata(0.01,
                                             new PropertyChangedCallback(
                                              MinOrMaxContentScale_PropertyChanged)));


        /// <summary>
        /// Upper clamp bound, default 10.
        /// </summary>
        public double MaxContentScale
        {
            get
            {
                return (double)GetValue(MaxContentScaleProperty);
            }
            set { SetValue(MaxContentScaleProperty, value); }
        }

        public static readonly DependencyProperty MaxContentScaleProperty =
            DependencyProperty.Register("MaxContentScale",
                                         typeof(double),
                                         typeof(MultiSizeImage),
                                         new FrameworkPropertyMetadata(10.0,
                                             new PropertyChangedCallback(
                                               MinOrMaxContentScale_PropertyChanged)));


        /// <summary>
        /// Reassigning ContentScale applies the new bounds at once; the set runs
        /// ContentScale_Coerce and, if the effective value changes, ContentScale_PropertyChanged.
        /// </summary>
        private static void MinOrMaxContentScale_PropertyChanged(DependencyObject o,
                                                                  DependencyPropertyChangedEventArgs e)
        {
            MultiSizeImage c = (MultiSizeImage)o;
            c.ContentScale = Math.Min(Math.Max(c.ContentScale, c.MinContentScale), c.MaxContentScale);
        }

        /// <summary>
        /// Returns ActualWidth once layout has given it a nonzero value, otherwise Width. The
        /// setter writes Width, so this shares storage with ViewportWidth.
        /// </summary>
        public double ContentViewportWidth
        {
            get
            {
                if (ActualWidth == 0 || this.ActualWidth == double.NaN)
                {
                    return Width;
                }

                return ActualWidth;

            }
            set { Width = value; }
        }

        /// <summary>
        /// Same as ContentViewportWidth, using ActualHeight and Height.
        /// </summary>
        public double ContentViewportHeight
        {
            get
            {
                if (this.ActualHeight == 0 || this.ActualHeight == double.NaN)
                {
                    return this.Height;
                }

                return ActualHeight;
            }
            set
            {
                Height = value;
            }
        }

        /// <summary>
        /// The ContentScale property reads and writes ContentScaleProperty, not this field, so
        /// assigning it runs the coerce and change callbacks.
        /// </summary>
        private double Scale = 0.5;
        public double ContentScale { get => (double)GetValue(ContentScaleProperty); set => SetValue(ContentScaleProperty, value); }

        /// <summary>
        /// Because the ContentViewport setters write Width and Height, this replaces the element
        /// size with size / ContentScale; for example, Width 640 at scale 2 becomes 320. The
        /// translations are then recomputed from the new size.
        /// </summary>
        private void UpdateContentViewportSize()
        {
            ContentViewportWidth = Width / ContentScale;
            ContentViewportHeight = Height / ContentScale;
            UpdateTranslationX();
            UpdateTranslationY();
        }

        /// <summary>
        /// Centers the 640-wide content when its scaled width is below the viewport width, and
        /// otherwise pins it to 0. At scale 0.5 with viewport 640, 320 &lt; 640, so X =
        /// (ContentViewportWidth - 640) / 2, which is 320 when ContentViewportWidth is 1280.
        /// </summary>
        private void UpdateTranslationX()
        {
            if (tt != null)
            {
                if (StartingWidth * ContentScale < ViewportWidth)
                {
                    tt.X = (ContentViewportWidth - StartingWidth) / 2;
                }
                else
                {
                    tt.X = 0;
                }
            }
        }

        /// <summary>
        /// Vertical counterpart of UpdateTranslationX, using the 480 starting height.
        /// </summary>
        private void UpdateTranslationY()
        {
            if (tt != null)
            {
                if (this.StartingHeight * ContentScale < ViewportHeight)
                {
                    tt.Y = (ContentViewportHeight - StartingHeight) / 2;
                }
                else
                {
                    tt.Y = 0;
                }
            }
        }
        #endregion

        private System.Drawing.Size viewport = new System.Drawing.Size(0, 0);

        /// <summary>
        /// Caller-supplied bitmaps keyed by the integer product of Width and Height; 1280x960 maps
        /// to 1228800. A later bitmap with the same product, such as 960x1280, replaces the earlier
        /// one.
        /// </summary>
        private Dictionary<int, BitmapSource> _alternativeSources = new Dictionary<int, BitmapSource>();
        /// <summary>
        /// Candidate frames for OnRender. They are filled from the decoder on each Source change,
        /// by CreateInitialFrame, and by UpdateAvailableBitmapFrames.
        /// </summary>
        private List<BitmapSource> _availableFrames = new List<BitmapSource>();
        public MultiSizeImage()
        {
            Initialize(this);
        }
        /// <summary>
        /// Empties only the caller-supplied map; _availableFrames is left unchanged.
        /// </summary>
        public void ClearAlternativeFrames()
        {
            _alternativeSources.Clear();
        }
        /// <summary>
        /// Stores the source under Width*Height truncated to ints, overwriting any entry with that
        /// key.
        /// </summary>
        public void AddFrameForRendering(BitmapSource source, System.Drawing.RotateFlipType rotationType)
        {
            int sourceName = (int)source.Width * (int)source.Height;
            this._alternativeSources[sourceName] = source;
        }



        /// <summary>
        /// Overrides Image.Source metadata for this type so that every Source change calls
        /// HandleSourceChanged and rebuilds _availableFrames.
        /// </summary>
        static MultiSizeImage()
        {
            SourceProperty.OverrideMetadata(typeof(MultiSizeImage), new FrameworkPropertyMetadata(new PropertyChangedCallback(HandleSourceChanged)));
        }
        private static void HandleSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var instance = (MultiSizeImage)sender;
            instance.UpdateAvailableFrames();
        }
        /// <summary>
        /// Bits per pixel, used to rank frames of equal size. For decoders whose container format
        /// equals wmpGuid, the thumbnail's format is used when a thumbnail exists.
        /// </summary>
        private int GetFramePixelDepth(BitmapFrame frame)
        {
            BitmapDecoder decoder = frame.Decoder;
            Guid wmpGuid = new Guid("{a3a860c4-338f-4c17-919a-fba4b5628f21}");
            if (decoder.CodecInfo.ContainerFormat == wmpGuid)
            {
                if (frame.Thumbnail != null)
                {
                    return frame.Thumbnail.Format.BitsPerPixel;
                }
            }
            return frame.Format.BitsPerPixel;
        }

        /// <summary>
        /// Called from OnRender when no frame matched. Returns null if Source is not a
        /// BitmapSource. Otherwise it returns the chosen bitmap and appends it to _availableFrames,
        /// so later renders can match it in the loop instead of coming back here.
        /// </summary>
        private BitmapSource UpdateAvailableBitmapFrames()
        {
            BitmapSource source = this.Source as BitmapSource;
            if (source == null)
            {
                return null;
            }
            double height = source.Height;
            double width = source.Width;
            // For any source other than 1280 wide by 960 high, it prefers the alternative with the
            // same key and then the 1280x960 one. A 640x480 source tries key 307200 first, then
            // 1228800, and keeps itself if neither is registered.
            if (height != 960 || width != 1280)
            {

                int sourceKey = (int)source.Height * (int)source.Width;  // This is to look up the full resolution version of the frame.
                if (this._alternativeSources.ContainsKey(sourceKey))
                {
                    source = this._alternativeSources[sourceKey];
                }
                else if (this._alternativeSources.ContainsKey(960 * 1280))
                {
                    source = this._alternativeSources[960 * 1280];
                }
                CachedBitmap cachedBitmap = new CachedBitmap(source, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                FormatConvertedBitmap newFormatedBitmapSource = new FormatConvertedBitmap();
                newFormatedBitmapSource.BeginInit();
                newFormatedBitmapSource.Source = cachedBitmap;
                newFormatedBitmapSource.EndInit();
                cachedImage = new FormatConvertedBitmap();
            }

            this._availableFrames.Add(source);
            return source;
        }

        /// <summary>
        /// Only a BitmapFrame source exposes a decoder, so any other source leaves the list empty.
        /// Frames are grouped by pixel count, the groups are ordered smallest first, and the frame
        /// with the highest bits per pixel is kept from each group. Frames 16x16 at 32 bpp, 16x16
        /// at 8 bpp and 32x32 at 32 bpp give [16x16 at 32, 32x32 at 32].
        /// </summary>
        private void UpdateAvailableFrames()
        {
            _availableFrames.Clear();
            var frame = this.Source as BitmapFrame;
            if (frame == null)
            {
                return;
            }
            BitmapDecoder decoder = frame.Decoder;
            if (decoder != null)
            {
                if (decoder.Frames != null)
                {
                    var availableFrames = from frame1 in decoder.Frames
                                          group frame1 by frame1.PixelHeight * frame1.PixelWidth into g
                                          orderby g.Key
                                          select new
                                          {
                                              Key = g.Key,
                                              Frames = from frame2 in g
                                                       orderby GetFramePixelDepth(frame2) descending
                                                       select frame2
                                          };

                    // Each group holds at least one frame, so First() takes its deepest one, and
                    // the list stays in ascending size order.
                    _availableFrames.AddRange(from sizeGroup in availableFrames select sizeGroup.Frames.First());
                    foreach (var frame1 in _availableFrames)
                    {
                        var form = frame1.Format.ToString();


                        if (frame1.Metadata != null)
                        {
                            var mdQ = frame1.Metadata;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks renderSource in three stages: a small-source substitution, a match in
        /// _availableFrames, and a fallback through UpdateAvailableBitmapFrames. It then draws the
        /// result.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {


            // Without a Source, Image's own rendering is used and nothing below runs.
            if (Source == null)
            {
                base.OnRender(dc);
                return;
            }
            ImageSource renderSource = Source;
            // Pixel budget taken from the render size; the frame search below stops at the first
            // match that reaches it.
            double pototentialFramePixels = this.RenderSize.Width * this.RenderSize.Height;

            if (pototentialFramePixels == double.NaN)
            {
                pototentialFramePixels = 960 * 1280;
            }

            // Before the first layout pass RenderSize is 0x0, so a 1280*960 budget is assumed.
            if (pototentialFramePixels == 0)
            {
                pototentialFramePixels = 960 * 1280;
            }

            bool hasSelectedRenderOption = false;
            bool isSmallWindow = false;
            // Applies only to sources under 424x320 in both dimensions. When both dimensions are
            // within 1 of the limit (such as 423.5x319.5), the source is kept and the later
            // fallback is skipped; otherwise the 135680-key alternative or cachedImage replaces
            // it.
            if (renderSource.Height < SmallerResolutionHeight && renderSource.Width < SmallerResolutionWidth)
            {
                if ((renderSource.Height + 1) > SmallerResolutionHeight && (renderSource.Width + 1) > SmallerResolutionWidth)
                {
                    isSmallWindow = true;
                }
                else if (this._alternativeSources.ContainsKey(SmallerResolutionHeight * SmallerResolutionWidth))
                {
                    renderSource = this._alternativeSources[SmallerResolutionHeight * SmallerResolutionWidth];
                }
                else if (cachedImage != null)
                    renderSource = cachedImage;
            }

            // A frame matches if it shares height or width with the current choice, and each match
            // becomes the reference for the next comparison. With renderSource 640x480, frames
            // 640x240 and 640x480, and a budget of 307200, the first match (153600 pixels) is kept
            // and the search goes on; the second reaches the budget and stops the loop.
            foreach (var source in _availableFrames)
            {
                if (renderSource.Height == source.Height || renderSource.Width == source.Width)
                {
                    renderSource = source;
                    hasSelectedRenderOption = true;
                    if (source.PixelWidth * source.PixelHeight >= pototentialFramePixels)
                        break;
                }
            }


            // Equivalent to "no frame matched and the near-limit small case did not apply", since
            // an empty list also leaves hasSelectedRenderOption false.
            if ((this._availableFrames.Count.Equals(0) && !isSmallWindow) || (!hasSelectedRenderOption && !isSmallWindow))
            {
                BitmapSource source = UpdateAvailableBitmapFrames();
                if (source != null)
                {
                    renderSource = source;
                }
            }

            if (renderSource is BitmapSource)
            {
                Console.WriteLine($"Rendering frame of size {renderSource.Width}x{renderSource.Height}");
                var left = this.ActualHeight;
                var right = this.ActualWidth;
            }

            // The frame is stretched to ActualWidth x ActualHeight whatever its own size is.
            dc.DrawImage(renderSource, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
            cachedImage = null;
        }
        /// <summary>
        /// Loads Blank.png from the application resources, cropped to 640x480, as a first candidate
        /// frame. It then sets the element to 640x480 and zooms to that full rectangle.
        /// </summary>
        private void CreateInitialFrame()
        {
            Uri frameSource = null;

            if (Uri.TryCreate(@"pack://application:,,,/Blank.png", UriKind.Absolute, out frameSource))
            {
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.SourceRect = new Int32Rect(0, 0, StartingWidth, StartingHeight);
                bi.UriSource = frameSource;
                bi.EndInit();
                this._availableFrames.Add(bi);
                this.Width = this.StartingWidth;
                this.Height = this.StartingHeight;
                this.MinWidth = this.StartingHeight;
                this.MinHeight = this.StartingHeight;
                // The rectangle equals the viewport, so both ratios in ZoomTo are 1 and
                // ContentScale keeps its current value, which fires no change callback.
                ZoomTo(new Int32Rect(0, 0, (int)this.Width, (int)this.Height));
            }
        }

        /// <summary>
        /// Fits contentRect into the viewport by multiplying the current scale by the smaller
        /// viewport-to-rect ratio. A 640x480 viewport and a 320x320 rect give ratios 2 and 1.5, so
        /// the scale is multiplied by 1.5. Zero viewport sizes are first replaced with 640/480, and
        /// an empty rect returns early, which avoids dividing by zero.
        /// </summary>
        public void ZoomTo(Int32Rect contentRect)
        {
            if (this.ContentViewportHeight == 0)
                ContentViewportHeight = this.StartingHeight;
            if (this.ContentViewportWidth == 0)
                ContentViewportWidth = this.StartingWidth;
            if (contentRect.Width == 0 || contentRect.Height == 0)
                return;
            double scale1 = (double)ContentViewportWidth / (double)contentRect.Width;
            double scale2 = (double)ContentViewportHeight / (double)contentRect.Height;
            double newContentScale = ContentScale * Math.Min(scale1, scale2);
            // Width / 2 is integer division, so X 0 with Width 5 gives a focus of 2.
            ZoomPointToViewportCenter(newContentScale, new Point(contentRect.X + contentRect.Width / 2,
                contentRect.Y + contentRect.Height / 2));
        }
        /// <summary>
        /// Assigning ContentScale runs ContentScale_PropertyChanged, which updates the scale
        /// transform, the viewport size and the centering.
        /// </summary>
        private void ZoomPointToViewportCenter(double newContentScale, Point contentZoomFocus)
        {
            // Clamped here as well as in the coerce callback.
            newContentScale = Math.Min(
                Math.Max(newContentScale, MinContentScale),
                MaxContentScale);
            ContentScale = newContentScale;
            double offsetX = contentZoomFocus.X - ContentViewportWidth / 2;
            double offsetY = contentZoomFocus.Y - ContentViewportHeight / 2;
        }
        /// <summary>
        /// Requires RenderTransform to be a TransformGroup holding a TranslateTransform, as
        /// Initialize builds it; otherwise the cast throws InvalidCastException, or First throws
        /// InvalidOperationException.
        /// </summary>
        private TranslateTransform GetTranslateTransform(UIElement element)
        {
            return (TranslateTransform)((TransformGroup)element.RenderTransform)
              .Children.First(tr => tr is TranslateTransform);
        }

        /// <summary>
        /// Same requirement as GetTranslateTransform, for the ScaleTransform child.
        /// </summary>
        private ScaleTransform GetScaleTransform(UIElement element)
        {
            return (ScaleTransform)((TransformGroup)element.RenderTransform)
              .Children.First(tr => tr is ScaleTransform);
        }
        /// <summary>
        /// Run from the constructor with this element. It fills 0 or NaN viewport sizes with
        /// 640x480, which writes Width and Height. It then builds a scale from the
        /// viewport-to-640x480 ratio (1,1 by default) plus an empty translation, installs both with
        /// a top-left origin, and adds the blank frame. A second call replaces the transforms and
        /// appends another blank frame.
        /// </summary>
        public void Initialize(UIElement element)
        {
            double scaleX1;
            double scaleY1;

            if (element != null)
            {
                group = new TransformGroup();

                if (ContentViewportHeight == 0 || double.IsNaN(ContentViewportHeight))
                {
                    ContentViewportHeight = StartingHeight;
                }

                if (ContentViewportWidth == 0 || double.IsNaN(ContentViewportWidth))
                {
                    ContentViewportWidth = StartingWidth;
                }

                scaleX1 = ContentViewportWidth / StartingWidth;
                scaleY1 = ContentViewportHeight / StartingHeight;

                double min = Math.Min(scaleX1, scaleY1);
                st = new ScaleTransform(scaleX1, scaleY1);
                group.Children.Add(st);

                tt = new TranslateTransform();
                group.Children.Add(tt);
                element.RenderTransform = group;
                element.RenderTransformOrigin = new System.Windows.Point(0.0, 0.0);
                CreateInitialFrame();
            }

        }

        /// <summary>
        /// Reads the transforms back from RenderTransform, so Initialize must have run. It writes
        /// scale 1 and offset 0 directly without touching ContentScale, so afterwards the property
        /// and the transform can disagree.
        /// </summary>
        public void Reset()
        {
            // reset zoom
            st = GetScaleTransform(this);
            st.ScaleX = 1.0;
            st.ScaleY = 1.0;

            // reset pan
            var tt = GetTranslateTransform(this);
            tt.X = 0.0;
            tt.Y = 0.0;
        }


    }
}
