/*
 * Deserializes JSON text into an object of a type chosen at run time, using Newtonsoft.Json's
 * default settings.
 */
using System;
using Newtonsoft.Json;

namespace Core
{
    public static class JsonHelper
    {
        public static object FromJson(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type);
        }
    }
}
