using UnityEngine;

/// <summary>
/// One single-player result. The total weighs a point as 100, an accuracy percent as 10 and the
/// bonus as 1 per hundredth of a second (arcade) or 100 per wave (trial).
/// </summary>
[System.Serializable]
public class RoundRecord {
	public Control.GameType mode;
	public int index;
	public int score;
	public int accuracy;
	public int bonus;
	public int total;
	// 0..2 medal tiers, 0 the best; 3 = no medal.
	public int medal = 3;

	public RoundRecord () {}

	public RoundRecord (Control.GameType _mode, int _index, int _score, int _accuracy, int _bonus) {
		mode = _mode;
		index = _index;
		score = _score;
		accuracy = _accuracy;
		bonus = _bonus;
	}

	public void CalculateMedal () {
		total = score * 100 + accuracy * 10 + (mode == Control.GameType.ARCADE ? bonus : bonus * 100);
		medal = GetMedalForMode(total, (int)mode, index);
	}

	public static int GetMedal (int total, int[] medalValues) {
		for(int i = 0; i < 3; i++) {
			if(total >= medalValues[i]) {
				return i;
			}
		}
		return 3;
	}

	public static int GetMedalForMode (int total, int mode, int level) {
		int[][] medals = mode == 0 ? RecordManager.sharedRecordManager.arcadeMedals : RecordManager.sharedRecordManager.trialMedals;
		return GetMedal(total, medals[level]);
	}
}
