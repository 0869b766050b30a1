/*
 * Checks how solution entries become project paths and how file copying reports failure. Project
 * paths are resolved against the solution's folder, with rooted paths kept as written. Only
 * entries carrying the first project type GUID are returned, in solution order. copyFile writes a
 * missing target but leaves an existing one untouched and records the exception in the log file
 * instead of throwing.
 */
using System.IO;
using IxteNor;
using Xunit;

namespace IxteNor.Tests
{
    [Collection("AppData")]
    public class ProjectAndFileTests
    {
        [Fact]
        public void getProjectsReturnsFullPathsOfTheCSharpProjectsOnly()
        {
            string solutionDir = Path.Combine(AppDataFixture.Dir, "solution");
            Directory.CreateDirectory(solutionDir);
            string solution = Path.Combine(solutionDir, "All.sln");
            string rooted = Path.Combine(AppDataFixture.Dir, "Rooted", "Rooted.csproj");
            // Four entries: a relative path, one with another type GUID, a path climbing out with
            // "..", and an absolute path.
            File.WriteAllText(solution,
                "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"App\", \"App/App.csproj\", \"{1}\"\nEndProject\n" +
                "Project(\"{00D1A9C2-B5F0-4AF3-8072-F6C62B433612}\") = \"Db\", \"Db/Db.sqlproj\", \"{2}\"\nEndProject\n" +
                "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Up\", \"../Up/Up.csproj\", \"{3}\"\nEndProject\n" +
                "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Rooted\", \"" + rooted + "\", \"{4}\"\nEndProject\n");

            // "../Up/Up.csproj" from Dir/solution resolves to Dir/Up/Up.csproj. The entry with the
            // other type GUID is left out.
            Assert.Equal(new[] { Path.Combine(solutionDir, "App", "App.csproj"), Path.Combine(AppDataFixture.Dir, "Up", "Up.csproj"), rooted },
                ProjectUtils.getProjects(solution));
        }

        [Fact]
        public void copyFileCopiesButNeverOverwritesAndLogsTheFailure()
        {
            string source = Path.Combine(AppDataFixture.Dir, "source.txt");
            string target = Path.Combine(AppDataFixture.Dir, "target.txt");
            File.WriteAllText(source, "new");
            FileUtils.copyFile(source, target);
            Assert.Equal("new", File.ReadAllText(target));

            File.WriteAllText(target, "old");
            FileUtils.copyFile(source, target);
            // The earlier content survives because the existing target is never overwritten.
            Assert.Equal("old", File.ReadAllText(target));
            Assert.Contains("Exception occurred while copying file.", File.ReadAllText(Logger.getInstance().getFileName()));
        }
    }
}
