/*
 * Draws watermark text over an adorned element. The text is laid out with the WatermarkFormatting
 * styling, wrapped inside the given width and height, centred on the element and rotated about its
 * centre. Without a formatting object, the defaults from WatermarkFormatting's constructor apply.
 */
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

            // The rotation is applied to this adorner's own drawing in OnRender, about the
            // centre of the adorned element, so other adorners in the layer are not turned.
        }

        /// <summary>
        /// Recomputed on every render, so a resized element keeps the text centred. For an 800 by
        /// 600 element and text measuring 300 by 100, the origin is (250, 250) and the rotation
        /// pivots on (400, 300). Text wider than the max width wraps, and text taller than the max
        /// height is cut off.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            FormattedText formattedText = new FormattedText(_watermarkText, System.Globalization.CultureInfo.GetCultureInfo("en-us"), _watermarkFormatting.Flow, _watermarkFormatting.Typeface, _watermarkFormatting.FontSize, _watermarkFormatting.Brush);

            formattedText.SetForegroundBrush(_watermarkFormatting.Brush);
            formattedText.MaxTextWidth = _maxWidth;
            formattedText.MaxTextHeight = _maxHeight;

            Rect r = new Rect(this.AdornedElement.RenderSize);

            //center text
            Point origin = new Point(r.TopRight.X/2 - formattedText.Width/2, r.BottomLeft.Y/2 - formattedText.Height/2);

            drawingContext.PushTransform(new RotateTransform(_watermarkFormatting.RotationAngle, r.TopRight.X/2, r.BottomLeft.Y/2));
            drawingContext.DrawText(formattedText, origin);
            drawingContext.Pop();

            base.OnRender(drawingContext);
        }
    }
}
