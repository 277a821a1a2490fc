namespace Solmedex.Model.Views
{
    /// <summary>
    /// Holds only a customer's ID and first and last name.
    /// </summary>
    public class BranchCustomer
    {
        public long Customer_ID { get; set; }
        public string Customer_FName { get; set; }
        public string Customer_LName { get; set; }
    }
}
