using UnityEngine;

public class WayPointManager : MonoBehaviour {

    public Transform[] WayPoints;
    /// <summary>
    /// This draws consecutive waypoint links and then closes the loop from the last point back to
    /// the first, once there is a waypoint.
    /// </summary>
    void OnDrawGizmos()
    {
        for(int i = 0; i < WayPoints.Length; i++)
        {
            if (i > 0 && i < WayPoints.Length)
            {
                Gizmos.DrawLine(WayPoints[i - 1].position, WayPoints[i].position);
            }
        }
        if (WayPoints.Length > 0)
            Gizmos.DrawLine(WayPoints[0].position, WayPoints[WayPoints.Length-1].position);
    }
}
