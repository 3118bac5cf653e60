using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Zenvitor.ZenneVex.Models;

namespace Zenvitor.ZenneVex.Helpers
{
    /// <summary>
    /// The beauty and filter presets: the user's saved list, else the list shipped beside the
    /// program.
    /// </summary>
    public static class BeautyHelper
    {
        private const string FileName = "BeautyList.json";

        public static List<BeautyModel> BeautyList { get; private set; } = new List<BeautyModel>();

        private static string UserFilePath
        {
            get { return Path.Combine(AppSettings.UserAppDataPath, FileName); }
        }

        public static void Initialize()
        {
            string path = File.Exists(UserFilePath) ? UserFilePath : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName);
            BeautyList = JsonConvert.DeserializeObject<List<BeautyModel>>(File.ReadAllText(path));
            foreach (BeautyModel beauty in BeautyList)
            {
                beauty.CName = LangEx.Get(beauty.EName);
            }
        }

        /// <summary>
        /// Saves the preset fields only; images and commands of the list items stay out of the
        /// file.
        /// </summary>
        public static void SaveBeautyDataToFile(List<BeautyRelationModel> beautyData)
        {
            List<BeautyModel> presets = beautyData.Select(item => new BeautyModel
            {
                Index = item.Index,
                EName = item.EName,
                CName = item.CName,
                BeautyType = item.BeautyType,
                Value = item.Value,
                NomalSource = item.NomalSource,
                SelectSource = item.SelectSource,
            }).ToList();
            File.WriteAllText(UserFilePath, JsonConvert.SerializeObject(presets, Formatting.Indented));
        }
    }
}
