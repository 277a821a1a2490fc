/*
 * Declares an empty Frame subclass, a distinct type with no members of its own.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Solmedex {
    public class FrameWithShadow:Xamarin.Forms.Frame {
    }
}
