/*
 * Fills a Word template with a stored document's metadata and stores the result back as a new
 * version. When no file is given, Compile downloads the document's current version to a temp file.
 * It flattens the Sord's public properties and index lines into a one-row DataTable named Object
 * and passes a DataSet holding that table and an empty Map table to WordTemplateCompiler. The
 * output is written next to the source with a _compiled suffix unless dstFileName is given.
 */
using EloixClient.IndexServer;
using Belveza.Documents.Compilation;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
  public class ELOWordDocumentCompiler
  {
    ELOIXWrapper m_ixWrapper = null;


    public string ValueDelimiter { get; set; } = ", ";
    public CultureInfo CultureInfo { get; set; }
    public string DateFormat { get; set; }


    public ELOWordDocumentCompiler(ELOIXWrapper ixWrapper)
    {
      m_ixWrapper = ixWrapper;
    }

    /// <summary>
    /// Reads the node through the wrapper and compiles it with default file names, so unless
    /// convertToPdf is set, the compiled file is stored as a new version.
    /// </summary>
    public void Compile(string objectId, bool convertToPdf = false)
    {
      ELORepositoryNode node = m_ixWrapper.ReadNode(objectId);
      Compile(node, null, null, false, convertToPdf);
    }

    public void Compile(EloixClient.IndexServer.Sord sord, string fileName, string dstFileName = null, bool includeMap = false,  bool convertToPdf = false)
    {
      using (WebClient wc = new WebClient())
      {
      if (string.IsNullOrEmpty(fileName)) // download document version to temp file
      {
        string downloadUrl = sord.docVersion.url;
        string ext = sord.docVersion.ext;
        if (!ext.StartsWith("."))
          ext = "." + ext;
        // The temp file is named by the object's GUID plus the version extension, so repeated
        // compiles of one object reuse the same path.
        string srcFileName = Path.Combine(Path.GetTempPath(), sord.guid + ext);
        wc.DownloadFile(downloadUrl, srcFileName);
        fileName = srcFileName;
      }

      ELODocMask maskComplete = m_ixWrapper.MaskCache[sord.maskName];

      System.Data.DataTable dtb = new System.Data.DataTable();
      System.Data.DataTable dmap = new System.Data.DataTable();

      DataSet dstemplate = new System.Data.DataSet();
      dtb.TableName = "Object";
      dmap.TableName = "Map";
      DataRow row = dtb.NewRow();
      dtb.Rows.Add(row);
      foreach (PropertyInfo pinfo in sord.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty))
      {
        if (pinfo != null)
        {
          string columnName = pinfo.Name;
          object value = pinfo.GetValue(sord, null);
          if(value is System.Collections.IList)
          {
            continue; // we need to skip lists cause of DataTable can not work with IList for display columns
          }

          try
          {
            if (!dtb.Columns.Contains(columnName))
            {
              // Columns take the property's CLR type, and any property the DataTable cannot hold
              // or assign is skipped by the empty catch.
              dtb.Columns.Add(columnName, pinfo.PropertyType);
            }
            row[columnName] = value;
          }
          catch (Exception)
          {

          }
        }
      }

      if (sord.objKeys != null)
      {
        foreach (ObjKey lineInfo in sord.objKeys)
        {
          string lineName = lineInfo.name;
          string lineValue = String.Empty;


          if (!dtb.Columns.Contains(lineName))
          {
            dtb.Columns.Add(lineName,typeof(string));
          }

          if (lineInfo.data != null && lineInfo.data.Length > 0)
          {
            // Multi-value index lines become one string joined with ValueDelimiter, and a line
            // without data is written as an empty string.
            lineValue = String.Join(ValueDelimiter, lineInfo.data);
          }

          row[lineName] = lineValue;
        }
      }

      dstemplate.Tables.Add(dtb);
      dstemplate.Tables.Add(dmap);

      bool cleanupTempDstFile = false;
      if (string.IsNullOrEmpty(dstFileName))
      {
        dstFileName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "_compiled" + Path.GetExtension(fileName));
        cleanupTempDstFile = true;
      }
        WordTemplateCompiler wtc = new WordTemplateCompiler();
        if(CultureInfo!=null)
          wtc.CultureInfo = CultureInfo;

        wtc.CompileTemplate(dstemplate, fileName, dstFileName, null, "Object");

        // The check runs after compilation, so the compiled file already exists when the exception
        // is thrown, and no version is stored.
        if (convertToPdf)
        {
          throw new NotSupportedException("Conversion to PDF is not supported yet");
        }

        if (cleanupTempDstFile)
        {
          // Storing happens only when the destination name was generated here; a histCount of 4
          // gives the version label "5.0".
          ELOStoreDocumentOptions dopt = new ELOStoreDocumentOptions();
          dopt.Comment = "Compiled version";
          dopt.Version = (sord.histCount + 1).ToString() + ".0";
          dopt.FileName = dstFileName;

          m_ixWrapper.StoreDocumentVersion(dopt, null);
        }
      }
    }
  }
}
