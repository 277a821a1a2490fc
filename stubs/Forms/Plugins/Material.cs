// Stand-in for XF.Material: its start-up call and the card the lists use (a frame with a shadow).
using System;
using Xamarin.Forms;

namespace XF.Material.Forms
{
    public static class Material
    {
        public static Xamarin.Forms.Application Application { get; private set; }

        public static void Init(Xamarin.Forms.Application app)
        {
            Application = app ?? throw new ArgumentNullException(nameof(app));
        }
    }
}

namespace XF.Material.Forms.UI
{
    public class MaterialCard : Frame
    {
    }
}
