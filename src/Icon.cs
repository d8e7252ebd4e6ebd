/*
 * Pairs a sprite with a tint colour as one serializable value.
 */
using UnityEngine;

[System.Serializable]
public struct Icon {
    public Sprite icon;
    public Color iconTint;

    public Icon(Sprite s, Color c) {
        icon = s;
        iconTint = c;
    }
}
