namespace Solmedex.Model.Tables
{
    /// <summary>
    /// Has no members, so an instance carries no data.
    /// </summary>
    public class Edu_Certificate
    {
    }
}
