/*
 * Checks that observers get each post's data in order, that a one-shot observer fires only on the
 * first post, and that RemoveObserver(this) stops delivery to this object's handler.
 */
using System.Collections.Generic;
using Xunit;

public class NotificationManagerTests : GameTest
{
    readonly List<object> received = new List<object>();

    void OnPing(Notification n) { received.Add(n.data); }

    [Fact]
    public void DeliversRemovesAndFiresOneShotOnce()
    {
        NotificationManager.AddObserver("test.ping", OnPing);
        int oneShot = 0;
        NotificationManager.AddObserver("test.ping", true, n => oneShot++);

        NotificationManager.PostNotification(this, "test.ping", 1);
        NotificationManager.PostNotification(this, "test.ping", 2);
        Assert.Equal(new object[] { 1, 2 }, received.ToArray());
        Assert.Equal(1, oneShot);

        // OnPing belongs to this instance, so removing this unhooks it.
        NotificationManager.RemoveObserver(this);
        NotificationManager.PostNotification(this, "test.ping", 3);
        Assert.Equal(2, received.Count);
    }
}
