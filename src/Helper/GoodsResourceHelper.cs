/*
 * Reads JSON goods configurations embedded as manifest resources and deserializes them with
 * Newtonsoft.Json. Names use a prefix made from the entry assembly's name plus
 * ".Resources.Goods.". GetAllGoodsConfigItems loads every resource whose name begins with that
 * prefix and skips any that deserialize to null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PDFConverter.Helper
{
    public static class GoodsResourceHelper
    {
        /// <summary>
        /// 资源前缀名称
        /// </summary>
        public static string PrefixResourcePrefixName { get; set; } = Assembly.GetEntryAssembly().GetName().Name + ".Resources.Goods.";

        /// <summary>
        /// 获取文本文档
        /// </summary>
        /// <param name="name"></param>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static string GetTxtFile(string name,Assembly assembly)
        {
            // 补全后缀
            if (!name.EndsWith(".json",StringComparison.OrdinalIgnoreCase))
            {
                // Names are completed in both directions, so "Basic", "Basic.json" and the fully
                // prefixed name all lead to the same resource.
                name += ".json";
            }
            //补全前缀
            if (!name.StartsWith(PrefixResourcePrefixName, StringComparison.OrdinalIgnoreCase))
            {
                name = PrefixResourcePrefixName + name;
            }

            using (Stream resStream = assembly.GetManifestResourceStream(name))
            {
                if ((object)resStream == null)
                {
                    // A missing resource returns null rather than throwing.
                    return null;
                }
                else
                {
                    using (StreamReader resStreamReader = new StreamReader(resStream))
                    {
                        return resStreamReader.ReadToEnd();
                    }
                }
            }
        }


        public static Torlavex.AppBase.GoodsConfigItem GetGoodsConfigItem(string name ,Assembly assembly)
        {
            Torlavex.AppBase.GoodsConfigItem item = JsonConvert.DeserializeObject<Torlavex.AppBase.GoodsConfigItem>(GetTxtFile(name,assembly));
           
            return item;
        }

        public static Torlavex.AppBase.GoodsConfigItem[] GetAllGoodsConfigItems(Assembly assembly)
        {
            var items = new List<Torlavex.AppBase.GoodsConfigItem>();
            var names = assembly.GetManifestResourceNames();
            foreach (var name in names)
            {
                // Manifest names come back fully qualified, so they already carry the prefix, and
                // GetTxtFile only adds ".json" when it is absent.
                if (name.StartsWith(PrefixResourcePrefixName, StringComparison.OrdinalIgnoreCase))
                {
                    var item = GetGoodsConfigItem(name,assembly);
                    if (item != null)
                    {
                        items.Add(item);
                    }
                }
            }
            return items.ToArray();
        }

        public static Torlavex.AppBase.GoodsConfigItem[] GetAllGoodsConfigItems()
        {
            // Uses the entry assembly, the same one the default prefix is built from.
            return GetAllGoodsConfigItems(Assembly.GetEntryAssembly());
        }
    }
}
