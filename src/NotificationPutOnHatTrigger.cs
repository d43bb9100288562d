using UnityEngine;

public class NotificationPutOnHatTrigger : MonoBehaviour
{
    public int hatToPutOn;

    /// <summary>
    /// Helper function for adding the component to a notification.
    /// </summary>
    /// <param name="notification"> The notification where the event should trigger </param>
    /// <param name="hatToPutOn"> The hat to put on as an ID </param>
    public static void AddTriggerToNotification(InformationInstance notification, int hatToPutOn)
    {
        var trigger = notification.gameObject.AddComponent<NotificationPutOnHatTrigger>();
        trigger.hatToPutOn = hatToPutOn;
        notification.onCloseButtonPressed.AddListener(trigger.PutOnHat);
    }

    public void PutOnHat()
    {
        Debug.Log("Put on hat: " + hatToPutOn);
        Wardrobe.instance.currentHat = hatToPutOn;
        Wardrobe.instance.SetHat();
    }
}
