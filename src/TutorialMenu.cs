/*
 * Shows and hides the menu's tutorial. Each of the three entry points sets its own seen flag on
 * X.i, then Show activates the object and saves the flags through X.i.SaveTutorial; both Show and
 * HideTutorial run the optional callback at once, before returning.
 */
using System;
using UnityEngine;

/* The menu's first-time hints, each shown once */
public class TutorialMenu : MonoBehaviour {
    public bool tutorialActive;

    public void ShowFirstLevelTutorial(Action onComplete) {
        X.i.firstTutorialMenu = true;
        Show(onComplete);
    }

    public void ShowSecondLevelTutorial(Action onComplete) {
        X.i.secondTutorialMenu = true;
        Show(onComplete);
    }

    public void ShowThirdLevelTutorial(Action onComplete) {
        X.i.thirdTutorialMenu = true;
        Show(onComplete);
    }

    void Show(Action onComplete) {
        tutorialActive = true;
        gameObject.SetActive(true);
        X.i.SaveTutorial();
        if (onComplete != null) onComplete();
    }

    public void HideTutorial(Action onComplete) {
        tutorialActive = false;
        gameObject.SetActive(false);
        if (onComplete != null) onComplete();
    }
}
