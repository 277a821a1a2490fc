// Stand-in for Microcharts: a chart.
namespace Microcharts
{
    /// <summary>
    /// Empty here; the Microcharts Chart holds entries and draws them.
    /// </summary>
    public abstract class Chart
    {
    }
}
