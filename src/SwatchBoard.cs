using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The colour palettes, and a board of swatch buttons in the Lockers menu. The board's name says
/// which colour it picks: SwatchBoardA, SwatchBoardB, SwatchBoardTape, SwatchBoardSkin or
/// SwatchBoardHair.
/// </summary>
public class SwatchBoard : MonoBehaviour
{
	// Jersey colours; kept at least as long as tapeColors (Friend.cs indexes this with ColorTape).
	public static Color[] colors = {
		new Color (0.85f, 0.1f, 0.1f), new Color (0.1f, 0.2f, 0.7f), new Color (0.1f, 0.55f, 0.2f), new Color (1f, 0.8f, 0.1f),
		new Color (1f, 1f, 1f), new Color (0.1f, 0.1f, 0.1f), new Color (1f, 0.5f, 0.1f), new Color (0.5f, 0.1f, 0.6f),
		new Color (0.4f, 0.75f, 1f), new Color (0.5f, 0.5f, 0.5f), new Color (0.45f, 0.1f, 0.15f), new Color (0f, 0.5f, 0.5f)
	};
	public static Color[] tapeColors = {
		new Color (1f, 1f, 1f), new Color (0.1f, 0.1f, 0.1f), new Color (0.85f, 0.1f, 0.1f), new Color (0.1f, 0.2f, 0.7f),
		new Color (1f, 0.8f, 0.1f), new Color (0.1f, 0.55f, 0.2f)
	};
	public static Color[] skinColors = {
		new Color (1f, 0.87f, 0.77f), new Color (0.94f, 0.76f, 0.6f), new Color (0.8f, 0.6f, 0.45f), new Color (0.6f, 0.42f, 0.3f),
		new Color (0.4f, 0.27f, 0.2f)
	};
	public static Color[] hairColors = {
		new Color (0.1f, 0.07f, 0.05f), new Color (0.35f, 0.2f, 0.1f), new Color (0.6f, 0.4f, 0.2f), new Color (0.95f, 0.85f, 0.55f),
		new Color (0.7f, 0.25f, 0.1f), new Color (0.6f, 0.6f, 0.6f)
	};

	bool generated;

	Color[] palette {
		get {
			switch (name) {
			case "SwatchBoardTape":
				return tapeColors;
			case "SwatchBoardSkin":
				return skinColors;
			case "SwatchBoardHair":
				return hairColors;
			default:
				return colors;
			}
		}
	}

	/// <summary>
	/// Builds, once, a button per palette colour, named by its index.
	/// </summary>
	public void GeneratePalate ()
	{
		if (generated)
			return;
		generated = true;
		for (int i = 0; i < palette.Length; i++) {
			GameObject swatch = new GameObject (i.ToString ());
			swatch.transform.SetParent (transform);
			swatch.GetComponent<RectTransform> ().anchoredPosition = new Vector2 ((i % 6) * 40, (i / 6) * -40);
			swatch.AddComponent<Image> ().color = palette [i];
			int index = i;
			swatch.AddComponent<Button> ().onClick.AddListener (() => Select (index));
		}
	}

	void Select (int index)
	{
		LockersMenu menu = GetComponentInParent<LockersMenu> ();
		switch (name) {
		case "SwatchBoardA":
			menu.colorA = index;
			break;
		case "SwatchBoardB":
			menu.colorB = index;
			break;
		case "SwatchBoardTape":
			menu.colorTape = index;
			break;
		case "SwatchBoardSkin":
			menu.colorSkin = index;
			break;
		case "SwatchBoardHair":
			menu.colorHair = index;
			break;
		}
	}
}
