/*
 * Copies an object by a JSON round trip, so only serialized members carry over.
 */
namespace AlteRix
{
    public static class ExtensionMethods
    {
        public static T DeepCopy<T>(this T self)
        {
            var serialized = Newtonsoft.Json.JsonConvert.SerializeObject(self);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(serialized);
        }
    }
}
