/*
 * Holds a multi-pack reply: header fields kept as strings, plus Pasks, a dictionary with one key
 * per pack, such as pack(1), and values of any type.
 */
using System.Collections.Generic;

namespace BmsApplication.Model
{
    public class MutiPackCommonModel
    {
        public bool Result { get; set; }

        public string Version { get; set; }
        public string Address { get; set; }
        public string CID1 { get; set; }
        public string CID2 { get; set; }
        public string Length { get; set; }
        public string NumOfPacks { get; set; }

        /// <summary>
        /// 动态key的组合数据集
        /// key命名成pack(1)
        /// </summary>
        public Dictionary<string, object> Pasks;

        public MutiPackCommonModel()
        {
            // Created empty so callers can add entries without a null check.
            Pasks = new Dictionary<string, object>();
        }
    }
}
