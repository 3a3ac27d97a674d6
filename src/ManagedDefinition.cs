/// <summary>
/// Base for named definitions that DefinitionManager finds by type value.
/// </summary>
public abstract class ManagedDefinition< U > {
	public string name;
	
	public U type;
	
	private U GetDefinitionType() { return type; }
}
