using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;

namespace BRIVOVEX.Core.Viewer
{
    public class WatermarkAdorner:Adorner
    {
        double _maxWidth = 0;
        double _maxHeight = 0;
        string _watermarkText = "";
        WatermarkFormatting _watermarkFormatting = new WatermarkFormatting();

        public WatermarkAdorner(UIElement adornerElement, double width,double height, string watermarkText, WatermarkFormatting watermarkFormatting = null)
            : base(adornerElement)
        {
            _maxWidth = width;
            _maxHeight = height;
            _watermarkText = watermarkText;
            
            if(watermarkFormatting != null)
                _watermarkFormatting = watermarkFormatting ;

            //center
            Rect r = new Rect(this.AdornedElement.RenderSize);
            Point rCenter = new Point(r.TopRight.X/2, r.BottomLeft.Y/2);

            // The rotation is set on the whole adorner layer, not on this adorner, so every
            // adorner in that layer turns with it about the layer's centre. The element must
            // already have an adorner layer, or this line throws.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(AdornedElement);
            layer.RenderTransform = new RotateTransform(_watermarkFormatting.RotationAngle);
            layer.RenderTransformOrigin = new Point(0.5, 0.5);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The culture is fixed to en-US whatever the user's culture is.
            FormattedText formattedText = new FormattedText(_watermarkText, System.Globalization.CultureInfo.GetCultureInfo("en-us"), _watermarkFormatting.Flow, _watermarkFormatting.Typeface, _watermarkFormatting.FontSize, _watermarkFormatting.Brush);

            formattedText.SetForegroundBrush(_watermarkFormatting.Brush);
            // The text wraps and trims inside this box. Centring then uses the measured size: an
            // 800x600 element with text 400x150 gives the origin (200, 225).
            formattedText.MaxTextWidth = _maxWidth;
            formattedText.MaxTextHeight = _maxHeight;

            Rect r = new Rect(this.AdornedElement.RenderSize);

            //center text
            Point origin = new Point(r.TopRight.X/2 - formattedText.Width/2, r.BottomLeft.Y/2 - formattedText.Height/2);

            drawingContext.DrawText(formattedText, origin);

            base.OnRender(drawingContext);
        }
    }
}
