namespace Solmedex
{
    /// <summary>
    /// Looked up through DependencyService when the user confirms leaving from the side menu.
    /// </summary>
    public interface ICloseApplication
    {
        void CloseApplication();
    }
}
