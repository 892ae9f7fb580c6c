/*
 * Loads a list of scenes additively at startup, skipping any whose name matches a scene already
 * open, and then destroys its own GameObject. With UseCoroutine it waits one frame and loads the
 * scenes asynchronously, one after another; otherwise it starts each load directly in Start.
 */
using System.Collections;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Elnetec
{
  public class LoadScenesAtStart : CustomComponent
  {
    public bool UseCoroutine = false;
    public string[] ScenesToLoad = new string[0];

    private void LoadScene(string sceneName)
    {
      // Each name is compared against every open scene, so a scene that is already loaded is not
      // added again.
      for ( int i = 0; i < SceneManager.sceneCount; ++i )
      {
        if ( SceneManager.GetSceneAt(i).name == sceneName )
        {
          return;
        }
      }

      SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
    }

    private IEnumerator LoadSceneAsync(string sceneName)
    {
      for ( int i = 0; i < SceneManager.sceneCount; ++i )
      {
        if ( SceneManager.GetSceneAt(i).name == sceneName )
        {
          yield break;
        }
      }

      yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
    }

    private void Start()
    {
      if ( UseCoroutine )
      {
        StartCoroutine(LoadScenesRoutine());
      }
      else
      {
        LoadScenes();
      }
    }

    private void LoadScenes()
    {
      foreach ( var sceneName in ScenesToLoad )
      {
        LoadScene(sceneName);
      }

      Destroy(this.gameObject);
    }

    private IEnumerator LoadScenesRoutine()
    {
      yield return null;
      foreach ( var sceneName in ScenesToLoad )
      {
        // Yielding the nested routine waits for each load to finish, so the check for the next
        // name sees the scenes loaded before it.
        yield return LoadSceneAsync(sceneName);
      }

      Destroy(this.gameObject);
    }

  }
}
