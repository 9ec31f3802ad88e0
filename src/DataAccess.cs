/*
 * Lists the tables of the current PostgreSQL schema, and the columns of one table, from
 * information_schema. Each result is a DataSet whose quoted aliases keep the upper-case column
 * names. Both queries run through Query, which opens a new connection from Common's connection
 * string on every call.
 */
using System;
using System.Data;
using Npgsql;

namespace DevelopAddin
{
	/// <summary>
	/// 读取 PostgreSQL 数据库的表和字段，列名与 GenerateControl 所读的一致
	/// </summary>
	public class DataAccess
	{
		private static DataAccess instance=null;

		private DataAccess()
		{}

		public static DataAccess Instance()
		{
			if(instance==null)
			{
				instance=new DataAccess();
			}
			return instance;
		}

		/// <summary>
		/// 当前模式下的表，按名称排序（TABLE_NAME）
		/// </summary>
		public DataSet GetTables()
		{
			return this.Query("SELECT table_name AS \"TABLE_NAME\" FROM information_schema.tables"
				+" WHERE table_schema=current_schema() AND table_type='BASE TABLE' ORDER BY table_name",null);
		}

		/// <summary>
		/// 表的字段，按字段顺序（COLUMN_NAME, TYPE_NAME, LENGTH, REMARKS）
		/// </summary>
		public DataSet GetColumn(string tablename)
		{
			// LENGTH falls back from character length to numeric precision to 0, so varchar(20)
			// gives 20, numeric(8,2) gives 8 and date gives 0. REMARKS is the column comment,
			// found through the schema-qualified, %I-quoted regclass, or '' when there is none.
			return this.Query("SELECT column_name AS \"COLUMN_NAME\", data_type AS \"TYPE_NAME\","
				+" COALESCE(character_maximum_length,numeric_precision,0) AS \"LENGTH\","
				+" COALESCE(col_description(format('%I.%I',table_schema,table_name)::regclass,ordinal_position),'') AS \"REMARKS\""
				+" FROM information_schema.columns WHERE table_schema=current_schema() AND table_name=@tablename"
				+" ORDER BY ordinal_position",tablename);
		}

		private DataSet Query(string sql,string tablename)
		{
			DataSet ds=new DataSet();
			using(NpgsqlConnection conn=new NpgsqlConnection(Common.Instance().GetConnectionString()))
			{
				NpgsqlDataAdapter adapter=new NpgsqlDataAdapter(sql,conn);
				// GetTables passes null, so only GetColumn binds @tablename, and it does so as a
				// parameter rather than as text in the SQL.
				if(tablename!=null)
				{
					adapter.SelectCommand.Parameters.AddWithValue("tablename",tablename);
				}
				// Fill opens the closed connection and closes it again; the using block then
				// disposes it.
				adapter.Fill(ds);
			}
			return ds;
		}
	}
}
