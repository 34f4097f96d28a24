/*
 * Makes sure a keywording mask, SAPDATA by default, holds a fixed set of SAP text lines. The mask
 * is read through the wrapper and is created locally when reading fails and creation is allowed.
 * Missing lines are appended, and the mask is written back only if something changed. A newly
 * created mask is read again after writing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.MaskGenerator
{
    public class ELODocMaskGenerator
    {
        ELOIXWrapper m_ixWrapper = null;

        public ELODocMaskGenerator(ELOIXWrapper ixWrapper)
        {
            m_ixWrapper = ixWrapper;
        }

        public ELODocMask AppendSapDataFields(string maskName="SAPDATA", bool createMask = true)
        {
            OrderedDictionary fieldNameDict = new OrderedDictionary();
            ELODocMask docMask = null;
            bool bChanged = false;
            bool bNeedsReloading = false;
            try
            {
                //try to read mask
                docMask = m_ixWrapper.ReadMask(maskName);
            }
            catch (Exception)
            {
                // A read failure for a name the server lists among its forms is a real error, so
                // the original exception is rethrown rather than replaced by a new mask.
                if (m_ixWrapper.GetKeywordingFormNames(true, true, true).ContainsKey(maskName)) throw;
                if (createMask)
                {
                    docMask = new ELODocMask();
                    docMask.Name = maskName;
                }
                else
                    throw new ArgumentNullException("mask name " + maskName + " not found and createMask is false");

                // A new mask must always be written, and it is then reloaded so the caller gets
                // the version stored on the server.
                bChanged = true;
                bNeedsReloading = true;
            }

            //Prepare field names and types
            fieldNameDict["SAPPATH"] = LineType.Text;
            fieldNameDict["SAPCRDATE"] = LineType.Text;
            fieldNameDict["SAPMODATE"] = LineType.Text;
            fieldNameDict["SAPOBJECT"] = LineType.Text;
            fieldNameDict["AR_OBJECT"] = LineType.Text;
            fieldNameDict["SAPELODATA"] = LineType.Text;
            fieldNameDict["SAPFILEN"] = LineType.Text;

            //Search all lines in order to add the new ones if missing.
            foreach (System.Collections.DictionaryEntry entry in fieldNameDict)
            {
                string fieldName = (string)entry.Key;
                LineType lineType = (LineType)entry.Value;
                // Existing lines are left untouched, and each missing name is added as a Text line
                // with the name passed twice. For example, a mask that already holds all seven
                // names is returned without any write.
                if(!docMask.Lines.ContainsLine(fieldName))
                {
                    docMask.Lines.AddLine(fieldName, fieldName, LineType.Text);
                    bChanged = true;
                }
            }

            if(bChanged)
            {
                //save modifed mask back to the archive
                m_ixWrapper.WriteMask(docMask);
                if (bNeedsReloading) docMask = m_ixWrapper.ReadMask(docMask.Name);
            }
            return docMask;

        }
    }
}
