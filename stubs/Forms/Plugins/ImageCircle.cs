// Stand-in for ImageCircle.Forms.Plugin: an image drawn in a circle.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    /// <summary>
    /// Draws no circle here, unlike ImageCircle, which clips to one.
    /// </summary>
    public class CircleImage : Image
    {
    }
}
