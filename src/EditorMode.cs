// The game modes the editor screen runs in, named from the editor's side (EditorUI compares
// GameSceneManager.instance.mode with them).
public static class EditorMode
{
    /// <summary>
    /// Same value as GameMode.EDIT, so either name compares equal to
    /// GameSceneManager.instance.mode.
    /// </summary>
    public const GameMode EDIT = GameMode.EDIT;
}
