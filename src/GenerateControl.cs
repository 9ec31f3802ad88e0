/*
 * Turns a database table's column list into an XML entity description, then runs that XML through
 * XSLT stylesheets to produce class source text. GetClassSourceCode reads the columns through
 * DataAccess, fills an Entity and serializes it with DataSerializer. GetSourceCode passes that XML
 * string to GenerateSourceCode, which loads the stylesheets named by GetXSLTPath from the install
 * location, transforms with the in-memory TransferToXml and fills text placeholders. GetNameSpace
 * and GetLocal derive a namespace and a folder from the first item selected in the Visual Studio
 * solution.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Collections;
using System.Windows.Forms;

namespace DevelopAddin
{
	/// <summary>
	/// GenerateControl 的摘要说明。
	/// </summary>
	public class GenerateControl
	{
		public GenerateControl()
		{}
		/// <summary>
		/// GetTables
		/// </summary>
		/// <returns>ArrayList</returns>
		public static ArrayList GetTables()
		{
			try
			{
				DataSet ds;
				ArrayList arr=new ArrayList();
				DataAccess da=DataAccess.Instance();
				ds=da.GetTables();
				foreach(DataRow dr in ds.Tables[0].Rows)
				{
					arr.Add(dr["TABLE_NAME"]);
				}
				return arr;
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// get namespace path
		/// </summary>
		/// <returns>string</returns>
		public static string GetNameSpace(EnvDTE._DTE dte)
		{
			string namespaces=null;
			if(dte.SelectedItems!=null)
			{
				string path=null;
				EnvDTE.SelectedItem item=dte.SelectedItems.Item(1);
				// A selected project gives its folder name, e.g. "C:\Src\Shop\Shop.csproj" is cut
				// to "C:\Src\Shop", then "Shop".
				if(item.ProjectItem==null&&item.Project!=null)
				{
					path=item.Project.FullName;
					path=path.Substring(0,path.LastIndexOf("\\"));
					namespaces=path.Substring(path.LastIndexOf("\\")+1);	
				}
				else if(item.Project==null&&item.ProjectItem!=null)
				{
					// paths becomes the parent of the project folder with its trailing backslash,
					// e.g. "C:\Src\". An item "C:\Src\Shop\Model\Order.cs" is cut to
					// "Shop\Model\Order.cs", and the file part is dropped, giving "Shop.Model". A
					// folder item ends with a backslash, "C:\Src\Shop\Model\", which yields the
					// same "Shop.Model".
					string paths=item.ProjectItem.ContainingProject.FullName;
					paths=paths.Substring(0,paths.LastIndexOf("\\"));
					paths=paths.Substring(0,paths.LastIndexOf("\\")+1);
					path=item.ProjectItem.get_FileNames(1);
					path=path.Substring(paths.Length);
					if(path.EndsWith("\\"))
					{
						path=path.Substring(0,path.Length-1);
						namespaces=path.Replace("\\",".");
					}
					else
					{
						path=path.Substring(0,path.LastIndexOf("\\"));
						namespaces=path.Replace("\\",".");
					}
				}
			}
			return namespaces;
		}
		/// <summary>
		/// Serializer
		/// </summary>
		/// <param name="entity">Entity</param>
		/// <returns>string</returns>
		public static string DataSerializer(Entity entity)
		{
			try
			{
				//实例化StringWriter
				System.IO.StringWriter sw = new System.IO.StringWriter();

				//实例化XmlSerializer
				System.Xml.Serialization.XmlSerializer xz = new System.Xml.Serialization.XmlSerializer(typeof(Entity));

				//交数据序列化到StringWriter
				xz.Serialize(sw,entity);

				//取得字符串
				string outString = sw.ToString();
				sw.Close();
				outString=outString.Replace("utf-16","utf-8");
				outString=outString.Replace("UTF-16","UTF-8");

				//返回字符串
				return outString;
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// TransferToXml
		/// </summary>
		/// <param name="sourceFileName"></param>
		/// <param name="xsltFileName"></param>
		/// <param name="destFileName"></param>
		public static void TransferToXml(string sourceFileName,string xsltFileName,string destFileName)
		{
			XmlTextWriter _writer=null;
			try
			{
				// The destination file is overwritten if it exists; the writer is closed when the
				// transform throws.
				_writer =new XmlTextWriter(destFileName,System.Text.Encoding.GetEncoding("UTF-8"));

				_writer.Formatting = Formatting.Indented;//格式控制
   
				_writer.Indentation=4; 
            
				//加载XSLT
				System.Xml.Xsl.XslTransform _xslTransform =new XslTransform();
				_xslTransform.Load(xsltFileName);
				//定义文档源
				System.Xml.XPath.XPathDocument xpathDoc =new XPathDocument(sourceFileName);   
				_xslTransform.Transform(xpathDoc,null,_writer);
				_writer.Close();
			}
			catch(Exception ex)
			{
				if(_writer!=null)_writer.Close();
				throw ex;
			}
		}

		/// <summary>
		/// Transform the document with the xslt and return the result
		/// </summary>
		/// <param name="document"></param>
		/// <param name="xslt"></param>
		/// <returns>string</returns>
		public static string TransferToXml(System.Xml.XmlDocument document,System.Xml.Xsl.XslTransform xslt)
		{
			try
			{
				System.Xml.XmlElement xmlRoot;
				System.Xml.XPath.XPathNavigator xpathNavigator;
				xmlRoot = document.DocumentElement;
				xpathNavigator = xmlRoot.CreateNavigator();
				StringWriter _writer =new StringWriter();
				xslt.Transform(xpathNavigator,null,_writer);	
				string SourceCode=_writer.ToString();
				_writer.Close();
				SourceCode=SourceCode.Replace("utf-16","utf-8");
				SourceCode=SourceCode.Replace("UTF-16","UTF-8");
				return SourceCode;
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Get Xml node by path
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static System.Xml.XmlNode SelectNode(string path)
		{
			string filename=Common.Instance().GetInstallLocation()+"IxronexAddin.config";
			System.Xml.XmlDocument doc=new XmlDocument();
			doc.Load(filename);
			System.Xml.XmlNode node=doc.SelectSingleNode(path);
			return node;
		}
		
		/// <summary>
		/// get XSLT path
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		private static ArrayList GetXSLTPath(string name)
		{
			try
			{
				ArrayList al=new ArrayList();
				al.Add("XSLT\\ToEntityClass.xslt");
				return al;
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// GenerateSourceCode
		/// </summary>
		/// <param name="path">xslt path</param>
		/// <param name="textbox"></param>
		/// <param name="namespacestr">namespacestr</param>
		/// <returns>string</returns>
		private static ArrayList GenerateSourceCode(ArrayList path,string textbox,string namespacestr,string FullName)
		{
			try
			{
				string code;
				ArrayList sourceCode=new ArrayList();
				System.Xml.XmlDocument doc=new XmlDocument();
				doc.LoadXml(textbox);
				
				System.Xml.Xsl.XslTransform _xslTransform =new XslTransform();
				foreach(string arrname in path)
				{
					_xslTransform.Load(Common.Instance().GetInstallLocation()+arrname);
					code=TransferToXml(doc,_xslTransform).Trim();
					// "(namespace)" is replaced only for a non-null namespace, and "(filename)"
					// only when FullName is also non-empty.
					if(namespacestr!=null)
					{
						code=code.Replace("(namespace)",namespacestr);
						if(FullName!="")code=code.Replace("(filename)",FullName);
					}
					sourceCode.Add(code);
				}
				return sourceCode;
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// 获取代码资源
		/// </summary>
		/// <param name="name">表名称</param>
		/// <param name="textbox"></param>
		/// <param name="namespacestr"></param>
		/// <returns></returns>
		public static ArrayList GetSourceCode(string name,string textbox,string namespacestr,string FullName)
		{
			try
			{
				return GenerateSourceCode(GetXSLTPath(name),textbox,namespacestr,FullName);
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// get Project path
		/// </summary>
		/// <returns>string</returns>
		public static string GetLocal(EnvDTE._DTE DTE)
		{
			try
			{
				string path=null;
				if(DTE.SelectedItems!=null)
				{
					EnvDTE.SelectedItem item=DTE.SelectedItems.Item(1);
					if(item.ProjectItem==null&&item.Project!=null)
					{
						path=item.Project.FullName;
						path=path.Substring(0,path.LastIndexOf("\\"));
					}
					else if(item.Project==null&&item.ProjectItem!=null)
					{
						string paths=item.ProjectItem.ContainingProject.FullName;
						path=paths.Substring(0,paths.LastIndexOf("\\"));
					}
				}
				return path;
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// GetClassSourceCode
		/// </summary>
		/// <param name="tablename"></param>
		/// <returns></returns>
		public static string GetClassSourceCode(string tablename)
		{
			try
			{
				Fields fls=new Fields();
				DataSet ds;
				DataAccess da=DataAccess.Instance();
				ds=da.GetColumn(tablename);
				Field fl;
				foreach(DataRow dr in ds.Tables[0].Rows)
				{
					fl=new Field();
					fl.Name=dr["COLUMN_NAME"].ToString();
					fl.Length=Convert.ToInt32(dr["LENGTH"]);
					fl.DataType=dr["TYPE_NAME"].ToString();
					fl.Remark=dr["REMARKS"].ToString();
					fls.Add(fl);
				}
				Entity entity=new Entity();
				entity.EntityTypeName=tablename;
				entity.FieldsList=fls;
				return GenerateControl.DataSerializer(entity);
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
	}
}
