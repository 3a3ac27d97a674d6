/*
 * Tab button tagged with whether it shows troops or items.
 */
using UnityEngine;

public class GuildDonatePanelTabItem : TabItem
{
	public enum Type {
        TROOPS,
        ITEMS
    }
    
    public Type type;
}
