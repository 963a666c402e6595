namespace LanlaLia
{
    /// <summary>
    /// A customer of the shop, as the customer list of the server gives it.
    /// </summary>
    public class Customer
    {
        public int id { get; set; }

        public string name { get; set; }
    }
}
