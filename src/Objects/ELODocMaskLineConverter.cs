/*
 * Turns an Index Server DocMaskLine into an ELODocMaskLine by copying its fields one at a time,
 * keeping the source line as InnerMaskLine. The constructor only stores the wrapper it is given.
 */
using System;
using EloixClient.IndexServer;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELODocMaskLineConverter
    {
        private ELOIXWrapper m_ixWrapper = null;

        public ELODocMaskLineConverter(ELOIXWrapper ixWrapper)
        {
            m_ixWrapper = ixWrapper;
        }

        public EloixClient.IndexServer.DocMaskLine ConvertToELOMaskLine(ELODocMaskLine dml)
        {
            return null;
        }

        /// <summary>
        /// Several fields change name or meaning on the way: key becomes Name, name becomes
        /// Caption, id becomes Index, and hidden is inverted into Visible. A null dline throws
        /// NullReferenceException as soon as its fields are read.
        /// </summary>
        public ELODocMaskLine ConvertFromELOMaskLine(DocMaskLine dline)
        {
            var result = new ELODocMaskLine();

            result.InnerMaskLine = dline;
            result.Comment = dline.comment;
            result.CommentTranslationKey = dline.commentTranslationKey;
            result.ReadOnly = dline.readOnly;
            result.Name = dline.key;
            result.Caption = dline.name;
            result.Visible = !dline.hidden;
            result.Index = dline.id;
            result.OnlyBuzzwords = dline.onlyBuzzwords;
            // The integer type is cast straight to LineType, so the two must use the same numeric
            // values.
            result.Type = (LineType)dline.type;
            result.TabOrder = dline.tabOrder;
            result.EditCol = dline.editCol;
            result.EditRow = dline.editRow;
            result.EditWidth = dline.editWidth;
            result.ExternalData = dline.externalData;
            result.LabelCol = dline.labelCol;
            result.LabelRow = dline.labelRow;
            result.NextTab = dline.nextTab;
            result.PrefixAsterix = dline.prefixAsterix;
            result.PostfixAsterix = dline.postfixAsterix;
            result.Important = dline.important;
            result.NameTranslationKey = dline.nameTranslationKey;
            result.ACL = dline.acl;
            result.ValidateExpression = dline.validateExpression;
            result.ServerScriptName = dline.serverScriptName;
            result.TabIndex = dline.tabIndex;
            result.Required = dline.required;
            return result;
        }

    }
}
