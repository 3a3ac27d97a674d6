/// <summary>
/// Lists nine character states. INACTIVE is zero, so it is the default for an unset field.
/// </summary>
public enum CharacterState
{
    INACTIVE,
    ACTIVE,
    DYING,
    DEAD,
    INTRO,
    VICTORY,
    STUNNED,
    DRINKING,
    THROWING
}
