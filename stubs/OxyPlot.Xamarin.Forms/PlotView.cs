// Stand-in for OxyPlot.Xamarin.Forms (not served by any registry here): a view that holds the plot
// model. Drawing it is the platform renderer's work, which does not exist here; the view only runs
// OxyPlot's layout pass at its requested size, so the model's plot area and axes get their screen
// extents as they would after a render.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using OxyPlot;
using Xamarin.Forms;

namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : View
    {
        public static readonly BindableProperty ModelProperty =
            BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView));

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (Model is IPlotModel model && WidthRequest > 0 && HeightRequest > 0
                && (propertyName == nameof(Model) || propertyName == nameof(WidthRequest) || propertyName == nameof(HeightRequest)))
            {
                model.Update(true);
                model.Render(new LayoutOnlyRenderContext(), new OxyRect(0, 0, WidthRequest, HeightRequest));
            }
        }

        /// <summary>Measures text (about half the font size per character) and draws nothing.</summary>
        private class LayoutOnlyRenderContext : RenderContextBase
        {
            public override int ClipCount => 0;

            public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
                => new OxySize((text ?? "").Length * fontSize * 0.5, fontSize * 1.2);

            public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin) { }
            public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin) { }
            public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotation, HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize) { }
            public override void PushClip(OxyRect clippingRectangle) { }
            public override void PopClip() { }
        }
    }
}
