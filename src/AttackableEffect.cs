/*
 * Holds one timed effect's bonus and its start, next-tick and end times.
 */
using Client.Data.Codex;
using UnityEngine;

public class AttackableEffect
{
	public Bonus bonus;

	public float startMark;

	public float nextActionMark;

	public float endMark;
}
