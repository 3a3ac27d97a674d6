/*
 * Extends the game client user with sequence counters for mail, defensive attack reports and camp
 * raid reports. CheckNew compares each server counter with the last one seen, kept in client
 * storage, and when the server is ahead and no fetch of that kind is running it requests the
 * missing items. Each response links every item to the nearest earlier cached item, saves it to
 * the cache, raises notifications and events, and then stores the server counter as seen. The
 * isFetching flags stop a second request of the same kind while one is pending.
 */
using System;
using System.Collections.Generic;

namespace Client.Data.User {
	using global::Client.Data.Codex;

	public class FreezerUser : DravaRel.GameClientUser {

		public bool isFetchingMail;

		public bool isFetchingAttackingAttackReports;

		public bool isFetchingDefensiveAttackReports;

		public bool isFetchingCampRaidReports;

		public event Action<int> onNewMail;

		public event Action<AttackReport> onNewDefensiveAttackReport;

		public int currentMailSeqId {
			// Seen ids live in client storage as strings with a default of 0; a stored value that
			// isn't an integer makes Convert.ToInt32 throw.
			get { return Convert.ToInt32(ClientManager.client.storage.GetValue("currentMailSeqId", "0")); }
			set { ClientManager.client.storage.SetValue("currentMailSeqId", value.ToString()); }
		}

		int currentAttackingAttackReportSeqId {
			get { return Convert.ToInt32(ClientManager.client.storage.GetValue("currentAttackingAttackReportSeqId", "0")); }
			set { ClientManager.client.storage.SetValue("currentAttackingAttackReportSeqId", value.ToString()); }
		}

		int currentDefensiveAttackReportSeqId {
			get { return Convert.ToInt32(ClientManager.client.storage.GetValue("currentDefensiveAttackReportSeqId", "0")); }
			set { ClientManager.client.storage.SetValue("currentDefensiveAttackReportSeqId", value.ToString()); }
		}

		int currentCampRaidReportSeqId {
			get { return Convert.ToInt32(ClientManager.client.storage.GetValue("currentCampRaidReportSeqId", "0")); }
			set { ClientManager.client.storage.SetValue("currentCampRaidReportSeqId", value.ToString()); }
		}

		public MailBox mailBox;
		public AttackReports attackingAttackReports;
		public AttackReports defensiveAttackReports;
		public CampRaidReports campRaidReports;
		public int creatorPrivilege;
		public int guardianPromo;
		public int testGroup1;
		public int testGroup2;
		public int testGroup3;
		public FreezerUser() {
			this.mailBox = new MailBox();
			this.attackingAttackReports = new AttackReports();
			this.defensiveAttackReports = new AttackReports();
			this.campRaidReports = new CampRaidReports();
		}

		public static bool IsNPC(string username) {
			// NPC names start with an underscore.
			return username.StartsWith("_", StringComparison.CurrentCultureIgnoreCase);
		}
		
		public override void PopulateFromJSON(JSONWrapper json) {
			// Base fields load first, then the mailbox and report counters under their short keys.
			base.PopulateFromJSON(json);
			json.Get<MailBox>("mailBox", ref this.mailBox);
			json.Get<AttackReports>("aAR", ref this.attackingAttackReports);
			json.Get<AttackReports>("dAR", ref this.defensiveAttackReports);
			json.Get<CampRaidReports>("cRR", ref this.campRaidReports);
			json.Get("cP", ref this.creatorPrivilege);
			json.Get("gP", ref this.guardianPromo);
			json.Get("tG1", ref this.testGroup1);
			json.Get("tG2", ref this.testGroup2);
		}

		public void Clear() {
			// Only the mailbox is cleared; the report counters are kept.
			this.mailBox.Clear();
		}

		public void HasNewMail() {
		}

		public void CheckNew() {
			if(this.mailBox.sequenceId > this.currentMailSeqId && this.isFetchingMail == false) {
				// Set before sending so later CheckNew calls don't fire a duplicate request until
				// the callback runs.
				this.isFetchingMail = true;

				// The count asked for is the id gap: server 12 and stored 9 request 3 mails.
				ClientManager.client.Send<GetMailRequest>(new GetMailRequest(this.mailBox.sequenceId - this.currentMailSeqId), delegate(GetMailRequest request, AuthWWW.Result result) {
					// The flag drops on success and error alike, so a failed fetch is retried on a
					// later call; the stored id advances only on success.
					this.isFetchingMail = false;

				if(result.error == null) {

					List<Mail> mailList = new List<Mail>();

					result.json.Get<Mail>("mail", ref mailList);

					int standardMailCount = 0;

					// Read once before the loop; with an empty cache each mail links straight to
					// sequenceId - 1.
					int totalExistingMail = CacheManager.GetTotalMail();

					mailList.ForEach((obj) => {

						int nextMailId = obj.sequenceId - 1;

						if(totalExistingMail > 0) {
							// Walks down to the nearest cached mail: for new mail 10 with 9
							// missing and 8 cached, nextMailId ends at 8.
							while(CacheManager.GetMail(nextMailId) == null && nextMailId >= 0) {
								nextMailId--;
							}

							// If no earlier mail is cached the walk reaches -1 and the link falls
							// back to sequenceId - 1.
							if(nextMailId < 0)
							{
								nextMailId = obj.sequenceId - 1;
							}
						}

						// Only standard mail counts toward the notification, while onNewMail gets
						// the size of the whole batch.
						if(obj.type == Mail.Type.Standard) {
							standardMailCount ++;
						}
						
						obj.nextMailId = nextMailId;
						
						CacheManager.SaveMail(obj);
					  });

						if(standardMailCount > 0)
						{
							GameNotificationManager.instance.AddNotification(new GameNotification {
								date = MongoDate.NowUTC,
								message = "YOU HAVE " + standardMailCount + " NEW MAIL" + (standardMailCount>1?"S":string.Empty)
							});
						}

                    if(this.onNewMail != null) {
                        this.onNewMail(mailList.Count);
                    }

					// The server id is marked as seen after saving, so the next CheckNew asks only
					// for newer mail.
					this.currentMailSeqId = this.mailBox.sequenceId;
				} else {
					UnityEngine.Debug.Log("error:" + result.error);
				}
				});
			}


			if(this.defensiveAttackReports.sequenceId > this.currentDefensiveAttackReportSeqId && this.isFetchingDefensiveAttackReports == false) {
				this.isFetchingDefensiveAttackReports = true;


				// Same gap rule as mail: the request asks for the server id minus the stored
				// defensive report id.
				ClientManager.client.Send<GetDefensiveAttackReportsRequest>(new GetDefensiveAttackReportsRequest(this.defensiveAttackReports.sequenceId - this.currentDefensiveAttackReportSeqId), delegate(GetDefensiveAttackReportsRequest request, AuthWWW.Result result) {
					this.isFetchingDefensiveAttackReports = false;

					if(result.error == null) {
						
						List<AttackReport> reportList = new List<AttackReport>();
						
						result.json.Get<AttackReport>("reports", ref reportList);

						int standardAttackReportCount = 0;
						
						int totalExistingReports = CacheManager.GetTotalDefensiveAttackReports();

						List<string> newlyCollectedIDs = new List<string>();

						List<string> titles = new List<string>();
						
						// Each report is linked and saved like mail; those not yet flagged
						// hasCollectedXP also get a title, an event and a place in the ids sent
						// back to the server.
						reportList.ForEach((report) => {

							int nextReportId = report.sequenceId - 1;
							
							if(totalExistingReports > 0) {
								while(CacheManager.GetDefensiveAttackReport(nextReportId) == null && nextReportId >= 0) {
									nextReportId--;
								}
								
								if(nextReportId < 0)
								{
									nextReportId = report.sequenceId - 1;
								}
							}
							
							standardAttackReportCount ++;
							
							report.nextReportId = nextReportId;
							
							

								if(report.hasCollectedXP == false)
								
								{
								newlyCollectedIDs.Add(report.id);

								        // Flagged before saving so the cached copy already counts
								        // as collected.
								        report.hasCollectedXP = true;

									if(report.wasLooted == true) {
										titles.Add("Your " + CodexWorld.instance.GetRegion(report.region).name + " mine was looted by " + report.attacker + "!");
									} else {
									titles.Add(report.attacker + " attacked your " + CodexWorld.instance.GetRegion(report.region).name + " mine but was defeated!");
									}

									
									if(this.onNewDefensiveAttackReport != null) {
										this.onNewDefensiveAttackReport(report);
									}
								}

							
							CacheManager.SaveDefensiveAttackReport(report);
						});

						// More than 3 titles collapse into one summary: 5 new reports give a
						// single You were attacked 5 times! notice, while 3 or fewer give one
						// notice each.
						if(titles.Count > 3)
						{
							GameNotificationManager.instance.AddNotification(new GameNotification {
								type = GameNotification.Type.Attacked,
								date = MongoDate.NowUTC,
								message = "You were attacked " + titles.Count + " times!"
							});
						} else {
							foreach(string title in titles) {
						GameNotificationManager.instance.AddNotification(new GameNotification {
							type = GameNotification.Type.Attacked,
							date = MongoDate.NowUTC,
							message = title
						});
							}
					}

						if(newlyCollectedIDs.Count > 0)
						{
						// Sent with no callback, so the server is told which reports were
						// collected without waiting for an answer.
						ClientManager.client.Send<UpdateDefensiveAttackReportsRequest>(new UpdateDefensiveAttackReportsRequest(newlyCollectedIDs));
						}

						// Advances the seen id after the cache writes and the collected-ids
						// request.
						this.currentDefensiveAttackReportSeqId = this.defensiveAttackReports.sequenceId;
					} else {
						UnityEngine.Debug.Log("error:" + result.error);
					}
				});
			}


			

			if(this.campRaidReports.sequenceId > this.currentCampRaidReportSeqId && this.isFetchingCampRaidReports == false) {
				this.isFetchingCampRaidReports = true;
				
				
				// Camp raids follow the same gap, link and cache steps, but every fetched report
				// gets a title, not just uncollected ones.
				ClientManager.client.Send<GetCampRaidReportsRequest>(new GetCampRaidReportsRequest(this.campRaidReports.sequenceId - this.currentCampRaidReportSeqId), delegate(GetCampRaidReportsRequest request, AuthWWW.Result result) {
					this.isFetchingCampRaidReports = false;
					
					if(result.error == null) {
						
						List<CampRaidReport> reportList = new List<CampRaidReport>();
						
						result.json.Get<CampRaidReport>("reports", ref reportList);
						
						int standardCampRaidReportCount = 0;
						
						int totalExistingReports = CacheManager.GetTotalCampRaidReports();
						
						List<string> titles = new List<string>();

						UnityEngine.Debug.Log("-----newCampRaidReports:" + reportList.Count);

						reportList.ForEach((report) => {
							
							int nextReportId = report.sequenceId - 1;
							
							if(totalExistingReports > 0) {
								while(CacheManager.GetCampRaidReport(nextReportId) == null && nextReportId >= 0) {
									nextReportId--;
								}
								
								if(nextReportId < 0)
								{
									nextReportId = report.sequenceId - 1;
								}
							}
							
							standardCampRaidReportCount ++;
							
							report.nextReportId = nextReportId;
							
							// wasRaided picks between the raided and the defeated wording.
							if(report.wasRaided == true) {
								titles.Add("Your village was raided by " + report.attacker + "!");
							} else {
								titles.Add(report.attacker + " raided your village but was defeated!");
							}
							
							
							CacheManager.SaveCampRaidReport(report);
						});
						
						// The same more-than-3 summary rule applies, with village wording.
						if(titles.Count > 3)
						{
							GameNotificationManager.instance.AddNotification(new GameNotification {
								type = GameNotification.Type.Attacked,
								date = MongoDate.NowUTC,
								message = "Your village was attacked " + titles.Count + " times!"
							});
						} else {
							foreach(string title in titles) {
								GameNotificationManager.instance.AddNotification(new GameNotification {
									type = GameNotification.Type.Attacked,
									date = MongoDate.NowUTC,
									message = title
								});
							}
						}
						
						// The seen id moves only here, on a successful response.
						this.currentCampRaidReportSeqId = this.campRaidReports.sequenceId;
					} else {
						UnityEngine.Debug.Log("error:" + result.error);
					}
				});
			}


		}
	}
}
