/*
 * Keeps an ordered list of UrlParam objects on top of CollectionBase, with typed add, remove by
 * index or by item, a read-only indexer and a shallow Clone. Items returns the collection itself,
 * so Clone fills the new instance through that property and the typed Add.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RallaNor.Web.UI.WebControls
{
    /// <summary>
    /// UrlParamCollection 可进行复制的继承自基类CollectionBase、并实现ICloneable接口的集合类:UrlParamCollection
    /// </summary>
    public class UrlParamCollection : CollectionBase, ICloneable
    {
        /// <summary>
        /// 可复制;用于ICloneable接口
        /// </summary>
        /// <returns>返回可进行复制的集合</returns>
        public object Clone()
        {
            // Builds an instance of the runtime type, including a derived one, through its
            // parameterless constructor, even if that constructor is not public.
            UrlParamCollection obj = (UrlParamCollection) Activator.CreateInstance(this.GetType(),System.Reflection.BindingFlags.CreateInstance | System.Reflection.BindingFlags.Public |System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,null,null, null);
            foreach (UrlParam up in Items)
            {
                // Elements are added by reference, so the clone and the original share the same
                // UrlParam objects.
                obj.Items.Add(up);
            }
            return obj;
        }

        /// <summary>
        /// 增加一个urlParam对象
        /// </summary>
        /// <param name="urlParam">参数对象</param>
        public void Add(UrlParam urlParam)
        {
            List.Add(urlParam);
        }

        /// <summary>
        /// 移除索引处的对象
        /// </summary>
        /// <param name="urlIndex">参数对象的索引</param>
        public void Remove(int urlIndex)
        {
            // An index such as 3 when Count is 3 throws nothing; it prints a message and removes
            // nothing.
            if (urlIndex >Count - 1 || urlIndex < 0)
            {
                Console.WriteLine("索引超出");
            }
            else
            {
                List.RemoveAt(urlIndex);
            }
        }

        /// <summary>
        /// 移除参数对象
        /// </summary>
        /// <param name="urlParam">参数对象</param>
        public void RemoveItem(UrlParam urlParam)
        {
            List.Remove(urlParam);
        }

        /// <summary>
        /// 得到索引位置处对应UrlParam对象
        /// </summary>
        public UrlParam this[int index]
        {
            get
            {
                // An index outside 0..Count-1 throws from the underlying list.
                return (UrlParam)(List[index]);
            }
        }

        /// <summary>
        /// 返回当前集合UrlParamCollection对象
        /// </summary>
        public UrlParamCollection Items
        {
            get
            {
                // This is the same instance, not a copy, so changes made through Items change this
                // collection.
                return this;
            }
        }
    }
}
