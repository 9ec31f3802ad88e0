// Stand-in for office.dll's command-bar types (Microsoft.Office.Core), which no package registry
// serves. It holds only what the add-in calls: the Tools bar, found by name, that its commands
// are put on. The Visual Studio stand-in (stubs/VisualStudio) implements both.
namespace Microsoft.Office.Core
{
	/// <summary>
	/// The host's command bars, by name
	/// </summary>
	public interface _CommandBars
	{
		CommandBar this[object Index]{get;}
	}

	/// <summary>
	/// A command bar, such as the Tools menu; Command.AddControl takes it as its owner
	/// </summary>
	public interface CommandBar
	{
	}
}
