using LitJson;

namespace com.norriria.gameworks
{
    public static class FrameworkUtils
    {
        /// <summary>
        /// Reads JSON into T (public fields and properties by name); throws on malformed JSON.
        /// </summary>
        public static T JsonDeserialize<T>(string json)
        {
            return JsonMapper.ToObject<T>(json);
        }
    }
}
