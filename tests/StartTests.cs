using Xunit;

// The start: start.sh lays out the device storage, starts the graphics stand-in and runs
// Program.Main on the stand-ins until it is stopped.
public class StartTests
{
	[Fact]
	public void MainReachesTheLibraryAndAnswersTouchAndPanelKeys()
	{
		using (new ProgramRun()) {
			string s = ScreenFile.WaitFor(t => t.Contains("Recorded files"));
			ScreenFile.Touch(ScreenFile.Centre(s, "\"SETUP\""));
			s = ScreenFile.WaitFor(t => t.Contains("\"EXIT\""));
			ScreenFile.Touch(ScreenFile.Centre(s, "\"EXIT\""));
			ScreenFile.WaitFor(t => !t.Contains("\"EXIT\""));
			ScreenFile.Panel("SEARCH");
			// The search keyboard, or the warning that the song database is still empty.
			ScreenFile.WaitFor(t => t.Contains("\"SEARCH:\"") || t.Contains("The database is empty."));
			ScreenFile.Panel("ESC");
		}
	}
}
