/*
 * Two IComparer sorters for FriendData. NameSorter orders friends by name, ignoring case.
 * MatchSorter puts friends who have a game record ahead of those without one, and orders those
 * with records by numeric status, highest first.
 */
using System;
using System.Collections;
										   
public class NameSorter : IComparer
{
	public NameSorter ()
	{
	}
	
	public int Compare (Object a, Object b)
	{
		return (new CaseInsensitiveComparer()).Compare (((FriendData)a).name, ((FriendData)b).name);
	}
}

public class MatchSorter : IComparer
{
	public MatchSorter ()
	{
	}
	
	public int Compare (Object a, Object b)
	{
		FriendData x = (FriendData)a;
		FriendData y = (FriendData)b;
		GameRecord matchX = RecordManager.sharedRecordManager.GetMatch (x.userID);
		GameRecord matchY = RecordManager.sharedRecordManager.GetMatch (y.userID);

		// With no record on either side, names decide, using a case-sensitive comparison, unlike
		// NameSorter.
		if (matchX == null && matchY == null) {
			return string.Compare (x.name, y.name);
		}

		if (matchX == null && matchY != null)
			return 1;
		if (matchX != null && matchY == null)
			return -1;
		if (matchX == null && matchY == null)
			return 0;

		int statusX = (int)Friend.StringToStatus (matchX.GetStatus ());
		int statusY = (int)Friend.StringToStatus (matchY.GetStatus ());
		
		// A higher status value sorts first; for example, statuses 3 and 1 give -1, placing x
		// before y.
		if (statusX > statusY)
			return -1;
		else if (statusX == statusY)
			return 0;
		return 1;
	}
}
