/*
 * Keeps the add-in's settings behind a lazily created single instance. The install folder comes
 * from where the assembly was loaded. The connection string is read from and written to the
 * ConnectionString node that GenerateControl.SelectNode returns. Writing saves that node's owner
 * document as IxronexAddin.config in the install folder.
 */
using System;
using System.IO;

namespace DevelopAddin
{
	/// <summary>
	/// 插件的设置：安装位置和数据库连接字符串（保存在 IxronexAddin.config）
	/// </summary>
	public class Common
	{
		private static Common instance=null;

		private Common()
		{}

		public static Common Instance()
		{
			if(instance==null)
			{
				instance=new Common();
			}
			return instance;
		}

		/// <summary>
		/// 插件程序集所在的文件夹，以路径分隔符结尾
		/// </summary>
		public string GetInstallLocation()
		{
			// CodeBase is a file URI, and LocalPath turns it into a file-system path. The trailing
			// separator lets callers append a file name directly, as in GetInstallLocation() +
			// "IxronexAddin.config".
			return Path.GetDirectoryName(new Uri(typeof(Common).Assembly.CodeBase).LocalPath)+Path.DirectorySeparatorChar;
		}

		public string GetConnectionString()
		{
			return GenerateControl.SelectNode("configuration/ConnectionString").InnerText;
		}

		/// <summary>
		/// 把连接字符串写回 IxronexAddin.config
		/// </summary>
		public void SetConnectionString(string connectionString)
		{
			System.Xml.XmlNode node=GenerateControl.SelectNode("configuration/ConnectionString");
			node.InnerText=connectionString;
			node.OwnerDocument.Save(this.GetInstallLocation()+"IxronexAddin.config");
		}
	}
}
