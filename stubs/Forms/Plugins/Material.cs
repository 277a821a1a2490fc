// Stand-in for XF.Material: its start-up call and the card the lists use (a frame with a shadow).
using Xamarin.Forms;

namespace XF.Material.Forms
{
    public static class Material
    {
        public static void Init(Application app)
        {
        }
    }
}

namespace XF.Material.Forms.UI
{
    public class MaterialCard : Frame
    {
    }
}
