/*
 * Keeps a single MachineManager that loads the machine scene for a product type additively,
 * remembers its name and unloads it later, and slides an Instruments object into view. Product
 * types map to scene names through the ProductToMachineScene entries, and the first match wins.
 * Loading and unloading each run as a coroutine that polls the scene operation and then calls the
 * optional completion. The completion is also called at once when no scene name is available, so a
 * failed call still reports back.
 */
using System;
using System.Collections;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Elnetec
{
  public class MachineManager : CustomComponent
  {
    public static MachineManager Instance = null;

    [Serializable]
    public struct ProductTypeMachineScene
    {
      public ProductType Type;
      public string SceneName;
    }

    public ProductType DebugForceProductType = ProductType.Coins;
    public ProductTypeMachineScene[] ProductToMachineScene = new ProductTypeMachineScene[0];

    [Header("Instruments")]
    public string InstrumentsShowSound;
    public Transform Instruments = null;
    public float InstrumentsHiddenY = -9f;
    public CurveAndDuration ShowAnimationCurve = null;
    private Vector3 InstrumentsHiddenLocalPosition = Vector3.zero;
    private Vector3 InstrumentsVisibleLocalPosition = Vector3.zero;

    private string currentLoadedScene = string.Empty;

    private void Awake()
    {
      // A second instance destroys its own GameObject and returns before it touches the
      // instruments.
      if ( Instance == null || Instance == this )
      {
        Instance = this;
      }
      else
      {
        Destroy(this.gameObject);
        return;
      }

      InstrumentsVisibleLocalPosition = Instruments.localPosition;
      // The hidden spot keeps the visible x and z and replaces only y. With the default
      // InstrumentsHiddenY, a visible position of (2, 1, 0) becomes (2, -9, 0).
      InstrumentsHiddenLocalPosition = new Vector3(InstrumentsVisibleLocalPosition.x, InstrumentsHiddenY,InstrumentsVisibleLocalPosition.z);
      HideInstruments();
    }

    public void HideInstruments()
    {
      Instruments.localPosition = InstrumentsHiddenLocalPosition;
      Instruments.gameObject.SetActive(false);
    }

    public void ShowInstruments()
    {
      if ( !string.IsNullOrEmpty(InstrumentsShowSound))
      {
        DarkTonic.MasterAudio.MasterAudio.PlaySound(InstrumentsShowSound);
      }
      
      Instruments.gameObject.SetActive(true);
      // The instruments are activated and then slide from where HideInstruments left them to the
      // position recorded in Awake.
      StartCoroutine(Instruments.AnimateLocalPosition(InstrumentsVisibleLocalPosition, ShowAnimationCurve));
    }

    public void LoadMachine(ProductType type, Action completion = null)
    {
      // The debug flag replaces the requested type, and the replaced type also decides below
      // whether the extension cord stays.
      if ( DebugFlags.ForceMachineProductType )
      {
        type = DebugForceProductType;
      }

      string name = GetSceneName(type);
  
      if ( string.IsNullOrEmpty(name) )
      {
        LogError("Unable to load machine");
        if ( completion != null ) completion();
        return;
      }

      // The name is recorded before the load starts, so UnloadCurrentMachine knows it from this
      // call on.
      currentLoadedScene = name;

      StartCoroutine(LoadMachineRoutine(name, () =>
      {
        // After the scene loads, the first active ExtensionCord found is turned off unless the
        // product type is Combustible.
        ExtensionCord cord = FindObjectOfType<ExtensionCord>();
        if ( cord && type != ProductType.Combustible )
        {
          cord.gameObject.SetActive(false);
        }

        if ( completion != null ) completion();
      }));
    }

    public string GetMachineNameForType(ProductType type)
    {
      return GetSceneName(type);
    }

    private IEnumerator LoadMachineRoutine(string sceneName, Action completion)
    {
      AsyncOperation async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
      while ( !async.isDone ) yield return null;
      if ( completion != null ) completion();
    }

    public void UnloadCurrentMachine(Action completion = null)
    {
      // The instruments are hidden even when there is no machine to unload.
      HideInstruments();

      if ( string.IsNullOrEmpty(currentLoadedScene) )
      {
        LogError("Unable to unload machine since the current name is null: " + currentLoadedScene);
        if ( completion != null ) completion();
        return;
      }

      StartCoroutine(UnloadCurrentMachineRoutine(completion));
    }

    private IEnumerator UnloadCurrentMachineRoutine(Action completion)
    {
      AsyncOperation async = SceneManager.UnloadSceneAsync(currentLoadedScene);
      // The name is cleared as unloading starts, so a machine loaded meanwhile keeps its own.
      currentLoadedScene = string.Empty;
      while ( !async.isDone ) yield return null;
      if ( completion != null ) completion();
    }

    private string GetSceneName(ProductType type)
    {
      foreach ( var productTypeMachineScene in ProductToMachineScene )
      {
        if ( productTypeMachineScene.Type == type ) return productTypeMachineScene.SceneName;
      }

      LogError("Unable to find scene name for product type: " + type.ToString());
      return string.Empty;
    }

  }
}
