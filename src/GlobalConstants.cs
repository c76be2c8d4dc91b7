using System.Text.RegularExpressions;

public static class GlobalConstants
{
    public static class Courses
    {
        /// <summary>
        /// Matches course scene names such as "Scene-Course-2-5".
        /// </summary>
        public static readonly Regex CourseNameRegex = new Regex(@"^Scene-Course-\d+-\d+$");
    }
}
