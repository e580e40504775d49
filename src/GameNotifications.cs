using System;

/// <summary>
/// The device's local notifications: hero training, daily bonus, mines, missions and events.
/// ResetLocalNotifications asks for them to be scheduled again on the next update; the immediate
/// form does it at once (e.g. when the app is paused).
/// </summary>
public class GameNotifications
{
    /// <summary>
    /// One notification: it fires after delay with the text alertBody.
    /// </summary>
    public class LocalNotification
    {
        public TimeSpan delay;
        public string alertBody;
        public LocalNotificationType type;

        public LocalNotification(TimeSpan delay, string alertBody, LocalNotificationType type)
        {
            this.delay = delay;
            this.alertBody = alertBody;
            this.type = type;
        }
    }

    private App _app;
    private bool _resetRequested;

    public GameNotifications(App app)
    {
        _app = app;
    }

    public void ResetLocalNotifications()
    {
        _resetRequested = true;
    }

    public void Handle_Update()
    {
        if (!_resetRequested)
            return;

        _resetRequested = false;
        ResetLocalNotificationsImmediately();
    }

    public void ResetLocalNotificationsImmediately()
    {
        throw new NotImplementedException();
    }

    public void TurnOnLocalNotifications()
    {
        throw new NotImplementedException();
    }

    public void TurnOffLocalNotifications()
    {
        throw new NotImplementedException();
    }

    public void Shutdown()
    {
        throw new NotImplementedException();
    }
}
