/*
 * Wraps Unity's SceneManager behind the app's scene interface. Lookups by name or by Scene struct
 * return fresh UnityAppScene wrappers. LoadScene runs LoadSceneInternal as a coroutine and reports
 * through a LoadSceneOperation. Every load is additive, and when a scene of that name is already
 * loaded, the new copy's objects are moved into a new scene under a numbered name. The success and
 * failure helpers fill in the operation's status, result and text, then log through the console
 * taken in Awake, so Awake must have run before any load or unload.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PrineFen.Foundation.Unity {
  internal class UnityAppSceneManager : UnityServiceManager, IUnitySceneManager {

    private IConsole _console;


    /// <summary>
    /// Operation handed back by LoadScene. The manager's coroutine writes Status, StatusText and
    /// Result, and callers only read them. It counts as completed once Status is Failed or Success.
    /// </summary>
    private class LoadSceneOperation : IAsyncOperation<IUnityScene> {
      private readonly string _name;
      private AsyncOperation _op;
      private Coroutine _handle;

      private AsyncOperationStatusId _status;
      private string _statusText;
      private IUnityScene _result;

      public LoadSceneOperation(string name) {
        _name = name;
      }

      public void SetHandle(Coroutine handle) {
        _handle = handle;
      }

      public AsyncOperation Run(AsyncOperation op) {
        _op = op;
        return op;
      }


      #region IAsyncResult Members

      public IUnityScene Result {
        get { return _result; }
        set { _result = value; }
      }

      public bool IsCompleted {
        get {
          return _status == AsyncOperationStatusId.Failed || _status == AsyncOperationStatusId.Success;
        }
      }

      public bool IsCompletedSuccessfully {
        get {
          return _status == AsyncOperationStatusId.Success;
        }
      }

      #endregion


      #region IAsyncStatus Members

      /// <summary>
      /// Until Run has stored Unity's load operation there is nothing to measure, so progress reads
      /// as 1. After that it is Unity's own load progress.
      /// </summary>
      public float Progress {
        get {
          if (_op == null)
            return 1;
          return _op.progress;
        }
      }

      public AsyncOperationStatusId Status {
        get { return _status; }
        set { _status = value; }
      }

      public string StatusText {
        get { return _statusText; }
        set { _statusText = value; }
      }

      #endregion


      #region IAsyncWaitHandle Members

      /// <summary>
      /// The coroutine running the load. Yielding it from another coroutine waits until the whole
      /// load has finished, including the merge step for duplicates.
      /// </summary>
      public object WaitHandle {
        get { return _handle; }
      }

      #endregion


      #region INamedContext Members

      public string Name { get { return _name; } }

      #endregion
    }


    public bool SetActiveScene(Scene scene) {
      return SceneManager.SetActiveScene(scene);
    }

    /// <summary>
    /// Success is reported as soon as Unity accepts the unload request, so the log line and the
    /// true result come before the scene is actually gone.
    /// </summary>
    public bool UnloadScene(Scene scene) {
      if (SceneManager.UnloadSceneAsync(scene) != null) {
        _console.Log(this, "Scene unloaded: '{0}'", scene.name);
        return true;
      }
      else
        return false;
    }

    /// <summary>
    /// A new wrapper is made on each call, so two lookups of the same scene give different objects.
    /// </summary>
    public IUnityScene GetScene(Scene scene) {
      return new UnityAppScene(this, scene);
    }


    /// <summary>
    /// Snapshot of the currently loaded scenes in Unity's order, built anew on every read.
    /// </summary>
    public IUnityScene[] Scenes {
      get {
        var scenes = new IUnityScene[SceneManager.sceneCount];
        for (var i = 0; i < scenes.Length; i++)
          scenes[i] = GetScene(SceneManager.GetSceneAt(i));
        return scenes;
      }
    }

    public IUnityScene GetActiveScene() {
      var sceneInfo = SceneManager.GetActiveScene();
      return GetScene(sceneInfo);
    }

    /// <summary>
    /// A name that matches no loaded scene still gives a wrapper, around Unity's invalid Scene.
    /// Only a null or empty name gives null.
    /// </summary>
    public IUnityScene GetScene(string sceneName) {
      if (!string.IsNullOrEmpty(sceneName)) {
        var sceneInfo = SceneManager.GetSceneByName(sceneName);
        return GetScene(sceneInfo);
      }
      else
        return null;
    }

    public bool IsSceneLoaded(string sceneName) {
      if (!string.IsNullOrEmpty(sceneName)) {
        var sceneInfo = SceneManager.GetSceneByName(sceneName);
        return sceneInfo.isLoaded;
      }
      else
        return false;
    }

    /// <summary>
    /// StartCoroutine runs LoadSceneInternal up to its first yield before returning. By the time
    /// the caller gets the operation, its Status is Running and Unity's load has been requested.
    /// </summary>
    public IAsyncOperation<IUnityScene> LoadScene(string sceneName, object owner) {
      if (string.IsNullOrEmpty(sceneName))
        throw new ArgumentException("Invalid scene name", "sceneName");
      var op = new LoadSceneOperation(sceneName);
      op.SetHandle(StartCoroutine(LoadSceneInternal(op, owner)));
      return op;
    }

    public bool UnloadScene(string sceneName) {
      if (!string.IsNullOrEmpty(sceneName)) {
        var sceneInfo = SceneManager.GetSceneByName(sceneName);
        if (sceneInfo.IsValid())
          return UnloadScene(sceneInfo);
      }
      return false;
    }

    public bool SetActiveScene(string sceneName) {
      if (!string.IsNullOrEmpty(sceneName)) {
        var sceneInfo = SceneManager.GetSceneByName(sceneName);
        if (sceneInfo.IsValid())
          return SetActiveScene(sceneInfo);
      }
      return false;
    }


    #region IAppServiceManager Members

    public override string Name { get { return "SceneManager"; } }

    #endregion


    /// <summary>
    /// Example of the duplicate path: with 'Level' loaded, i goes to 2 and the target name is
    /// 'Level2', or 'Level3' if that one is loaded too. 'Level' is then loaded again additively,
    /// and its objects are merged into a freshly created 'Level2', which becomes the result. Unity
    /// unloads the scene that was merged from.
    /// </summary>
    private IEnumerator LoadSceneInternal(LoadSceneOperation op, object owner) {
      op.Status = AsyncOperationStatusId.Running;

      var sceneName = op.Name;
      var sceneInfo = SceneManager.GetSceneByName(sceneName);
      if (sceneInfo.isLoaded) {
        var i = 1;
        while (sceneInfo.isLoaded) {
          ++i;
          sceneName = op.Name + i;
          sceneInfo = SceneManager.GetSceneByName(sceneName);
        }
        yield return op.Run(SceneManager.LoadSceneAsync(op.Name, LoadSceneMode.Additive));
        // Both copies share the name, so the loop keeps overwriting and ends on the highest index;
        // that scene is taken as the copy just loaded.
        for (var j = 0; j < SceneManager.sceneCount; j++) {
          var scene = SceneManager.GetSceneAt(j);
          if (scene.name == op.Name)
            sceneInfo = scene;
        }

        if (sceneInfo.isLoaded) {
          var newSceneInfo = SceneManager.CreateScene(sceneName);
          SceneManager.MergeScenes(sceneInfo, newSceneInfo);
          LoadSceneSuccess(op, newSceneInfo, owner);
        }
        else
          LoadSceneFailure(op, "Unknown error");
      }
      else {
        yield return op.Run(SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive));
        sceneInfo = SceneManager.GetSceneByName(sceneName);
        if (sceneInfo.isLoaded)
          LoadSceneSuccess(op, sceneInfo, owner);
        else
          LoadSceneFailure(op, "Unknown error");
      }
    }

    /// <summary>
    /// Ownership is applied to the root objects of the final scene, which is the merged one on the
    /// duplicate path. The log shows both names when they differ.
    /// </summary>
    private void LoadSceneSuccess(LoadSceneOperation op, Scene sceneInfo, object owner) {
      op.Status = AsyncOperationStatusId.Success;
      op.Result = GetScene(sceneInfo);
      if (owner != null)
        UnityAppScene.SetOwner(sceneInfo.GetRootGameObjects(), owner);
      if(op.Name == sceneInfo.name)
        _console.Log(this, "Scene loaded: '{0}'", op.Name);
      else
        _console.Log(this, "Scene loaded: '{0}' ({1})", op.Name, sceneInfo.name);
    }

    private void LoadSceneFailure(LoadSceneOperation op, string error) {
      op.Status = AsyncOperationStatusId.Failed;
      op.StatusText = error;
      _console.LogError(this, "Failed to load scene '{0}': {1}", op.Name, error);
    }


    private void Awake() {
      _console = AppTools.Console;
    }
  }
}
