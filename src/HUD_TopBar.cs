/*
 * Drives the top HUD bar, which shows the player name, the level with an XP bar, bunny capacity,
 * and gem and star totals that can count up after a reward. setGemCounter and setStarCounter store
 * the earned amount as a negative offset. UpdatePlayerUI adds that offset to the stored totals,
 * and Update shrinks it toward zero each frame, refreshing the labels as it goes. UpdatePlayerUI
 * checks its references, writes texts and XP progress, then calls UpdatePositions to rebuild label
 * meshes and lay the bar out from the screen resolution.
 */
using UnityEngine;

public class HUD_TopBar : MonoSingleton<HUD_TopBar>
{
    private const float GEM_COUNTER_TIME = 1f;

    private const float STAR_COUNTER_TIME = 3f;

    public Transform backgroundBar;

    public exSpriteFont labelName;

    public exSpriteFont labelLevel;

    public exSpriteFont labelXP;

    public exSpriteFont labelBunnies;

    public exSpriteFont labelGems;

    public exSpriteFont labelStars;

    public exSprite iconBunnies;

    public exSprite iconFurniture;

    public exSprite iconGems;

    public exSprite iconStars;

    public Animation animationGemHop;

    public Animation animationStarHop;

    public ProgressBar progressXP;

    /// <summary>
    /// Negative while a count-up is pending. Its size is how many earned gems are still held back
    /// from the label, and zero means the label shows the stored total.
    /// </summary>
    private int _gemCounter;

    private int _gemCounterTotalEarned;

    private float _gemCounterDelay;

    private int _starCounter;

    private int _starCounterTotalEarned;

    private float _starCounterDelay;

    public float labelPadding = 5f;

    public float labelY = -18f;

    public float progressY = -16f;

    public float iconY = -16f;

    private void Update()
    {
        if (_gemCounter < 0)
        {
            if (_gemCounterDelay <= 0f)
            {
                animationGemHop.Play();
                // The step is this frame's share of a one-second run, at least 1 so small rewards
                // still finish. Example: 120 gems at deltaTime 0.02 gives 2 per frame, about 60
                // frames. Min with 0 stops the offset overshooting.
                int num = Mathf.Max((int)((float)_gemCounterTotalEarned * (Time.deltaTime / 1f)), 1);
                _gemCounter = Mathf.Min(_gemCounter + num, 0);
                AudioManager.PlaySound("Gem Counter");
                UpdatePlayerUI();
            }
            else
            {
                _gemCounterDelay -= Time.deltaTime;
                // The icon effect fires once, on the frame the delay first reaches zero, and
                // counting starts on the next frame.
                if (_gemCounterDelay <= 0f && MonoSingleton<FXManager>.instance != null)
                {
                    MonoSingleton<FXManager>.instance.CreateDroppedEffect("HUD_Icon", 0f, 2f, 2f, iconGems.transform.position, Quaternion.identity);
                }
            }
        }
        if (_starCounter < 0)
        {
            if (_starCounterDelay <= 0f)
            {
                animationStarHop.Play();
                // The same stepping over three seconds: 90 stars at deltaTime 0.02 gives 0.6,
                // which truncates to 0 and is raised to 1, so the count takes 90 frames.
                int num2 = Mathf.Max((int)((float)_starCounterTotalEarned * (Time.deltaTime / 3f)), 1);
                _starCounter = Mathf.Min(_starCounter + num2, 0);
                AudioManager.PlaySound("Star Counter");
                UpdatePlayerUI();
            }
            else
            {
                _starCounterDelay -= Time.deltaTime;
                if (_starCounterDelay <= 0f)
                {
                    MonoSingleton<FXManager>.instance.CreateDroppedEffect("HUD_Icon", 0f, 2f, 2f, iconStars.transform.position, Quaternion.identity);
                }
            }
        }
    }

    /// <summary>
    /// A zero or negative inGems leaves the counter at or above zero, so Update ignores it. Calling
    /// again replaces any count-up in progress.
    /// </summary>
    public void setGemCounter(int inGems, float inGemCounterDelay = 0f)
    {
        _gemCounter = -inGems;
        _gemCounterDelay = inGemCounterDelay;
        _gemCounterTotalEarned = inGems;
    }

    public void setStarCounter(int inStars, float inStarCounterDelay = 0f)
    {
        _starCounter = -inStars;
        _starCounterDelay = inStarCounterDelay;
        _starCounterTotalEarned = inStars;
    }

    /// <summary>
    /// Returns true and reports to DebugManager when the name, gem, star or bunny label, the XP
    /// bar, the level table or the current level's entry is null. A level index outside the table
    /// throws here and is handled by UpdatePlayerUI's catch.
    /// </summary>
    private bool checkUpdatePlayerUIError()
    {
        bool flag = false;
        if (labelName == null || labelGems == null || labelStars == null || labelBunnies == null || progressXP == null || PlayerData.instance.levelDefs == null || PlayerData.instance.levelDefs[PlayerData.instance.level] == null)
        {
            flag = true;
            string inReason = "HUD_TopBar.UpdatePlayerUI()";
            if (labelName == null)
            {
                inReason += ", labelName = null";
            }
            if (labelGems == null)
            {
                inReason += ", labelGems = null";
            }
            if (labelStars == null)
            {
                inReason += ", labelStars = null";
            }
            if (labelBunnies == null)
            {
                inReason += ", labelBunnies = null";
            }
            if (progressXP == null)
            {
                inReason += ", progressXP = null";
            }
            if (progressXP == null)
            {
                inReason += ", progressXP = null";
            }
            if (PlayerData.instance.levelDefs == null)
            {
                inReason += ", PlayerData.instance.levelDefs = null";
            }
            if (PlayerData.instance.levelDefs != null && PlayerData.instance.levelDefs[PlayerData.instance.level] == null)
            {
                inReason += ", PlayerData.instance.levelDefs[PlayerData.instance.level] = null";
            }
            MonoSingletonNoCreate<DebugManager>.instance.handleErrorPrevention(inReason, this);
        }
        return flag;
    }

    public void UpdatePlayerUI()
    {
        try
        {
            // Skips the whole refresh while the game is still loading, closing or pausing, or when
            // the check finds a missing reference.
            if (SceneControl.gameFullyLoaded && !DataStateControl.applicationClosing && !DataStateControl.applicationPausing && !checkUpdatePlayerUIError())
            {
                labelName.text = UserControl.SaveAliasOfDenBeingViewed;
                // Adding the negative offset shows the total minus the reward still counting, e.g.
                // 500 stored gems with -120 pending shows 380.
                labelGems.text = (PlayerData.instance.gems + _gemCounter).ToString("N0");
                labelStars.text = (PlayerData.instance.stars + _starCounter).ToString("N0");
                // Eggs and fetuses count against capacity along with bunnies, e.g. "12/20".
                labelBunnies.text = Zone.instance.numBunniesInWorld + Zone.instance.numEggsInWorld + Zone.instance.numFetusesInWorld + "/" + PlayerData.instance.maxBunnies;
                if (progressXP != null)
                {
                    // The sample alias gets a fixed level 100 and a half-full bar instead of the
                    // player's data.
                    if (UserControl.SaveAliasOfDenBeingViewed == "sample_alias")
                    {
                        labelLevel.text = "Level " + 100;
                        progressXP.percentage = 0.5f;
                    }
                    else
                    {
                        labelLevel.text = "Level " + PlayerData.instance.level;
                        // Progress is the fraction of XP earned between this level's threshold and
                        // the next. With thresholds 100 and 300 and 200 XP the bar is 0.5. At the
                        // last level it is 0, and a missing next entry gives 0.1.
                        if (PlayerData.instance.level + 1 < PlayerData.instance.levelDefs.Length)
                        {
                            if (PlayerData.instance.levelDefs[PlayerData.instance.level + 1] == null)
                            {
                                progressXP.percentage = 0.1f;
                            }
                            else
                            {
                                progressXP.percentage = (float)(PlayerData.instance.experience - PlayerData.instance.levelDefs[PlayerData.instance.level].requiredExperience) / (float)(PlayerData.instance.levelDefs[PlayerData.instance.level + 1].requiredExperience - PlayerData.instance.levelDefs[PlayerData.instance.level].requiredExperience);
                            }
                        }
                        else
                        {
                            progressXP.percentage = 0f;
                        }
                    }
                    progressXP.InitProgressBarOnSelect();
                }
                else
                {
                    MonoSingletonNoCreate<DebugManager>.instance.handleErrorPrevention("HUD_TopBar.UpdatePlayerUI() progressXP == null", this);
                }
                UpdatePositions();
            }
        }
        catch (System.Exception exception)
        {
            Debug.LogError("HUD_TopBar.UpdatePlayerUI() exception");
            MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(exception, this);
        }
    }

    public void UpdatePositions()
    {
        // Meshes are rebuilt first so that boundingRect reflects the new text before it is used
        // for sizing and layout.
        MeshFilter component = labelName.GetComponent<MeshFilter>();
        labelName.ForceUpdateMesh(component.mesh);
        BoxCollider component2 = labelName.collider as BoxCollider;
        // The name's collider is stretched to the text width and centred at half of it, so it
        // spans the label from its origin.
        component2.size = new Vector2(labelName.boundingRect.width, component2.size.y);
        component2.center = new Vector3(labelName.boundingRect.width / 2f, 0f);
        component = labelLevel.GetComponent<MeshFilter>();
        labelLevel.ForceUpdateMesh(component.mesh);
        component = labelGems.GetComponent<MeshFilter>();
        labelGems.ForceUpdateMesh(component.mesh);
        component = labelStars.GetComponent<MeshFilter>();
        labelStars.ForceUpdateMesh(component.mesh);
        component = labelBunnies.GetComponent<MeshFilter>();
        labelBunnies.ForceUpdateMesh(component.mesh);
        Vector2 resolution = MonoSingletonNoCreate<PlatformManager>.instance.resolution;
        // The bar sits at x 1000, one localScale.y below the top of the resolution. The labels use
        // a z one less than the bar's.
        backgroundBar.position = new Vector3(1000f, resolution.y + -backgroundBar.localScale.y, backgroundBar.position.z);
        labelName.transform.position = new Vector3(1008f, resolution.y + iconY, backgroundBar.position.z - 1f);
        // Each item starts after the previous label's width, scaled by this object's x scale, plus
        // padding, with 10 extra after the name.
        labelLevel.transform.position = new Vector3(labelName.transform.position.x + labelName.boundingRect.width * transform.localScale.x + labelPadding + 10f, resolution.y + labelY, backgroundBar.position.z - 1f);
        progressXP.transform.position = new Vector3(labelLevel.transform.position.x + labelLevel.boundingRect.width * transform.localScale.x + labelPadding, resolution.y + progressY, backgroundBar.position.z - 1f);
    }
}
