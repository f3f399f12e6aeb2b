// Stand-in for the AnyThink ads SDK: its bundled JSON writer.
using Newtonsoft.Json;

namespace AnyThinkAds.ThirdParty.LitJson
{
    public static class JsonMapper
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
    }
}
