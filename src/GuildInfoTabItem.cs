/*
 * Guild info tab button, tagged as the info or members tab.
 */
using UnityEngine;

public class GuildInfoTabItem : TabItem
{
	public enum Type {
        INFO,
        MEMBERS
    }
    
    public Type type;
}
