/*
 * Empty class with no fields, properties or methods declared here.
 */
namespace Solmedex.Model.Views
{
    public class CustomerDiscount
    {
    }
}
