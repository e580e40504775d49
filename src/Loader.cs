/*
 * Loads a scene asynchronously, together with an outside context operation, behind a loading
 * splash. Start runs a sequence that shows the splash and locks the UI, waits one frame, then
 * calls LoadLevelAsync and hooks Handle_Update. Once more than MIN_LOADING_TIME seconds of real
 * time have passed, each update raises OnContextDone and OnSceneDone once each as their operations
 * complete; a missing operation counts as done. When both are done and App is initialized, it runs
 * PostLoad and finishes. An app restart finishes a running loader early.
 */
using System;
using UnityEngine;

public class Loader : GameAction
{
    public event System.Action OnContextDone;
    public event System.Action OnSceneDone;

    const float MIN_LOADING_TIME = 1;
    /// <summary>
    /// Seconds of real time added up across updates and compared against MIN_LOADING_TIME.
    /// </summary>
    float _loadingTime = 0;

    string _levelName = String.Empty;
    bool _hideSplash = true;

    AsyncOperation _sceneProgress = null;
    IContextAsyncOperation _contextProgress = null;
    LoadingGUI _loading = null;

    bool _isContextDone = false;
    bool _isSceneDone = false;

    float _timeDelta;
    /// <summary>
    /// _lastTime starts at 0, so the first update's delta is the whole realtimeSinceStartup, which
    /// can already pass MIN_LOADING_TIME.
    /// </summary>
    float _lastTime;

    public Loader(string levelName, IContextAsyncOperation contextProgress, bool hideSplash)
    {
        _levelName = levelName;
        _contextProgress = contextProgress;
        _hideSplash = hideSplash;
    }


    void Handle_AppRestart()
    {
        if (actionState == ActionState.Started)
        {
            Finish();
        }
    }

    #region implemented abstract members of GameAction

    public override void Start()
    {
        UnityApplication.Instance().OnAppRestart += Handle_AppRestart;
        var seq = new ActionSequence(
            new ActionCall(() => { PreLoad(); }),
            new ActionWait1Frame()
            );
        seq.OnFinish += Handle_SequenceOnFinish;
        // The sequence's ActionCall runs PreLoad synchronously inside this call, so the splash
        // exists before base.Start. The one-frame wait then holds back the load until a later
        // frame.
        seq.Start();
        base.Start();

        AJavaTools.UI.StopIndeterminateProgress();
    }

    void Handle_SequenceOnFinish(GameAction obj)
    {
        // start loading..
        if (String.Empty != _levelName)
        {
            GameObjectCache.Reset();
            _sceneProgress = Application.LoadLevelAsync(_levelName);
        }

        UnityApplication.Instance().OnUpdate += Handle_Update;
    }

    protected override void Release()
    {
        // Both handlers are removed only while the loader is Started.
        if (actionState == ActionState.Started)
        {
            UnityApplication.Instance().OnUpdate -= Handle_Update;
            UnityApplication.Instance().OnAppRestart -= Handle_AppRestart;
        }
        base.Release();
    }

    void Handle_Update()
    {
        // Until PreLoad has set _loading, this handler does nothing, since there is no splash to
        // show progress on.
        if (null == _loading)
            return;

        _timeDelta = Time.realtimeSinceStartup - _lastTime;
        _lastTime = Time.realtimeSinceStartup;

        _loadingTime += _timeDelta;

        if(_loadingTime > MIN_LOADING_TIME)
        {
            if (!_isContextDone)
            {
                if (null == _contextProgress || _contextProgress.isDone)
                {
                    LangUtils.InvokeEvent(OnContextDone);
                    _isContextDone = true;
                }
            }

            if (!_isSceneDone)
            {
                if (null == _sceneProgress || _sceneProgress.isDone)
                {
                    LangUtils.InvokeEvent(OnSceneDone);
                    _isSceneDone = true;
                }
            }

            // Both flags must be set and App must be initialized. Until then the loader keeps
            // checking and updating progress every frame.
            if (_isContextDone && _isSceneDone && App.IsInitialized())
            {
                PostLoad();
                Finish();
                return;
            }
        }

        float sceneProgress = null == _sceneProgress ? 1 : _sceneProgress.progress; // 0 to 1
        float contextProgress = null == _contextProgress ? 1 : _contextProgress.progress; // 0 to 1

        // Example: a scene at 0.9 with no context operation (counted as 1) shows 0.95.
        float progress = (sceneProgress + contextProgress) / 2.0f;

        _loading.SetLoadingProgress(progress);
    }

    #endregion
    #region context utils
    /// <summary>
    /// Reuses an existing object named LoadingSplash, such as one from LoadingSplashTurnOn.
    /// Otherwise it instantiates the prefab and gives it exactly that name, so later Find and
    /// DestroyGameObjectSafely calls locate it.
    /// </summary>
    static LoadingGUI GetLoadinSplash()
    {
        GameObject obj = GameObject.Find("LoadingSplash");
        if( null == obj){
            obj = AssetBundlesUtils.LoadAndInstantiatePrefab(App.uiPath + "LoadingSplash");
            obj.name = "LoadingSplash";
        }
        return obj.GetComponent<LoadingGUI>();
    }
    
    static void LockUI(bool lock_)
    {
        // Without an initialized App there is no UI camera to search, so locking and unlocking are
        // skipped.
        if (App.IsInitialized())
        {
        
            var locker = UnityUtils.FindTransform(App.Instance().uiCamera.transform, "UILocker", true)
                .GetComponent<UILocker>();
            
            if (lock_)
            {
                locker.LockUI();
            }
            else
            {
                locker.UnlockUI();
            }
        }
    }
    
    public static void LoadingSplashTurnOn()
    {
        LockUI(true);
        GetLoadinSplash();
        if (App.IsInitialized()) App.Instance().loadingNow = true;
    }

    public static void LoadingSplashTurnOff()
    {
        LockUI(false);
        UnityUtils.DestroyGameObjectSafely("LoadingSplash");
        if (App.IsInitialized()) App.Instance().loadingNow = false;
    }

    void PreLoad()
    {
        LockUI(true);
        _loading = GetLoadinSplash();
        if (App.IsInitialized()) App.Instance().loadingNow = true;
    }

    void PostLoad()
    {
        // With _hideSplash false, the splash, the UI lock and loadingNow are all left in place.
        // LoadingSplashTurnOff clears all three.
        if (null != _loading && _hideSplash)
        {
            GameObject.Destroy(_loading.gameObject);
            _loading = null;
        }

        if (_hideSplash) LockUI(false);
        
        if (App.IsInitialized() && _hideSplash) App.Instance().loadingNow = false;
    }
    #endregion
}
