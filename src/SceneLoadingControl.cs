/*
 * Runs Unity's async level load as a coroutine on this singleton and mirrors its progress onto the
 * SplashScreen progress bar.
 */
using UnityEngine;
using System.Collections;


public class SceneLoadingControl : MonoSingletonNoCreate<SceneLoadingControl>
{
    public SceneLoadingControl()
    {

    }

    public void LoadSceneAsync(string sceneName, bool updateProgressBar = true)
    {
        StartCoroutine(LoadSceneAsyncRoutine(sceneName, updateProgressBar));
    }

    private IEnumerator LoadSceneAsyncRoutine(string sceneName, bool updateProgressBar)
    {

        Handheld.ClearShaderCache();
        AsyncOperation async = Application.LoadLevelAsync(sceneName);

        // Progress is pushed only while the splash is shown and updateProgressBar is set; yielding
        // the float resumes on the next frame.
        while (!async.isDone)
        {
			if (MonoSingletonNoCreate<SplashScreen> .instance.IsShown() && updateProgressBar == true)
            {
                updateProgress(async.progress);
            }

            yield return async.progress;
        }

        // This final update runs regardless of those conditions.
        updateProgress(async.progress);
    }

    private void updateProgress(float percentage)
    {
		MonoSingletonNoCreate<SplashScreen> .instance.SetProgressBar(percentage);	
    }
}
