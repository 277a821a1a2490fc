// Stand-in for OxyPlot.Xamarin.Forms: the PlotView showing an OxyPlot.Core model.
using System.Globalization;
using System.Linq;
using OxyPlot.Axes;
using OxyPlot.Series;
using Xamarin.Forms.Internals;

namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : global::Xamarin.Forms.View, IScreenText
    {
        public static readonly global::Xamarin.Forms.BindableProperty ModelProperty =
            global::Xamarin.Forms.BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView));

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        // The title, then each series' values, each with its category label.
        public string ScreenText
        {
            get
            {
                if (Model == null)
                    return "plot";
                var labels = Model.Axes.OfType<CategoryAxis>().FirstOrDefault()?.Labels;
                var text = "plot " + Model.Title;
                var number = 0;
                foreach (var series in Model.Series)
                {
                    number++;
                    text += "; " + (string.IsNullOrEmpty(series.Title) ? "series " + number : series.Title) + ":";
                    // Only column series list their values, and any other series shows just its
                    // title, whereas the library's PlotView draws every series.
                    if (series is ColumnSeries bars)
                        text += string.Concat(bars.Items.Select((item, i) =>
                        {
                            var category = item.CategoryIndex >= 0 ? item.CategoryIndex : i;
                            var label = labels != null && category < labels.Count ? labels[category] : (category + 1).ToString();
                            return " " + label + "=" + item.Value.ToString(CultureInfo.InvariantCulture);
                        }));
                }
                return text;
            }
        }
    }
}
