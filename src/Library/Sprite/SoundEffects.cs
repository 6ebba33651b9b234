/*
 * Gathers sound names as public static string fields, so other code can refer to a sound through a
 * field instead of repeating its text. Each value matches its field name, with underscores shown
 * as spaces in several of them.
 */
using System;
using Microsoft.Xna.Framework;
namespace Platformer.Library.Sprite
{
    public class SoundEffects
    {
        /// <summary>
        /// The fields are neither const nor readonly, so any code can reassign one, and every later
        /// reader then gets the new string.
        /// </summary>
        public static string Interface_Element_1 = "Interface Element 1";
        public static string Interface_Element_2 = "Interface Element 2";
        public static string Interface_Element_3 = "Interface Element 3";
        public static string Game_Over_Good = "Game Over Good";
        public static string Game_Over_Bad = "Game Over Bad";
        public static string chomp05 = "chomp05";
        public static string gameover07 = "gameover07";
        public static string Good_Action_2 = "Good Action 2";
        public static string Bad_Action_3 = "Bad Action 3";
        public static string classic_video_game_character_jump_01 = "classic_video_game_character_jump_01";
        public static string classic_video_game_character_jump_03 = "classic_video_game_character_jump_03";
        public static string classic_video_game_character_jump_06 = "classic_video_game_character_jump_06";
        public static string squish01 = "squish01";
        public static string bwv_impact_crash_metal_02 = "bwv_impact_crash_metal_02";
        public static string laser_gun_short_blast_09a = "laser_gun_short_blast_09a";
    }
}
