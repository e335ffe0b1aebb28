namespace PrivoNix
{
    /// <summary>
    /// AI behaviour of a TBAI row's LevelAIType; any other value is drawn at random.
    /// </summary>
    public enum AIType
    {
        AT_ATTACK = 1,
        AT_DEFENSE = 2,
        AT_MANIAC = 3,
    }

    /// <summary>
    /// Steps of one AI move.
    /// </summary>
    public enum AttackStatus : byte
    {
        AS_INIT,
        AS_BEGIN,
        AS_RUNING,
        AS_END,
    }
}
