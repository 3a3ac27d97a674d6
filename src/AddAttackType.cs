/// <summary>
/// Lists three kinds of added attack: DAMAGE, PROXIMITY and SIGHTED. DAMAGE is zero, so it is the
/// default.
/// </summary>
public enum AddAttackType
{
    DAMAGE,
    PROXIMITY,
    SIGHTED
}
