/*
 * Compares two objects by serializing both with Newtonsoft defaults and comparing the JSON text,
 * so only serialized members and their order count.
 */
using Newtonsoft.Json;
using System;

namespace Jalmetec.Tools.ExtensionMethods
{
    public static class ObjectExtensions
    {
        public static bool ArePropertiesEqual(this Object object1, Object object2)
        {
            string serializedSettings1 = JsonConvert.SerializeObject(object1);
            string serializedSettings2 = JsonConvert.SerializeObject(object2);

            return serializedSettings1 == serializedSettings2;
        }
    }
}
