/*
 * Runs against the local test database, which the Database base constructor sets as the connection
 * string before each test. The tests check that the string round-trips through the saved config
 * file. They check that GenerateControl.GetTables lists tables by name. They check that an
 * unreachable server makes it throw.
 */
using System.Collections;
using System.Xml;
using Xunit;

namespace DevelopAddin.Tests
{
	public class DataTests : Database
	{
		[Fact]
		public void SetConnectionStringIsSavedInTheConfigAndReadBack()
		{
			Common.Instance().SetConnectionString("Host=db.local;Database=shop");

			XmlDocument config = new XmlDocument();
			config.Load(Common.Instance().GetInstallLocation() + "IxronexAddin.config");
			Assert.Equal("Host=db.local;Database=shop", config.SelectSingleNode("configuration/ConnectionString").InnerText);
			Assert.Equal("Host=db.local;Database=shop", Common.Instance().GetConnectionString());
		}

		[Fact]
		public void GetTablesListsTheTablesOfTheDatabase()
		{
			Execute("DROP TABLE IF EXISTS customer; CREATE TABLE customer (id integer); DROP TABLE IF EXISTS product; CREATE TABLE product (id integer)");

			ArrayList tables = GenerateControl.GetTables();

			Assert.Contains("customer", tables.ToArray());
			// customer sorts before product, so this checks the order of the list as well as its
			// content.
			Assert.True(tables.IndexOf("customer") < tables.IndexOf("product"));
		}

		[Fact]
		public void GetTablesThrowsWhenTheStringReachesNoDatabase()
		{
			// Port 1 on localhost gives no database to reach. The next test's constructor writes
			// the test database string back.
			Common.Instance().SetConnectionString("Host=localhost;Port=1;Database=developaddin;Username=developaddin");

			Assert.ThrowsAny<System.Exception>(() => GenerateControl.GetTables());
		}
	}
}
