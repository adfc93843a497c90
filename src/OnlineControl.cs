using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public class OnlineControl : MonoBehaviour {
	protected PlayerList playerList;

	// Salt for the request hashes (a placeholder: the server stand-in checks no hashes).
	protected string privateKey = "game-private-key";

	public void Initialize(PlayerList _playerList) {
		playerList = _playerList;
	}

	public virtual void Uninitialize() {
		if(playerList) {
			playerList.Uninitialize();
		}

		playerList = null;
	}

	public string Md5Sum(string input) {
		byte[] bytes = new UTF8Encoding().GetBytes(input);
		byte[] hashBytes = MD5.Create().ComputeHash(bytes);

		string hashString = "";
		for(int i = 0; i < hashBytes.Length; i++) {
			hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}

		return hashString.PadLeft(32, '0');
	}

	public void Error(string action) {
		Debug.Log("Error " + action);

		LoadingError("Error " + action);
	}

	public void LoadingStart() {
		if(playerList) {
			playerList.LoadingStart();
		}
	}

	public void LoadingSuccess() {
		if(playerList) {
			playerList.LoadingEnd();
		}
	}

	public void LoadingError(string message) {
		if(playerList) {
			playerList.LoadingEnd();
			playerList.UpdateError(message);
		}
	}

	// Rows come in as a flat list; every column after the first (the name) must be a number.
	public bool ValidateTextlist(string[] textlist, int columns) {
		if(textlist.Length % columns != 0) {
			return false;
		}

		int value;
		for(int i = 0; i < textlist.Length; i++) {
			if(i % columns != 0 && !int.TryParse(textlist[i], out value)) {
				return false;
			}
		}

		return true;
	}
}
