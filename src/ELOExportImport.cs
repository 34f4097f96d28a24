/*
 * Exports workflow templates from the index server into XML and imports document types as
 * keywording masks. ExportWorkflow checks out a template and writes its scalar properties through
 * the reflection-based serializeToXml. It then writes the template's nodes and node associations
 * as child elements, with getOmitProperties choosing which properties to skip for each type.
 * ImportDocType merges a document type's keys into a new or existing mask and checks the mask back
 * in, and SynchronizeSchema runs it for every type in a schema. Every server call locks the
 * wrapper's shared IndexServer object. Export failures are logged and rethrown; import failures
 * are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

using EloixClient.IndexServer;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using System.Collections;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
	public class ELOExportImport
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Supplies the IndexServer connection, which serves both for server calls and as the lock
		/// object.
		/// </summary>
		private ELOIXWrapper m_wrapper = null;

		public ELOExportImport(ELOIXWrapper wrapper)
		{
			m_wrapper = wrapper;
		}

		public void ExportWorkflow(string wfNameOrId, string fileName)
		{
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.AppendChild(xmldoc.CreateProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\""));
			XmlNode rootNode = xmldoc.AppendChild(xmldoc.CreateElement("eloexport"));
			XmlNode rootParentNode = rootNode.AppendChild(xmldoc.CreateElement("workflows"));
			// Builds eloexport/workflows/workflow. The file is saved only if the export succeeds,
			// because that overload rethrows its errors.
			ExportWorkflow(wfNameOrId, rootParentNode);
			xmldoc.Save(fileName);
		}

		public void ExportWorkflow(string wfNameOrId, XmlNode parentNode)
		{
			// Locking the IndexServer instance makes this export wait for, and block, every other
			// caller that locks the same connection.
			lock (m_wrapper.IndexServer)
			{
				try
				{
					// Checks out the template with all members but without a lock.
					WFDiagram wfDiagram = m_wrapper.IndexServer.checkoutWorkFlow(wfNameOrId, WFTypeC.TEMPLATE, WFDiagramC.mbAll, LockC.NO);

					XmlDocument xmldoc = parentNode.OwnerDocument;
					XmlNode wfNode = parentNode.AppendChild(xmldoc.CreateElement("workflow"));
					// Only scalar properties are written here. serializeToXml skips the nodes and
					// matrix arrays, which are written separately below.
					serializeToXml(wfDiagram, wfNode);

					XmlNode wfNodesNode = wfNode.AppendChild(xmldoc.CreateElement("wfnodes"));
					foreach (WFNode node in wfDiagram.nodes)
					{
						// write nodes
						XmlNode wfnNode = wfNodesNode.AppendChild(xmldoc.CreateElement("wfnode"));
						int userId = node.userId;
						string userName = string.Empty;
						// Non-negative ids are resolved to a user name, so the export carries
						// names rather than ids. Negative ids are kept as their number, so -1
						// becomes "-1". The userId property itself is omitted for WFNode.
						if (userId >= 0) userName = m_wrapper.LookupUserID(userId);
						else userName = userId.ToString();
						node.userName = userName;
						serializeToXml(node, wfnNode);
					}

					// assocs
					XmlNode matrixNode = wfNode.AppendChild(xmldoc.CreateElement("matrix"));
					XmlNode assocsNode = matrixNode.AppendChild(xmldoc.CreateElement("assocs"));
					foreach (WFNodeAssoc assoc in wfDiagram.matrix.assocs)
					{
						XmlNode assocNode = assocsNode.AppendChild(xmldoc.CreateElement("assoc"));
						serializeToXml(assoc, assocNode);
					}
				}
				catch (Exception ex)
				{
					log.Error("ELOExportImport::ExportWorkflow() error occured: ", ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Returns the property names to drop for a type, compared case-insensitively. For any
		/// other type it returns null, and nothing is dropped by name.
		/// </summary>
		private string[] getOmitProperties(Type type)
		{
			string[] omitProperties = null;
			if (type.Equals(typeof(WFDiagram)))
				omitProperties = new string[]{"changedMembers", "completionDateIso", "lockId", "lockName", "objId", "objType", "ownerId", "timeLimitUserId", "assocs"};
			else if (type.Equals(typeof(WFNodeAssoc)))
				omitProperties = new string[]{"changedMembers"};
			else if (type.Equals(typeof(WFNode)))
				omitProperties = new string[]{"changedMembers", "userId"};
			return omitProperties;
		}

		private void serializeToXml(object obj, XmlNode parentNode)
		{
			serializeToXml(obj, parentNode, getOmitProperties(obj.GetType()));
		}

		/// <summary>
		/// Writes one lowercased child element for each public instance property of type string,
		/// bool or a numeric type. Properties of any other type, such as arrays or nested objects,
		/// are skipped. Numbers use en-US formatting, so a double 1.5 is written as "1.5" whatever
		/// the thread culture is. A null string becomes an empty element.
		/// </summary>
		private void serializeToXml(object obj, XmlNode parentNode, string[] omitProperties)
		{
			PropertyInfo[] propInfos = obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
			XmlDocument doc = parentNode.OwnerDocument;
			System.Globalization.CultureInfo en = System.Globalization.CultureInfo.GetCultureInfo("en-US");
			for (int i=0; i < propInfos.Length; i++)
			{
				Type type = propInfos[i].PropertyType;
				string strValue = string.Empty;
				string propName = propInfos[i].Name;

				bool omit = false;

				if (omitProperties != null)
				{
					for (int j=0; j < omitProperties.Length; j++)
					{
						if (string.Compare(omitProperties[j], propName, true)==0)
						{
							omit = true;
							break;
						}
					}
				}

				if (type.Equals(typeof(string)))
					strValue = (string)propInfos[i].GetValue(obj, null);
				else if (type.Equals(typeof(bool)) || type.Equals(typeof(int)) || type.Equals(typeof(long)) || type.Equals(typeof(short)) || type.Equals(typeof(float)) || type.Equals(typeof(double)) || type.Equals(typeof(decimal)))
					strValue = Convert.ToString(propInfos[i].GetValue(obj, null), en);
				else
					omit = true;

				if (omit) continue;

				if (strValue==null)
					strValue = string.Empty;

				XmlNode xmlNode = parentNode.AppendChild(doc.CreateElement(propName.ToLower()));
				xmlNode.InnerText = strValue;
			}
		}

		public void ImportDocType(Objects.ELODocType docType)
		{
			lock(m_wrapper.IndexServer)
			{
				try
				{
					int maskId = m_wrapper.LookupMaskName(docType.Name);
					DocMask docMask = null;
					LockZ lockZ = LockC.YES;
					// LookupMaskName returns -1 when no mask has this name. In that case a new
					// mask is created; otherwise the existing mask is checked out locked.
					if (maskId != -1)
					{
						log.InfoFormat("Doc type '{0}' already existing (MaskID := {1}). Trying to synchronize ...", docType.Name, maskId);
						docMask = m_wrapper.IndexServer.checkoutDocMask(maskId.ToString(), DocMaskC.mbAll, lockZ);
					}
					else
					{
						docMask = m_wrapper.IndexServer.createDocMask("");
						lockZ = LockC.YES;
					}

					ArrayList listKeys = new ArrayList();
					// A key is queued for adding only if its GroupName matches,
					// case-insensitively, none of the keys already in the mask.
					foreach(ELODocKey key in docType.Keys)
					{
						bool found = false;
						if (docMask.lines != null)
						{
							for (int i = 0; i < docMask.lines.Length; i++)
							{
								if (string.Compare(docMask.lines[i].key, key.GroupName, true) == 0)
								{
									found = true;
									break;
								}
							}
						}

						if (!found) listKeys.Add(key);
					}

					ELODocKey[] docKeys = (ELODocKey[])listKeys.ToArray(typeof(ELODocKey));
					DocMaskLine[] lines = null;
					if (docMask.lines != null)
					{
						// The new array holds the existing lines first and the new ones after
						// them. For example, a mask with 2 lines and 3 keys, one of them already
						// present, gives 4 slots, with the new lines at indexes 2 and 3.
						lines = new DocMaskLine[listKeys.Count + docMask.lines.Length];
						docMask.lines.CopyTo(lines, 0);
					}
					else
						lines = new DocMaskLine[listKeys.Count];

					int lineIndex = (docMask.lines == null ? 0 : docMask.lines.Length);

					for (int i = 0; i < docKeys.Length; i++)
					{
						lines[lineIndex] = new DocMaskLine();

						// Each new line gets type 3000 and an id equal to its index in the lines
						// array.
						lines[lineIndex].type = (int)LineType.Text;
						lines[lineIndex].name = docKeys[i].GetCaption();
						lines[lineIndex].key = docKeys[i].GroupName;
						lines[lineIndex].id = lineIndex;
						lineIndex++;
					}

					// The mask name is overwritten with the document type name. Checkin returns
					// the mask id, which is then logged.
					docMask.name = docType.Name;
					docMask.lines = lines;

					maskId = m_wrapper.IndexServer.checkinDocMask(docMask, DocMaskC.mbAll, lockZ);
					m_wrapper.MaskCache.Clear();

					log.InfoFormat("Doc type '{0}' written successfully (MaskID := {1})", docType.Name, maskId);
				}
				catch(Exception ex)
				{
					log.ErrorFormat("ELOExportImport::ImportDocType() error occured");
					log.ErrorFormat(ex.ToString());
				}
			}
		}

		public void SynchronizeSchema(ELOSchemaFile schema)
		{
			// Each type is imported on its own. Because ImportDocType logs errors instead of
			// throwing, one failing type does not stop the rest.
			foreach(ELODocType docType in schema.DocTypes)
			{
				ImportDocType(docType);
			}
		}

	}
}
