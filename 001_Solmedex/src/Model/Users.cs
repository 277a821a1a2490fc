namespace Solmedex.Model
{
    /// <summary>
    /// Has no members, so an instance carries no data.
    /// </summary>
    public class Users
    {
    }
}
