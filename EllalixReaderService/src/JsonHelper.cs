using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace Ellalix.ReaderService
{
    /// <summary>
    /// Extension helpers over Newtonsoft.Json.
    /// </summary>
    public static class JsonHelper
    {
        #region JSON转换
        /// <summary>
        /// 解析JSON字符串生成对象实体
        /// </summary>
        /// <param name="Json">json字符串(eg:{"ID":"112"})</param>
        /// <returns>对象实体</returns>
        public static object ToJson(this string Json)
        {
            // Without a target type, Json.NET returns a JObject, a JArray or a primitive value.
            // Null input returns null instead of throwing.
            return Json == null ? null : JsonConvert.DeserializeObject(Json);
        }

        /// <summary>
        /// 将对象序列化为JSON格式
        /// </summary>
        /// <param name="obj">对象实体</param>
        /// <returns>json字符串</returns>
        public static string ToJson(this object obj)
        {
            // Dates are written as yyyy-MM-dd HH:mm:ss with no offset, so the DateTime Kind and
            // time zone are lost on a round trip.
            Newtonsoft.Json.Converters.IsoDateTimeConverter timeConverter = new Newtonsoft.Json.Converters.IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-dd HH:mm:ss" };
            return JsonConvert.SerializeObject(obj, timeConverter);
        }

        /// <summary>
        /// 将对象序列化为JSON格式
        /// </summary>
        /// <param name="obj">对象实体</param>
        /// <returns>json字符串</returns>
        public static string ToJson(this object obj, string datetimeformats)
        {
            // datetimeformats is a .NET custom DateTime format string. Null leaves the converter
            // on its default ISO 8601 format.
            Newtonsoft.Json.Converters.IsoDateTimeConverter timeConverter = new Newtonsoft.Json.Converters.IsoDateTimeConverter { DateTimeFormat = datetimeformats };
            return JsonConvert.SerializeObject(obj, timeConverter);
        }

        /// <summary>
        /// 解析JSON字符串生成对象实体
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="Json">json字符串(eg:{"ID":"112"})</param>
        /// <returns>对象实体</returns>
        public static T ToObject<T>(this string Json)
        {
            // Null gives default(T), but malformed JSON still throws JsonReaderException.
            return Json == null ? default(T) : JsonConvert.DeserializeObject<T>(Json);
        }

        /// <summary>
        ///  解析JSON字符串生成对象实体
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="Json">json字符串</param>
        /// <returns>对象实体</returns>
        public static List<T> ToList<T>(this string Json)
        {
            return Json == null ? null : JsonConvert.DeserializeObject<List<T>>(Json);
        }

        /// <summary>
        /// 解析JSON字符串生成JObject
        /// </summary>
        /// <param name="Json"></param>
        /// <returns></returns>
        public static JObject ToJObject(this string Json)
        {
            // Null gives an empty JObject. The literal "&nbsp;" text is stripped before parsing,
            // and input that is not a JSON object throws.
            return Json == null ? JObject.Parse("{}") : JObject.Parse(Json.Replace("&nbsp;", ""));
        }
        #endregion

        /// <summary>
        /// 判断对象是否为空
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsEmpty(this object value)
        {
            // This is also true for any object whose ToString returns an empty string.
            // Whitespace-only text counts as not empty.
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return true;
            }
            return false;
        }
    }
}
