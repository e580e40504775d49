/*
 * Shows a Google Play Games menu as a single shared instance built from a Resources prefab. Each
 * ShowDialog call pauses the game by setting timeScale to 0 and sets the app's onGPGSDialog flag.
 * The achievements and leaderboards buttons need an internet connection and open the native view
 * when the player is signed in; otherwise they start sign-in. Closing through the close button,
 * Escape or CloseDialog sets timeScale back to 1 if it is still 0.
 */
using Zenmetor.Localization;
using Zenmetor.Plugins.ASocial;
using LitJson;
using AssetBundles;

public class AndroidGPGSDialog : AbstractClosableButtonsDialog
{
    /// <summary>
    /// Built on the first ShowDialog call and reused by later calls.
    /// </summary>
    private static AndroidGPGSDialog Instance = null;
    protected override string GetPrefabName()
    {
        return "AndroidGPGSDialog";
    }

    public static AndroidGPGSDialog ShowDialog(App app, UnityEngine.Transform parentTrans)
    {
        if (Instance == null)
        {
            UnityEngine.GameObject prefab = UnityEngine.Resources.Load("Android/Prefabs/GPGSMenu") as UnityEngine.GameObject;
            UnityEngine.GameObject go = UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject;
            // Assigning Transform.parent keeps the world position, so the prefab's local offset is
            // saved first and restored after reparenting.
            UnityEngine.Vector3 position = go.transform.localPosition;

            go.transform.parent = parentTrans;
            go.transform.localPosition = position;
      
            AndroidGPGSDialog ret = go.GetComponent<AndroidGPGSDialog>();

            Instance = ret;
            ret._app = app;

            ret.Initialize();
        }
        // Runs on every call, including when the cached instance is reused, so each show pauses
        // the game again.
        Instance._app.onGPGSDialog = true;
        UnityEngine.Time.timeScale = 0.0f;

        return Instance;
    }

    private void Initialize()
    {
        // texts and buttons are paired by index and must have the same length.
        string[] texts = 
        {
            "IDS_GPGS_ACHIEVEMENTS_ANDROID",           
            "IDS_GPGS_LEADERBOARDS_ANDROID",
        };

        string[] buttons = 
        {
            "Shift/Buttons/Achievements",
            "Shift/Buttons/Leaderboards",
        };

        UnityEngine.GameObject button;
        UnityEngine.GameObject textChild;
        LocalizationComponent component;
        string blobStr;

        for (int i = 0; i < texts.Length; i++)
        {
                button = transform.Find(buttons[i]).gameObject;
                if (button != null) 
                {
                        textChild = UnityUtils.FindChild(button, "Text");
                    
                        if (textChild != null) 
                        {
                            component = textChild.GetComponent<LocalizationComponent>();
                            if (component != null) 
                            {
                                blobStr = Strings.GetString(texts[i]);
                                component.SetString(blobStr);
                                component.UpdateText();
                            }
                        }
                }
        }
            
    }

    protected override void OnButtonPressed(string buttonID)
    {
        base.OnButtonPressed(buttonID);
        if(buttonID == "Achievements")
        {
            if(_app.CheckInternetConnection(true))
            {
                // When the player is not signed in, this press only starts sign-in and does not
                // open the achievements view.
                if (PlayGameServices.IsSignedIn)
                {
                    // The flag is cleared before the native view opens.
                    Instance._app.onGPGSDialog = false;
                    PlayGameServices.ShowAchievements();
                }
                else
                {
                    PlayGameServices.SignIn();
                }
            }                  
        }
        else if(buttonID == "Leaderboards")
        {
            if(_app.CheckInternetConnection(true))
            {
                if (PlayGameServices.IsSignedIn)
                {
                    Instance._app.onGPGSDialog = false;
                    PlayGameServices.ShowLeaderboards();
                }
                else
                {
                    PlayGameServices.SignIn();
                }
            }
        }
    }

    void Update()
    {
        // Escape closes the dialog and also reports it to the app through CurrentDialogClosed.
        if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Escape))
        {
            Handle_CloseButton();
            _app.CurrentDialogClosed = true;
        }
    }

    virtual protected void Handle_CloseButton()
    {
        base.Handle_CloseButton();
        // Restores the scale only when it is exactly 0, so a different value set elsewhere is left
        // alone.
        if(UnityEngine.Time.timeScale == 0.0f)
        {
            UnityEngine.Time.timeScale = 1.0f;
        }
    }

    public override void CloseDialog()
    {        
        base.CloseDialog();
        if(UnityEngine.Time.timeScale == 0.0f)
        {
            UnityEngine.Time.timeScale = 1.0f;
        }        
    }
}
