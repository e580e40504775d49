using System;
using System.Collections.Generic;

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

    /// <summary>
    /// Cancels what the device has scheduled and, while notifications are on, schedules again what
    /// the daily bonus, the heroes, the mines and the events have pending.
    /// </summary>
    public void ResetLocalNotificationsImmediately()
    {
        ANotificationManager.CancelAll();
        if (!ANotificationManager.IsEnabled)
            return;

        var notifications = new List<LocalNotification>();
        _app.coreCtx.AddDailyBonusNotifications(notifications);
        _app.coreCtx.AddHeroNotifications(notifications);
        _app.mapCtx.AddMineLocalNotifications(notifications);
        _app.coreCtx.gameEventManager.AddEventNotifications(notifications);
        foreach (LocalNotification notification in notifications)
        {
            ANotificationManager.Schedule(notification.delay, notification.alertBody);
        }
    }

    public void TurnOnLocalNotifications()
    {
        ANotificationManager.SetEnabled(true);
        ResetLocalNotificationsImmediately();
    }

    public void TurnOffLocalNotifications()
    {
        ANotificationManager.SetEnabled(false);
        ANotificationManager.CancelAll();
    }

    /// <summary>
    /// A reset still pending is dropped; what the device has scheduled stays.
    /// </summary>
    public void Shutdown()
    {
        _resetRequested = false;
    }
}
