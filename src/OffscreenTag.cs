/*
 * Keeps an edge-of-screen tag for an object that has left the underground camera's view through
 * the top or bottom. Awake creates the tag from a prefab as an inactive child and points its
 * HarvestNotifyButton at this object. LateUpdate projects a point two units above the object into
 * viewport space. When that point lies off the top or bottom, it shows the tag at the clamped edge
 * position through the HUD camera, turned to face the correct edge.
 */
using UnityEngine;

public class OffscreenTag : MonoBehaviour
{
    public float tagClipPadding = 0.1f;

    public GameObject spriteTagPrefab;

    private GameObject spriteTagInst;

    private HarvestNotifyButton harvestNotifyButton;

    private bool isOnCamera = true;

    private Vector2 lastViewportPoint;

    /// <summary>
    /// -1 matches no orientation, so the first visit to an edge always applies a rotation.
    /// </summary>
    private float lastEulerAngle = -1f;

    private Vector3 offset = new Vector3(0f, 2f, 0f);

    private Vector3 offsetPosition;

    private Transform trans;

    private void Awake()
    {
        if (spriteTagPrefab != null)
        {
            spriteTagInst = Object.Instantiate(spriteTagPrefab) as GameObject;
            spriteTagInst.transform.parent = transform;
            spriteTagInst.SetActive(false);
            harvestNotifyButton = spriteTagInst.GetComponent<HarvestNotifyButton>();
            harvestNotifyButton.target = transform;
            trans = transform;
        }
    }

    private void OnDisable()
    {
        spriteTagInst.SetActive(false);
    }

    private void LateUpdate()
    {
        if (MonoSingletonNoCreate<Camera_Underground>.NullOrNotInitted())
        {
            return;
        }
        Camera cam = MonoSingletonNoCreate<Camera_Underground>.instance.cam;
        if (cam == null)
        {
            return;
        }
        offsetPosition = trans.position;
        offsetPosition.x += offset.x;
        offsetPosition.y += offset.y;
        offsetPosition.z += offset.z;
        Vector2 vector = cam.WorldToViewportPoint(offsetPosition);
        // While the projected point stays put, nothing is recomputed and the tag keeps its last
        // state and position.
        if (vector.x == lastViewportPoint.x && vector.y == lastViewportPoint.y)
        {
            return;
        }
        lastViewportPoint.x = vector.x;
        lastViewportPoint.y = vector.y;
        if (vector.x >= -0.1f && vector.x <= 1.1f)
        {
            isOnCamera = true;
        }
        else
        {
            isOnCamera = false;
        }
        if (!(spriteTagInst != null))
        {
            return;
        }
        // Only vertical exits show the tag. x is held at least tagClipPadding from either side,
        // e.g. between 0.1 and 0.9.
        if (vector.y <= 0f || vector.y >= 1f)
        {
            vector.x = Mathf.Clamp(vector.x, tagClipPadding, 1f - tagClipPadding);
            vector.y = Mathf.Clamp(vector.y, 0f, 1f);
            // This is a local copy, so flipping it for the bottom edge leaves the button's stored
            // start position unchanged.
            Vector3 iconStartPos = harvestNotifyButton.iconStartPos;
            bool flag = false;
            // Below the view, the group turns 180 degrees and the icon moves to the mirrored
            // height. Above the view, it returns to 0 with the original offset.
            if (vector.y <= 0f && lastEulerAngle != 180f)
            {
                lastEulerAngle = 180f;
                harvestNotifyButton.rotateGroup.eulerAngles = new Vector3(0f, 0f, lastEulerAngle);
                iconStartPos.y *= -1f;
                flag = true;
            }
            else if (vector.y >= 1f && lastEulerAngle != 0f)
            {
                lastEulerAngle = 0f;
                harvestNotifyButton.rotateGroup.eulerAngles = new Vector3(0f, 0f, lastEulerAngle);
                flag = true;
            }
            else if (vector.x <= 0f && lastEulerAngle != 90f)
            {
                lastEulerAngle = 90f;
                harvestNotifyButton.rotateGroup.eulerAngles = new Vector3(0f, 0f, lastEulerAngle);
                flag = true;
            }
            else if (vector.x >= 1f && lastEulerAngle != -90f)
            {
                lastEulerAngle = -90f;
                harvestNotifyButton.rotateGroup.eulerAngles = new Vector3(0f, 0f, lastEulerAngle);
                flag = true;
            }
            // The icon position and collider centre are rewritten only when the orientation
            // changed.
            if (flag)
            {
                harvestNotifyButton.icon.transform.localPosition = iconStartPos;
                BoxCollider boxCollider = harvestNotifyButton.collider as BoxCollider;
                boxCollider.center = new Vector3(0f, iconStartPos.y, 0f);
            }
            spriteTagInst.SetActive(true);
            // The clamped viewport point is mapped through the HUD camera and flattened to z 0.
            Vector3 position = MonoSingletonNoCreate<HUDCamera>.instance.camera.ViewportToWorldPoint(new Vector3(vector.x, vector.y, 0f));
            position.z = 0f;
            spriteTagInst.transform.position = position;
        }
        else
        {
            spriteTagInst.SetActive(false);
        }
    }
}
