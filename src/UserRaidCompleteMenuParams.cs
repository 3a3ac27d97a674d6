/*
 * Carries the camp raid report to the raid-complete menu.
 */
using Client.Data;
using Client.Data.Codex;

public class UserRaidCompleteMenuParams : Window2Params
{
    public CampRaidReport report;
}
