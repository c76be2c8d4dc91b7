/*
 * Runs Program.Main end to end with scripted console input and checks the text it prints. Play
 * resets the host and swaps in string readers and writers for the console. It puts the real
 * console back in finally, even if Main throws. The test deletes SaveData first and plays the
 * shipped script. A second run then checks that the stars earned were saved to disk.
 */
using System;
using System.IO;
using Xunit;

public class ExampleTests : GameTest
{
    static string Play(string input)
    {
        UnityEngine.Host.Reset();
        var output = new StringWriter();
        var (stdin, stdout) = (Console.In, Console.Out);
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        try
        {
            Program.Main();
        }
        finally
        {
            Console.SetIn(stdin);
            Console.SetOut(stdout);
        }
        return output.ToString();
    }

    [Fact]
    public void TheShippedInputPlaysFromTheMainMenuToAClearedCourseAndTheStarsAreKept()
    {
        var saves = Path.Combine(AppContext.BaseDirectory, "SaveData");
        if (Directory.Exists(saves))
            Directory.Delete(saves, true);

        // play.txt has to reach course 1-1 via the loading screen and end with three stars shown.
        var output = Play(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "play.txt")));
        foreach (var scene in new[] { "Scene-MainMenu", "Scene-CourseSelect", "Scene-LoadingScreen", "Scene-Course-1-1" })
            Assert.Contains("== Scene loaded: " + scene, output);
        Assert.Contains("Count: 02", output);
        Assert.Contains("Star 3: active", output);
        Assert.Contains("Total Stars: 003", output);

        // The host is reset again, so 003 here can only come from the saved file.
        output = Play("click Start Button\nwait 1.5\nshow Total Stars\n");
        Assert.Contains("Total Stars: 003", output);
    }
}
