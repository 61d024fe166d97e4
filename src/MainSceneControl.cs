public class MainSceneControl : BaseSceneControl
{
	public MainSceneControl()
    {
    }

    protected override void Start()
    {
        base.Start();

        InitScene();
    }

    /// <summary>
    /// Init finishes only when InitControl calls back, not when this method returns.
    /// </summary>
    public override void InitScene()
    {
        base.InitScene();

        MonoSingleton<InitControl>.instance.Initialize(OnMainLoaded);
    }
    /// <summary>
    /// Runs before the next scene loads and resets all per-user state so the next user or buddy
    /// starts clean.
    /// </summary>
    public override void DeInitScene()
    {
        base.DeInitScene();

        // Saves are not flushed while visiting a buddy or reloading to take the server state.
        if (SceneControl.isVisitingBuddy == false && SceneControl.reloadingToLoadStateFromServer == false)
        {
            // this will only immediately flush if we need to - if server states are equal
            MonoSingleton<DataStateControl>.instance.flushLatestSaveStates(true, true);
        }

        // Cleared after the flush, which may still need the current user's data.
        UserControl.ClearAllUserData();

        // on deInit(), this is only needed to make sure *all* user dependent stuff is reset IF someone adds a new session dependent
        // manager class type things
        // still worried they may forget to completely add other none or even still singleton classes but that don't self destruct on level load
        SceneControl.gameFullyLoaded = false;
        MonoSingletonNoCreate<NetworkControl>.instance.Reset();
        MonoSingletonNoCreate<GiftingControl>.instance.Reset();    
        MonoSingletonNoCreate<ServerMessagesControl>.instance.Reset();

        MonoSingletonNoCreate<AudioManager> .instance.DeInit();

        MonoSingleton<SequentialPopupManager>.instance.DeInit();

        HUDManager.instance.DeInit();

        MonoSingletonNoCreate<IntervalControl> .instance.DeInit();
    }

    private void OnMainLoaded()
    {
        SceneControl.SetSceneState(_scene, TTSceneState.InitFinished);
    }
}
