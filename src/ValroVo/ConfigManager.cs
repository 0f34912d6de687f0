using System.Xml;
using UnityEngine;

namespace ValroVo
{
    /// <summary>
    ///     配置管理器：读取 Resources/Config 下的 xml 配置表
    /// </summary>
    public class ConfigManager : Singleton<ConfigManager>
    {
        // 配置表目录，表文件为 Config/<表名>.xml
        private const string ConfigDirPath = "Config";

        private AutoConfig mConfig;

        public void OnStart()
        {
            GetConfig();
        }

        /// <summary>
        /// StorageManager starts before this manager and a new save reads the role table, so the
        /// config is built on the first call, whoever makes it; it is built only once.
        /// </summary>
        public AutoConfig GetConfig()
        {
            mConfig ??= new AutoConfig(ConfigDirPath, LoadXml);
            return mConfig;
        }

        /// <summary>
        ///     加载一张配置表
        /// </summary>
        private XmlDocument LoadXml(string path, string name)
        {
            var doc = new XmlDocument();
            if (LoadHelper.LoadRes(path, name, out TextAsset textAsset))
            {
                doc.LoadXml(textAsset.text);
            }
            else
            {
                Debug.LogErrorFormat("{0}:LoadXml. config not found:{1}/{2}", GetType().Name, path, name);
            }
            return doc;
        }
    }
}
