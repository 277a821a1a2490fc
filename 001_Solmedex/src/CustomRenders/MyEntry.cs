/*
 * Subclasses Entry without adding behaviour, giving it a type of its own.
 */
using Xamarin.Forms;

namespace Solmedex.CustomRenders
{
    public class MyEntry:Entry
    {
        public MyEntry()
        {

        }
    }
}
