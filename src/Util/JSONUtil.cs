/*
 * Wraps Newtonsoft.Json to parse and print models and to read and write JSON text files.
 * FromInfoObj parses in two passes. It parses the outer model first, then turns each entry of its
 * Pasks dictionary back into text and parses it again into the protocol model that CID2 selects.
 * Convert2Json serializes and then re-indents the text through JsonIndentation.
 */
using log4net;
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using BmsApplication.Model;
using System.Collections.Generic;

namespace BmsApplication.Util
{
    /**
     * Json帮助类 Convert object to json string <br>
     * 约定方法名形式 fromXXX将XXX Json字符串解析为object，toXXX是将object转成Json字符串，如果本方法返回值与域无关，则为静态方法。
     */

    public class JSONUtil
    {
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(JSONUtil));

#pragma warning disable CS1591
        public static T FromJSON<T>(String input)
#pragma warning restore CS1591
        {
            try
            {
                // Any parse failure is logged and yields default(T), which is null for reference
                // types, so callers cannot tell a failed parse from JSON null.
                return JsonConvert.DeserializeObject<T>(input);
            }
            catch (Exception e)
            {
                logger.Error(e.Message); return default(T);
            }
        }

        public static MutiPackCommonModel FromInfoObj(String jsonStr)
        {
            MutiPackCommonModel obj = FromJSON<MutiPackCommonModel>(jsonStr);
            if (obj == null)
            {
                return null;
            }
            Dictionary<String, Object> tempDic = new Dictionary<string, object>();
            // Results go into a new dictionary that replaces Pasks after the loop, so Pasks is
            // never changed while its keys are being enumerated.
            foreach (String key in obj.Pasks.Keys)
            {
                String value = obj.Pasks[key].ToString();
                // CID2 is the same for every entry. For a value other than "42" or "80" no entry
                // is added and Pasks ends up empty. A failed inner parse stores null under its
                // key.
                switch (obj.CID2)
                {
                    case "42":
                        Protocol42Model par42 = FromJSON<Protocol42Model>(value);
                        tempDic.Add(key, par42);
                        break;
                    case "80":
                        Protocol80Model par80 = FromJSON<Protocol80Model>(value);
                        tempDic.Add(key, par80);
                        break;
                }
            }
            obj.Pasks = tempDic;
            return obj;
        }

        public static String JsonIndentation(String str)
        {
            var jsonSerializer = new JsonSerializer();
            var jsonTextReader = new JsonTextReader(new StringReader(str));
            // The text is read without a target type and the parsed value is written back with
            // four-space indentation. Text that parses to null is returned unchanged. Invalid JSON
            // throws here, and Convert2Json catches it.
            object obj = jsonSerializer.Deserialize(jsonTextReader);
            if (obj != null)
            {
                StringWriter stringWriter = new StringWriter();
                var jsonTextWriter = new JsonTextWriter(stringWriter)
                {
                    Formatting = Formatting.Indented,
                    Indentation = 4,
                    IndentChar = ' '
                };
                jsonSerializer.Serialize(jsonTextWriter, obj);
                return stringWriter.ToString();
            }
            else { return str; }
        }
        public static String Convert2Json(Object input)
        {
            try
            {
                return JsonIndentation(JsonConvert.SerializeObject(input));
            }
            catch (Exception e)
            {
                logger.Error(e);
                // Failures return the fixed text "Convert2Json_fail" instead of throwing, so
                // callers must check for it.
                return "Convert2Json_fail";
            }
        }

        /// <summary>
        /// 将内容写入到Json文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="jsonContents"></param>
        public static void WriteJsonFile(string path, string jsonContents)
        {
            // FileMode.Create truncates an existing file. The text is written as UTF-8 with a byte
            // order mark and a trailing newline.
            using (FileStream FS = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                using (StreamWriter SteamWriter = new StreamWriter(FS, Encoding.UTF8))
                {
                    SteamWriter.WriteLine(jsonContents);
                }
            }
        }
        /// <summary>
        /// 获取json文件的内容
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static string GetJsonFile(string filepath)
        {
            //读取文件的方式
            string s = "";
            // OpenOrCreate creates an empty file when the path is missing, so this returns ""
            // rather than throwing.
            using (FileStream fs = new FileStream(filepath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fs, Encoding.UTF8))
                {
                    s = sr.ReadToEnd();
                }
            }
            return s;
        }
    }
}
