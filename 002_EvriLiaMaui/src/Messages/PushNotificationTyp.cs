/*
 * Enumerates four push notification kinds, numbered zero to three by default.
 */
namespace EvriLia.Maui.Messages;

public enum PushNotificationTyp {
    Active,
    Inactive,
    SystemChange,
    Message
}
