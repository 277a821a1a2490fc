namespace Solmedex.Model
{
    /// <summary>
    /// Holds one string per role. Nothing here reads or checks the values.
    /// </summary>
    public class AppModules
    {
        public string Admin { get; set; }
        public string Teacher { get; set; }
        public string Personel { get; set; }
        public string Student { get; set; }
    }
}
