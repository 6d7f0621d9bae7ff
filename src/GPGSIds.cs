/// <summary>
/// Holds compile-time string constants for achievement and leaderboard identifiers, so calling code
/// can use a field instead of a literal. The class is static, with no state or methods. Because the
/// fields are const, each value is copied into code that uses it at compile time, so a changed
/// value reaches other assemblies only after they are rebuilt.
/// </summary>
public static class GPGSIds
{
    /// <summary>
    /// Each value is its field name in upper case with "_ID" after the achievement or leaderboard
    /// prefix. Declarations are neither grouped by kind nor sorted by number, so search the whole
    /// class before adding a field, to avoid a duplicate name or value.
    /// </summary>
    public const string achievement_get_8_weapon = "ACHIEVEMENT_ID_GET_8_WEAPON";
    /// <summary>
    /// Head-shot achievements cover first head shot and the thresholds 5, 10, and 20 to 100 in
    /// steps of 10.
    /// </summary>
    public const string achievement_get_70_head_shot = "ACHIEVEMENT_ID_GET_70_HEAD_SHOT";
    /// <summary>
    /// Blood achievements cover first blood and the same thresholds as head shots: 5, 10, and 20 to
    /// 100 in steps of 10.
    /// </summary>
    public const string achievement_first_blood = "ACHIEVEMENT_ID_FIRST_BLOOD";
    public const string achievement_get_30_head_shot = "ACHIEVEMENT_ID_GET_30_HEAD_SHOT";
    /// <summary>
    /// Weapon achievements cover unlocking a new weapon and weapon counts 2 through 10.
    /// </summary>
    public const string achievement_unlock_new_weapon = "ACHIEVEMENT_ID_UNLOCK_NEW_WEAPON";
    public const string achievement_get_100_head_shot = "ACHIEVEMENT_ID_GET_100_HEAD_SHOT";
    public const string achievement_get_40_head_shot = "ACHIEVEMENT_ID_GET_40_HEAD_SHOT";
    public const string achievement_get_4_weapon = "ACHIEVEMENT_ID_GET_4_WEAPON";
    public const string achievement_get_60_head_shot = "ACHIEVEMENT_ID_GET_60_HEAD_SHOT";
    public const string achievement_get_10_blood = "ACHIEVEMENT_ID_GET_10_BLOOD";
    public const string achievement_get_5_blood = "ACHIEVEMENT_ID_GET_5_BLOOD";
    public const string achievement_get_80_head_shot = "ACHIEVEMENT_ID_GET_80_HEAD_SHOT";
    public const string achievement_get_20_head_shot = "ACHIEVEMENT_ID_GET_20_HEAD_SHOT";
    public const string achievement_get_5_head_shot = "ACHIEVEMENT_ID_GET_5_HEAD_SHOT";
    public const string achievement_get_50_blood = "ACHIEVEMENT_ID_GET_50_BLOOD";
    public const string achievement_get_9_weapon = "ACHIEVEMENT_ID_GET_9_WEAPON";
    public const string achievement_get_100_blood = "ACHIEVEMENT_ID_GET_100_BLOOD";
    /// <summary>
    /// Five leaderboards are declared among the achievements: money, die count, head shots, kill
    /// count and play times.
    /// </summary>
    public const string leaderboard_money_count = "LEADERBOARD_ID_MONEY_COUNT";
    public const string achievement_get_90_blood = "ACHIEVEMENT_ID_GET_90_BLOOD";
    public const string achievement_get_6_weapon = "ACHIEVEMENT_ID_GET_6_WEAPON";
    public const string achievement_get_20_blood = "ACHIEVEMENT_ID_GET_20_BLOOD";
    public const string achievement_get_30_blood = "ACHIEVEMENT_ID_GET_30_BLOOD";
    public const string leaderboard_die_count = "LEADERBOARD_ID_DIE_COUNT";
    public const string achievement_get_3_weapon = "ACHIEVEMENT_ID_GET_3_WEAPON";
    public const string achievement_get_70_blood = "ACHIEVEMENT_ID_GET_70_BLOOD";
    public const string achievement_get_5_weapon = "ACHIEVEMENT_ID_GET_5_WEAPON";
    public const string achievement_get_40_blood = "ACHIEVEMENT_ID_GET_40_BLOOD";
    public const string achievement_get_60_blood = "ACHIEVEMENT_ID_GET_60_BLOOD";
    public const string leaderboard_head_shot_count = "LEADERBOARD_ID_HEAD_SHOT_COUNT";
    public const string achievement_get_10_weapon = "ACHIEVEMENT_ID_GET_10_WEAPON";
    public const string leaderboard_play_times = "LEADERBOARD_ID_PLAY_TIMES";
    public const string achievement_get_50_head_shot = "ACHIEVEMENT_ID_GET_50_HEAD_SHOT";
    public const string achievement_get_80_blood = "ACHIEVEMENT_ID_GET_80_BLOOD";
    public const string leaderboard_kill_count = "LEADERBOARD_ID_KILL_COUNT";
    public const string achievement_get_10_head_shot = "ACHIEVEMENT_ID_GET_10_HEAD_SHOT";
    public const string achievement_get_90_head_shot = "ACHIEVEMENT_ID_GET_90_HEAD_SHOT";
    public const string achievement_first_head_shot = "ACHIEVEMENT_ID_FIRST_HEAD_SHOT";
    public const string achievement_get_2_weapon = "ACHIEVEMENT_ID_GET_2_WEAPON";
    public const string achievement_get_7_weapon = "ACHIEVEMENT_ID_GET_7_WEAPON";
}
