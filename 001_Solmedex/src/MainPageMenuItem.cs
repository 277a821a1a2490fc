using System;

namespace Solmedex
{
    /// <summary>
    /// One side-menu row. MainPage acts on CommandName when it matches a known command, otherwise
    /// it creates TargetType.
    /// </summary>
    public class MainPageMenuItem
    {
        public string Title { get; set; }
        public Type TargetType { get; set; }
        public string CommandName { get; set; }
    }
}
