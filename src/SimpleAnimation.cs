using UnityEngine;

/* Base of the small show/hide animations of UI parts */
public abstract class SimpleAnimation : MonoBehaviour {
    protected RectTransform r;

    public virtual void Awake() {
        r = GetComponent<RectTransform>();
    }

    public abstract void Show(float delay = 0);
    public abstract void Hide(float delay = 0);
}
