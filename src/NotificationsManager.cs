/*
 * Keeps the device's scheduled local notifications in step with app pauses. On start and on every
 * resume, all previously scheduled ones are cancelled; on pause they are cancelled and a fresh set
 * is scheduled. Every scheduled id is appended to a semicolon-separated string in ObscuredPrefs,
 * which is how a later run finds and cancels them. Cancelling deletes that key, so the list
 * restarts empty.
 */
using System;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityHelpers;

public class NotificationsManager : MonoBehaviour
{
    private const string scheduledNotificationsIds = "scheduledNotificationsIds";

    public ClipItem clip;
    public string notificationSoundName = "notificationReloadSound.wav";

    private void Awake()
    {
        InitGcm();
        CancelAllNotifications();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            CancelAllNotifications();
        }
        else
        {
            CancelAllNotifications();
            RegisterLocalNotifications();
        }
    }
	
    private void CancelAllNotifications()
    {
        DDebug.Log("Cancel All Notifications", LogTags.NETWORK);
		
        string ids = ObscuredPrefs.GetString(scheduledNotificationsIds, string.Empty);
        // The stored list ends with ';', so "12;34;" splits into "12", "34" and an empty entry,
        // which the check below skips.
        string[] arr = ids.Split(new char[] {';'});
		
        foreach (string id in arr)
        {
            if (!string.IsNullOrEmpty(id))
            {
                CancelNotification(id);
            }
        }
		
        ObscuredPrefs.DeleteKey(scheduledNotificationsIds);
    }
	
    private void RegisterLocalNotifications()
    {
        DDebug.Log("Register Local Notifications", LogTags.NETWORK);
		
        // energy notification
        if (!DailyChallengeController.HasMaxEnergy())
        {
            // Seconds until full energy: time to the next point, plus one refill period for each
            // further missing point, plus 5. With max 5, current 2, next point in 120 and 10
            // minute refills: 5 + (120 + 2 * 600) = 1325, and the call below adds 5 more, giving
            // 1330.
            int delay = 5 + (int)(DailyChallengeController.GetTimeUntilNextEnergy() +
                            (DailyChallengeController.GetMaxEnergy() - 1 - DailyChallengeController.GetCurrentEnergy()) *
                             DailyChallengeController.oneEnergyRefillTimeInMinutes * 60);
            SendLocalNotification("Major GUN", Localization.Get("PushEnergy", true), 5 + delay);
        }
		
        // upgrade notifications
        List<long> deliveredUpgradesDeliveryTimes = DailyChallengeController.GetUpgradesDeliveryTimes();
        if (deliveredUpgradesDeliveryTimes != null)
        {
            foreach (long t in deliveredUpgradesDeliveryTimes)
            {
                SendLocalNotification("Major GUN", Localization.Get("PushUpgradeReady", true), 5 + (int)t);
            }
        }
		
        // daily notification
        DateTime tomorrow = DateTime.Now.AddDays(1);
        // Two daily reminders at 10:00 and 18:00 for seven days. The evening series starts today
        // before 15:00 and tomorrow otherwise: at 14:00, tomorrow's 18:00 is 28 hours away, and
        // minus a day gives 4 hours; at 16:00 it stays 26 hours. The morning series starts
        // tomorrow at 10:00.
        DateTime notificationDateAM = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 10, 0, 0);
        DateTime notificationDatePM = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 18, 0, 0);
        int dayTime = 24 * 60 * 60;
        int count = 7;
        int delayPM = (int)notificationDatePM.Subtract(DateTime.Now).TotalSeconds;
        if (DateTime.Now.Hour < 15)
        {
            delayPM -= dayTime;
        }
        int[] delaysPM = new int[count];
        for (int i = 0; i < count; i++)
        {
            delaysPM[i] = delayPM + i * dayTime;
        }
        int delayAM = (int)notificationDateAM.Subtract(DateTime.Now).TotalSeconds;
        int[] delaysAM = new int[count];
        for (int i = 0; i < count; i++)
        {
            delaysAM[i] = delayAM + i * dayTime;
        }
		
        string title = "Major GUN";
        string gangMsg = Localization.Get("PushNeededOnTheField", true);
        string dailyMsg = Localization.Get("PushDaily", true);
		
        for (int i = 0; i < count; i++)
        {
            SendLocalNotification(title, gangMsg, delaysPM[i]);
            SendLocalNotification(title, dailyMsg, delaysAM[i]);
        }
    }

    private void InitGcm()
    {

    }

    private void SendLocalNotification(string title, string msg, int delayInSecounds)
    {
        // The id is recorded and saved before scheduling, so the prefs list already holds it once
        // the notification exists.
        int id = new System.Random().Next();
		
		ObscuredPrefs.SetString(scheduledNotificationsIds, ObscuredPrefs.GetString(scheduledNotificationsIds, string.Empty)+id+";");
		ObscuredPrefs.Save();
		LocalNotifications.Schedule(id, title, msg, delayInSecounds);
    }
    
    private void CancelNotification(string id)
    {
        // Entries are the integers written by SendLocalNotification; int.Parse throws on anything
        // else.
        LocalNotifications.Cancel(int.Parse(id));
    }
}
