/*
 * String constants whose values repeat their own identifiers, so callers name a voice clip by a
 * symbol instead of a typed literal.
 */
namespace Game
{
    /// <summary>
    /// The voice clips of the roles' animations, by their names under Resources/Audio.
    /// </summary>
    public static class GameAudioData
    {
        /// <summary>
        /// The photo clips here run from 02 to 04.
        /// </summary>
        public const string player_photo_02 = "player_photo_02";
        public const string player_photo_03 = "player_photo_03";
        public const string player_photo_04 = "player_photo_04";
        public const string player_dress_clothes = "player_dress_clothes";
        public const string player_dress_nolike = "player_dress_nolike";
        public const string player_pose_01 = "player_pose_01";
        public const string player_pose_02 = "player_pose_02";
        public const string player_pose_03 = "player_pose_03";
        /// <summary>
        /// These put no underscore before the number, unlike the pose clips; renaming a value
        /// breaks its clip lookup.
        /// </summary>
        public const string player_trying01 = "player_trying01";
        public const string player_trying02 = "player_trying02";
        public const string player_congratulate01 = "player_congratulate01";
        /// <summary>
        /// Here the number follows "player", unlike the other names.
        /// </summary>
        public const string player02_pose = "player02_pose";
        public const string player_salon_zhangwang = "player_salon_zhangwang";
        public const string player_salon_smile = "player_salon_smile";
        public const string player_salon_zhaojingzi = "player_salon_zhaojingzi";
    }
}
