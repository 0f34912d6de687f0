/*
 * Loads the save from a JSON file in the persistent data path at start, or makes a new one, and
 * keeps it in memory for every reader. Callers change the returned StorageData directly and then
 * set DataChange. OnUpdate writes the whole file and clears the flag, so any number of changes
 * between two OnUpdate calls cost one write.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace ValroVo
{
    /// <summary>
    ///     存档管理器：persistentDataPath/StorageData.json
    /// </summary>
    public class StorageManager : Singleton<StorageManager>
    {
        private const string FileName = "StorageData.json";

        private StorageData mStorageData;

        /// <summary>
        /// Setting it marks the save as dirty; OnUpdate writes the file and clears it.
        /// </summary>
        public bool DataChange { get; set; }

        public void OnStart()
        {
            var path = GetFilePath();
            if (File.Exists(path))
            {
                mStorageData = JsonConvert.DeserializeObject<StorageData>(File.ReadAllText(path));
            }

            // A file whose JSON deserializes to null, such as the literal null, also gets a new
            // save here.
            if (mStorageData == null)
            {
                mStorageData = CreateStorageData();
                // A new save is written with the first update.
                DataChange = true;
            }
        }

        public void OnUpdate()
        {
            if (!DataChange) return;
            File.WriteAllText(GetFilePath(), JsonConvert.SerializeObject(mStorageData));
            DataChange = false;
        }

        public StorageData GetStorageData()
        {
            return mStorageData;
        }

        private string GetFilePath()
        {
            return Path.Combine(Application.persistentDataPath, FileName);
        }

        /// <summary>
        ///     新存档：第一个角色为角色表的第一条
        /// </summary>
        private StorageData CreateStorageData()
        {
            var data = new StorageData();
            // Keys.First() throws on an empty role table. This call also makes ConfigManager build
            // its config, which is why ConfigManager builds it on first use.
            data.CurrentRoleId = Singleton<ConfigManager>.Instance.GetConfig().o_config_role_map.Keys.First();
            data.CollectRoleInfos.Add(data.CurrentRoleId);
            return data;
        }
    }
}
