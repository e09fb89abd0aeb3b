
/*
 * Notification setting with two choices, each with its own LocalEnumDescription key;
 * NoNotifications is 0, so an unset field reads as no notifications.
 */
namespace Gartetix.GartetixX.Data
{
    public enum GartetixNotificationSystemSetting
    {
        [LocalEnumDescription("NotificationSetting_None")]
        NoNotifications         =  0,
        [LocalEnumDescription("NotificationSetting_AllPerMail")]
        AllNotificationsPerMail =  1,
    }
}
