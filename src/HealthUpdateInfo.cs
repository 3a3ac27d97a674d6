/// <summary>
/// Holds one health change: its kind, its attacker, its damage type and source, the amount, and
/// crit and kill-shot flags.
/// </summary>
public struct HealthUpdateInfo
{
    public HealthUpdateType type;
    public Attacker source;
    public HealthDamageType damageType;
    public HealthDamageSource sourceType;
    public float amount;
    public bool isCrit;
    public bool isKillShot;
}
