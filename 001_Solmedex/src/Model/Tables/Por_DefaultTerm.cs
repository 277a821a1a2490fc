/*
 * Joins a branch reference to a term reference and also holds the term's Term_Name and Term_LName
 * strings.
 */
namespace Solmedex.Model.Tables
{
    public class Por_DefaultTerm
    {
        public long DefaultTerm_ID { get; set; }
        public long DefaultTerm_Branch_Ref { get; set; }
        public long DefaultTerm_Term_Ref { get; set; }
        public string Term_Name { get; set; }
        public string Term_LName { get; set; }
    }
}
