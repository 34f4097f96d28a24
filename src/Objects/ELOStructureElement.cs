namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    using System;
    using EloixClient.IndexServer;

    public class ELOStructureElement
    {
        /// <summary>
        /// Adds a subitem to the children collection.
        /// </summary>
        /// <param name="val">Value of the subitem</param>
        /// <returns>Subitem itself</returns>
        public ELOStructureElement Add(string val)
        {
            return Children.Add(val);
        }


        private string m_condition = null;
        private ELOStructureElementCollection m_children = new ELOStructureElementCollection();
        private string m_maskId = null;
        private bool m_mustExist = false;
        private bool m_partialName = false;
        private string m_value = null;
        private SortOrder m_sortMode = SortOrder.Manual;
        private StructureElementType m_type = StructureElementType.Folder;
        private object m_tag = null;
        private string m_templateId = null;
        private string m_colorId = null;
        private ELOStructureElementAclItemCollection m_aclItems = new ELOStructureElementAclItemCollection();
        private EmptyFolderBehavior m_emptyFolderBehavior = EmptyFolderBehavior.Keep;
        private bool m_valueExpression = true;
        private string m_objectId = null;
        private string m_objectType = null;
        private bool m_alwaysNew = false;
        private bool m_documentContainer = false;

        public ELOStructureElementAclItemCollection ACLItems { get => m_aclItems; set => m_aclItems = value; }
        public bool AlwaysNew { get => m_alwaysNew; set => m_alwaysNew = value; }
        public bool DocumentContainer { get => m_documentContainer; set => m_documentContainer = value; }
        public ELOStructureElementCollection Children { get => m_children; set => m_children = value; }
        public EmptyFolderBehavior EmptyFolderBehavior { get => m_emptyFolderBehavior; set => m_emptyFolderBehavior = value; }
        /// <summary>
        /// Gets or sets the rule expression which determines element's display.
        /// </summary>
        public string Condition { get => m_condition; set => m_condition = value; }

        /// <summary>
        /// Gets or sets a Colour identifier for this element.
        /// </summary>
        public string ColorId { get => m_colorId; set => m_colorId = value; }

        /// <summary>
        /// Gets the flag whether the expression value is a calculated value or a simple text.
        /// </summary>
        public bool IsValueExpression { get => m_valueExpression; set => m_valueExpression = value; }
        public string MaskId { get => m_maskId; set => m_maskId = value; }
        public bool MustExist { get => m_mustExist; set => m_mustExist = value; }
        public bool PartialName { get => m_partialName; set => m_partialName = value; }
        public SortOrder SortMode { get => m_sortMode; set => m_sortMode = value; }
        public StructureElementType Type { get => m_type; set => m_type = value; }

        /// <summary>
        /// Gets or sets the value which can be plain text or a calculated expression.
        /// </summary>
        public string Value { get => m_value; set => m_value = value; }
        public object Tag { get => m_tag; set => m_tag = value; }
        public string TemplateId { get => m_templateId; set => m_templateId = value; }

        /// <summary>
        /// Gets or sets the unique id of the object if Type==StructureElementType.ObjectId.
        /// </summary>
        public string ObjectId { get => m_objectId; set => m_objectId = value; }
        /// <summary>
        /// Gets or sets the object type if Type==StructureElementType.ObjectId.
        /// </summary>
        public string ObjectType { get => m_objectType; set => m_objectType = value; }


        public override string ToString()
        {
            return this.Value;
        }
    }
}
