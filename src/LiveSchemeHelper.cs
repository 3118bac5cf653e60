/*
 * Loads every user's live schemes from one JSON file in the per-user data folder into a map keyed
 * by scheme ID. It saves a given map back over that file and hands out tile colours from a fixed
 * palette. Initialize sets the palette position to the number of loaded schemes, so the colours of
 * new tiles continue the cycle after the saved ones.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Zenvitor.ZenneVex.Models;

namespace Zenvitor.ZenneVex
{
    /// <summary>
    /// The live schemes of every user, keyed by scheme ID and kept as JSON in the user data folder.
    /// </summary>
    public static class LiveSchemeHelper
    {
        private static readonly SchemeColor[] palette =
        {
            new SchemeColor("#FF3A6EA5", "#FF7FB3E8"),
            new SchemeColor("#FF8E4A9E", "#FFD19BE0"),
            new SchemeColor("#FF2E8B6E", "#FF7FD6B9"),
            new SchemeColor("#FFB5653A", "#FFF0AE85"),
        };
        private static int colorIndex;

        public static Dictionary<string, LiveSchemeModel> UserLiveSchemeMap { get; private set; } = new Dictionary<string, LiveSchemeModel>();

        private static string SchemeFilePath
        {
            get { return Path.Combine(AppSettings.UserAppDataPath, "LiveSchemes.json"); }
        }

        public static void Initialize()
        {
            if (File.Exists(SchemeFilePath))
            {
                UserLiveSchemeMap = JsonConvert.DeserializeObject<Dictionary<string, LiveSchemeModel>>(File.ReadAllText(SchemeFilePath));
            }
            // For example, with 6 saved schemes the next colour is palette[6 % 4], the third pair.
            colorIndex = UserLiveSchemeMap.Count;
        }

        /// <summary>
        /// Writes the map passed in, not UserLiveSchemeMap, and replaces the whole file.
        /// </summary>
        public static void SaveSchemeDataToFile(Dictionary<string, LiveSchemeModel> schemeMap)
        {
            File.WriteAllText(SchemeFilePath, JsonConvert.SerializeObject(schemeMap, Formatting.Indented));
        }

        /// <summary>
        /// The next tile colours of the palette, round and round.
        /// </summary>
        public static SchemeColor GetSchemeColor()
        {
            // The index is increased after it is read, and the modulo wraps it, so index 5 gives
            // palette[1].
            return palette[colorIndex++ % palette.Length];
        }
    }

    public class SchemeColor
    {
        public SchemeColor(string backColor, string ellipseColor)
        {
            BackColor = backColor;
            EllipseColor = ellipseColor;
        }

        public string BackColor { get; }

        public string EllipseColor { get; }
    }
}
