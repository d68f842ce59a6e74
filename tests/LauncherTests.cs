using Xunit;

public class LauncherTests
{
	[Fact]
	public void LauncherWindowComesUpUnderAChineseLocale()
	{
		// The launcher's resources have no zh-CN satellite, so this locale sends Update.resources through the
		// assembly resolver, which must let it go by.
		using (ProgramFolder folder = new ProgramFolder())
		{
			folder.Start("", "zh_CN.UTF-8");
			Assert.NotNull(folder.Window("1986875056"));
			Assert.False(folder.Program.HasExited);
		}
	}
}
