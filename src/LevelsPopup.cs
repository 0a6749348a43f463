/*
 * Builds a high-score list. Worlds are walked in order, and the walk stops at the first world with
 * no completed levels. Each world adds its title and one "Level n: score" line per completed
 * level. An end marker is then placed below the text according to the counted lines.
 */
using UnityEngine;
using System.Text;

public class LevelsPopup : PopupBase
{
	public Transform endGag;
	public TextMesh tMesh;
	public TextMesh tittleMesh;

	public override void BuildGUI() {
		tittleMesh.text = LocaleManager.GetText("HighScores");

		StringBuilder bestScore = new StringBuilder();
		LevelStates[][] listStates = new LevelStates[PlayerProfile.WORLDS_AMOUNT][];
		int count = 0;

		for(int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++) {
			listStates[i] = PlayerProfile.GetCompletedLevelsForWorld(i);
			if(listStates[i].Length == 0) break;

			bestScore.Append(LocaleManager.GetText(string.Format("AchWorldCompleted{0}.title", i)) + "\n");
			count++;

			for(int j = 0; j < listStates[i].Length; j++) {
				bestScore.AppendFormat("{0} {1}:  {2}\n", LocaleManager.GetText("LevelName"), j + 1, PlayerProfile.GetScoreForLevel(i, j));
				count++;
			}
			bestScore.Append('\n');
		}

		tMesh.text = bestScore.ToString();

		// Each counted line moves the marker 23.2 units down local z, so one world with three
		// levels gives count 4 and z -92.8. Blank separator lines are not counted.
		endGag.localPosition = new Vector3(0f, 50f, -23.2f * count);
	}

	void OnBack() {
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}

}
