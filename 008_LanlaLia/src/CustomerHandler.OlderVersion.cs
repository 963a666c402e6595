using System;
using System.Collections.Generic;
using LanlaLia.Utils;
using Jalmetec.Tools;
using PeltaVio;

namespace LanlaLia
{
    public static class CustomerHandler
    {
        /// <summary>
        /// Returns null instead of throwing if the list or an item is null.
        /// </summary>
        public static List<string> get_customer_names(List<Customer> list)
        {
            try
            {
                var list2 = new List<string>();
                foreach (var item in list)
                {
                    list2.Add(item.name);
                }
                return list2;
            }
            catch (Exception ex)
            {
                DebugHandler.Write("Getting customer nanmes: " + ex.Message, DebugType.ERROR);
                return null!;
            }
        }

        public static int get_id_from_name(List<Customer> list, string name)
        {
            try
            {
                var result = -1;
                // First match wins when names differ only by case; a null name in the list throws
                // and gives -1.
                var customer = list.Find(x => x.name.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (customer != null)
                    result = customer.id;

                return result;
            }
            catch (Exception ex)
            {
                DebugHandler.Write("Getting customer nanmes: " + ex.Message, DebugType.ERROR);
                return -1;
            }
        }

        /// <summary>
        /// Returns the customers gathered over all pages, or null on any failure.
        /// </summary>
        public static List<Customer> get_customers(InstallationConfig installationConfig)
        {
            try
            {
                var list = new List<Customer>();
                var finished = false;
                var offset = 0;

                var call = $"{installationConfig.Url}/device_api/customers_for_creation?shop_api_key={installationConfig.ApiKey}";

                while (!finished)
                {
                    // Each pass asks for its own page: the offset goes on a fresh copy of the query.
                    WebSync.http_get($"{call}&offset={offset}");
                    var customers = WebSync.readToken("customers");
                    // A missing "finished" token is read as "true", which stops the loop after
                    // that page.
                    finished = Convert.ToBoolean(WebSync.readToken("finished", "true"));
                    var temp = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Customer>>(customers);
                    list.AddRange(temp);
                    // The offset advances by a fixed 100 per page.
                    offset = offset + 100;
                }
                return list;
            }
            catch (Exception ex)
            {
                DebugHandler.Write("Getting customer list: " + ex.Message, DebugType.ERROR);
                return null!;
            }
        }
    }
}
