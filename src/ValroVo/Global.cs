/*
 * Holds the game's shared constants: a 1080 by 1920 reference screen size, frame and layer
 * numbers, level counts per theme, the game version, and the resource folder paths that other code
 * joins with asset names. Derived paths are built by string concatenation when the class is first
 * initialised, so changing a base folder also moves every path built from it. Only
 * CurrentFrameTick can be written.
 */
namespace ValroVo
{
    public class Global
    {
        /// <summary>
        /// GameMath.GetRealSize and ChangePosition treat this width and the height below as the
        /// reference resolution that screen coordinates are mapped into.
        /// </summary>
        public static readonly float ScreenWidth = 1080;
        public static readonly float ScreenHeight = 1920;
        public static readonly uint SecondFrame = 60;
        public static readonly uint EnemyThinkFrame = 1;
        public static long CurrentFrameTick { get; set; }
        public static readonly int LayerUI = 5;
        public static readonly int ThemeCount = 3;
        public static readonly string Version = "1.0.1";

        /// <summary>
        /// One level count per theme, in theme order; the array length matches ThemeCount.
        /// </summary>
        public static readonly int[] LevelCount = {16, 14, 15};
        /// <summary>
        /// Running totals of LevelCount that mark where each theme's levels end: 16, then 16+14=30,
        /// then 30+15=45.
        /// </summary>
        public static readonly int[] ThemeLevelIndex = {16, 30, 45};

        public static readonly string AssetBundleUIPath = "UI";
        /// <summary>
        /// Static readonly initialisers run in the order they are written, so a derived path must
        /// stay below its base; placed above it, the base would still be null and the result would
        /// be just "/Component".
        /// </summary>
        public static readonly string UIComponentDirPath = AssetBundleUIPath + "/Component";
        public static readonly string RoleDirPath = "Prefabs/Role";
        public static readonly string EnemyDirPath = "Prefabs/Enemy";
        public static readonly string ItemDirPath = "Prefabs/Item";
        public static readonly string DartsDirPath = "Prefabs/Darts";
        public static readonly string EffectScreenDirPath = "Prefabs/Effect";
        public static readonly string RoleEffectDirPath = "Prefabs/RoleEffect";
        public static readonly string LevelInfoDirPath = "Texture/LevelInfo";
        public static readonly string IconDirPath = "Texture/Icon";
        public static readonly string IconRoleDirPath = IconDirPath + "/Role";
        public static readonly string IconMonsterDirPath = IconDirPath + "/Monster";
        public static readonly string IconEffectDirPath = IconDirPath + "/Effect";
        public static readonly string IconMonsterPortraitDirPath = IconDirPath + "/MonsterPortrait";
        public static readonly string IconFindMonsterDirPath = IconDirPath + "/FindMonster";
        
        public static readonly string JsonDirPath = "Json";
        public static readonly string JsonLevelInfoDirPath = JsonDirPath + "/LevelInfo";
        public static readonly string JsonSkillInfoDirPath = JsonDirPath + "/Skill";
        public static readonly string JsonOtherInfoDirPath = JsonDirPath + "/Other";
        public static readonly string JsonMonsterPortraitDirPath = JsonDirPath + "/MonsterPortrait";
        
        public static readonly string AudioDirPath = "Audio";
        public static readonly string MusicDirPath = AudioDirPath + "/Music";
        public static readonly string SoundDirPath = AudioDirPath + "/Sound";
        public static readonly string RoleSoundDirPath = AudioDirPath + "/RoleSound";
        
        public static readonly string ShaderDirPath = "Shader";
        public static readonly string ShaderGSDirPath = ShaderDirPath + "/GrassShake";
        
        public static readonly string FontDirPath = "Font";
        
        public static readonly string AnimationDirPath = "Animation";
        public static readonly string FrameAnimationDirPath = "FrameAnimation";
    }
}
