/*
 * Drives the add-in through the Studio window. Each test builds a Shop project in a fresh
 * temporary folder and starts Studio with that project selected, optionally with a folder or file
 * inside it. The test then clicks the Tools entries the add-in added. A click asks the add-in
 * QueryStatus and then Exec. The namespace, location, source-code and XSLT helpers of
 * GenerateControl are also called directly.
 */
using System.IO;
using System.Windows.Forms;
using VisualStudio;
using Xunit;

namespace DevelopAddin.Tests
{
	/// <summary>
	/// The add-in started by the Visual Studio stand-in, with a project Shop selected
	/// </summary>
	public class StudioTests : Database
	{
		/// <summary>
		/// A random folder per test instance keeps each test's project and generated files apart.
		/// </summary>
		private string projectFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Shop");

		public StudioTests()
		{
			Directory.CreateDirectory(Path.Combine(this.projectFolder, "Models"));
			File.WriteAllText(Path.Combine(this.projectFolder, "Shop.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\" />");
		}

		private Studio Start(params string[] selection)
		{
			// The project file is always the first argument, and Studio reads at most one
			// selection after it. "Models/" keeps its trailing slash, so Studio treats it as a
			// folder and new items land inside Models.
			string[] args = new string[selection.Length + 1];
			args[0] = Path.Combine(this.projectFolder, "Shop.csproj");
			for(int i = 0; i < selection.Length; i++)
			{
				args[i + 1] = Path.Combine(this.projectFolder, selection[i]);
			}
			return new Studio(args);
		}

		private static frmMain OpenMainForm(Studio studio)
		{
			// The click runs QueryStatus and Exec at once. The loop then matches on this Studio's
			// DTE, because forms from other tests may still be open. It returns null when no
			// visible form matched.
			studio.Tools.MenuItems[0].PerformClick();
			foreach(Form form in Application.OpenForms)
			{
				if(form is frmMain && ((frmMain)form).DTE == studio.DTE && form.Visible)
				{
					return (frmMain)form;
				}
			}
			return null;
		}

		[Fact]
		public void StartPutsBothCommandsOnTheToolsMenuAndOpensTheMainForm()
		{
			Studio studio = this.Start();

			// The first entry opens frmMain; the second sets the connection string.
			Assert.Equal(2, studio.Tools.MenuItems.Count);
			Assert.Equal("设定数据库连接字符串", studio.Tools.MenuItems[1].Text);
			Assert.NotNull(OpenMainForm(studio));
		}

		[Fact]
		public void GenerateWritesTheEntityClassOfTheHighlightedTableIntoTheProject()
		{
			// One column each of integer, numeric, date and commented varchar, so the class shows
			// each type mapping and the comment as a doc line.
			Execute("DROP TABLE IF EXISTS invoice; CREATE TABLE invoice (id integer, amount numeric(8,2), issued date, note varchar(20));"
				+ " COMMENT ON COLUMN invoice.note IS '备注'");
			frmMain form = OpenMainForm(this.Start());

			((CheckedListBox)form.Controls["chkTable"]).SelectedItem = "invoice";
			((Button)form.Controls["cmdView"]).PerformClick();

			// With only the project selected, Studio's AddNewItem creates the file beside
			// Shop.csproj and Paste writes the clipboard text into it.
			string code = File.ReadAllText(Path.Combine(this.projectFolder, "invoice.cs"));
			Assert.Contains("namespace Shop", code);
			Assert.Contains("public class invoice", code);
			Assert.Contains("public int Id", code);
			Assert.Contains("public decimal Amount", code);
			Assert.Contains("public DateTime Issued", code);
			Assert.Contains("/// 备注", code);
		}

		[Fact]
		public void GetNameSpaceOfASelectedFolderIsTheProjectFolderAndItsPath()
		{
			Assert.Equal("Shop.Models", GenerateControl.GetNameSpace(this.Start("Models/").DTE));
		}

		[Fact]
		public void GetLocalOfASelectedItemIsTheProjectFolder()
		{
			// Studio hands paths over with backslashes, so the expected folder is converted the
			// same way. Order.cs need not exist.
			Assert.Equal(this.projectFolder.Replace('/', '\\'), GenerateControl.GetLocal(this.Start("Models/Order.cs").DTE));
		}

		[Fact]
		public void GetSourceCodeLeavesThePlaceholdersWithoutANamespace()
		{
			Entity entity = new Entity();
			entity.EntityTypeName = "orders";
			entity.FieldsList = new Fields();

			// A null DTE gives no project, so the (namespace) and (filename) placeholders stay
			// unreplaced.
			string code = (string)GenerateControl.GetSourceCode("orders", GenerateControl.DataSerializer(entity), null, "orders")[0];

			Assert.Contains("namespace (namespace)", code);
			Assert.Contains("/// (filename)", code);
		}

		[Fact]
		public void TransferToXmlWritesTheTransformOfASourceFile()
		{
			Entity entity = new Entity();
			entity.EntityTypeName = "orders";
			entity.FieldsList = new Fields();
			string source = Path.Combine(this.projectFolder, "orders.xml");
			string dest = Path.Combine(this.projectFolder, "orders.txt");
			File.WriteAllText(source, GenerateControl.DataSerializer(entity));

			// The transform is read from the XSLT folder under the add-in's install location.
			GenerateControl.TransferToXml(source, Common.Instance().GetInstallLocation() + "XSLT/ToEntityClass.xslt", dest);

			Assert.Contains("public class orders", File.ReadAllText(dest));
		}
	}
}
