/*
 * Extension methods wrapping Newtonsoft.Json. Failures are written to the console and returned as
 * null instead of being thrown.
 */
using Newtonsoft.Json;
using System;

/// <summary>
/// 扩展方法类
/// </summary>
public static class JsonExtensions
{

    /// <summary>
    /// 将对象序列化为格式化的JSON字符串
    /// </summary>
    /// <param name="TargetObject"></param>
    /// <param name="IgnoreNullValue">值为空是否忽略</param>
    /// <param name="DateFormatString">时间格式字段</param>
    /// <param name="IsIndented">在序列化时使用格式化的JSON</param>
    /// <returns>格式化得JSON字符串</returns>
    public static string SerializeToJson(this object TargetObject, bool IgnoreNullValue, string DateFormatString, bool IsIndented)
    {
        string resdata = null;
        if (TargetObject != null)
        {
            try
            {
                // Reference loops are skipped rather than raising an exception, so cyclic object
                // graphs still serialize.
                JsonSerializerSettings jsonSerializer = new JsonSerializerSettings
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    DateFormatString = DateFormatString,
                };
                if (IgnoreNullValue)
                {
                    jsonSerializer.NullValueHandling = NullValueHandling.Ignore;
                }
                //IsIndented 美化格式方法
                if (IsIndented) jsonSerializer.Formatting = Formatting.Indented;
                resdata = JsonConvert.SerializeObject(TargetObject, jsonSerializer);
            }
            catch (Exception ex)
            {
                Console.WriteLine(TargetObject?.GetType().Name + "序列化出错" + ex.Message);
            }
        }

        // Null is returned both for a null input and for a serialization error.
        return resdata;
    }

    /// <summary>
    /// 反序列化 指定类型的对象
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="targetJson">JSON字符串</param>
    /// <returns></returns>
    public static T DeserializeFromJson<T>(this string targetJson) where T : class, new()
    {
        T reObjectBean = null;
        // Blank input returns null without calling the parser.
        if (!string.IsNullOrWhiteSpace(targetJson))
        {
            try
            {
                reObjectBean = JsonConvert.DeserializeObject<T>(targetJson);
            }
            catch (Exception ex)
            {
                // The logged message includes the whole input JSON.
                Console.WriteLine("反序列化" + typeof(T).Name + "出错" + targetJson + "," + ex.Message);
            }
        }
        return reObjectBean;
    }
}
