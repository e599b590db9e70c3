/*
 * Sets up one page of level buttons from the save data, with level IDs counted nine per page from
 * 1, and shows a caption under them. SetPanel either locks the whole page and asks for medals or
 * unlocks the first buttons, which can save an extra unlock and rerun itself.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using System.Collections.Generic;

public class LevelPanel : MonoBehaviour {
	[Header("Levels")]
	public List<LevelSelectionButton> levels;

	[Header("Objects")]
	public GameObject levelOverlay;
	public Transform infoPanel;
	public TextMeshPro txtLevelInfo;

	[Header("Variables")]
	public int lastUnlockedLevel;
	public int thisPanelID;
	public int levelsWithMedals;

	public void SetPanel(int panelID, bool unlockLevel = false) {
		thisPanelID = panelID;
		// Page-relative unlock count: a saved value of 12 on panel 1 gives 12 - 9 = 3 open
		// buttons; negatives clamp to 0.
		lastUnlockedLevel = X.i.GetSave().lastUnlockedLevel - thisPanelID * 9;
		lastUnlockedLevel = (lastUnlockedLevel < 0) ? 0 : lastUnlockedLevel;
		levelsWithMedals = X.i.GetSave().acquiredMedals;

		for (int i = 0; i < levels.Count; i++) {
			levels [i].levelID = 9 * thisPanelID + i + 1;
		}
		if (lastUnlockedLevel < 1) {
			levelOverlay.SetActive (true);
			for (int i = 0; i < levels.Count; i++) {
				levels [i].locked = true;
				levels [i].Init ();
				levels [i].SetCoin (0);
			}
			// Medals needed are nine per earlier page: panel 2 with 15 medals leaves 18 - 15 = 3.
			int medalsLeft = thisPanelID * 9 - levelsWithMedals;
			if (medalsLeft <= 0) {
				var sv = X.i.GetSave ();
				sv.lastUnlockedLevel++;
				X.i.SaveFull (sv);
				// Each rerun adds one more unlock until this page's offset reaches 1.
				SetPanel (panelID, unlockLevel);
				return;
			}

			txtLevelInfo.text = LocalizationManager.i.GetText ("GET_MEDALS_1") + " " + 
				medalsLeft + " " + LocalizationManager.i.GetText ("GET_MEDALS_2");
			txtLevelInfo.alignment = TextAlignmentOptions.Bottom;
			
			infoPanel.DOLocalMoveY (-5.7f, 0.25f)
				.SetEase (Ease.OutBack);
		} else {
			levelOverlay.SetActive (false);
			for (int i = 0; i < levels.Count; i++) {
				levels [i].locked = (i < lastUnlockedLevel) ? false : true;
				levels [i].Init ();
				levels [i].SetCoin (X.i.GetSave ().levels [9 * thisPanelID + i + 1].medal);
			}
			// The page's ninth level is the last unlocked and already scored, so buttons still
			// lacking a medal get highlighted.
			if (X.i.GetSave ().lastUnlockedLevel == 9 * thisPanelID + 9 &&
			    X.i.GetSave ().levels [9 * thisPanelID + 9].score > 0) { 
				for (int i = 0; i < levels.Count; i++) {
					if (X.i.GetSave().levels[9 * thisPanelID + i + 1].medal == 0)
						levels [i].EnableSelector (true);
				}
			} else if (X.i.GetSave ().lastUnlockedLevel <= 9 * thisPanelID + 9) { 
				if (unlockLevel) {
					// The button is relocked first so the unlock coroutine can animate it open.
					levels [lastUnlockedLevel - 1].locked = true;
					levels [lastUnlockedLevel - 1].Init ();
					StartCoroutine (levels [lastUnlockedLevel - 1].UnlockButton ());
				}
				levels [lastUnlockedLevel - 1].EnableSelector (false);

			}
			txtLevelInfo.text = LocalizationManager.i.GetText ("LEVEL_SET") + " " + (thisPanelID + 1);
			txtLevelInfo.alignment = TextAlignmentOptions.Bottom;
			txtLevelInfo.fontSizeMax = 3.6f;
			// English and Italian use a different panel height from other languages.
			if ((LocalizationManager.i.GetLanguage () == "en") || (LocalizationManager.i.GetLanguage () == "it")) {
				infoPanel.DOLocalMoveY (-5.15f, 0.25f)
					.SetEase (Ease.OutBack);
			} else {
				infoPanel.DOLocalMoveY (-5.5f, 0.25f)
					.SetEase (Ease.OutBack);
			}

		}
	}
}
