/*
 * Lists the full paths of the C# projects that a solution file references, resolving relative
 * entries against the solution's folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace IxteNor
{
    public class ProjectUtils
    {
        public static List<string> getProjects(string solutionName)
        {
            List<string> projects = new List<string>();
            string solnText = File.ReadAllText(solutionName);
            // Group 2 is the quoted path ending in .csproj. Entries of other project types and
            // solution folders don't match and are left out.
            Regex regex = new Regex(@"Project\(""\{[\w-]*\}""\) = ""([\w _]*.*)"", ""(.*\.csproj)""", RegexOptions.Compiled);
            List<string> projectList = regex.Matches(solnText).Cast<Match>().Select(x => x.Groups[2].Value).ToList();

            for (int i = 0; i < projectList.Count; i++)
            {
                if (!Path.IsPathRooted(projectList[i]))
                {
                    // Example: solution C:\s\App.sln with entry Lib\Lib.csproj gives
                    // C:\s\Lib\Lib.csproj after GetFullPath.
                    projectList[i] = Path.Combine(Path.GetDirectoryName(solutionName), projectList[i]);
                }
                projects.Add(Path.GetFullPath(projectList[i]));
            }

            return projects;
        }
    }
}
