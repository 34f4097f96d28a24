/*
 * Builds a FormTemplate from form HTML. FromHtml parses the markup with HtmlAgilityPack, takes the
 * template's caption translation key from header divs, and turns each named input, textarea and
 * select element into a FormField. Each field is filled first by copying HTML attributes onto
 * same-named properties, then by explicit reads of name, type, rows and cols. After that it reads
 * a metadata node carrying elonodename, and finally takes a caption key found by walking the
 * surrounding table cells. The private helpers only read the HTML tree; FromHtml alone builds the
 * result.
 */
using System;
using System.Collections.Generic;
using HtmlAgilityPack;
using System.Linq;
using System.Reflection;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Forms
{
    public class FormTemplate
    {
        private string m_guid;
        private string m_name;
        private string m_caption;
        /// <summary>
        /// Starts empty so FromHtml can add fields straight away; the public setter may replace it.
        /// </summary>
        private FormFieldCollection m_formFields = new FormFieldCollection();
        private string m_captionTranslationKey;
        /// <summary>
        /// Keys ignore case, so "DE" and "de" name the same caption.
        /// </summary>
        private Dictionary<string, string> m_languageCaptions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public FormFieldCollection FormFields
        {
            get { return m_formFields; }
            set { m_formFields = value; }
        }

        public string GUID
        {
            get { return m_guid; }
            set { m_guid = value; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string Caption
        {
            get { return m_caption; }
            set { m_caption = value; }
        }

        public string CaptionTranslationKey
        {
            get { return m_captionTranslationKey; }
            set { m_captionTranslationKey = value; }
        }

        public Dictionary<string, string> LanguageCaptions
        {
            get { return m_languageCaptions; }
            // Assigning null installs a fresh empty case-insensitive dictionary, so the getter
            // does not return null.
            set { m_languageCaptions = value ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); }
        }

        
        /// <summary>
        /// Only CaptionTranslationKey and FormFields are set on the result; GUID, Name and Caption
        /// stay null for the caller to fill.
        /// </summary>
        public static FormTemplate FromHtml(string html)
        {
            FormTemplate result = new FormTemplate();

            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);

            result.CaptionTranslationKey = GetTemplateCaptionTranslationKey(doc.DocumentNode);

            // Element types are scanned in this order, so all inputs are added before any textarea
            // and all textareas before any select.
            string[] cStrControlTypes = new string[] { "input", "textarea", "select"};
            foreach (string cControlType in cStrControlTypes) {
                // An exception while handling one element type drops that type's remaining
                // elements but keeps the fields already added and goes on with the next type.
                try
                {
                    HtmlNodeCollection cNodes = doc.DocumentNode.SelectNodes("//" + cControlType);
                    if (cNodes == null) continue;

                    foreach (HtmlNode cNode in cNodes)
                    {
                        FormField cFormField = new FormField();

                        foreach (HtmlAttribute cAttr in cNode.Attributes)
                        {
                            // An attribute such as size or class sets the property of the same
                            // name, matched ignoring case; attributes with no matching property
                            // are ignored, and a value that fails to convert or set leaves the
                            // property unchanged.
                            PropertyInfo cAttrProperty = cFormField.GetType().GetProperty(cAttr.Name, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance);
                            if (cAttrProperty != null)
                            {
                                try
                                {
                                    cAttrProperty.SetValue(cFormField, ELOTools.ChangeTypeWithNullable(cAttr.Value, cAttrProperty.PropertyType));
                                }
                                catch (Exception)
                                {
                                    // swallow exception
                                }
                            }
                        }

                        // These explicit reads override the reflected values: type falls back to
                        // the element's own name, so a textarea gets InputType "textarea", and
                        // rows or cols replace the earlier value only when they parse as integers.
                        cFormField.Name = cNode.GetAttributeValue("name", cFormField.Name);
                        cFormField.InputType = cNode.GetAttributeValue("type", cNode.Name);
                        cFormField.Rows =
                            GetNullableInt(cNode.GetAttributeValue("rows", null)) ?? cFormField.Rows;
                        cFormField.Cols =
                            GetNullableInt(cNode.GetAttributeValue("cols", null)) ?? cFormField.Cols;
                        cFormField.CaptionTranslationKey = GetCaptionTranslationKey(cNode);

                        // The metadata node's elonodename replaces the element's when present,
                        // while the element's own class and swlname win over the metadata node's.
                        HtmlNode cMetaNode = GetMetadataNode(cNode);
                        if (cMetaNode != null)
                        {
                            cFormField.EloNodeName = cMetaNode.GetAttributeValue("elonodename", cFormField.EloNodeName);
                            cFormField.IsReadonly = cFormField.IsReadonly || IsReadonly(cMetaNode);
                            cFormField.Class = FirstNotEmpty(cFormField.Class,
                                cMetaNode.GetAttributeValue("class", null));

                            HtmlNode cCaptionNode = cMetaNode.Descendants()
                                .FirstOrDefault(i => string.Equals(i.Name, "a", StringComparison.OrdinalIgnoreCase)
                                    && !string.IsNullOrWhiteSpace(i.GetAttributeValue("swlname", null)));
                            if (cCaptionNode != null)
                            {
                                cFormField.SwlName = FirstNotEmpty(cFormField.SwlName,
                                    cCaptionNode.GetAttributeValue("swlname", null));
                            }
                        }

                        // Read-only is or-ed, so the reflected value, the metadata node or the
                        // element itself can set it and none can clear it.
                        cFormField.IsReadonly = cFormField.IsReadonly || IsReadonly(cNode);

                        if (string.IsNullOrWhiteSpace(cFormField.Name))
                            continue;

                        result.m_formFields.Add(cFormField);
                    }
                }
                catch (Exception)
                {
                }
            }

            return result;
        }


        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Returns the first value that is not null or whitespace, or null when none is, e.g. ("
        /// ", "x") gives "x".
        /// </summary>
        private static string FirstNotEmpty(params string[] values)
        {
            return values.FirstOrDefault(i => !string.IsNullOrWhiteSpace(i));
        }

        private static int? GetNullableInt(string value)
        {
            // A null or non-numeric string fails TryParse and yields null, e.g. "12" gives 12 and
            // "abc" gives null.
            if (int.TryParse(value, out int result))
                return result;

            return null;
        }

        private static HtmlNode GetMetadataNode(HtmlNode node)
        {
            // The search starts with the element itself, so a field carrying elonodename is its
            // own metadata node; with no such ancestor the direct parent is used instead.
            for (HtmlNode current = node; current != null; current = current.ParentNode)
            {
                if (!string.IsNullOrWhiteSpace(current.GetAttributeValue("elonodename", null)))
                    return current;
            }

            return node.ParentNode;
        }

        private static bool IsReadonly(HtmlNode node)
        {
            if (node == null)
                return false;

            // The readonly attribute counts by presence alone, even readonly="false"; isreadonly
            // counts unless blank, "false" or "0", so isreadonly="no" yields true.
            if (node.Attributes["readonly"] != null)
                return true;

            string value = node.GetAttributeValue("isreadonly", null);
            if (!string.IsNullOrWhiteSpace(value) &&
                !string.Equals(value, "false", StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(value, "0", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks for a caption first in the cells to the left in the same row, nearest first. It
        /// then looks in the same column of earlier rows, nearest row first, skipping rows too
        /// short to reach that column. For a field in the second cell of row three, it checks row
        /// three's first cell, then the second cell of row two, then that of row one.
        /// </summary>
        private static string GetCaptionTranslationKey(HtmlNode node)
        {
            HtmlNode currentCell = node.Ancestors("td").FirstOrDefault();
            HtmlNode currentRow = node.Ancestors("tr").FirstOrDefault();

            if (currentCell != null)
            {
                foreach (HtmlNode previousSibling in currentCell.ParentNode.ChildNodes
                             .Where(i => string.Equals(i.Name, "td", StringComparison.OrdinalIgnoreCase))
                             .TakeWhile(i => i != currentCell)
                             .Reverse())
                {
                    string captionKey = ExtractTranslationKey(previousSibling);
                    if (!string.IsNullOrWhiteSpace(captionKey))
                        return captionKey;
                }
            }

            if (currentCell != null && currentRow != null)
            {
                List<HtmlNode> currentRowCells = currentRow.ChildNodes
                    .Where(i => string.Equals(i.Name, "td", StringComparison.OrdinalIgnoreCase))
                    .ToList();
                int cellIndex = currentRowCells.IndexOf(currentCell);
                if (cellIndex >= 0)
                {
                    foreach (HtmlNode previousRow in currentRow.ParentNode.ChildNodes
                                 .Where(i => string.Equals(i.Name, "tr", StringComparison.OrdinalIgnoreCase))
                                 .TakeWhile(i => i != currentRow)
                                 .Reverse())
                    {
                        List<HtmlNode> previousRowCells = previousRow.ChildNodes
                            .Where(i => string.Equals(i.Name, "td", StringComparison.OrdinalIgnoreCase))
                            .ToList();
                        if (previousRowCells.Count <= cellIndex)
                            continue;

                        string captionKey = ExtractTranslationKey(previousRowCells[cellIndex]);
                        if (!string.IsNullOrWhiteSpace(captionKey))
                            return captionKey;
                    }
                }
            }

            return null;
        }

        private static string ExtractTranslationKey(HtmlNode node)
        {
            // The first elowf:text element below the node gives the key; Descendants excludes the
            // node itself, and blank or missing text gives null.
            HtmlNode textNode = node?.Descendants()
                .FirstOrDefault(i => string.Equals(i.Name, "elowf:text", StringComparison.OrdinalIgnoreCase));
            string value = textNode?.InnerText?.Trim();

            return string.IsNullOrWhiteSpace(value) ? null : value;
        }

        private static string GetTemplateCaptionTranslationKey(HtmlNode rootNode)
        {
            if (rootNode == null)
                return null;

            // Class names are matched as substrings ignoring case, so a div with class
            // "MainHeaderBar" qualifies.
            IEnumerable<HtmlNode> preferredHeaderNodes = rootNode.Descendants()
                .Where(i => string.Equals(i.Name, "div", StringComparison.OrdinalIgnoreCase))
                .Where(i =>
                {
                    string cssClass = i.GetAttributeValue("class", string.Empty);
                    return cssClass.IndexOf("mainheader", StringComparison.OrdinalIgnoreCase) >= 0 ||
                           cssClass.IndexOf("solutiontitle", StringComparison.OrdinalIgnoreCase) >= 0 ||
                           cssClass.IndexOf("functiontitle", StringComparison.OrdinalIgnoreCase) >= 0 ||
                           cssClass.IndexOf("formgradientgray", StringComparison.OrdinalIgnoreCase) >= 0;
                });

            foreach (HtmlNode cNode in preferredHeaderNodes)
            {
                string value = ExtractTranslationKey(cNode);
                if (!string.IsNullOrWhiteSpace(value))
                    return value;
            }

            // With no header caption, every element of the document is tried in document order,
            // returning the first key one of them yields.
            foreach (HtmlNode cNode in rootNode.Descendants())
            {
                string value = ExtractTranslationKey(cNode);
                if (!string.IsNullOrWhiteSpace(value))
                    return value;
            }

            return null;
        }
    }
}
