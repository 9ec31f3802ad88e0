using DevelopAddin;
using Npgsql;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DevelopAddin.Tests
{
	/// <summary>
	/// The local test database that .ci/run creates; every test starts with the add-in pointed at it
	/// </summary>
	public class Database
	{
		public const string ConnectionString = "Host=localhost;Database=developaddin;Username=developaddin;Password=developaddin";

		public Database()
		{
			Common.Instance().SetConnectionString(ConnectionString);
		}

		public static void Execute(string sql)
		{
			using(NpgsqlConnection conn = new NpgsqlConnection(ConnectionString))
			{
				conn.Open();
				new NpgsqlCommand(sql, conn).ExecuteNonQuery();
			}
		}
	}
}
