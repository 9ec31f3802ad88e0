using System;
using System.Collections;

namespace DevelopAddin
{
	/// <summary>
	/// 数据库表的实体描述，由 XmlSerializer 写成 XSLT 的输入
	/// </summary>
	public class Entity
	{
		/// <summary>
		/// 表名称
		/// </summary>
		public string EntityTypeName;
		/// <summary>
		/// 表的字段
		/// </summary>
		public Fields FieldsList;
	}

	/// <summary>
	/// Field 的集合，每一项写成一个 Field 元素
	/// </summary>
	public class Fields : CollectionBase
	{
		public int Add(Field field)
		{
			return this.List.Add(field);
		}

		public Field this[int index]
		{
			get{return (Field)this.List[index];}
		}
	}

	/// <summary>
	/// 表的一个字段
	/// </summary>
	public class Field
	{
		public string Name;
		public int Length;
		public string DataType;
		public string Remark;
	}
}
