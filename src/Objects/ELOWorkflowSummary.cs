using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Text;
using System.Xml.Xsl;
using System.Data;
using System.Xml.XPath;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
	[XmlRoot("workflowsummary")]
	public class ELOWorkflowSummary
	{
		private ELOWorkflowDiagram m_diagram = null;
		private ELORepositoryNode m_repNode = null;

		public ELOWorkflowSummary()
		{
		}

		public ELOWorkflowSummary(ELOWorkflowDiagram diag, ELORepositoryNode repNode)
		{
			m_diagram = diag;
			m_repNode = repNode;
		}

		[XmlElement("repositorynode")]
		public ELORepositoryNode RepositoryNode
		{
			get { return m_repNode; }
			set { m_repNode = value; }
		}

		[XmlElement("workflowdiagram")]
		public ELOWorkflowDiagram WorkflowDiagram
		{
			get { return m_diagram; }
			set { m_diagram = value; }
		}

		/// <summary>
		///    Transformiert die XML-Instanz auf Grundlage einer gegebenen XSL-Datei.
		///    Die Transformation wird nachdem unter einem gegebenen Namen gespeichert.
		/// </summary>
		/// <param name="xslFileName">Der Name der XSL-Datei.</param>
		/// <param name="outputFileName">Der Name der Datei, an welche die resultierende Instanz übergeben wird.</param>
		/// <exception cref="FileNotFoundException">Wird genworfen falls die XSL-Datei nicht gefunden werden kann.</exception>
		public void Transform(string xslFileName, string outputFileName)
		{
			//XSL-Datei in Speicher laden
			XslCompiledTransform xslTransform = new XslCompiledTransform();
			xslTransform.Load(xslFileName);
			//TRansformation aufrufen
			Transform(xslTransform, outputFileName);
		}

		/// <summary>
		///    Transformiert diese XML-Instanz mithilfe einer gege-
		///    benen XSL-Datei und speichert das Ergebnis unter
		///    dem gegebenen Dateinamen.
		/// </summary>
		/// <param name="xslTransform">Das kompilierte XSL-Ding.</param>
		/// <param name="outputFileName">Der Dateiname</param>
		public void Transform(XslCompiledTransform xslTransform, string outputFileName)
		{
            using (FileStream fs = new FileStream(outputFileName, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				Transform(xslTransform, fs);
			}
		}

		/// <summary>
		///    Transformiert und schreibt das Ergebnis in den gegebenen Stream.
		/// </summary>
		/// <param name="xslTransform">Das kompilierte XSL</param>
		/// <param name="stm">Der Stream, an den die Instanz zu schreiben ist.</param>
		public void Transform(XslCompiledTransform xslTransform, Stream stm)
		{
			using (MemoryStream sourceStream = new MemoryStream())
			using (MemoryStream resultStream = new MemoryStream())
			{
				//aktuelle Instanz in memstream schreiben (das ist nötig, da XmlTextReader selbst keinen Stream lesen kann)
				this.Save(sourceStream);
				//Das XsltTransform-Objekt arbeitet Cursor basiert.
				//DOM-Knoten ist daher in einen XPathNavigator umzuwandeln.
				sourceStream.Position = 0;
				XPathDocument xp = new XPathDocument(sourceStream);

				//memory stream zum Schreiben einrichten...
				 XmlTextWriter xtWriter = new XmlTextWriter(resultStream, Encoding.UTF8);

				//Transfomation ausführen (und zwar in memstream)
				xslTransform.Transform(xp, null, xtWriter);
				xtWriter.Flush();

				//memstream in den gegebenen Ziel-Stream übergeben (am Anfang positionieren!)
				resultStream.Position = 0;
				resultStream.WriteTo(stm);

				//XmlTextWriter wird nicht mehr benötigt
				xtWriter.Close();
			}
		}


		/// <summary>
		///    Speichert die XML-Instanz in der Datei fileName.
		/// </summary>
		/// <param name="fileName">Der Dateiname</param>
		public void Save(string fileName)
		{
			using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
			{
				this.Save(fs);

			}
		}

		/// <summary>
		///    Speichert die XML-Instanz des Knoten in den 
		///    memstream memstream.
		/// </summary>
		/// <param name="memstream">Der Stream in den schreiben</param>
		public void Save(Stream memstream)
		{
			XmlSerializer ser = new XmlSerializer(typeof(ELOWorkflowSummary));
			ser.Serialize(memstream, this);

		}


	}

	public class ELOWorkflowTable : DataTable
	{
		public ELOWorkflowTable() : base()
		{
			Columns.Add("Id", typeof(Int32));
			Columns.Add("Name", typeof(string));
			Columns.Add("Hidden", typeof(bool));
			Columns.Add("Diagram", typeof(ELOWorkflowDiagram));
			Columns.Add("StartManually", typeof(bool));
		}

		protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
		{
			return new ELOWorkflowTableRow(builder);
		}
	}

	public class ELOWorkflowTableRow : DataRow
	{
		public ELOWorkflowTableRow(DataRowBuilder builder) : base(builder)
		{ }

		public ELOWorkflowDiagram Diagram
		{
			get
			{
				return (ELOWorkflowDiagram)this["Diagram"];
			}
			set
			{
				this["Diagram"] = value;
			}
		}
		public Int32 Id
		{
			get
			{
				return (Int32)this["Id"];
			}
			set
			{
				this["Id"] = value;
			}
		}
		public bool Hidden
		{
			get
			{
				return (bool)this["Hidden"];
			}
			set
			{
				this["Hidden"] = value;
			}
		}

		public string Name
		{
			get
			{
				return (string)this["Name"];
			}
			set
			{
				this["Name"] = value;
			}
		}

		public string OwnerName
		{
			get
			{
				return Diagram.OwnerName;
			}
			set
			{
				Diagram.OwnerName = value;
			}
		}

		public Int32 OwnerID
		{
			get
			{
				return Diagram.OwnerID;
			}
			set
			{
				Diagram.OwnerID = value;
			}
		}

		public bool StartManually
		{
			get
			{
				return (bool)this["StartManually"];
			}
			set
			{
				this["StartManually"] = value;
			}

		}

		public string TemplateName
		{
			get
			{
				return Diagram.TemplateName;
			}
			set
			{
				Diagram.TemplateName = value;
			}
		}
	}
}
