/*
 * Tracks the AdColony video state and the reward points earned from videos. Video start mutes
 * sound, blocks UI input and sets isInterfaceOpen; video finish reverses these and turns scene
 * renderers back on. Rewards add up in an encrypted counter. Handle_GameUpdate later saves, logs
 * and shows them, then clears the counter.
 */
using Zenmetor.RuntimeDataProtection;

public static class AdColonyHandler
{
    private class Logger : LoggerSingleton<Logger> 
    {
        public Logger()
        {
            SetLoggerName("App.AdColony"); 
        }            
    }
    
    private static bool _isInit = false;
    
    /// <summary>
    /// Stored as Encrypted&lt;int&gt; rather than a plain int; it holds rewards earned but not yet
    /// handed to the game.
    /// </summary>
    private static Encrypted<int> _points = 0;
    
    /// <summary>
    /// Set default values
    /// </summary>
    public static void Init()
    {
        // When _isInit is false, this only resets isInterfaceOpen and leaves _isInit unchanged.
        if (!_isInit)
        {
            isInterfaceOpen = false;
        }
    }
        
    public static bool isInterfaceOpen
    {
        get;
        private set;
    }
    
    /// <summary>
    /// Logs the AdColony button tap
    /// </summary>
    public static void OpenAdColonyInterface(App app)
    {
        // Nothing is logged while _isInit is false.
        if (!_isInit)
        {
            return;
        }
        
        GameAnalytics.Log_ADCOLONY_BUTTON_TAP();
    }
        
    private static void Handler_VideoStarted()
    {
        // Sound is touched only once App exists, but input is blocked either way.
        if (App.IsInitialized()) 
        {
            App.Instance().soundManager.Muted = true;
        }

        UIManager.instance.blockInput = true;
        
        isInterfaceOpen = true;
    }
    
    private static void Handler_VideoFinished()
    {       
        if (App.IsInitialized()) 
        {
            App.Instance().soundManager.Muted = false;
            App.Instance().TurnOnSceneRenderers();
        }

        UIManager.instance.blockInput = false;
        
        isInterfaceOpen = false;
    }
        
    private static void Handler_V4VCResult(bool success, string name, int amount)
    {
        // Failed rewards add nothing; successful ones add up until the next game update, for
        // example 5 and then 10 give 15.
        if (success)
        {
            _points = _points + amount;
        }
    }

    /// <summary>
    /// This method should be handled in game update when all app is ready to save state and use this data
    /// </summary>
    /// <param name="app"></param>
    public static void Handle_GameUpdate(App app)
    {
        // During the tutorial, points stay in _points and are handed out on a later update.
        if (!_isInit || app.coreCtx.isTutorial)
        {
            return;
        }
        
        // Reads the encrypted counter once into a plain int so the same amount is logged and
        // shown.
        int points = _points;
        if (points != 0)
        {
            app.Save(SaveManager.SaveType.Core);
            GameAnalytics.Log_ADCOLONY_CURRENCY_EARNED(points);

            if(!app.coreCtx.isTutorial)
            {
                IAPDeliveredDialog.ShowTapJoyDialog(app, "hard", points);
            }

            // Cleared only after the dialog call, so a zero counter makes later updates do
            // nothing.
            _points = 0;
        }
    }
}
