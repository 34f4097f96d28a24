/*
 * Holds a form's templates with their fields, plus captions per language, and serializes the whole
 * definition to JSON. ApplyFieldLanguageCaptions writes translations onto templates at once and
 * stores them per language. Each time GetFormFields collects the distinct fields it pushes those
 * stored captions onto them, so fields read later still get them. FormExtensions filters field
 * lists by name prefix and verify string, and its lookups match the instance methods' signatures,
 * so they are reached only when called statically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Forms
{
    [Serializable]
    public class FormDefinition
    {
        public FormTemplateCollection Templates { get; set; } = new FormTemplateCollection();
        public string Name { get; set; }
        public string SolutionName { get; set; }

        public string GUID {  get; set; }
        public bool IsValid {  get; set; }
        /// <summary>
        /// Maps language to (translation key to caption), both case-insensitive, and outlives a
        /// single call so later GetFormFields calls can still apply the captions.
        /// </summary>
        [NonSerialized()]
        private Dictionary<string, Dictionary<string, string>> m_pendingFieldLanguageCaptions = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, string> LanguageCaptions { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Has templates which contain form elements?
        /// </summary>
        public bool HasTemplates { get { return this.Templates != null && this.Templates.Count > 0; } }

        /// <summary>
        /// All distinct form fields from all tabs
        /// </summary>
        /// <returns></returns>
        public IList<FormField> GetFormFields()
        {
            List<FormField> resultList = new List<FormField>();
            if (this.Templates == null) return resultList;

            // Duplicates are dropped through FormField's own equality, so a field shown on several
            // tabs appears once; Sort then uses FormField's ordering.
            foreach (FormTemplate template in this.Templates)
            {
                foreach (FormField newField in template.FormFields)
                {
                    if (!resultList.Contains(newField)) resultList.Add(newField);
                }
            }

            this.ApplyPendingFieldLanguageCaptions(resultList);
            resultList.Sort();
            return resultList;
        }
        /// <summary>
        /// Getter for a form field by a give name
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public FormField GetFormField(string fieldName)
        {
            // Rebuilds, re-captions and sorts the full list on every call. Returns null when no
            // name matches ignoring case, and SingleOrDefault throws InvalidOperationException if
            // two distinct fields share a name.
            return GetFormFields().SingleOrDefault(i => string.Compare(fieldName, i.Name, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public void ApplyFieldLanguageCaptions(string language, IDictionary<string, string> translations)
        {
            // A blank language or an empty translation set leaves everything unchanged, pending
            // captions included.
            if (string.IsNullOrWhiteSpace(language) || translations == null || translations.Count == 0) return;

            if (!this.m_pendingFieldLanguageCaptions.ContainsKey(language))
                this.m_pendingFieldLanguageCaptions[language] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // Entries with blank keys or values are dropped; a key repeated for the same language
            // in a later call replaces the earlier caption.
            foreach (KeyValuePair<string, string> translation in translations.Where(i => !string.IsNullOrWhiteSpace(i.Key) && !string.IsNullOrWhiteSpace(i.Value)))
            {
                this.m_pendingFieldLanguageCaptions[language][translation.Key] = translation.Value;
            }

            if (this.Templates != null)
            {
                foreach (FormTemplate template in this.Templates)
                {
                    if (template == null || string.IsNullOrWhiteSpace(template.CaptionTranslationKey))
                    {
                        continue;
                    }

                    string translatedCaption;
                    // Templates are looked up in the passed dictionary with its own comparer, not
                    // the case-insensitive pending one. Only an empty Caption is filled, so the
                    // first language applied with a match becomes the default caption.
                    if (translations.TryGetValue(template.CaptionTranslationKey, out translatedCaption) && !string.IsNullOrWhiteSpace(translatedCaption))
                    {
                        template.LanguageCaptions[language] = translatedCaption;
                        if (string.IsNullOrWhiteSpace(template.Caption))
                            template.Caption = translatedCaption;
                    }
                }
            }

            // GetFormFields applies every pending language, not just this one, to all distinct
            // fields.
            this.ApplyPendingFieldLanguageCaptions(this.GetFormFields());
        }

        private void ApplyPendingFieldLanguageCaptions(IEnumerable<FormField> fields)
        {
            // Nothing is done until at least one language has been applied.
            if (fields == null || this.m_pendingFieldLanguageCaptions == null || this.m_pendingFieldLanguageCaptions.Count == 0) return;

            foreach (FormField field in fields)
            {
                if (string.IsNullOrWhiteSpace(field.CaptionTranslationKey))
                {
                    continue;
                }

                foreach (KeyValuePair<string, Dictionary<string, string>> language in this.m_pendingFieldLanguageCaptions)
                {
                    string translatedCaption;
                    // LanguageCaptions receives every language's caption, but Caption is filled
                    // only while empty, so whichever language is enumerated first with this key
                    // sets it.
                    if (language.Value.TryGetValue(field.CaptionTranslationKey, out translatedCaption) && !string.IsNullOrWhiteSpace(translatedCaption))
                    {
                        field.LanguageCaptions[language.Key] = translatedCaption;
                        if (string.IsNullOrWhiteSpace(field.Caption))
                            field.Caption = translatedCaption;
                    }
                }
            }
        }
        /// <summary>
        /// Dump all information to Json
        /// </summary>
        /// <returns>JSON as a string</returns>
        public string ToJson(bool formatted = false, bool camelCase= false)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            // Camel case renames properties only; public readable properties such as HasTemplates
            // are written either way.
            if (camelCase)
                settings.ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();
            return JsonConvert.SerializeObject(this, formatted? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None, settings);
        }

        public override string ToString()
        {
            // Returns null when Name is unset.
            return this.Name;
        }
    }

    public static class FormExtensions
    {
        /// <summary>
        /// Keeps fields whose names start with IX_MAP_ plus the given prefix; for example, prefix
        /// "POS" becomes "IX_MAP_POS". Unlike FormConstants these tests are case-sensitive, and a
        /// field with a null Name throws NullReferenceException. With lineFields set, only names
        /// for which ELOTools.ExtractNumberRight yields a value remain.
        /// </summary>
        public static IList<FormField> GetMapFields(this IList<FormField> formFields, string prefix = null, bool lineFields = false)
        {
            IEnumerable<FormField> query = formFields;

            if (!string.IsNullOrEmpty(prefix))
            {
                if (!prefix.StartsWith(FormConstants.IX_MAP_PREFIX)) prefix = FormConstants.IX_MAP_PREFIX + prefix;

                query = query.Where(i => i.Name.StartsWith(prefix));
            }
            else
            {
                query = query.Where(i => i.Name.StartsWith(FormConstants.IX_MAP_PREFIX));
            }

            if (lineFields)
            {
                query = query.Where(i => ELOTools.ExtractNumberRight(i.Name).HasValue);
            }

            return query.ToList();
        }

        /// <summary>
        /// Filters by EloVerify through FormConstants, so an amount field appears in both the
        /// decimal and the numeric list.
        /// </summary>
        public static IList<FormField> GetDecimalFields(this IList<FormField> formFields)
        {
            return formFields
                        .Where(i => FormConstants.IsDecimal(i.EloVerify))
                        .ToList();
        }

        /// <summary>
        /// Includes plain whole-number fields whose verify contains num but has no nk token.
        /// </summary>
        public static IList<FormField> GetNumericFields(this IList<FormField> formFields)
        {
            return formFields
                        .Where(i => FormConstants.IsNumeric(i.EloVerify))
                        .ToList();
        }

        /// <summary>
        /// Getter for a form field by a give name
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static FormField GetFormField(this FormDefinition fd, string fieldName)
        {
            // FormDefinition has an instance method with the same signature, so
            // fd.GetFormField(name) binds to that one, and this version runs only as
            // FormExtensions.GetFormField(fd, name). It compares names case-sensitively, returns
            // the match from the first template that holds one, applies no captions, and throws if
            // Templates is null.
            FormField field = null;
            
            foreach(FormTemplate template in fd.Templates)
            {
                // SingleOrDefault throws if one template holds two fields with the same name.
                field = template.FormFields.SingleOrDefault(i => string.Compare(fieldName, i.Name) == 0);

                if (field != null)
                {
                    break;
                }
            }


            return field;
        }

        /// <summary>
        /// All distinct form fields from all tabs
        /// </summary>
        /// <param name="fd"></param>
        /// <returns></returns>
        public static IList<FormField> GetFormFields(this FormDefinition fd)
        {
            // The same binding rule applies: fd.GetFormFields() calls the instance method. This
            // copy has no null check on Templates and applies no pending captions.
            List<FormField> resultList = new List<FormField>();

            foreach (FormTemplate template in fd.Templates)
            {
                foreach (FormField newField in template.FormFields)
                {
                    if (!resultList.Contains(newField))
                    {
                        resultList.Add(newField);
                    }
                }
            }

            resultList.Sort();

            return resultList;
        }
    }
}
