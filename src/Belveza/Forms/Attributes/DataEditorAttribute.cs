// The attribute that groups and describes configuration properties for a data editor.
using System;

namespace Belveza.Forms.Attributes
{
    /// <summary>
    /// Describes how a property is shown in a data editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class DataEditorAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the chapter the property is grouped under.
        /// </summary>
        public string Chapter { get; set; }

        /// <summary>
        /// Gets or sets a help text for the property.
        /// </summary>
        public string InfoText { get; set; }

        /// <summary>
        /// Gets or sets an example value for the property.
        /// </summary>
        public string ExampleValue { get; set; }
    }
}
