/*
 * A touch-catching overlay on the "HUDLower" layer, with a black sprite that can fade. Without
 * fader it is shown and hidden at once. With fader, FadeIn and FadeOut calls are counted so the
 * overlay stays until every FadeIn has a matching FadeOut, and Update animates the sprite alpha
 * and the collider.
 */
using UnityEngine;

public class TouchBlocker : Touchable
{
	public exSprite sprite;
	public float maxAlpha = 0.4f;
	public bool fader;

	public float fadeOutDelayTime;
	private float fadeOutDelayTimer;

	private bool fading;
	private bool fadingIn;
	private float cAlpha;

    /// <summary>
    /// Number of outstanding FadeIn calls; clamped at 0 so extra FadeOut calls cannot push it
    /// negative.
    /// </summary>
    private int faderCount = 0;

    public void FadeIn()
    {
        if (fader == true)
        {
            faderCount++;
            fading = true;
            fadingIn = true;
        }
        this.gameObject.active = true;
    }

    public void FadeOut()
    {
        if (fader == false)
        {
            this.gameObject.active = false;
            return;
        }
        else
        {
            faderCount--;
            if (faderCount <= 0)
            {
                faderCount = 0;
                fading = true;
                fadingIn = false;
                fadeOutDelayTimer = fadeOutDelayTime;
                // The object is kept active so Update can run the delayed fade before deactivating
                // it.
                this.gameObject.active = true;
            }
        }
    }

    public void Update()
    {
        if (this.gameObject.activeInHierarchy != true)
        {
            return;
        }

        if (fading == false)
        {
            return;
        }

        if (fader == false)
        {
            return;
        }

        float baseAlpha = cAlpha;
        if (fading == true)
        {
            if (fadingIn == true)
            {
                // Fades in at 2 alpha per second, so going from 0 to the default 0.4 takes 0.2
                // seconds; the collider blocks touches from the start.
                this.collider.enabled = true;
                if (cAlpha < maxAlpha)
                {
                    cAlpha += Time.deltaTime * 2f;
                }
                if (cAlpha > maxAlpha)
                {
                    cAlpha = maxAlpha;
                    fading = false;
                }
            }
            else
            {
                // Fading out waits fadeOutDelayTime, then drops alpha by 3 per second and
                // deactivates the object once alpha goes below 0.
                if (fadeOutDelayTimer <= 0)
                {
                    this.collider.enabled = false;
                    if (cAlpha > 0f)
                    {
                        cAlpha -= Time.deltaTime * 3f;
                    }

                    if (cAlpha < 0f)
                    {
                        cAlpha = 0f;
                        fading = false;
                        this.gameObject.SetActive(false);
                    }
                }
                else
                {
                    fadeOutDelayTimer -= Time.deltaTime;
                }
            }

            if (cAlpha != baseAlpha)
            {
                // Only the alpha varies; the color stays black.
                sprite.color = new Color(0f, 0f, 0f, cAlpha);
            }
        }
        else
        {
            if (cAlpha <= 0 && (fadingIn == false))
            {
                this.gameObject.SetActive(false);
            }
        }
    }

	public void OnEnable()
	{
		TouchRegister("HUDLower");
		if (fader == false)
		{
			return;
		}
	}
	
	public void OnDisable()
	{
		TouchUnregister();
		if (fader == false)
		{
			return;
		}
	}
}
