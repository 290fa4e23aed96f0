using UnityEngine;
using Xunit;

public class HideZoneTests
{
    static GameObject Make(string name, string tag, Vector3 position)
    {
        GameObject g = new GameObject(name);
        g.tag = tag;
        g.transform.position = position;
        return g;
    }

    [Fact]
    public void GetNearZonePrefersTheLastNearerZoneHiddenFromTheEnemy()
    {
        Engine.Clear();
        HideZoneControl control = Make("System", "System", Vector3.zero).AddComponent<HideZoneControl>();
        Make("Hidden", "HideZone", new Vector3(10, 1, 0));
        Make("Open", "HideZone", new Vector3(4, 1, 0));
        BoxCollider wall = Make("Wall", "Untagged", new Vector3(10, 1, 5)).AddComponent<BoxCollider>();
        wall.size = new Vector3(4, 3, 1);
        Engine.Frame(0.02f);
        float distance;

        Assert.Equal(new Vector3(10, 1, 0), control.GetNearZone(Vector3.zero, new Vector3(10, 1, 10), out distance));
        Assert.Equal(101, distance);
        Assert.Equal(new Vector3(4, 1, 0), control.GetNearZone(Vector3.zero, new Vector3(0, 1, 10), out distance));
        Assert.Equal(17, distance);
    }
}
