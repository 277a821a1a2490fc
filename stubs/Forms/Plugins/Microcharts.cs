// Stand-in for Microcharts (and Microcharts.Forms' ChartView): a chart and the view that draws it.
namespace Microcharts
{
    public abstract class Chart
    {
    }
}

namespace Microcharts.Forms
{
    public class ChartView : Xamarin.Forms.View, Xamarin.Forms.Internals.IScreenText
    {
        public static readonly Xamarin.Forms.BindableProperty ChartProperty =
            Xamarin.Forms.BindableProperty.Create(nameof(Chart), typeof(Chart), typeof(ChartView));

        public Chart Chart
        {
            get => (Chart)GetValue(ChartProperty);
            set => SetValue(ChartProperty, value);
        }

        public string ScreenText => Chart == null ? "chart (empty)" : "chart " + Chart.GetType().Name;
    }
}
