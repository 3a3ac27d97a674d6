/*
 * Guild menu tab button, tagged with its section type.
 */
using UnityEngine;

public class GuildTabItem : TabItem
{
		public enum Type {
        LIST,
        FIND,
        CREATE,
        INFO
    }
    
    public Type type;
}
