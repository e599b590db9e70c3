// Stand-in for 2D Toolkit's sprites (tk2d): components that only hold their state.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour {
    public Color color = Color.white;
    public int spriteId;

    public void SetSprite(int newSpriteId) { spriteId = newSpriteId; }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite {
    public Vector2 dimensions;
}

// Only named by tk2dRuntime.ISpriteCollectionForceBuild.
public class tk2dSpriteCollectionData : MonoBehaviour { }
