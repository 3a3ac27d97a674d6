/** AllianceMemberRankType
 *  The ranks of AllianceMember.rank ("ra"), lowest first (see AllianceMember.GetRankTitle):
 *  a member of rank LEADER_2 or above administers the alliance.
 */
public static class AllianceMemberRankType
{
	/// <summary>
	/// Values ascend with seniority, so ranks can be compared with &gt;= against these.
	/// </summary>
	public const int MEMBER = 0;
	public const int OFFICER = 1;
	public const int LEADER_2 = 2;
	public const int LEADER = 3;
}
