/*
 * Marker attribute for properties only; it carries no data or logic.
 */
using Newtonsoft.Json;
using System;

namespace Jalmetec.Contracts
{
    [AttributeUsage(AttributeTargets.Property)]
    public class EncryptedAttribute : Attribute
    {   
    }
}
