/*
 * Static registry that tracks a TTSceneState and a linked BaseSceneControl for each TTScene, and
 * performs scene loads. Controllers register through LinkSceneControl and advance their state with
 * SetSceneState. LoadScene de-initializes the current non-additive scene's controller, marks the
 * target SceneLoaded and starts a sync, additive or async load. The Has queries let
 * BaseSceneControl.LoadDependencies poll progress, and flags such as isVisitingBuddy are read by
 * controllers during InitScene and DeInitScene.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SceneControl : MonoSingletonNoCreate<SceneControl>
{
    //Store some non-changing info.
    //NOTE: This will need to be changed if/when this is used with Windows or Android platforms.
    private static bool _isOnIOSDevice;
    private static int _sessionId;
    private static bool _isFirstLaunchOfTT;
    public static bool isGoingToMainMenuToSwitchUsers = false;
    public static bool isVisitingBuddy;
    public static bool reloadingToLoadStateFromServer;
    
    public static bool isOniOSDevice
    {
        get { return _isOnIOSDevice; }
    }

    public static int sessionId
    {
        get { return _sessionId; }
    }

    public static bool isFirstLaunchOfTT
    {
        get { return _isFirstLaunchOfTT; }
    }

    /// <summary>
    /// Last scene loaded non-additively or asynchronously; LoadScene de-initializes its controller
    /// before the next load.
    /// </summary>
    private static TTScene _currNonAdditiveScene = TTScene.Invalid;
    public static TTScene launchScene = TTScene.Invalid;
    public static bool onConflictScreen = false;
    public static bool gameFullyLoaded = false;
    /// <summary>
    /// A scene with no entry counts as having reached no state in the Has queries.
    /// </summary>
    private static Dictionary<TTScene, TTSceneState> _sceneStates = new Dictionary<TTScene, TTSceneState>();
    private static Dictionary<TTScene, BaseSceneControl> _sceneControls = new Dictionary<TTScene, BaseSceneControl>();

    /// <summary>
    /// Used to reload game if momentum had conflict and you choose server state
    /// </summary>
    public static bool hadConflictAndChoseServerState = false;

    void Start()
    {

    }

    public static void VisitBuddy(BVModels.SocialAccount buddy)
    {
        MonoSingletonNoCreate<SplashScreen>.instance.Show(false);
        // Saves the player's state before leaving, and keeps their own id so MainMenu's InitScene
        // can load their save file when returning home.
        MonoSingleton<DataStateControl>.instance.flushLatestSaveStates(true, false);
        UserControl.socialAccountOfPlayerBeingVisited = buddy; // use the id... but will need it to be authenticated to see it...
        UserControl.bvIdOfUserWhoIsVisitingBuddy = UserControl.bvIdOfCurrentPlayer;
        LoadScene(TTScene.MainMenu);
        // Set after LoadScene, so the DeInitScene of the scene being left still sees the previous
        // value; MainSceneControl checks it there to decide whether to flush save states.
        isVisitingBuddy = true;
    }

    public static void GoHome()
    {
        MonoSingletonNoCreate<SplashScreen>.instance.Show(false);
        UserControl.socialAccountOfPlayerBeingVisited = new BVModels.SocialAccount();

        LoadScene(TTScene.MainMenu);
        // Also set after LoadScene: when leaving a buddy's scene, Main's DeInitScene still sees
        // true and skips the flush.
        isVisitingBuddy = false;
    }

    public static void SetSceneState(TTScene scene, TTSceneState state)
    {
        if (_sceneStates.ContainsKey(scene) == false)
        {
            _sceneStates.Add(scene, state);
        }
        else
        {
            _sceneStates[scene] = state;
        }
    }

    public static void LoadScene(TTScene scene, bool forceNotAdditive = false, bool async = false)
    {
        // Only the tracked non-additive scene is de-initialized here; additively loaded scenes are
        // not.
        if (_currNonAdditiveScene != TTScene.Invalid)
        {
            BaseSceneControl currSceneControl = GetSceneControl(_currNonAdditiveScene);
            if (currSceneControl != null)
            {
                currSceneControl.DeInitScene();
            }
        }

        string levelName = GetSceneName(scene);
        bool isAdditive = (forceNotAdditive == true) ? false : IsSceneAdditive(scene);

        // Marked before the load starts, so HasSceneLoaded is true from this call onward while the
        // level itself is still loading.
        SetSceneState(scene, TTSceneState.SceneLoaded);

        // The async path ignores isAdditive and records the scene as current; an additive load
        // leaves _currNonAdditiveScene unchanged.
        if (async == true)
        {
            MonoSingletonNoCreate<SceneLoadingControl>.instance.LoadSceneAsync(levelName);
            _currNonAdditiveScene = scene;
        }
        else if (isAdditive == true)
        {
            Handheld.ClearShaderCache();
            Application.LoadLevelAdditive(levelName);
        }
        else
        {
            Handheld.ClearShaderCache();
            Application.LoadLevel(levelName);
            _currNonAdditiveScene = scene;
        }
    }

    public static bool HasSceneLoaded(TTScene scene)
    {
        return IsSceneStateMetOrExceeded(scene, TTSceneState.SceneLoaded);
    }

    public static bool HasSceneInitStarted(TTScene scene)
    {
        return IsSceneStateMetOrExceeded(scene, TTSceneState.InitStarted);
    }

    public static bool HasSceneInitFinished(TTScene scene)
    {
        return IsSceneStateMetOrExceeded(scene, TTSceneState.InitFinished);
    }

    private static bool IsSceneStateMetOrExceeded(TTScene scene, TTSceneState state)
    {
        // Compares the enum's underlying values, so a state later in declaration order satisfies
        // every earlier one.
        return _sceneStates.ContainsKey(scene) && _sceneStates[scene] >= state;
    }

    public static void LinkSceneControl(TTScene scene, BaseSceneControl sceneControl)
    {
        // Replaces any earlier controller for the same scene, so a reloaded scene's new controller
        // is the one used.
        if (_sceneControls.ContainsKey(scene) == false)
        {
            _sceneControls.Add(scene, sceneControl);
        }
        else
        {
            _sceneControls[scene] = sceneControl;
        }
    }

    public static BaseSceneControl GetSceneControl(TTScene scene)
    {
        if (_sceneControls.ContainsKey(scene))
        {
            return _sceneControls[scene];
        }
        return null;
    }

    public static bool IsSceneAdditive(TTScene scene)
    {
        if (scene == TTScene.Core ||
            scene == TTScene.Control)
        {
            return true;
        }
        return false;
    }

    public static void SetSceneAsDestroyed(TTScene scene)
    {
        // Only MainMenu and Main go back to None, so they count as unloaded and uninitialized when
        // loaded again; other scenes keep their last state.
        switch (scene)
        {
            case TTScene.MainMenu:
            case TTScene.Main:
                SetSceneState(scene, TTSceneState.None);
                break;
        }
    }

    public static string GetSceneName(TTScene scene)
    {
        switch (scene)
        {
            case TTScene.InitIntro:
                return "0_InitIntro";
            case TTScene.Intro:
                return "1_Intro";
            case TTScene.Control:
                return "2_Control";
            case TTScene.Core:
                return "3_Core";
            case TTScene.MainMenu:
                return "4_MainMenu";
            case TTScene.Main:
                return "5_Main";
        }

        return "Invalid_Scene";
    }

    public static TTScene GetTTScene(System.Type type)
    {
        // Each check compares exact types, so a subclass of a listed controller maps to Invalid.
        TTScene scene = TTScene.Invalid;

        if (type == typeof(InitIntroSceneControl))
        {
            scene = TTScene.InitIntro;
        }
        if (type == typeof(IntroSceneControl))
        {
            scene = TTScene.Intro;
        }
        if (type == typeof(ControlSceneControl))
        {
            scene = TTScene.Control;
        }
        if (type == typeof(CoreSceneControl))
        {
            scene = TTScene.Core;
        }
        if (type == typeof(MainMenuSceneControl))
        {
            scene = TTScene.MainMenu;
        }
        if (type == typeof(MainSceneControl))
        {
            scene = TTScene.Main;
        }

        return scene;
    }

	public static void GenerateSessionId()
	{
		// Range with int bounds excludes the maximum, giving 0 to int.MaxValue - 1.
		_sessionId = UnityEngine.Random.Range(0, int.MaxValue);
	}
}
