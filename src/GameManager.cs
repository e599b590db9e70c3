using System.Collections;
using UnityEngine;

public class GameManager : MonoBehaviour {
    public static int selectedLevel;

    /* Back to the menu after the rate-us panel */
    public IEnumerator RateUsContinueLoading(float delay) {
        yield return new WaitForSeconds(delay);
        MenuManager.returnedFromGame = true;
        SceneChange.i.ChangeScene(1);
    }
}
