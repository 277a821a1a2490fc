/*
 * Declares an empty class; it has no members of its own.
 */
namespace Solmedex.Model.Views
{
    public class CourseStudent
    {
    }
}
