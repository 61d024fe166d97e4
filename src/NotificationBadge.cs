/*
 * Sets a badge's text and resizes its border sprite to fit the new width.
 */
using UnityEngine;

public class NotificationBadge : MonoBehaviour
{
    public exSpriteFont label;

    public exSpriteBorder icon;

    private float defaultLabelWidth = 12f;

    public void setText(string text)
    {
        label.text = text;
        resizeMe();
    }

    private void resizeMe()
    {
        // The padding is measured from the old text width before the mesh rebuild, so the same
        // margin is kept around the new text.
        float num = icon.width - label.boundingRect.width * 2f;
        MeshFilter component = label.GetComponent<MeshFilter>();
        label.ForceUpdateMesh(component.mesh);
        icon.width = label.boundingRect.width * 2f + num;
    }
}
