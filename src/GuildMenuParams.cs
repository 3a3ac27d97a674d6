/*
 * Parameter type for a window, with no fields beyond Window2Params.
 */
using UnityEngine;

public class GuildMenuParams : Window2Params {
	public GuildMenuParams() {
	}
}
