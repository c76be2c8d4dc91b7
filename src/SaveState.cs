using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's progress, kept as JSON in the persistent data path and loaded on first use.
/// </summary>
public class SaveState
{
    private static SaveState current;

    public static SaveState Current
    {
        get
        {
            // A new data path (another player profile) loads that path's file.
            if (current == null || current.path != FilePath)
            {
                current = File.Exists(FilePath) ? JsonConvert.DeserializeObject<SaveState>(File.ReadAllText(FilePath)) : new SaveState();
                current.path = FilePath;
            }
            return current;
        }
    }

    private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "save.json"); } }

    private string path;

    public int UsedStars { get; set; }
    public string LastPlayedCourseId { get; set; }
    /// <summary>
    /// Best stars of each course by course id, such as "2-5".
    /// </summary>
    public Dictionary<string, int> CourseStars { get; set; } = new Dictionary<string, int>();

    [JsonIgnore]
    public int TotalStars { get { return CourseStars.Values.Sum(); } }

    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
    }
}
