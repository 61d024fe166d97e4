using UnityEngine;

/// <summary>
/// The sign on a plant patch showing the icon of what grows there.
/// </summary>
public class Sign : MonoBehaviour
{
	public TextureLoader iconLoader;
}
