/*
 * Holds a goalie index and a jagged grid of spawn names. Initialize sets goalie to -1 and fills
 * five rows with empty strings.
 */
using UnityEngine;

[System.Serializable]
public struct TargetSet{
	public int goalie;
	public string[][] spawns;

	public void Initialize(){
		goalie = -1;
		spawns = new string[5][];
		spawns[0] = new string[] {string.Empty, string.Empty, 	string.Empty	};
		spawns[1] = new string[] {string.Empty, string.Empty, 	string.Empty	};
		spawns[2] = new string[] {string.Empty, string.Empty, 	string.Empty	};
		// This row has four slots while the others have three, so loops must use each row's own
		// length.
		spawns[3] = new string[] {string.Empty, string.Empty, 	string.Empty, string.Empty	};
		spawns[4] = new string[] {string.Empty, string.Empty, 	string.Empty	};
	}
}
