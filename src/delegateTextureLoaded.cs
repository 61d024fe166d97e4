/// <summary>
/// Callback that receives one UnityEngine Texture2D and returns nothing.
/// </summary>
public delegate void delegateTextureLoaded(UnityEngine.Texture2D texture);
