/*
 * Uploads stored crash reports to the crash-log URL from game settings as one JSON array, each
 * entry with a formatted date and the report text.
 */
using System.Collections;
using UnityEngine;

public static class CrashLogger {
		
	public static void ReportCrashes()
		{
			//Crash Log URL comes from GameSettings
						
			var www = new AuthWWW(GameSettings.instance.definition.crashLogURL, GameSettings.instance.buildSettings.projectKey);
			
			//Build the POST crash log contents

			var logs = new Hashtable[CrashReport.reports.Length];
			var index = 0;

			foreach( CrashReport rep in CrashReport.reports )
			{
				var entry = new Hashtable();
				entry.Add( "date_logged", rep.time.ToString( "yyyy-MM-dd HH:mm:ss" ) );
				entry.Add( "content", rep.text );

				logs[ index++ ] = entry;
			}

			// Nothing is posted when there are no reports.
			if( index > 0 )
			{	
				www.form.Add("crash_logs", MiniJSON.jsonEncode(logs));
				www.form.Add("cmd", "common.crashReport");  //Crash Log router

				// Reports are removed only after a response without error, so a failed send keeps
				// them for the next call.
				www.Send((AuthWWW.Result result) =>{
					if(result.error == null)
					{
						CrashReport.RemoveAll();
					}
				});
			}
		}
}
