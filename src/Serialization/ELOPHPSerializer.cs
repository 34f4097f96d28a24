/*
 * Reads a repository subtree through the wrapper and writes it out as files for a PHP web site.
 * The outputs are one PHP class per schema doc type, serialized object and relation arrays, an
 * image catalogue with resized renditions, and per-language HTML pages with a navigation XML. Each
 * public export resolves a special subfolder (_Content, _Navigation, _Properties, _ImageData)
 * beneath the base object and then walks its children recursively. The schema's doc type class
 * names decide whether a node is a page, a translation or a serializable object. A shared file
 * list of MD5 values, read by LoadExportFileList and written by SaveExportFileList, lets the image
 * export skip renditions whose source hash is unchanged, so it only helps when loaded before and
 * saved after that export.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Serialization
{
	public class ELOPHPSerializer
	{
		/// <summary>
		/// Each member maps to one subfolder name in getFolderNodeID.
		/// </summary>
		private enum PHPSpecialFolderType
		{
			Content = 1,
			Navigation = 2,
			Properties = 3,
			ImageData = 4
		}

		/// <summary>
		/// Text is a plain scalar field; Array is chosen for schema keys whose name carries a
		/// bracket suffix such as "tags[val]".
		/// </summary>
		private enum PHPExportType
		{
			Text = 1,
			Array = 2
		}

		/// <summary>
		/// Describes one PHP target field. SourceFields maps a role ("val", or the text inside the
		/// brackets, such as "idx") to the group name of the repository key that supplies it.
		/// </summary>
		private class ExportDescriptor
		{
			private ELOPHPSerializer.PHPExportType m_exportType = ELOPHPSerializer.PHPExportType.Text;
			private StringDictionary m_sourceFields = new StringDictionary();

			public ExportDescriptor()
			{
			}

			public ELOPHPSerializer.PHPExportType ExportType
			{
				get
				{
					return this.m_exportType;
				}

				set
				{
					this.m_exportType = value;
				}
			}

			public StringDictionary SourceFields
			{
				get
				{
					return this.m_sourceFields;
				}

				set
				{
					this.m_sourceFields = value;
				}
			}

		}

		/// <summary>
		/// Common base so exportContentData can pass a page descriptor, or null at the top level,
		/// down through its recursion.
		/// </summary>
		public abstract class Descriptor
		{
			protected Descriptor()
			{
			}
		}

		/// <summary>
		/// Holds one translation of a web page: its language code, navigation caption and
		/// description.
		/// </summary>
		private class LangDescriptor : Descriptor
		{
			private string m_caption = string.Empty;
			private string m_description = string.Empty;
			private string m_langCode = string.Empty;

			public string Caption
			{
				get
				{
					return this.m_caption;
				}

				set
				{
					this.m_caption = value;
				}
			}

			public string Description
			{
				get
				{
					return this.m_description;
				}

				set
				{
					this.m_description = value;
				}
			}

			public string LangCode
			{
				get
				{
					return this.m_langCode;
				}

				set
				{
					this.m_langCode = value;
				}
			}

			/// <summary>
			/// For example, caption "Home" and code "en-US" give "Home [en-US]".
			/// </summary>
			public override string ToString()
			{
				return string.Format("{0} [{1}]", this.m_caption, this.m_langCode);
			}
		}

		private class LangDescriptorCollection : System.Collections.CollectionBase
		{
			public void Add(LangDescriptor ld)
			{
				this.InnerList.Add(ld);
			}

			public LangDescriptor this[int index]
			{
				get
				{
					return (LangDescriptor)this.InnerList[index];
				}

				set
				{
					this.InnerList[index] = value;
				}
			}

			public void Remove(LangDescriptor ld)
			{
				this.InnerList.Remove(ld);
			}
		}

		/// <summary>
		/// Collects all translations found beneath one WebPage node, keyed to the page by its ALIAS
		/// value.
		/// </summary>
		private class WebPageDescriptor : Descriptor
		{
			private string m_aliasName = string.Empty;
			private LangDescriptorCollection m_langDescriptors = new LangDescriptorCollection();

			public string AliasName
			{
				get
				{
					return this.m_aliasName;
				}

				set
				{
					this.m_aliasName = value;
				}
			}

			public LangDescriptorCollection LangDescriptors
			{
				get
				{
					return this.m_langDescriptors;
				}
			}
		}

		private class WebPageDescriptorCollection : System.Collections.CollectionBase
		{
			public void Add(WebPageDescriptor wpd)
			{
				this.InnerList.Add(wpd);
			}

			/// <summary>
			/// Linear, case-insensitive search by alias. It returns the first match, or null when
			/// no page has that alias.
			/// </summary>
			public WebPageDescriptor this[string aliasName]
			{
				get
				{
					WebPageDescriptor wpdReturn = null;
					foreach (WebPageDescriptor wpd in InnerList)
					{
						if (string.Compare(wpd.AliasName, aliasName, true) == 0)
						{
							wpdReturn = wpd;
							break;
						}
					}
					return wpdReturn;
				}
			}

			public WebPageDescriptor this[int index]
			{
				get
				{
					return (WebPageDescriptor)this.InnerList[index];
				}

				set
				{
					this.InnerList[index] = value;
				}
			}

			public void Remove(WebPageDescriptor wpd)
			{
				this.InnerList.Remove(wpd);
			}
		}

		/// <summary>
		/// Repository ID of the root under which the special folders are resolved.
		/// </summary>
		private string m_baseObjectID = string.Empty;
		private ELOIXWrapper m_wrapper = null;
		private ELOSchemaFile m_schema = null;
		/// <summary>
		/// Replaced wholesale by LoadExportFileList, so references to the old list taken through
		/// FileList are not updated.
		/// </summary>
		private ELOPHPExportFileList m_fileList = new ELOPHPExportFileList();

		public ELOPHPSerializer(ELOSchemaFile schema, ELOIXWrapper wrapper, string baseObjectID)
		{
			m_baseObjectID = baseObjectID;
			m_schema = schema;
			m_wrapper = wrapper;
		}

		public ELOPHPExportFileList FileList
		{
			get
			{
				return m_fileList;
			}
		}

		/// <summary>
		/// Expects fullPath to start with basePath plus one separator character. For example, base
		/// "C:\out" and full "C:\out\img\a.jpg" give "img/a.jpg". A fullPath shorter than basePath
		/// plus one makes Substring throw.
		/// </summary>
		private string convertToRelPath(string basePath, string fullPath)
		{
			string strReturn = string.Empty;
			strReturn = fullPath.Substring(basePath.Length + 1).Replace("\\", "/");
			return strReturn;
		}

		/// <summary>
		/// Makes the text safe inside a single-quoted PHP literal. Backslashes are doubled first,
		/// so the backslash added before each quote is not doubled again: it's becomes it\'s. Null
		/// is returned as null.
		/// </summary>
		private string escapePhpString(string value)
		{
			if (value == null) return value;
			return value.Replace("\\", "\\\\").Replace("'", "\\'");
		}

		/// <summary>
		/// Lowercases before matching, so the table needs only lowercase letters. Each character
		/// found in the table is replaced by the entry at the same index. For example, "Über Uns"
		/// becomes "ueber_uns".
		/// </summary>
		private string escapeFileName(string fileName)
		{
			char[] illegalChars = {' ', 'ü', 'ö', 'ä', 'ß', 'é', 'è', 'á', 'à'};
			string[] replChars = {"_", "ue", "oe", "ae", "sz", "e", "e", "a", "a"};

			string strReturn = string.Empty;
			int idx = 0;

			fileName = fileName.ToLower();
			for (int n = 0; n < fileName.Length; n++)
			{
				Char srcChar = fileName[n];
				idx = -1;
				for (int i = 0; i < illegalChars.Length; i++)
				{
					if (srcChar == illegalChars[i])
					{
						idx = i;
						break;
					}
				}
				if (idx == -1)
				{
					strReturn += srcChar;
				}
				else
				{
					strReturn += replChars[idx];
				}
			}
			return strReturn;
		}

		private void purgeDirectory(string dirName, StringCollection collFileList)
		{
			string[] fileList = new string[collFileList.Count];
			collFileList.CopyTo(fileList, 0);
			purgeDirectory(dirName, fileList);
		}

		/// <summary>
		/// Deletes every file directly in dirName whose file name matches no entry in fileList. The
		/// comparison uses file names only and is case-sensitive. Subdirectories are left alone.
		/// Attributes are reset to Normal first so that read-only files can also be deleted.
		/// </summary>
		private void purgeDirectory(string dirName, string[] fileList)
		{
			string[] currentFiles = Directory.GetFiles(dirName);

			for (int i = 0; i < currentFiles.Length; i++)
			{
				bool doDelete = true;

				for (int n = 0; n < fileList.Length; n++)
				{
					if (string.Compare(System.IO.Path.GetFileName(fileList[n]), System.IO.Path.GetFileName(currentFiles[i])) == 0)
					{
						doDelete = false;
						break;
					}
				}
				if (doDelete)
				{
					System.IO.File.SetAttributes(currentFiles[i], System.IO.FileAttributes.Normal);
					System.IO.File.Delete(currentFiles[i]);
				}
			}
		}

		/// <summary>
		/// Emits one PHP class with a var per distinct base key name. The keys "tags[idx]" and
		/// "tags[val]" collapse into a single "var $tags = array();", while plain keys start as an
		/// empty string.
		/// </summary>
		private void generateClassFile(StringBuilder builder, ELODocType docType)
		{
			builder.AppendLine("<?php");
			builder.AppendFormat("\tclass {0}\r\n", docType.ClassName);
			builder.AppendFormat("\t{{\r\n");
			StringCollection declaredKeys = new StringCollection();
			foreach (ELODocKey docKey in docType.Keys)
			{
				string strKey = docKey.Name;
				string strKeyDef = "";
				PHPExportType exportType = PHPExportType.Text;
				// The bracket suffix marks an array field; only the part before it becomes the PHP
				// property name.
				if (strKey.Contains("["))
				{
					exportType = PHPExportType.Array;
					strKey = strKey.Substring(0, strKey.IndexOf("["));
				}
				// The first key with a given base name decides its type; later keys sharing that
				// name are skipped.
				if (declaredKeys.Contains(strKey))
				{
					continue;
				}
				switch (exportType)
				{
					case PHPExportType.Array:
						strKeyDef = "array()";
						break;
					case PHPExportType.Text:
						strKeyDef = "\"\"";
						break;
				}
				builder.AppendFormat("\t\tvar ${0} = {1};\r\n", strKey, strKeyDef);
				declaredKeys.Add(strKey);
			}
			builder.AppendFormat("\t}}\r\n");
			builder.AppendLine("?>");
		}

		/// <summary>
		/// Groups the doc type's keys by base name into ExportDescriptors, which SerializeELOObject
		/// uses to know where each field's data comes from. For example, "tags[idx]" and
		/// "tags[val]" yield one Array descriptor "tags" with SourceFields {idx → group of the
		/// first key, val → group of the second}. A plain key "title" yields a Text descriptor with
		/// {val → its group}.
		/// </summary>
		private Hashtable getExportTypes(ELODocType docType)
		{
			Hashtable htReturn = new Hashtable();

			foreach (ELODocKey docKey in docType.Keys)
			{
				string strKey = docKey.Name;
				ExportDescriptor expDesc = null;
				PHPExportType exportType = PHPExportType.Text;
				string strValueKey = "val";

				if (strKey.Contains("["))
				{
					exportType = PHPExportType.Array;
					strValueKey = strKey.Substring(strKey.IndexOf("[")+1).Replace("]", "");
					strKey = strKey.Substring(0, strKey.IndexOf("["));
				}
				if (htReturn.ContainsKey(strKey))
					expDesc = (ExportDescriptor)htReturn[strKey];
				else
				{
					expDesc = new ExportDescriptor();
					expDesc.ExportType = exportType;
					htReturn.Add(strKey, expDesc);
				}
				// A later key with the same base name and role overwrites the earlier group name.
				expDesc.SourceFields[strValueKey] = docKey.GroupName;
			}
			return htReturn;
		}

		/// <summary>
		/// Appends the subfolder name to the base object's archive path and hands the result to
		/// CreateRepositoryPath. The ID it returns is used as the folder node for the export.
		/// </summary>
		private string getFolderNodeID(PHPSpecialFolderType folderType)
		{
			string strFolderPath = m_wrapper.GetArcPath(m_baseObjectID, ELOIXWrapper.ELODelimiter, true);
			string subFolder = string.Empty;

			switch (folderType)
			{
				case PHPSpecialFolderType.Content:
					subFolder = "_Content";
					break;

				case PHPSpecialFolderType.Navigation:
					subFolder = "_Navigation";
					break;

				case PHPSpecialFolderType.Properties:
					subFolder = "_Properties";
					break;

				case PHPSpecialFolderType.ImageData:
					subFolder = "_ImageData";
					break;
			}
			strFolderPath += ELOIXWrapper.ELODelimiter + subFolder;
			string strReturn = m_wrapper.CreateRepositoryPath(strFolderPath, ELOIXWrapper.ELODelimiter);
			return strReturn;
		}

		/// <summary>
		/// Walks the content tree recursively. A WebPage node gets a fresh descriptor that is
		/// passed down, so WebPageTranslation nodes beneath it add their languages to that page.
		/// The page is added to webPages only after its subtree is done. Nodes whose mask name is
		/// not in the schema are skipped along with their subtrees.
		/// </summary>
		private void exportContentData(ELORepositoryNode parentNode, string dirName, WebPageDescriptorCollection webPages, Descriptor parentDescriptor)
		{
			ELORepositoryNodeCollection childNodes = m_wrapper.CollectChildList(parentNode.GUID, string.Empty, true, true);

			foreach (ELORepositoryNode relNode in childNodes)
			{
				ELODocMask relMask = m_wrapper.MaskCache[relNode.MaskID.ToString()];
				ELODocType relDocType = m_schema.DocTypes[relMask.Name];
				if (relDocType == null) continue;

				switch (relDocType.ClassName)
				{
					case "WebPage":
						WebPageDescriptor wpdDesc = new WebPageDescriptor();
						wpdDesc.AliasName = relNode.Keys.GetValue("ALIAS");
						exportContentData(relNode, dirName, webPages, wpdDesc);
						webPages.Add(wpdDesc);
						break;

					case "WebPageTranslation":
						exportWebPageTranslation(relNode, parentNode, dirName, (WebPageDescriptor)parentDescriptor);
						break;
				}
			}
		}

		/// <summary>
		/// Folders (type below LBT_DOCUMENT) recurse into a matching subdirectory, and documents
		/// are downloaded as images. detailsArray carries the rendition settings that apply at this
		/// level and is null when no renditions are wanted. basePath stays the image root for the
		/// relative paths written to PHP, while exportDir is the root for the MD5 list keys.
		/// </summary>
		private void exportImageData(ELORepositoryNode repNode, string basePath, string dirName, ELORenderDetails[] detailsArray, StreamWriter imageDescWriter, string exportDir)
		{
			StringCollection colExportedImages = new StringCollection();
			ELORepositoryNodeCollection childNodes = m_wrapper.CollectChildList(repNode.GUID, string.Empty, true, true);

			foreach (ELORepositoryNode relNode in childNodes)
			{
				if (relNode.Type < EloixClient.IndexServer.SordC.LBT_DOCUMENT)
				{
					// The _Thumbs folder is never exported.
					if (relNode.ShortName.CompareTo("_Thumbs") == 0)
					{
						continue;
					}

					ELOObjectKey ksFilter = relNode.Keys["RCAPTION"];
					ELOObjectKey ksFormat = relNode.Keys["RFORMAT"];
					ELOObjectKey ksQuality = relNode.Keys["RQUALITY"];
					ELOObjectKey ksSize = relNode.Keys["RSIZE"];

					// The four keys hold parallel value lists, one entry per rendition. RSIZE is
					// "width;height", so "800;600" gives Width 800 and Height 600. A folder with
					// captions replaces the inherited rendition list for its own subtree.
					if (ksFilter.Values.Length > 0)
					{
						detailsArray = new ELORenderDetails[ksFilter.Values.Length];
						for (int i1 = 0; i1 < ksFilter.Values.Length; i1++)
						{
							ELORenderDetails details = new ELORenderDetails();
							string[] sizes = ksSize.Values[i1].Split(';');

							details.AliasName = ksFilter.Values[i1];
							details.Format = ksFormat.Values[i1];
							details.Quality = int.Parse(ksQuality.Values[i1]);
							details.Height = int.Parse(sizes[1]);
							details.Width = int.Parse(sizes[0]);
							detailsArray[i1] = details;
						}
					}
					if (!Directory.Exists(dirName)) Directory.CreateDirectory(dirName);
					string newPath = System.IO.Path.Combine(dirName, relNode.ShortName);
					exportImageData(relNode, basePath, newPath, detailsArray, imageDescWriter, exportDir);
					// Once a top-level folder is finished, the list is cleared so later top-level
					// siblings start without renditions. At deeper levels, a list set by one
					// folder stays in effect for the later siblings in the same loop.
					if (basePath.Length == dirName.Length) detailsArray = null;
					continue;
				}
				// The memo holds XML with the image description and the front-page flag.
				ELORepositoryNode imageNode = m_wrapper.ReadNode(relNode.GUID, ReadNodeFlags.Memo);
				ELOImageXmlStream memo = ELOImageXmlStream.FromXmlText(imageNode.Memo);
				if (!Directory.Exists(dirName)) Directory.CreateDirectory(dirName);

				// The file name comes from the escaped short name, and the lowercased extension
				// reported by the download is appended after it.
				string destPath = Path.Combine(dirName, escapeFileName(imageNode.ShortName));

				string strFileExension = "";
				int fileSize = 0;
				string fileMD5 = string.Empty;
				MemoryStream msImage = new MemoryStream();
				// Execute the download of the content on the wrapper
				m_wrapper.DownloadDocument(imageNode.GUID, msImage, ref strFileExension, new ELOTransferStatus(), ref fileSize, ref fileMD5);
				destPath += "." + strFileExension.ToLower();

				msImage.Position = 0;
				using (FileStream fs = new FileStream(destPath, FileMode.Create, FileAccess.Write))
				{
					msImage.WriteTo(fs);
					msImage.Close();
					fs.Flush();
					fs.Close();
				}
				// Each image becomes a PHP array entry. String values go through escapePhpString
				// because they sit inside single quotes.
				imageDescWriter.WriteLine("\t$image = array();");
				imageDescWriter.WriteLine(string.Format("\t$image['id'] = '{0}';", imageNode.GUID));
				imageDescWriter.WriteLine(string.Format("\t$image['parentid'] = '{0}';", repNode.GUID));
				imageDescWriter.WriteLine(string.Format("\t$image['caption'] = '{0}';", escapePhpString(imageNode.ShortName)));
				imageDescWriter.WriteLine(string.Format("\t$image['original'] = '{0}';", escapePhpString(convertToRelPath(basePath, destPath))));
				imageDescWriter.WriteLine(string.Format("\t$image['description'] = '{0}';", escapePhpString(memo.Description)));
				imageDescWriter.WriteLine(string.Format("\t$image['displayfront'] = '{0}';", memo.DisplayOnFrontPage?"1":"0"));

				// Remembered so that purgeDirectory keeps this file.
				colExportedImages.Add(destPath);

				if (detailsArray != null)
				{
					// render image
					Bitmap rawImage = (Bitmap)Image.FromFile(destPath);
						
					foreach (ELORenderDetails details in detailsArray)
					{
						string renderPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(destPath), System.IO.Path.GetFileNameWithoutExtension(destPath)+"_"+details.AliasName);
							
						strFileExension = string.Empty;
						string strMimeType = string.Empty;
						ImageCodecInfo encoderInfo = null;

						// Fits the longer side of the source to the target and scales the other
						// side proportionally. A landscape 1600x1200 image with target 800x600
						// uses factor 0.5, giving 800x600. A portrait 1200x1600 image uses
						// 600/1600 = 0.375, giving 450x600. Square sources get the target width
						// and height unchanged.
						int imageHeight = details.Height;
						int imageWidth = details.Width;
						float scaleFactor = (float)imageHeight/(float)imageWidth;

						if (rawImage.Width > rawImage.Height)
						{
							scaleFactor = (float)imageWidth/rawImage.Width;
							imageHeight = System.Convert.ToInt32(rawImage.Height * scaleFactor);
						}
						else if (rawImage.Width < rawImage.Height)
						{
							scaleFactor = (float)imageHeight/rawImage.Height;
							imageWidth = System.Convert.ToInt32(rawImage.Width * scaleFactor);
						}

						// The quality parameter is attached for JPEG and PNG only; GIF is saved
						// with an empty parameter set. Any unrecognised format falls into the
						// default branch and is written as JPEG.
						EncoderParameters encParams = new EncoderParameters(0);
						EncoderParameter encParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)details.Quality);
						
						switch (details.Format.ToLower())
						{
							case "jpg":
							case "jpeg":
							default:
								strMimeType = "image/jpeg";
								strFileExension = ".jpg";
								encParams = new EncoderParameters(1);
								encParams.Param[0] = encParam;
								break;
							case "gif":
								strMimeType = "image/gif";
								strFileExension = ".gif";
								break;
							case "png":
								strMimeType = "image/png";
								strFileExension = ".png";
								encParams = new EncoderParameters(1);
								encParams.Param[0] = encParam;
								break;
						}
						// Takes the first installed encoder whose MIME type matches, ignoring
						// case.
						foreach (ImageCodecInfo codecInfo in ImageCodecInfo.GetImageEncoders())
						{
							if (string.Compare(codecInfo.MimeType, strMimeType, true) == 0)
							{
								encoderInfo = codecInfo;
								break;
							}
						}

						renderPath += strFileExension;

						// A rendition is redrawn only when the MD5 stored for its relative path
						// differs from the source image's MD5, or when the file is missing. Its
						// new hash is registered only after a successful save.
						if (m_fileList.CompareFileMD5(convertToRelPath(exportDir, renderPath), fileMD5) != 0 || !File.Exists(renderPath))
						{
							// create new bitmap with new size
							Bitmap newImage = new Bitmap( (Image)rawImage, imageWidth, imageHeight);

							using (Graphics gfx = System.Drawing.Graphics.FromImage(newImage))
							{
								// want to adjust image size but leave infos like resolution unchanged
								newImage.SetResolution(rawImage.HorizontalResolution, rawImage.VerticalResolution);

								// ensure high rendering quality
								gfx.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
								gfx.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
								gfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;

								// draw old image over new bitmap with defined size
								gfx.DrawImage(rawImage, 0, 0, imageWidth, imageHeight);
								gfx.Dispose();
							}

							using (Image image2Save = newImage)
							{
								// save created image to the given path
								image2Save.Save(renderPath, encoderInfo, encParams);
								image2Save.Dispose();

								m_fileList.RegisterFileMD5(convertToRelPath(exportDir, renderPath), fileMD5);
							}
						}
						// The PHP key is the rendition alias, and the value is the rendition's
						// path relative to the image root.
						imageDescWriter.WriteLine(string.Format("\t$image['{1}'] = '{0}';", escapePhpString(convertToRelPath(basePath, renderPath)), escapePhpString(details.AliasName)));
						colExportedImages.Add(renderPath);
					}

					// dispose the raw image
					rawImage.Dispose();
				}
				imageDescWriter.WriteLine(string.Format("\t$image_data['{0}'] = $image;", imageNode.GUID));
				// The original is recorded under its own relative path, so the next run can
				// compare against it.
				if (m_fileList.CompareFileMD5(convertToRelPath(exportDir, destPath), fileMD5) != 0) m_fileList.RegisterFileMD5(convertToRelPath(exportDir, destPath), fileMD5);
			}
			// Files left over from earlier runs are removed from subfolders only. The base folder
			// is skipped because it also holds imagedata.php.
			if (dirName != basePath && Directory.Exists(dirName)) purgeDirectory(dirName, colExportedImages);
		}

		/// <summary>
		/// Walks the property tree depth first and recurses before writing the current node. As a
		/// result, child blocks appear in the PHP files ahead of their parent's block. Each block
		/// resets $childArray before filling it, and PHP copies the array on assignment to
		/// children.
		/// </summary>
		private void exportPropertyData(ELORepositoryNode repNode, string dirName, StreamWriter writerObjectData, StreamWriter writerRelation)
		{
			StringBuilder strBldrArrayData = new StringBuilder();
			StringBuilder strBldrObjectData = new StringBuilder();

			strBldrArrayData.AppendLine("\t$childArray = array();");
			ELORepositoryNodeCollection childNodes = m_wrapper.CollectChildList(repNode.GUID, string.Empty, false, true, 1001);

			foreach (ELORepositoryNode relNode in childNodes)
			{
				// Children named like a language code are translation folders, so they are neither
				// listed as children nor recursed into.
				if (ELOGlobal.IsLangCode(relNode.ShortName)) continue;

				strBldrArrayData.AppendFormat("\t$childArray[] = '{0}';\r\n", relNode.GUID);
				if (relNode.ChildCount > 0)
				{
					exportPropertyData(relNode, dirName, writerObjectData, writerRelation);
				}
			}

			ELODocMask mainMask = m_wrapper.MaskCache[repNode.MaskID.ToString()];
			ELODocType docType = m_schema.DocTypes[mainMask.Name];

			if (docType != null)
			{
				string mainNodeID = repNode.GUID;
				string strObject = string.Empty;

				// Localizable objects take their values from the "de-DE" child. If that child is
				// missing, nothing is written for this node, although its children were already
				// written above.
				if (docType.IsLocalizable)
				{
					string strLanguageFilterPath = m_wrapper.GetArcPath(repNode.GUID, ELOIXWrapper.ELODelimiter, true);
					strLanguageFilterPath += ELOIXWrapper.ELODelimiter + "de-DE";
					string strObjectID = m_wrapper.LookupRepositoryPath(strLanguageFilterPath, ELOIXWrapper.ELODelimiter);
					if (strObjectID != string.Empty)
					{
						repNode = m_wrapper.ReadNode(strObjectID);
					}
					else
					{
						return;
					}
				}
				else
				{
					repNode = m_wrapper.ReadNode(repNode.GUID);
				}

				// The object is stored as its PHP serialize string inside a single-quoted literal.
				strObject = SerializeELOObject(repNode);
				strBldrObjectData.AppendFormat("\t$object_data['{0}'] = '{1}';\r\n", mainNodeID, escapePhpString(strObject));

				strBldrArrayData.AppendFormat("\t$relation_data['{0}']['type'] = '{1}';\r\n", mainNodeID, docType.ClassName);
				strBldrArrayData.AppendFormat("\t$relation_data['{0}']['children'] = $childArray;\r\n", mainNodeID);

				writerRelation.WriteLine(strBldrArrayData.ToString());
				writerObjectData.WriteLine(strBldrObjectData.ToString());
			}
		}

		/// <summary>
		/// Registers one language on the page and writes that language's HTML to
		/// dirName/&lt;langcode&gt;/&lt;alias&gt;.html. NAVCAP is used as the caption, with TITLE
		/// used when NAVCAP is empty.
		/// </summary>
		private void exportWebPageTranslation(ELORepositoryNode nodeWebPageTrans, ELORepositoryNode nodeWebPage, string dirName, WebPageDescriptor pageDesc)
		{
			ELORepositoryNodeCollection childNodes = m_wrapper.CollectChildList(nodeWebPageTrans.GUID, string.Empty, true, true);

			LangDescriptor ldescTrans = new LangDescriptor();

			ldescTrans.LangCode = nodeWebPageTrans.Keys.GetValue("LANGCODE", "neutral");
			ldescTrans.Description = nodeWebPageTrans.Keys.GetValue("DESC");
			ldescTrans.Caption = nodeWebPageTrans.Keys.GetValue("NAVCAP");

			if (ldescTrans.Caption == string.Empty) ldescTrans.Caption = nodeWebPageTrans.Keys.GetValue("TITLE");

			pageDesc.LangDescriptors.Add(ldescTrans);

			string strPageAlias = nodeWebPage.Keys.GetValue("ALIAS");

			string languageFolderPath = Path.Combine(dirName, ldescTrans.LangCode);
			string destinationPath = Path.Combine(languageFolderPath, strPageAlias+".html");

			Stream strmContent = null;

			if (!Directory.Exists(languageFolderPath)) Directory.CreateDirectory(languageFolderPath);

			foreach (ELORepositoryNode relNode in childNodes)
			{
				ELODocMask relMask = m_wrapper.MaskCache[relNode.MaskID.ToString()];
				ELODocType relDocType = m_schema.DocTypes[relMask.Name];

				if (relNode.Type >= EloixClient.IndexServer.SordC.LBT_DOCUMENT)
				{
					// Only the first document child is downloaded. If there is none, the language
					// is still registered but no HTML file is written.
					if (strmContent == null)
					{
						MemoryStream msContent = new MemoryStream();
						string strFileExtension = "";
						// Execute the download of the content on the wrapper
						m_wrapper.DownloadDocument(relNode.GUID, msContent, ref strFileExtension, new ELOTransferStatus());
						msContent.Position = 0;
						strmContent = msContent;
					}
				}
			}
			if (strmContent != null)
			{
				using (FileStream strmDestination = new FileStream(destinationPath, FileMode.Create, FileAccess.Write))
				{
					((MemoryStream)strmContent).WriteTo(strmDestination);
					strmDestination.Flush();
					strmContent.Close();
				}
			}
		}

		/// <summary>
		/// Runs in two passes. First it collects all pages from the content folder. Then it walks
		/// the navigation folder and emits a naventry, in navigation order, for each WebPage whose
		/// alias matches a collected page, with one caption element per language. The resulting
		/// navigation.xml is registered with an empty hash.
		/// </summary>
		public void ExportContentData(string dirName)
		{
			string strFolderNodeID = getFolderNodeID(PHPSpecialFolderType.Content);
			string strNavigationNodeID = getFolderNodeID(PHPSpecialFolderType.Navigation);
			WebPageDescriptorCollection colWebPages = new WebPageDescriptorCollection();

			ELORepositoryNode nodeFolder = m_wrapper.ReadNode(strFolderNodeID);
			exportContentData(nodeFolder, dirName, colWebPages, null);

			XmlDocument xmlDoc = new XmlDocument();
			XmlNode xmlRootNode = xmlDoc.AppendChild(xmlDoc.CreateElement("navigation"));
			XmlNode xmlNavEntries = xmlRootNode;
			ELORepositoryNodeCollection navFolderNodes = m_wrapper.CollectChildList(strNavigationNodeID, "", false, true, 1000);

			foreach (ELORepositoryNode relNode in navFolderNodes)
			{
				ELODocMask relMask = m_wrapper.MaskCache[relNode.MaskID.ToString()];
				ELODocType relDocType = m_schema.DocTypes[relMask.Name];

				if (relDocType == null) continue;

				switch (relDocType.ClassName)
				{
					case "WebPage":
						WebPageDescriptor wpdDescriptor = (WebPageDescriptor)colWebPages[relNode.Keys.GetValue("ALIAS")];
						// an alias with no page collected from the content folder gives no entry
						if (wpdDescriptor == null) continue;
						XmlNode xmlNewNode = xmlNavEntries.AppendChild(xmlDoc.CreateElement("naventry"));

						xmlNewNode.Attributes.SetNamedItem(xmlDoc.CreateAttribute("name")).InnerText = wpdDescriptor.AliasName;

						foreach (LangDescriptor ldesc in wpdDescriptor.LangDescriptors)
						{
							XmlNode xmlTranslationNode = xmlNewNode.AppendChild(xmlDoc.CreateElement("caption"));

							xmlTranslationNode.Attributes.SetNamedItem(xmlDoc.CreateAttribute("langcode")).InnerText = ldesc.LangCode;
							xmlTranslationNode.Attributes.SetNamedItem(xmlDoc.CreateAttribute("value")).InnerText = ldesc.Caption;
						}
						break;
				}
			}

			string expNodePath = Path.Combine(dirName, "navigation.xml");
			xmlDoc.Save(expNodePath);
			m_fileList.RegisterFileMD5(expNodePath, "");
		}

		/// <summary>
		/// Writes imagedata.php, which defines $image_data keyed by image ID. dirName is passed as
		/// both base and current folder, so the walk starts at the top level. The parent directory
		/// serves as the MD5 root, so the list keys include the image folder's own name.
		/// </summary>
		public void ExportImageData(string dirName)
		{
			if (!Directory.Exists(dirName)) Directory.CreateDirectory(dirName);

			string strFolderNodeID = getFolderNodeID(PHPSpecialFolderType.ImageData);
			ELORepositoryNode nodeFolder = m_wrapper.ReadNode(strFolderNodeID);

			FileStream fsImg = new FileStream(Path.Combine(dirName, "imagedata.php"), FileMode.Create, FileAccess.Write);
			StreamWriter swImg = new StreamWriter(fsImg, System.Text.Encoding.Default);
			swImg.WriteLine("<?php");
			swImg.WriteLine("\t$image_data = array();");
			exportImageData(nodeFolder, dirName, dirName, null, swImg, Path.GetDirectoryName(dirName));
			swImg.WriteLine("?>");
			swImg.Close();
		}

		/// <summary>
		/// Writes objectdata.php ($object_data keyed by node ID) and relation.php ($relation_data
		/// holding each node's type and child IDs). Both are filled by one recursive walk and
		/// closed with the PHP end tag.
		/// </summary>
		public void ExportPropertyData(string dirName)
		{
			if (!Directory.Exists(dirName)) Directory.CreateDirectory(dirName);
			string strFolderNodeID = getFolderNodeID(PHPSpecialFolderType.Properties);
			FileStream fsObject = new FileStream(Path.Combine(dirName, "objectdata.php"), FileMode.Create, FileAccess.Write);
			FileStream fsRelation = new FileStream(Path.Combine(dirName, "relation.php"), FileMode.Create, FileAccess.Write);
			StreamWriter swObject = new StreamWriter(fsObject, System.Text.Encoding.Default);
			StreamWriter swRelation = new StreamWriter(fsRelation, System.Text.Encoding.Default);
			ELORepositoryNode nodeFolder = m_wrapper.ReadNode(strFolderNodeID);

			swRelation.WriteLine("<?php");
			swRelation.WriteLine("\t$relation_data = array();");
			swObject.WriteLine("<?php");
			swObject.WriteLine("\t$object_data = array();");
			exportPropertyData(nodeFolder, dirName, swObject, swRelation);
			swRelation.WriteLine("?>");

			swObject.WriteLine("?>");
			swObject.Flush();
			swRelation.Flush();
			swObject.Close();
			swRelation.Close();
		}

		/// <summary>
		/// Writes one PHP file per doc type with a non-empty class name. import.classes.php then
		/// requires each of them in schema order.
		/// </summary>
		public void GenerateClassFiles(string dirName)
		{
			StringCollection classFiles = new StringCollection();

			if (!Directory.Exists(dirName)) Directory.CreateDirectory(dirName);
			foreach (ELODocType doctype in m_schema.DocTypes)
			{
				if (doctype.ClassName == string.Empty) continue;

				string filePath = Path.Combine(dirName, doctype.ClassName + ".php");
				using (FileStream fsClass = new FileStream(filePath, FileMode.Create, FileAccess.Write))
				{
					StreamWriter swClass = new StreamWriter(fsClass);
					StringBuilder sbClass = new StringBuilder();
					generateClassFile(sbClass, doctype);
					swClass.Write(sbClass.ToString());
					swClass.Flush();
					swClass.Close();
				}
				classFiles.Add(Path.GetFileName(filePath));
			}
			string filePathClasses = Path.Combine(dirName, "import.classes.php");
			StringBuilder sbMain = new StringBuilder();
			sbMain.AppendFormat("<?php\r\n");
			for (int i = 0; i < classFiles.Count; i++)
			{
				sbMain.AppendFormat("\trequire_once('{0}');\r\n", classFiles[i]);
			}
			sbMain.AppendFormat("?>");
			File.WriteAllText(filePathClasses, sbMain.ToString(), System.Text.Encoding.Default);
		}

		/// <summary>
		/// The list is replaced only when the file exists; otherwise the current list is kept.
		/// </summary>
		public void LoadExportFileList(string dirName)
		{
			string strFilePath = Path.Combine(dirName, "export.filelist.xml");
			if (File.Exists(strFilePath))
			{
				m_fileList = ELOPHPExportFileList.Load(strFilePath);
			}
		}

		public string SerializeELOObject(int objectid)
		{
			return SerializeELOObject(m_wrapper.ReadNode(objectid.ToString()));
		}

		/// <summary>
		/// Builds a PHP serialize string for the node. For example, class "Page" with a title "Hi"
		/// gives O:4:"Page":1:{s:5:"title";s:2:"Hi";}. Fields follow hashtable order, not schema
		/// order, and lengths are .NET character counts. Empty text values and empty arrays are
		/// left out, so the count covers only the fields present. An unknown doc type throws.
		/// </summary>
		public string SerializeELOObject(ELORepositoryNode repNode)
		{
			StringBuilder strBldrReturn = new StringBuilder();

			ELODocMask mask = m_wrapper.MaskCache[repNode.MaskID.ToString()];
			ELODocType docType = m_schema.DocTypes[mask.Name];

			if (docType == null) throw new Exception(string.Format("{0} doc type unknown within schema", mask.Name));

			// ExportTypes dictionary is (for serialization) called as follows:
			// entry = parent/result value format to serialize to
			// value = ExportDescriptor object containing format definition.
			//         ExportDescriptors may point to multiple source fields necessary to serialize one value.
			Hashtable htExportTypes = getExportTypes(docType);
			// We need a simple hashtable with all serializable values.
			Hashtable htExports = new Hashtable();

			// in a loop serialize the exportable values
			IDictionaryEnumerator typeEnum = htExportTypes.GetEnumerator();
			while (typeEnum.MoveNext())
			{
				string targetField = (string)typeEnum.Key;
				ExportDescriptor expDesc = (ExportDescriptor)typeEnum.Value;

				if (expDesc.ExportType == PHPExportType.Text)
				{
					ELOObjectKey koVal = repNode.Keys[expDesc.SourceFields["val"]];
					if (koVal == null || koVal.Value == string.Empty)
						continue;
					htExports.Add(targetField, koVal.Value);
				}
				else if (expDesc.ExportType == PHPExportType.Array)
				{
					ELOObjectKey koVal = repNode.Keys[expDesc.SourceFields["val"]];
					ELOObjectKey koIdx = null;

					// With more than one source field, the "idx" key supplies the array keys;
					// otherwise keys 0, 1, 2 and so on are generated.
					if (expDesc.SourceFields.Count > 1) koIdx = repNode.Keys[expDesc.SourceFields["idx"]];
					if (koVal == null || koVal.Values.Length == 0)
						continue;

					// Stored as flattened key/value pairs. For example, values ["a","b"] without
					// idx become ["0","a","1","b"] and are written as
					// a:2:{s:1:"0";s:1:"a";s:1:"1";s:1:"b";}.
					string[] arrVals = new string[koVal.Values.Length * 2];
					int pos = 0;
					int autoIndex = 0;

					for (int i = 0; i < koVal.Values.Length; i++)
					{
						if (koIdx == null) arrVals[pos++] = (autoIndex++).ToString();
						else arrVals[pos++] = koIdx.Values[i];
						arrVals[pos++] = koVal.Values[i];
					}
					htExports.Add(targetField, arrVals);
				}
			}
			strBldrReturn.AppendFormat("O:{0}:\"{1}\":", docType.ClassName.Length, docType.ClassName); // Begin typsignierte Kopfzeile
			strBldrReturn.AppendFormat("{0}:{{", htExports.Count); // Begin Inhalt mit anzahl serialisierter Werte

			// hash serialisieren
			IDictionaryEnumerator dicEnum = htExports.GetEnumerator();
			while (dicEnum.MoveNext())
			{
				string rootKey = (string)dicEnum.Key;
				object value = dicEnum.Value;

				strBldrReturn.AppendFormat("s:{0}:\"{1}\";", rootKey.Length, rootKey);

				if (value is string)
					strBldrReturn.AppendFormat("s:{0}:\"{1}\";", ((string)value).Length, (string)value);
				else if (value is string[])
				{
					string[] arrVals = (string[])value;
					// The element count is half the flattened length, because each pair counts
					// once.
					strBldrReturn.AppendFormat("a:{0}:{{", arrVals.Length / 2);
					for (int i = 0; i < arrVals.Length; i++)
					{
						strBldrReturn.AppendFormat("s:{0}:\"{1}\";", arrVals[i].Length, arrVals[i]);
					}
					strBldrReturn.AppendFormat("}}");
				}
			}
			strBldrReturn.AppendFormat("}}"); // Ende Inhalt
			return strBldrReturn.ToString();
		}

		/// <summary>
		/// Saves the MD5 list so that the next run, after LoadExportFileList, can skip unchanged
		/// renditions.
		/// </summary>
		public void SaveExportFileList(string dirName)
		{
			string strFilePath = Path.Combine(dirName, "export.filelist.xml");
			m_fileList.Save(strFilePath);
		}
	}
}
