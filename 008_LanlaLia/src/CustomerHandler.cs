/*
 * Turns customer lists into names or ids, and fetches the full customer list from the
 * installation's server page by page. Every method catches its own exceptions, logs them as errors
 * and returns null or -1 instead of throwing. Callers therefore see failure only through those
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PeltaVio;

namespace LanlaLia
{
    public static class CustomerHandler
    {
        /// <summary>
        /// Returns all customer names from input list
        /// </summary>
        public static List<string> get_customer_names(List<Customer> list)
        {
            try
            {
                List<string> customer_list = new List<string>();

                // A null list or a null entry throws here, and the caller gets null rather than a
                // partial list.
                foreach (Customer customer in list)
                {
                    customer_list.Add(customer.name);
                }

                return customer_list;
            }
            catch (Exception e)
            {
                DebugHandler.write_debug(
                    "Getting customer nanmes: " + e.Message, DebugType.ERROR
                    );
                return null;
            }
                      
        }

        /// <summary>
        /// Returns customer id from input list based on name parameter.
        /// If customer not found returns -1;
        /// </summary>
        public static int get_id_from_name(List<Customer> list, string name)
        {
            try
            {
                int id = -1;
                // Find returns the first customer whose name matches the argument, ignoring case;
                // a customer with a null name makes Equals throw, and that also yields -1.
                Customer customer = list.Find(x => x.name.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (customer != null)
                {
                    id = customer.id;
                }
                return id;
            }
            catch (Exception e)            
            {
                DebugHandler.write_debug(
                   "Getting customer nanmes: " + e.Message, DebugType.ERROR
                   );
                // Not found and failure both give -1, so callers cannot tell them apart.
                return -1;
            }
        }

        public static List<Customer> get_customers(LanlaLia.Utils.InstallationConfig installationConfig)
        {
            try
            {
                List<Customer> customer_list = new List<Customer>();
                bool finished = false;
                int offset = 0;

                // The API key goes in the query string, and each page adds an offset, for example
                // 0, 100 and 200 for three pages.
                string url = installationConfig.Url + "/device_api/customers_for_creation?shop_api_key=" + installationConfig.ApiKey;
                while (!finished)
                {
                    string page_url = url + "&offset=" + offset;
                    // The readToken calls below take no response argument and come right after
                    // http_get, reading tokens for the page just requested.
                    WebSync.http_get(page_url, "");
                    string customer_data = WebSync.readToken("customers");
                    //check finished status. finished defaults to true on parse fail
                    finished = Convert.ToBoolean(
                        WebSync.readToken("finished", "true"));

                    List<Customer> temp_customers = JsonConvert.DeserializeObject<List<Customer>>(customer_data);
                    customer_list.AddRange(temp_customers);

                    // The offset grows by 100 whatever the page held, and the loop ends after the
                    // page whose finished token is true.
                    offset += 100;
                }

                return customer_list; 
            }
            catch (Exception e)
            {
                DebugHandler.write_debug(
                "Getting customer list: " + e.Message, DebugType.ERROR
                );
                // A failure on any page discards the pages already collected, including a finished
                // value that Convert.ToBoolean cannot parse.
                return null;
            }
        }
    }
}
