/*
 * Declares CustomerGrade with an empty body, so it carries no data.
 */
namespace Solmedex.Model.Views
{
    public class CustomerGrade
    {
    }
}
