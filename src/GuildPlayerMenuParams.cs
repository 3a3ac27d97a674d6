/*
 * Parameter type for a window, with no fields beyond Window2Params.
 */
using UnityEngine;

public class GuildPlayerMenuParams : Window2Params {
	public GuildPlayerMenuParams() {
	}
}
